public abstract class ConnectedBlock : Block
{
	protected ConnectedBlock()
	{
		this.SetNeedsTicks(true);
	}

	public override bool CanPassThrough(BlockValue _blockValue, BlockFace crossingFace)
	{
		return false;
	}

	public int GetConnectedMetadata(World2 _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		// A block whose blockMaterial differs from this one's reports -1, meaning not connected.
		if (Block.list[_blockValue.type].blockMaterial != this.blockMaterial)
		{
			return -1;
		}
		return _blockValue.meta;
	}

	public int GetConnectedMetadata(IBlockAccess _blockAccess, int _x, int _y, int _z, BlockValue _blockValue)
	{
		if (Block.list[_blockValue.type].blockMaterial != this.blockMaterial)
		{
			return -1;
		}
		int meta = _blockValue.meta;
		// Only this overload folds values of 8 and above to 0. The World2 overload returns the raw
		// value.
		if (meta >= 8)
		{
			meta = 0;
		}
		return meta;
	}

	public override int GetLightAttenuation()
	{
		if (this.blockMaterial.IsLiquid)
		{
			// Blocks with the IsLiquid flag set dim light by 40, and others by nothing.
			return 40;
		}
		return 0;
	}
}
