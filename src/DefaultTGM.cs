/// <summary>
/// Rolling hills: two octaves of noise around 8 blocks above the base height.
/// </summary>
public class DefaultTGM : TGMAbstract
{
	public DefaultTGM()
	{
	}

	public override float GetValue(float _x, float _z, float _biomeIntensity)
	{
		return (float)(8.0 + this.noise.Noise((double)_x * 2.0, 0.5, (double)_z * 2.0) * 14.0 + this.noise.Noise((double)_x * 8.0, 1.5, (double)_z * 8.0) * 4.0);
	}
}
