using System;

public class PathHeap
{
	public void Clear()
	{
		throw new NotImplementedException("issue 4");
	}

	public void Add(PathNode _node)
	{
		throw new NotImplementedException("issue 4");
	}

	public bool IsEmpty()
	{
		throw new NotImplementedException("issue 4");
	}

	public PathNode Dequeue()
	{
		throw new NotImplementedException("issue 4");
	}

	public void ChangeDistance(PathNode _node, float _totalCost)
	{
		throw new NotImplementedException("issue 4");
	}
}
