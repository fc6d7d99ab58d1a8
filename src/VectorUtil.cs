using System;
using UnityEngine;

public class VectorUtil
{
	/// <summary>
	/// A position in 1/32 units.
	/// </summary>
	public static Vector3i ToNetPos(Vector3 _pos)
	{
		return new Vector3i((int)Math.Round(_pos.x * 32f), (int)Math.Round(_pos.y * 32f), (int)Math.Round(_pos.z * 32f));
	}
}
