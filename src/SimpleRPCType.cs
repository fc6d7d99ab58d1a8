public enum SimpleRPCType
{
}
