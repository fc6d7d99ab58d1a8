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
		fd0091 = true;
	}

	protected static string PropBabyPlant = "BabyPlant";

	public override void AddBounds(BlockValue _blockValue, int _x, int _y, int _z, float _distortedY, List<Bounds> _result)
	{
		// The box is inset 0.2 on each side but keeps full height. For a block at x=3 it spans 3.2
		// to 3.8.
		float num = 0.2f;
		_result.Add(BoundsUtil.md0001((float)_x + num, (float)_y, (float)_z + num, (float)(_x + 1) - num, (float)(_y + 1), (float)(_z + 1) - num));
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

		int prop0051 = _world.GetBlock(_x, _y - 1, _z).prop0051;
		// Type 0 below is skipped, as is a block tagged GrowablePlant. Only then is mdv0031 called
		// and this block replaced.
		if (prop0051 > 0 && !Block.fd0085[prop0051].md0052(BlockTags.GrowablePlant))
		{
			Vector3i vector3i = new Vector3i(_x, _y, _z);
			this.mdv0031(_world, _blockValue, new Vector3i(_x, _y, _z), _world.GetLightBrightness(new Vector3i(_x, _y, _z)), this.md004c(_blockValue, BlockFace.West), _e.fd008e);
			_world.SetBlockRPC(vector3i, BlockValue.fd0030);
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
	private void UpdateStackMeta(World2 par0001, Vector3i par0002)
	{
		// The count starts at 1 for this block, then grows by one for each matching block found
		// above or below.
		int num = 1;
		int x = par0002.x;
		int y = par0002.y;
		int z = par0002.z;

		int num2 = par0002.y - 1;
		// The downward scan stops above y=1 and the upward scan stops below 256. A column of
		// matching blocks at y=10..12, entered at y=11, ends with num2=9, num3=13 and num=3.
		while (num2 > 1 && par0001.GetBlock(x, num2, z).prop0051 == this.fd0088)
		{
			num2--;
			num++;
		}

		int num3 = par0002.y + 1;
		while (num3 < 256 && par0001.GetBlock(x, num3, z).prop0051 == this.fd0088)
		{
			num3++;
			num++;
		}

		// Every block from num2+1 to num3-1 gets the same count, so the whole stack agrees after
		// any change.
		for (int i = num2 + 1; i < num3; i++)
		{
			BlockValue block = par0001.GetBlock(x, i, z);
			block.prop0052 = (byte)num;
			par0001.SetBlockRPC(new Vector3i(x, i, z), block);
		}
	}

	// Places the baby plant at the bottom of the stack and clears the blocks above it
	private bool PlaceBabyPlant(World2 par0001, Vector3i par0002)
	{
		// Without a BabyPlant property nothing is placed and false is returned.
		if (fd0089.Values.ContainsKey(BabyPlantBlock.PropBabyPlant))
		{
			BlockValue cachPoint = ItemBase.GetItem(fd0089.Values[BabyPlantBlock.PropBabyPlant]).ToBlockValue();
			int num = par0002.y - 1;

			// This finds the lowest matching block in the column. The loop leaves num one below
			// it, and the increment moves it back up.
			while (num > 1 && par0001.GetBlock(par0002.x, num, par0002.z).prop0051 == this.fd0088)
			{
				num--;
			}

			num++;
			par0001.SetBlockRPC(new Vector3i(par0002.x, num, par0002.z), cachPoint);
			num++;

			// Above the placed block, matching blocks and blocks of the placed type are cleared
			// upward. Clearing stops at the first other block or at y=256.
			while (num < 256)
			{
				BlockValue cpy;
				if ((cpy = par0001.GetBlock(par0002.x, num, par0002.z)).prop0051 != this.fd0088 && (cpy).prop0051 != cachPoint.prop0051)
					break;
				par0001.SetBlockRPC(new Vector3i(par0002.x, num, par0002.z), BlockValue.fd0030);
				num++;
			}
			return true;
		}
		return false;
	}

	public override string GetActivationText(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		List<Block.scl0000> list = null;
		int num = 0;

		// Only the first Harvest drop entry counts. md0018 combines the stored stack count with
		// that entry's fd0002, and a result of 0 hides the prompt.
		if (this.itemsToDrop.TryGetValue(EnumDropEvent.Harvest, out list)
			&& (num = MathUtils.md0018((byte)_blockValue.prop0052, list[0].fd0002)) > 0)
		{
			return "Press <{0}> to pick up " + num + " " + list[0].fd0001;
		}

		return null;
	}

	public override bool OnBlockActivated(World2 _world, int _cIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _player)
	{
		List<Block.scl0000> list = null;
		int count = 0;

		if (this.itemsToDrop.TryGetValue(EnumDropEvent.Harvest, out list) 
			&& (count = MathUtils.md0018((byte)_blockValue.prop0052, list[0].fd0002)) > 0)
		{
			InventoryField inventoryField = new InventoryField(ItemBase.GetItem(list[0].fd0001), count);
			// The block is only cleared once the transfer succeeds, so a failed transfer keeps the
			// plant and yields nothing.
			if (NGuiInvGrid.TransferItemStackToBagAndBeltNoUpdate(NGuiInvGridCrafting.Instance.uiBag, NGuiInvGridCrafting.Instance.uiQuickAccess, ref inventoryField))
			{
				NGuiInvGridCrafting.Instance.uiBag.UpdateContent();
				NGuiInvGridCrafting.Instance.uiQuickAccess.UpdateContent();
				_player.PlayOneShot("item_pickup", false);
				_world.SetBlockRPC(_blockPos, BlockValue.fd0030);
				// Anything that did not fit is dropped at the player's position rather than lost.
				if (!inventoryField.md0003())
				{
					_world.GetGameManager().DropEntityItemServer((int)inventoryField.itemValue.rawData, inventoryField.count, _player.GetPosition(), Vector3.zero, new Vector3(0.5f, 0f, 0.5f), cl0010.fd0067, _player.fd00b7);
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
