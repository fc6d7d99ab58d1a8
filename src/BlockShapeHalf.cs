public class BlockShapeHalf : BlockShape
{
}
