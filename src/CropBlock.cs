/*
 * Keeps a crop block in place with a moisture counter held in meta, updated on each block tick.
 * Liquid nearby refills the counter and its absence drains it. A dry block with no GrowablePlant
 * above is replaced by revertBlock. Entities on the block, and non-plantable blocks placed above
 * it, can also trigger that revert.
 */
using UnityEngine;

public class CropBlock : Block
{
	public CropBlock()
	{
		SetNeedsTicks(true);
	}

	public override void OnBlockTick(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue, bool _bSchUp)
	{
		// The value is read fresh from the world, not taken from _blockValue.
		BlockValue block = _world.GetBlock(_clrIdx, _blockPos);
		// Water in range refills the value to 7 and sets meta2 to 1. Away from water it drops
		// by one per tick, so a full block lasts 7 ticks before it can revert.
		if (IsNearWater(_world, _blockPos.x, _blockPos.y, _blockPos.z))
		{
			if (block.meta != 7)
			{
				block.meta = 7;
				block.meta2 = 1;
				_world.SetBlockRPC(_clrIdx, _blockPos, block);
			}
		}
		else if (block.meta > 0)
		{
			block.meta -= 1;
			block.meta2 = 0;
			_world.SetBlockRPC(_clrIdx, _blockPos, block);
		}
		else if (!this.HasPlantAbove(_world, _blockPos.x, _blockPos.y, _blockPos.z))
		{
			this.RevertBlock(_world, _blockPos);
		}
	}

	public override void OnEntityUpdate(World2 _world, int _x, int _y, int _z, BlockValue _blockValue, EntityView entity)
	{
		base.OnEntityUpdate(_world, _x, _y, _z, _blockValue, entity);
		// Next(10) yields 0 to 9, so each update has a one in ten chance to revert the block.
		if (_world.GetRand().Next(10) == 0)
		{
			this.RevertBlock(_world, new Vector3i(_x, _y, _z));
		}
	}

	private bool HasPlantAbove(World2 _world, int _x, int _y, int _z)
	{
		// With radius 0 both loops run once, so only the block directly above is checked.
		int radius = 0;
		for (int i = _x - radius; i <= _x + radius; i++)
		{
			for (int j = _z - radius; j <= _z + radius; j++)
			{
				if (Block.list[_world.GetBlock(i, _y + 1, j).type].HasTag(BlockTags.GrowablePlant))
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool IsNearWater(World2 _world, int _x, int _y, int _z)
	{
		// Scans a 9 by 9 area in x and z at this level and one above, 162 blocks in all, and
		// returns at the first liquid found.
		for (int i = _x - 4; i <= _x + 4; i++)
		{
			for (int j = _y; j <= _y + 1; j++)
			{
				for (int k = _z - 4; k <= _z + 4; k++)
				{
					if (Block.list[_world.GetBlock(i, j, k).type].blockMaterial.IsLiquid)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	private void RevertBlock(World2 _world, Vector3i _blockPos)
	{
		_world.SetBlockRPC(_blockPos, this.revertBlock);
	}

	public override void OnNeighborChanged(World2 _world, int _clrIdx, Vector3i _myBlockPos, BlockValue _myBlockValue, Vector3i _blockPosThatChanged, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue)
	{
		base.OnNeighborChanged(_world, _clrIdx, _myBlockPos, _myBlockValue, _blockPosThatChanged, _newNeighborBlockValue, _oldNeighborBlockValue);
		// The block above is checked whichever neighbor changed.
		int typeAbove = _world.GetBlock(_clrIdx, _myBlockPos + Vector3i.up).type;
		// Air (type 0) above is allowed. Any other block lacking the plantable flag reverts the crop.
		if (typeAbove != 0 && !Block.list[typeAbove].blockMaterial.plantable)
		{
			this.RevertBlock(_world, _myBlockPos);
		}
	}
}
