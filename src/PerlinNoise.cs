/*
 * The constructor shuffles 0 to 255 with a Random seeded by the seed, so one seed gives one
 * pattern. Noise finds the lattice cube around the point and hashes its eight corners through the
 * table. It takes a gradient dot product at each corner and blends the eight results with faded
 * weights along x, then y, then z.
 */
using System;

/// <summary>
/// Gradient noise in three dimensions, about -1 to 1, from a permutation made by the seed.
/// </summary>
public class PerlinNoise
{
	/// <summary>
	/// The table is 256 entries doubled. The largest index used is perm[X] + Y + 1 ≤ 255 + 255 + 1
	/// = 511, so no wrap is needed.
	/// </summary>
	private int[] perm = new int[512];

	public PerlinNoise(int _seed)
	{
		int[] p = new int[256];
		for (int i = 0; i < 256; i++)
		{
			p[i] = i;
		}
		System.Random random = new System.Random(_seed);
		for (int i = 255; i > 0; i--)
		{
			// Each slot swaps with a random slot at or below it, which makes an unbiased shuffle.
			int j = random.Next(i + 1);
			int tmp = p[i];
			p[i] = p[j];
			p[j] = tmp;
		}
		for (int i = 0; i < 512; i++)
		{
			this.perm[i] = p[i & 255];
		}
	}

	public double Noise(double _x, double _y, double _z)
	{
		// Masking with 255 makes the noise repeat every 256 units on each axis.
		int X = (int)Math.Floor(_x) & 255;
		int Y = (int)Math.Floor(_y) & 255;
		int Z = (int)Math.Floor(_z) & 255;
		// What is left is the position inside the cell, in [0, 1).
		_x -= Math.Floor(_x);
		_y -= Math.Floor(_y);
		_z -= Math.Floor(_z);
		double u = PerlinNoise.fade(_x);
		double v = PerlinNoise.fade(_y);
		double w = PerlinNoise.fade(_z);
		int A = this.perm[X] + Y;
		int AA = this.perm[A] + Z;
		int AB = this.perm[A + 1] + Z;
		int B = this.perm[X + 1] + Y;
		int BA = this.perm[B] + Z;
		int BB = this.perm[B + 1] + Z;
		return PerlinNoise.lerp(w,
			PerlinNoise.lerp(v, PerlinNoise.lerp(u, PerlinNoise.grad(this.perm[AA], _x, _y, _z), PerlinNoise.grad(this.perm[BA], _x - 1, _y, _z)),
				PerlinNoise.lerp(u, PerlinNoise.grad(this.perm[AB], _x, _y - 1, _z), PerlinNoise.grad(this.perm[BB], _x - 1, _y - 1, _z))),
			PerlinNoise.lerp(v, PerlinNoise.lerp(u, PerlinNoise.grad(this.perm[AA + 1], _x, _y, _z - 1), PerlinNoise.grad(this.perm[BA + 1], _x - 1, _y, _z - 1)),
				PerlinNoise.lerp(u, PerlinNoise.grad(this.perm[AB + 1], _x, _y - 1, _z - 1), PerlinNoise.grad(this.perm[BB + 1], _x - 1, _y - 1, _z - 1))));
	}

	private static double fade(double _t)
	{
		// The fade is 6t^5 - 15t^4 + 10t^3, so t = 0.5 gives 0.5. Its slope and curvature are zero
		// at 0 and 1, which keeps cell borders smooth.
		return _t * _t * _t * (_t * (_t * 6 - 15) + 10);
	}

	private static double lerp(double _t, double _a, double _b)
	{
		return _a + _t * (_b - _a);
	}

	private static double grad(int _hash, double _x, double _y, double _z)
	{
		// The low 4 bits pick one of 12 edge gradients, four of which repeat. For example h = 5
		// gives u = x and v = z, and the sign bits give -x + z.
		int h = _hash & 15;
		double u = (h < 8) ? _x : _y;
		double v = (h < 4) ? _y : ((h == 12 || h == 14) ? _x : _z);
		return (((h & 1) == 0) ? u : -u) + (((h & 2) == 0) ? v : -v);
	}
}
