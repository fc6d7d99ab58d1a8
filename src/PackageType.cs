/// <summary>
/// Written as the first byte of each package; Package.Create maps it back.
/// </summary>
public enum PackageType : byte
{
	EntitySpawn,
	EntityRemove,
	EntityPosAndRot,
	EntityRelPosAndRot,
	EntityRotation,
	EntityTeleport,
	RequestToEnterGame,
	RequestToSpawnPlayer,
	SimpleRPC,
	Chunk,
	PlayerStats,
	ClientInfo
}
