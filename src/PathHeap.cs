/*
 * The nodes sit in a list as a binary heap ordered by totalCost. Every swap writes the new slot
 * into the node's heapIndex, so ChangeDistance can find a node without searching. Dequeue, and
 * Clear for all nodes, set heapIndex to -1, and PathNode.IsInOpenSet relies on that.
 */
using System.Collections.Generic;

/// <summary>
/// The open set of a path search: a binary heap of nodes, the lowest total cost first.
/// </summary>
public class PathHeap
{
	private List<PathNode> nodes = new List<PathNode>();

	public void Clear()
	{
		foreach (PathNode node in this.nodes)
		{
			node.heapIndex = -1;
		}
		this.nodes.Clear();
	}

	public void Add(PathNode _node)
	{
		_node.heapIndex = this.nodes.Count;
		this.nodes.Add(_node);
		this.up(_node.heapIndex);
	}

	public bool IsEmpty()
	{
		return this.nodes.Count == 0;
	}

	/// <summary>
	/// The heap must not be empty; check IsEmpty first. The last node fills slot 0 and sinks to its
	/// place.
	/// </summary>
	public PathNode Dequeue()
	{
		PathNode first = this.nodes[0];
		PathNode last = this.nodes[this.nodes.Count - 1];
		this.nodes.RemoveAt(this.nodes.Count - 1);
		if (this.nodes.Count > 0)
		{
			this.nodes[0] = last;
			last.heapIndex = 0;
			this.down(0);
		}
		first.heapIndex = -1;
		return first;
	}

	/// <summary>
	/// The node must be in the heap. A lower cost moves it toward the root, a higher one away from
	/// it.
	/// </summary>
	public void ChangeDistance(PathNode _node, float _totalCost)
	{
		float old = _node.totalCost;
		_node.totalCost = _totalCost;
		if (_totalCost < old)
		{
			this.up(_node.heapIndex);
		}
		else
		{
			this.down(_node.heapIndex);
		}
	}

	private void up(int _i)
	{
		// The parent of slot i is (i - 1) / 2, so the parent of slot 5 is slot 2.
		while (_i > 0 && this.nodes[_i].totalCost < this.nodes[(_i - 1) / 2].totalCost)
		{
			this.swap(_i, (_i - 1) / 2);
			_i = (_i - 1) / 2;
		}
	}

	private void down(int _i)
	{
		while (true)
		{
			int smallest = _i;
			// The children of slot i are 2i + 1 and 2i + 2, so slot 1 has children 3 and 4.
			for (int child = 2 * _i + 1; child <= 2 * _i + 2 && child < this.nodes.Count; child++)
			{
				if (this.nodes[child].totalCost < this.nodes[smallest].totalCost)
				{
					smallest = child;
				}
			}
			if (smallest == _i)
			{
				return;
			}
			this.swap(_i, smallest);
			_i = smallest;
		}
	}

	private void swap(int _a, int _b)
	{
		PathNode a = this.nodes[_a];
		this.nodes[_a] = this.nodes[_b];
		this.nodes[_b] = a;
		this.nodes[_a].heapIndex = _a;
		this.nodes[_b].heapIndex = _b;
	}
}
