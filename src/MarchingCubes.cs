public class MarchingCubes
{
	/// <summary>
	/// The density of empty space: positive is air, negative is solid.
	/// </summary>
	public static sbyte DensityAir = 127;
}
