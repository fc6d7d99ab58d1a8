public class BlockShapeEighth : BlockShape
{
	protected float widthOfPlate;
}
