using System;
using UnityEngine;

public class BlockFaceFlags
{
	public static BlockFaceFlag FromBlockFace(BlockFace _face)
	{
		throw new NotImplementedException("issue 3");
	}

	public static BlockFace ToBlockFace(BlockFaceFlag _flags)
	{
		throw new NotImplementedException("issue 3");
	}

	public static BlockFace OppositeFace(BlockFace _face)
	{
		throw new NotImplementedException("issue 3");
	}

	public static BlockFaceFlag OppositeFaceFlag(BlockFace _face)
	{
		throw new NotImplementedException("issue 3");
	}

	public static float YawForDirection(BlockFace _face)
	{
		throw new NotImplementedException("issue 3");
	}

	public static BlockFaceFlag FrontSidesFromPosition(Vector3i _blockPos, Vector3 _origin)
	{
		throw new NotImplementedException("issue 3");
	}
}
