using System.Collections.Generic;

/// <summary>
/// The world's chunk clusters by index; the indexer reads null for an index the world does not have.
/// </summary>
public class ChunkClusterList : List<ChunkCluster>
{
	public new ChunkCluster this[int _idx]
	{
		get
		{
			return (_idx >= 0 && _idx < base.Count) ? base[_idx] : null;
		}
	}
}
