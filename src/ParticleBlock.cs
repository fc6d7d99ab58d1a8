/// <summary>
/// A block with a particle effect while its meta is not 0, kept by the game manager at the block's
/// position; the definition's ParticleName property names the effect.
/// </summary>
public class ParticleBlock : Block
{
	public override void OnBlockAdded(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
		base.OnBlockAdded(_world, _chunk, _blockPos, _blockValue);
		this.checkParticles(_world, _chunk.ClrIdx, _blockPos, _blockValue);
	}

	public override void OnBlockRemoved(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
		base.OnBlockRemoved(_world, _chunk, _blockPos, _blockValue);
		this.removeParticles(_world, _blockPos.x, _blockPos.y, _blockPos.z, _blockValue);
	}

	protected virtual void checkParticles(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue)
	{
		if (_blockValue.meta != 0)
		{
			this.addParticles(_world, _blockPos.x, _blockPos.y, _blockPos.z, _blockValue);
			return;
		}
		this.removeParticles(_world, _blockPos.x, _blockPos.y, _blockPos.z, _blockValue);
	}

	protected void addParticles(World2 _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		string name;
		if (!this.properties.Values.TryGetValue("ParticleName", out name))
		{
			name = this.blockName;
		}
		_world.GetGameManager().AddBlockParticleEffect(new Vector3i(_x, _y, _z), name);
	}

	protected void removeParticles(World2 _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		_world.GetGameManager().RemoveBlockParticleEffect(new Vector3i(_x, _y, _z));
	}
}
