using System;

public class cl0019 : Block
{
	protected virtual void checkParticles(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}

	protected void addParticles(World2 _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}

	protected void removeParticles(World2 _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}
}
