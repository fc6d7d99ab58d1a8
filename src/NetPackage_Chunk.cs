/*
 * Carries one chunk between peers: Write sends the cluster index byte and then the chunk data, and
 * Read restores them in that order. Process either hands the chunk to its cluster or returns it to
 * the chunk pool.
 */
using System.IO;

public class NetPackage_Chunk : Package
{
	private Chunk chunk;

	public NetPackage_Chunk()
	{
	}

	public NetPackage_Chunk(Chunk _chunk)
	{
		this.chunk = _chunk;
	}

	public override PackageType GetPackageType()
	{
		return PackageType.Chunk;
	}

	public override void Read(BinaryReader _reader)
	{
		byte clrIdx = _reader.ReadByte();
		if (this.chunk == null)
		{
			// A package built with the empty constructor takes its chunk from the pool here.
			this.chunk = ChunkMemoryPools.PoolChunks.AllocSync(true);
		}
		this.chunk.read(_reader, uint.MaxValue);
		this.chunk.ClrIdx = clrIdx;
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write((byte)this.chunk.ClrIdx);
		this.chunk.write(_writer);
		this.chunk = null;
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			if (this.chunk != null)
			{
				ChunkMemoryPools.PoolChunks.FreeSync(this.chunk);
				this.chunk = null;
			}
			return;
		}
		this.chunk.IsFromNetwork = true;
		ChunkCluster chunkCluster = _world.ChunkClusters[this.chunk.ClrIdx];
		if (chunkCluster == null)
		{
			Log.Error(base.GetType().Name + ": not existing idx=" + this.chunk.ClrIdx);
			ChunkMemoryPools.PoolChunks.FreeSync(this.chunk);
			this.chunk = null;
			return;
		}
		// A chunk whose key is already loaded is discarded rather than replacing the loaded one.
		if (chunkCluster.GetChunkSync(this.chunk.Key) != null)
		{
			Log.Error(base.GetType().Name + ": chunk already loaded " + this.chunk);
			ChunkMemoryPools.PoolChunks.FreeSync(this.chunk);
			this.chunk = null;
			return;
		}
		// From here the cluster owns the chunk, and every exit path clears the field so the
		// package keeps no reference.
		chunkCluster.AddChunkSync(this.chunk);
		this.chunk = null;
	}

	public override int GetEstimatedPackageSize()
	{
		return 150000;
	}
}
