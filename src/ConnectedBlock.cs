public abstract class ConnectedBlock : Block
{
	protected ConnectedBlock()
	{
		this.md001e(true);
	}

	public override bool CanPassThrough(BlockValue _blockValue, BlockFace crossingFace)
	{
		return false;
	}

	public int GetConnectedMetadata(World2 _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		// A block whose fd00ae differs from this one's reports -1, meaning not connected.
		if (Block.fd0085[_blockValue.prop0051].fd00ae != this.fd00ae)
		{
			return -1;
		}
		return _blockValue.prop0052;
	}

	public int GetConnectedMetadata(IBlockAccess _blockAccess, int _x, int _y, int _z, BlockValue _blockValue)
	{
		if (Block.fd0085[_blockValue.prop0051].fd00ae != this.fd00ae)
		{
			return -1;
		}
		int num = (int)_blockValue.prop0052;
		// Only this overload folds values of 8 and above to 0. The World2 overload returns the raw
		// value.
		if (num >= 8)
		{
			num = 0;
		}
		return num;
	}

	public override int GetLightAttenuation()
	{
		if (this.fd00ae.fd0012)
		{
			// Blocks with the fd0012 flag set dim light by 40, and others by nothing.
			return 40;
		}
		return 0;
	}
}
