/// <summary>
/// BiomeCell fills Temperature with a random value from 0 up to, not reaching, 255.
/// </summary>
public struct BiomeIntensity
{
	public float Temperature;
}
