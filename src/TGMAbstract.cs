using System;
using UnityEngine;

public class TGMAbstract
{
	public void SetSeed(int _seed)
	{
		throw new NotImplementedException("issue 5");
	}

	public float GetValue(float _x, float _z, float _biomeIntensity)
	{
		throw new NotImplementedException("issue 5");
	}

	public Vector3 GetNormal(float _x, float _z, float _biomeIntensity)
	{
		throw new NotImplementedException("issue 5");
	}
}
