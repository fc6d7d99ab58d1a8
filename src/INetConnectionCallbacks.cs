/// <summary>
/// Handles client requests to enter the game and spawn a player, and entity RPCs.
/// </summary>
public interface INetConnectionCallbacks
{
	void RequestToEnterGame(int _clientId, string _name);

	void RequestToSpawnPlayer(int _clientId, string _name, string _className, string _skinTexture, int _chunkViewDim);

	void SimpleRPC(int _entityId, SimpleRPCType _type, bool _bExeLocal, bool _bOnlyLocal);
}
