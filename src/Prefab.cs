using System.Collections.Generic;

/// <summary>
/// A small structure as the world data gives it: blocks at positions within its size.
/// </summary>
public class Prefab
{
	public string name;

	public Vector3i size;

	public Dictionary<Vector3i, BlockValue> blocks = new Dictionary<Vector3i, BlockValue>();

	public Prefab Clone()
	{
		Prefab copy = new Prefab();
		copy.name = this.name;
		copy.size = this.size;
		copy.blocks = new Dictionary<Vector3i, BlockValue>(this.blocks);
		return copy;
	}

	/// <summary>
	/// Turns the prefab a quarter about Y: x becomes z and z counts back from the old width.
	/// </summary>
	public void RotateY()
	{
		Dictionary<Vector3i, BlockValue> turned = new Dictionary<Vector3i, BlockValue>();
		foreach (KeyValuePair<Vector3i, BlockValue> pair in this.blocks)
		{
			BlockValue bv = pair.Value;
			bv.rotation = (byte)((bv.rotation & ~3) | ((bv.rotation + 1) & 3));
			turned[new Vector3i(pair.Key.z, pair.Key.y, this.size.x - 1 - pair.Key.x)] = bv;
		}
		this.blocks = turned;
		this.size = new Vector3i(this.size.z, this.size.y, this.size.x);
	}

	/// <summary>
	/// Copies the blocks into the loaded chunks with the prefab's corner at the position; blocks
	/// already there stay unless overwriting.
	/// </summary>
	public void CopyIntoLocal(ChunkCluster _cluster, Vector3i _destinationPos, bool _bOverwriteExisting)
	{
		foreach (KeyValuePair<Vector3i, BlockValue> pair in this.blocks)
		{
			Vector3i pos = _destinationPos + pair.Key;
			Chunk chunk = _cluster.GetChunkSync(pos.x >> 4, pos.z >> 4);
			if (chunk == null || pos.y < 0 || pos.y >= Chunk.Height)
			{
				continue;
			}
			int xzOffs = ChunkDensityLayer.CalcOffset(pos.x & 15, pos.z & 15);
			if (!_bOverwriteExisting && chunk.GetBlock(pos.x & 15, pos.y, pos.z & 15).type != 0)
			{
				continue;
			}
			chunk.SetBlockRaw(xzOffs, pos.y, pair.Value);
		}
	}

	/// <summary>
	/// Makes the terrain meet the prefab's floor under its whole footprint.
	/// </summary>
	public void SnapTerrainToArea(ChunkCluster _cluster, Vector3i _pos)
	{
		for (int x = 0; x < this.size.x; x++)
		{
			for (int z = 0; z < this.size.z; z++)
			{
				_cluster.SnapTerrainToPositionLocal(new Vector3i(_pos.x + x, _pos.y - 1, _pos.z + z));
			}
		}
	}
}
