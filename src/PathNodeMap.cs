using System;

public class PathNodeMap
{
	public object Lookup(int _hash)
	{
		throw new NotImplementedException("issue 4");
	}

	public void Add(int _hash, PathNode _node)
	{
		throw new NotImplementedException("issue 4");
	}

	public void Clear()
	{
		throw new NotImplementedException("issue 4");
	}

	public void map(Action<object> _action)
	{
		throw new NotImplementedException("issue 4");
	}
}
