public class MarchingCubes
{
	public static sbyte DensityAir;
}
