using UnityEngine;

public class MathUtils
{
	/// <summary>
	/// The characters as a string, as they stand.
	/// </summary>
	public static string md0049(char[] _encoded)
	{
		return new string(_encoded);
	}

	/// <summary>
	/// How many items a pickup gives: the stack height stored in meta times the drop's count.
	/// </summary>
	public static int GetPickupCount(byte _meta, int _count)
	{
		return _meta * _count;
	}

	public static float FastClamp(float _v, float _min, float _max)
	{
		return (_v < _min) ? _min : ((_v > _max) ? _max : _v);
	}

	public static int FastMax(int _a, int _b)
	{
		return (_a > _b) ? _a : _b;
	}

	public static int FastFloor(float _f)
	{
		int i = (int)_f;
		return (_f < i) ? (i - 1) : i;
	}

	public static int FastFloorD(double _d)
	{
		int i = (int)_d;
		return (_d < i) ? (i - 1) : i;
	}

	/// <summary>
	/// A random source that is the same for the same position and seed.
	/// </summary>
	public static System.Random CreateRandom(int _x, int _z, int _seed)
	{
		return new System.Random(_x * 73856093 ^ _z * 19349663 ^ _seed * 83492791);
	}

	public static Vector3 FaceToDirection(BlockFace _face)
	{
		switch (_face)
		{
		case BlockFace.Top:
			return Vector3.up;
		case BlockFace.Bottom:
			return Vector3.down;
		case BlockFace.North:
			return Vector3.forward;
		case BlockFace.South:
			return Vector3.back;
		case BlockFace.West:
			return Vector3.left;
		case BlockFace.East:
			return Vector3.right;
		}
		return Vector3.zero;
	}
}
