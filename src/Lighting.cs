using System;
using UnityEngine;

public struct Lighting
{
	public byte sun;

	public byte block;

	public Color ToColor()
	{
		throw new NotImplementedException("issue 3");
	}
}
