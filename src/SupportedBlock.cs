using UnityEngine;

// Turns into air when the block below it changes to one that does not support it
public class SupportedBlock : Block
{

	public override void OnNeighborChanged(World2 world, int _clrIdx, Vector3i _myBlockPos, BlockValue _myBlockValue, Vector3i _blockPosThatChanged, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue)
	{
		// Only the block directly below matters. Neighbours at the side or above never remove this
		// block.
		if (_blockPosThatChanged.x == _myBlockPos.x && _blockPosThatChanged.z == _myBlockPos.z && _blockPosThatChanged.y == _myBlockPos.y - 1 && !Block.list[_newNeighborBlockValue.type].shape.isSolid)
		{
			world.SetBlockRPC(_myBlockPos, BlockValue.Air);
		}
	}

	public override BlockValue RandomizeData(BlockValue _blockValue, System.Random _random)
	{
		// Next(15) yields 0..14, never 15.
		_blockValue.meta = (byte)_random.Next(15);
		return _blockValue;
	}
}
