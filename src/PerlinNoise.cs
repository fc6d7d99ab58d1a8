using System;

public class PerlinNoise
{
	public PerlinNoise(int _seed)
	{
	}

	public double Noise(double _x, double _y, double _z)
	{
		throw new NotImplementedException("issue 5");
	}
}
