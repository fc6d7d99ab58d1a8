using UnityEngine;

/// <summary>
/// A terrain module: the height of the land above the base height at a point of the terrain's
/// noise space, where one block is 1/256.
/// </summary>
public class TGMAbstract
{
	protected const float blockStep = 1f / 256f;

	protected PerlinNoise noise = new PerlinNoise(0);

	private int seed;

	public void SetSeed(int _seed)
	{
		if (_seed != this.seed)
		{
			this.seed = _seed;
			this.noise = new PerlinNoise(_seed);
		}
	}

	public virtual float GetValue(float _x, float _z, float _biomeIntensity)
	{
		return 0f;
	}

	/// <summary>
	/// The normal of the land from the heights one block to each side.
	/// </summary>
	public Vector3 GetNormal(float _x, float _z, float _biomeIntensity)
	{
		float dx = this.GetValue(_x + TGMAbstract.blockStep, _z, _biomeIntensity) - this.GetValue(_x - TGMAbstract.blockStep, _z, _biomeIntensity);
		float dz = this.GetValue(_x, _z + TGMAbstract.blockStep, _biomeIntensity) - this.GetValue(_x, _z - TGMAbstract.blockStep, _biomeIntensity);
		Vector3 normal = new Vector3(-dx, 2f, -dz);
		return normal / normal.magnitude;
	}
}
