/// <summary>
/// A callback that takes a user name and whether that user is allowed.
/// </summary>
public delegate void AuthenticateUserCallback(string _userName, bool _bAllowed);
