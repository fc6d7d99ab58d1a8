public enum PackageType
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
}
