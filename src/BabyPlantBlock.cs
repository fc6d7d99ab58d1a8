using System.Collections.Generic;
using UnityEngine;

public class BabyPlantBlock : Block
{
	/// <summary>
	/// Command index 0 is the only index the command overload of OnBlockActivated handles.
	/// </summary>
	private BlockActivationCommand[] activationCommands = new BlockActivationCommand[]
	{
		new BlockActivationCommand("pickup", "pickup", true)
	};

	public BabyPlantBlock()
	{
		needsOnEntityWalk = true;
	}

	protected static string PropBabyPlant = "BabyPlant";

	public override void AddBounds(BlockValue _blockValue, int _x, int _y, int _z, float _distortedY, List<Bounds> _result)
	{
		// The box is inset 0.2 on each side but keeps full height. For a block at x=3 it spans 3.2
		// to 3.8.
		float inset = 0.2f;
		_result.Add(BoundsUtil.GetCube(_x + inset, _y, _z + inset, _x + 1 - inset, _y + 1, _z + 1 - inset));
	}

	/// <summary>
	/// This returns the shared static list, which the next call clears. Callers must use it before
	/// calling GetBounds on any block again.
	/// </summary>
	public override IList<Bounds> GetBounds(BlockValue _blockValue, Vector3 _blockPos)
	{
		Block.staticList_IntersectRayWithBlockList.Clear();
		this.AddBounds(_blockValue, (int)_blockPos.x, (int)_blockPos.y, (int)_blockPos.z, 0f, Block.staticList_IntersectRayWithBlockList);
		return Block.staticList_IntersectRayWithBlockList;
	}

	public override bool OnEntityWalk(World2 _world, int _x, int _y, int _z, BlockValue _blockValue, EntityView _e)
	{
		// Only full entities act on the plant. Anything else reports that nothing happened.
		if (!(_e is Entity))
		{
			return false;
		}

		int type = _world.GetBlock(_x, _y - 1, _z).type;
		// Type 0 below is skipped, as is a block tagged GrowablePlant. Only then is
		// SpawnDestroyParticleEffect called and this block replaced.
		if (type > 0 && !Block.list[type].HasTag(BlockTags.GrowablePlant))
		{
			Vector3i blockPos = new Vector3i(_x, _y, _z);
			this.SpawnDestroyParticleEffect(_world, _blockValue, new Vector3i(_x, _y, _z), _world.GetLightBrightness(new Vector3i(_x, _y, _z)), this.GetColorForFace(_blockValue, BlockFace.West), _e.entityId);
			_world.SetBlockRPC(blockPos, BlockValue.Air);
		}
		// This is true even when the block below stopped the removal.
		return true;
	}

	public override void OnNeighborChanged(World2 world, int _clrIdx, Vector3i _myBlockPos, BlockValue _myBlockValue, Vector3i _blockPosThatChanged, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue)
	{
		// Only changes in the same x/z column trigger a recount, whatever their height.
		if (_myBlockPos.x == _blockPosThatChanged.x && _myBlockPos.z == _blockPosThatChanged.z)
			UpdateStackMeta(world, _myBlockPos);
	}

	// Counts the connected blocks of this stack and stores the count in each of them
	private void UpdateStackMeta(World2 _world, Vector3i _blockPos)
	{
		// The count starts at 1 for this block, then grows by one for each matching block found
		// above or below.
		int count = 1;
		int x = _blockPos.x;
		int z = _blockPos.z;

		int bottom = _blockPos.y - 1;
		// The downward scan stops above y=1 and the upward scan stops below 256. A column of
		// matching blocks at y=10..12, entered at y=11, ends with bottom=9, top=13 and count=3.
		while (bottom > 1 && _world.GetBlock(x, bottom, z).type == this.blockID)
		{
			bottom--;
			count++;
		}

		int top = _blockPos.y + 1;
		while (top < Chunk.Height && _world.GetBlock(x, top, z).type == this.blockID)
		{
			top++;
			count++;
		}

		// Every block from bottom+1 to top-1 gets the same count, so the whole stack agrees after
		// any change.
		for (int i = bottom + 1; i < top; i++)
		{
			BlockValue block = _world.GetBlock(x, i, z);
			block.meta = (byte)count;
			_world.SetBlockRPC(new Vector3i(x, i, z), block);
		}
	}

	// Places the baby plant at the bottom of the stack and clears the blocks above it
	private bool PlaceBabyPlant(World2 _world, Vector3i _blockPos)
	{
		// Without a BabyPlant property nothing is placed and false is returned.
		if (properties.Values.ContainsKey(BabyPlantBlock.PropBabyPlant))
		{
			BlockValue babyPlant = ItemBase.GetItem(properties.Values[BabyPlantBlock.PropBabyPlant]).ToBlockValue();
			int y = _blockPos.y - 1;

			// This finds the lowest matching block in the column. The loop leaves y one below
			// it, and the increment moves it back up.
			while (y > 1 && _world.GetBlock(_blockPos.x, y, _blockPos.z).type == this.blockID)
			{
				y--;
			}

			y++;
			_world.SetBlockRPC(new Vector3i(_blockPos.x, y, _blockPos.z), babyPlant);
			y++;

			// Above the placed block, matching blocks and blocks of the placed type are cleared
			// upward. Clearing stops at the first other block or at y=256.
			while (y < Chunk.Height)
			{
				BlockValue block = _world.GetBlock(_blockPos.x, y, _blockPos.z);
				if (block.type != this.blockID && block.type != babyPlant.type)
					break;
				_world.SetBlockRPC(new Vector3i(_blockPos.x, y, _blockPos.z), BlockValue.Air);
				y++;
			}
			return true;
		}
		return false;
	}

	public override string GetActivationText(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		List<Block.ItemDrop> list = null;
		int count = 0;

		// Only the first Harvest drop entry counts. GetPickupCount combines the stored stack count
		// with that entry's count, and a result of 0 hides the prompt.
		if (this.itemsToDrop.TryGetValue(EnumDropEvent.Harvest, out list)
			&& (count = MathUtils.GetPickupCount(_blockValue.meta, list[0].count)) > 0)
		{
			return "Press <{0}> to pick up " + count + " " + list[0].name;
		}

		return null;
	}

	public override bool OnBlockActivated(World2 _world, int _cIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _player)
	{
		List<Block.ItemDrop> list = null;
		int count = 0;

		if (this.itemsToDrop.TryGetValue(EnumDropEvent.Harvest, out list) 
			&& (count = MathUtils.GetPickupCount(_blockValue.meta, list[0].count)) > 0)
		{
			InventoryField inventoryField = new InventoryField(ItemBase.GetItem(list[0].name), count);
			// The block is only cleared once the transfer succeeds, so a failed transfer keeps the
			// plant and yields nothing.
			if (NGuiInvGrid.TransferItemStackToBagAndBeltNoUpdate(NGuiInvGridCrafting.Instance.uiBag, NGuiInvGridCrafting.Instance.uiQuickAccess, ref inventoryField))
			{
				NGuiInvGridCrafting.Instance.uiBag.UpdateContent();
				NGuiInvGridCrafting.Instance.uiQuickAccess.UpdateContent();
				_player.PlayOneShot("item_pickup", false);
				_world.SetBlockRPC(_blockPos, BlockValue.Air);
				// Anything that did not fit is dropped at the player's position rather than lost.
				if (!inventoryField.IsEmpty())
				{
					_world.GetGameManager().DropEntityItemServer(inventoryField.itemValue.rawData, inventoryField.count, _player.GetPosition(), Vector3.zero, new Vector3(0.5f, 0f, 0.5f), Constants.DroppedItemLifetime, _player.entityId);
					_player.PlayOneShot("itemdropped", false);
				}
				return true;
			}
		}
		return false;
	}

	public override BlockActivationCommand[] GetActivationCommands(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		return this.activationCommands;
	}

	public override bool OnBlockActivated(int _indexInBlockActivationCommands, World2 _world, int _cIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _player)
	{
		if (_indexInBlockActivationCommands != 0)
		{
			return false;
		}
		// This reports the command as handled even when the pickup itself failed.
		this.OnBlockActivated(_world, _cIdx, _blockPos, _blockValue, _player);
		return true;
	}


}
