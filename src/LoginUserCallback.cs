/// <summary>
/// Called with a player's name, whether login succeeded, and a message.
/// </summary>
public delegate void LoginUserCallback(string _playerName, bool _bSuccess, string _message);
