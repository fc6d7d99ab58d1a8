/// <summary>
/// What a simple RPC does to its entity.
/// </summary>
public enum SimpleRPCType : byte
{
	Die,
	Revive
}
