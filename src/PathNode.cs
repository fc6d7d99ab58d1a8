using System;
using UnityEngine;

public class PathNode
{
	public int X;

	public int Y;

	public int Z;

	public float costFromStart;

	public float costToTarget;

	public float totalCost;

	public Vector3 modifier;

	public bool isClimbing;

	public bool hasYaw;

	public float yaw;

	public bool isClosed;

	public PathNode previous;

	public static PathNode Allocate(int _x, int _y, int _z)
	{
		throw new NotImplementedException("issue 4");
	}

	public static int MakeHash(int _x, int _y, int _z)
	{
		throw new NotImplementedException("issue 4");
	}

	public void Release()
	{
		throw new NotImplementedException("issue 4");
	}

	public float DistanceTo(PathNode _other)
	{
		throw new NotImplementedException("issue 4");
	}

	public float ManhattanDistanceTo(PathNode _other)
	{
		throw new NotImplementedException("issue 4");
	}

	public bool IsInOpenSet()
	{
		throw new NotImplementedException("issue 4");
	}

	public PathNode StoreModifier(BlockFace _face, Vector3 _modifier)
	{
		throw new NotImplementedException("issue 4");
	}
}
