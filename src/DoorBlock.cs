/*
 * Gives each door block a SecureDoorTileEntity, added with the block and removed with it.
 * Ownership and the activation prompt go through that tile entity. When the block below is tagged
 * Door, the lower position is used, so an upper door block is served by the tile entity below it.
 */
using UnityEngine;

public class DoorBlock : Block
{

	protected string openSound;
	protected string closeSound;

	public DoorBlock()
	{
		this.openSound = "UseActions/open_door_wood";
		this.closeSound = "UseActions/close_door_wood";
	}

	public override void OnBlockLoaded()
	{
		base.OnBlockLoaded();
	}

	public override void OnBlockAdded(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
		base.OnBlockAdded(_world, _chunk, _blockPos, _blockValue);
		// The tile entity is keyed by localChunkPos, taken from World.toBlock of the world
		// position, and removal looks it up the same way.
		_chunk.AddTileEntity(new SecureDoorTileEntity(_chunk) { localChunkPos = World.toBlock(_blockPos) });
	}

	public override void OnBlockRemoved(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
		base.OnBlockRemoved(_world, _chunk, _blockPos, _blockValue);
		_chunk.RemoveTileEntityAt<SecureDoorTileEntity>(_world, World.toBlock(_blockPos));
	}

	public override void AssignOwner(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _ea)
	{
		BlockValue block = _world.GetBlock(_clrIdx, _blockPos.x, _blockPos.y - 1, _blockPos.z);
		if (Block.list[block.type].HasTag(BlockTags.Door))
		{
			_blockPos = new Vector3i(_blockPos.x, _blockPos.y - 1, _blockPos.z);
		}
		// The cast assumes any tile entity found here is an OwnedTileEntity.
		OwnedTileEntity tileEntity = (OwnedTileEntity)_world.GetTileEntity(_blockPos);
		if (tileEntity == null)
		{
			return;
		}
		// The owner is stored as the player id that Authenticator gives for the entity's name.
		tileEntity.SetOwner(SingletonMonoBehaviour<Authenticator>.Instance.GetPlayerId(_ea.EntityName));
	}

	public override string GetActivationText(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		BlockValue block = _world.GetBlock(_blockPos.x, _blockPos.y - 1, _blockPos.z);
		if (Block.list[block.type].HasTag(BlockTags.Door))
		{
			_blockPos = new Vector3i(_blockPos.x, _blockPos.y - 1, _blockPos.z);
			// The recursion repeats the check at the lower position, so a stack of Door blocks
			// resolves to its lowest one.
			return this.GetActivationText(_world, _blockValue, _blockPos, _entityFocusing);
		}
		SecureTileEntity tileEntity = (SecureTileEntity)_world.GetTileEntity(_blockPos);
		if (tileEntity == null)
		{
			return string.Empty;
		}
		// The Window tag is tested on the focused block's value after the tile entity lookup, so a
		// window without a tile entity returns an empty string rather than null.
		if (Block.list[_blockValue.type].HasTag(BlockTags.Window))
		{
			return null;
		}
		if (tileEntity.IsUserAllowed(SingletonMonoBehaviour<Authenticator>.Instance.GetPlayerId(_entityFocusing.EntityName)))
		{
			return "Press <{0}> to use";
		}
		return "No Access";
	}
}
