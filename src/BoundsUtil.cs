using UnityEngine;

public class BoundsUtil
{
	/// <summary>
	/// The box between two corners.
	/// </summary>
	public static Bounds GetCube(float _x1, float _y1, float _z1, float _x2, float _y2, float _z2)
	{
		Bounds result = default(Bounds);
		result.SetMinMax(new Vector3(_x1, _y1, _z1), new Vector3(_x2, _y2, _z2));
		return result;
	}
}
