/*
 * Gives each container block a LootContainerTileEntity at its local chunk position, added with the
 * block and removed with it. Activation, through the single open command at index 0, asks the game
 * manager to lock that tile entity for the player. A nonzero meta makes the block emit light 15
 * and keeps a particle effect on it, checked on every block change.
 */
using UnityEngine;

public class LockableContainerBlock : ParticleBlock
{
	public bool isOpen;

	protected int lootList;
	private BlockActivationCommand[] activationCommands = new BlockActivationCommand[]
	{
		new BlockActivationCommand("open", "fire", true)
	};

	public LockableContainerBlock()
	{
	}

	/// <summary>
	/// The empty body means no owner is assigned and the base version is not run.
	/// </summary>
	public override void AssignOwner(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _ea)
	{
	}

	public override void OnBlockAdded(World2 world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
		base.OnBlockAdded(world, _chunk, _blockPos, _blockValue);
		_chunk.AddTileEntity(new LootContainerTileEntity(_chunk)
		{
			localChunkPos = World.toBlock(_blockPos)
		});
	}

	public override void OnBlockRemoved(World2 world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
		base.OnBlockRemoved(world, _chunk, _blockPos, _blockValue);
		_chunk.RemoveTileEntityAt<LootContainerTileEntity>(world, World.toBlock(_blockPos));
	}

	public override byte GetLightValue(BlockValue _blockValue)
	{
		if (_blockValue.meta != 0)
		{
			// Any nonzero meta gives full light 15, whatever its value.
			return 15;
		}
		return 0;
	}

	public override void OnBlockChanged(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _oldBlockValue, BlockValue _newBlockValue)
	{
		base.OnBlockChanged(_world, _clrIdx, _blockPos, _oldBlockValue, _newBlockValue);
		this.checkParticles(_world, _clrIdx, _blockPos, _newBlockValue);
	}

	public override bool OnBlockActivated(World2 _world, int _cIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _player)
	{
		LootContainerTileEntity tileEntity = (LootContainerTileEntity)_world.GetTileEntity(_blockPos);
		if (tileEntity == null)
		{
			return false;
		}
		// Aiming is cleared on the player before the lock request goes out.
		_player.AimingGun = false;
		Vector3i vector3i = tileEntity.ToWorldPos();
		// The lock is requested with the tile entity's own world position, its entityId and the
		// player's entityId.
		_world.GetGameManager().TELockServer(vector3i.x, vector3i.y, vector3i.z, tileEntity.entityId, _player.entityId);
		return true;
	}

	protected override void checkParticles(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue)
	{
		bool hasParticles = _world.GetGameManager().HasBlockParticleEffect(_blockPos);
		// Particles are added only when missing and removed only when present, so repeated changes
		// with the same meta leave the effect alone.
		if (_blockValue.meta != 0 && !hasParticles)
		{
			this.addParticles(_world, _blockPos.x, _blockPos.y, _blockPos.z, _blockValue);
			return;
		}
		if (_blockValue.meta == 0 && hasParticles)
		{
			this.removeParticles(_world, _blockPos.x, _blockPos.y, _blockPos.z, _blockValue);
		}
	}

	public override string GetActivationText(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		return "Press <{0}> to use";
	}

	public override bool OnBlockActivated(int _indexInBlockActivationCommands, World2 _world, int _cIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _player)
	{
		if (_indexInBlockActivationCommands != 0)
		{
			return false;
		}
		return this.OnBlockActivated(_world, _cIdx, _blockPos, _blockValue, _player);
	}

	public override BlockActivationCommand[] GetActivationCommands(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		return this.activationCommands;
	}
}
