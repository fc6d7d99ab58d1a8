using System;
using UnityEngine;

public class TextureUtil
{
	public static Rect GetUvForFace(int _meshIndex, BlockValue _blockValue, BlockFace _face)
	{
		throw new NotImplementedException("issue 3");
	}

	public static Rect GetUvForDynamicPortion(BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}
}
