using UnityEngine;

public class CropBlock : Block
{
	public CropBlock()
	{
		md001e(true);
	}

	public override void OnBlockTick(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue, bool _bSchUp)
	{
		BlockValue block = _world.GetBlock(_clrIdx, _blockPos);
		// Water in range refills the value to 7 and sets prop0057 to 1. Away from water it drops
		// by one per tick, so a full block lasts 7 ticks before it can revert.
		if (IsNearWater(_world, _blockPos.x, _blockPos.y, _blockPos.z))
		{
			if (block.prop0052 != 7)
			{
				block.prop0052 = 7;
				block.prop0057 = 1;
				_world.SetBlockRPC(_clrIdx, _blockPos, block);
			}
		}
		else if (block.prop0052 > 0)
		{
			block.prop0052 -= 1;
			block.prop0057 = 0;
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
		// Each entity update has a 1 in 10 chance of reverting the block.
		if (_world.GetRand().Next(10) == 0)
		{
			this.RevertBlock(_world, new Vector3i(_x, _y, _z));
		}
	}

	private bool HasPlantAbove(World2 par0001, int par0002, int par0003, int par0004)
	{
		// With a radius of 0 only the single block directly above is checked.
		int num = 0;
		for (int i = par0002 - num; i <= par0002 + num; i++)
		{
			for (int j = par0004 - num; j <= par0004 + num; j++)
			{
				if (Block.fd0085[par0001.GetBlock(i, par0003 + 1, j).prop0051].md0052(BlockTags.GrowablePlant))
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool IsNearWater(World2 par0001, int par0002, int par0003, int par0004)
	{
		// The search covers a 9x9 area on the block's own layer and the layer above it, 162 blocks
		// in all.
		for (int i = par0002 - 4; i <= par0002 + 4; i++)
		{
			for (int j = par0003; j <= par0003 + 1; j++)
			{
				for (int k = par0004 - 4; k <= par0004 + 4; k++)
				{
					if (Block.fd0085[par0001.GetBlock(i, j, k).prop0051].fd00ae.fd0012)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	private void RevertBlock(World2 par0001, Vector3i par0002)
	{
		par0001.SetBlockRPC(par0002, this.fd008c);
	}

	public override void OnNeighborChanged(World2 _world, int _clrIdx, Vector3i _myBlockPos, BlockValue _myBlockValue, Vector3i _blockPosThatChanged, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue)
	{
		base.OnNeighborChanged(_world, _clrIdx, _myBlockPos, _myBlockValue, _blockPosThatChanged, _newNeighborBlockValue, _oldNeighborBlockValue);
		int typeAbove = _world.GetBlock(_clrIdx, _myBlockPos + Vector3i.up).prop0051;
		// Air (type 0) above is allowed. Any other block lacking the fd0019 flag reverts the crop.
		if (typeAbove != 0 && !Block.fd0085[typeAbove].fd00ae.fd0019)
		{
			this.RevertBlock(_world, _myBlockPos);
		}
	}
}
