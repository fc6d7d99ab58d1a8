public class BlockShapeRotatedAbstract : BlockShape
{
}
