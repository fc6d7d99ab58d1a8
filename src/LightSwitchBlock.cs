/*
 * Lets the editor toggle a light block on and off through bit value 2 of its meta, which
 * GetLightValue reads to emit light or none. Outside the editor it offers no commands and no
 * prompt, and it ignores activation.
 */
using UnityEngine;

// Light that can be switched on and off in the editor
public class LightSwitchBlock : Block
{
	private EntityBlockCreationData blockEntityData;

	private Vector3 lightPosition;

	private BlockActivationCommand[] activationCommands = new BlockActivationCommand[]
	{
		new BlockActivationCommand("light", "fire", true)
	};

	public LightSwitchBlock()
	{
	}

	public override byte GetLightValue(BlockValue _blockValue)
	{
		// Bit value 2 of meta is the on flag, and the other bits are ignored here.
		if ((_blockValue.meta & 2) == 0)
		{
			return 0;
		}
		return base.GetLightValue(_blockValue);
	}

	public override string GetActivationText(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		if (_world.IsEditor())
		{
			if ((_blockValue.meta & 2) != 0)
			{
				return "Switch light off";
			}
			return "Switch light on";
		}
		return null;
	}

	public override bool OnBlockActivated(World2 _world, int _cIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _player)
	{
		if (_world.IsEditor())
		{
			IChunk chunkSync = _world.GetChunkSync(World.toChunkXZ(_blockPos.x), World.toChunkY(_blockPos.y), World.toChunkXZ(_blockPos.z));
			if (chunkSync != null)
			{
				EntityBlockCreationData blockEntity;
				EntityBlockCreationData entityBlockCreationData = blockEntity = chunkSync.GetBlockEntity(_blockPos);
				// The toggle needs the chunk's block entity with a transform holding a child named
				// Light that has a LightLOD component.
				if (blockEntity != null && entityBlockCreationData.bHasTransform)
				{
					// b is the inverse of the on bit, and 253 clears only that bit before b is
					// shifted back in; meta 6 gives b 0 and becomes 4.
					byte b = (byte)(1 - ((_blockValue.meta & 2) >> 1));
					_blockValue.meta &= 253;
					_blockValue.meta |= (byte)(b << 1);
					entityBlockCreationData.transform.Find("Light").GetComponent<LightLOD>().SwitchOnOff((_blockValue.meta & 2) != 0);
					// The light component switches first, then the new meta is written through
					// SetBlockRPC.
					_world.SetBlockRPC(_blockPos, _blockValue);
					return true;
				}
			}
		}
		return false;
	}

	public override BlockActivationCommand[] GetActivationCommands(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		if (_world.IsEditor())
		{
			return this.activationCommands;
		}
		return new BlockActivationCommand[0];
	}
}
