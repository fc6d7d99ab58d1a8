/*
 * Shrinks its collision box and takes speed from entities that touch it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlowingBlock : Block
{
	public SlowingBlock()
	{
	}

	public override void AddBounds(BlockValue _blockValue, int _x, int _y, int _z, float _distortedY, List<Bounds> _result)
	{
		// The 0.0625 inset trims the four sides and the top, leaving the bottom flush with y.
		float inset = 0.0625f;
		_result.Add(BoundsUtil.GetCube(_x + inset, _y, _z + inset, _x + 1 - inset, _y + 1 - inset, _z + 1 - inset));
	}

	public override IList<Bounds> GetBounds(BlockValue _blockValue, Vector3 _blockPos)
	{
		// The shared static list is cleared and refilled, so the result is overwritten by the next
		// GetBounds call on any block using that list.
		Block.staticList_IntersectRayWithBlockList.Clear();
		this.AddBounds(_blockValue, (int)_blockPos.x, (int)_blockPos.y, (int)_blockPos.z, 0f, Block.staticList_IntersectRayWithBlockList);
		return Block.staticList_IntersectRayWithBlockList;
	}

	public override bool SlowEntity(World2 _world, int _x, int _y, int _z, BlockValue _blockValue, EntityView _e)
	{
		// Each call takes 5 from speed and clamps at 0, so it never goes negative.
		_e.speed = Mathf.Max(_e.speed - 5f, 0f);
		return true;
	}
}
