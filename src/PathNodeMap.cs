using System;
using System.Collections.Generic;

/// <summary>
/// The nodes of a path search by their cell's hash.
/// </summary>
public class PathNodeMap
{
	private Dictionary<int, PathNode> nodes = new Dictionary<int, PathNode>();

	public object Lookup(int _hash)
	{
		PathNode node;
		this.nodes.TryGetValue(_hash, out node);
		return node;
	}

	public void Add(int _hash, PathNode _node)
	{
		this.nodes[_hash] = _node;
	}

	public void Clear()
	{
		this.nodes.Clear();
	}

	/// <summary>
	/// Calls the action with every node.
	/// </summary>
	public void map(Action<object> _action)
	{
		foreach (PathNode node in this.nodes.Values)
		{
			_action(node);
		}
	}
}
