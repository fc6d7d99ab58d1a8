using UnityEngine;

public class BlockFaceFlags
{
	public static BlockFaceFlag FromBlockFace(BlockFace _face)
	{
		if (_face == BlockFace.None)
		{
			return BlockFaceFlag.None;
		}
		return (BlockFaceFlag)(1 << (int)_face);
	}

	/// <summary>
	/// The first face of the flags, in BlockFace's order; None for none.
	/// </summary>
	public static BlockFace ToBlockFace(BlockFaceFlag _flags)
	{
		for (int i = 0; i < 6; i++)
		{
			if (((int)_flags & (1 << i)) != 0)
			{
				return (BlockFace)i;
			}
		}
		return BlockFace.None;
	}

	public static BlockFace OppositeFace(BlockFace _face)
	{
		switch (_face)
		{
		case BlockFace.Top:
			return BlockFace.Bottom;
		case BlockFace.Bottom:
			return BlockFace.Top;
		case BlockFace.North:
			return BlockFace.South;
		case BlockFace.South:
			return BlockFace.North;
		case BlockFace.West:
			return BlockFace.East;
		case BlockFace.East:
			return BlockFace.West;
		}
		return BlockFace.None;
	}

	public static BlockFaceFlag OppositeFaceFlag(BlockFace _face)
	{
		return BlockFaceFlags.FromBlockFace(BlockFaceFlags.OppositeFace(_face));
	}

	/// <summary>
	/// The yaw in degrees of a look through the face: North (+z) 0, East (+x) 90, South 180, West
	/// 270.
	/// </summary>
	public static float YawForDirection(BlockFace _face)
	{
		switch (_face)
		{
		case BlockFace.East:
			return 90f;
		case BlockFace.South:
			return 180f;
		case BlockFace.West:
			return 270f;
		}
		return 0f;
	}

	/// <summary>
	/// The sides of the block that face the origin: a side faces it when the origin lies on or
	/// beyond the plane of that side.
	/// </summary>
	public static BlockFaceFlag FrontSidesFromPosition(Vector3i _blockPos, Vector3 _origin)
	{
		BlockFaceFlag sides = BlockFaceFlag.None;
		if (_origin.x < _blockPos.x)
		{
			sides |= BlockFaceFlag.West;
		}
		else if (_origin.x >= _blockPos.x + 1)
		{
			sides |= BlockFaceFlag.East;
		}
		if (_origin.z < _blockPos.z)
		{
			sides |= BlockFaceFlag.South;
		}
		else if (_origin.z >= _blockPos.z + 1)
		{
			sides |= BlockFaceFlag.North;
		}
		if (_origin.y < _blockPos.y)
		{
			sides |= BlockFaceFlag.Bottom;
		}
		else if (_origin.y >= _blockPos.y + 1)
		{
			sides |= BlockFaceFlag.Top;
		}
		return sides;
	}
}
