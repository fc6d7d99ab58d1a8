using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cell of a path search with its costs, its link back toward the start and the offset at which
/// an entity stands in it. Nodes come from a pool and go back to it with Release.
/// </summary>
public class PathNode
{
	private static Stack<PathNode> pool = new Stack<PathNode>();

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

	/// <summary>
	/// The node's place in the open set's heap, or -1 when it is not in it.
	/// </summary>
	public int heapIndex = -1;

	public static PathNode Allocate(int _x, int _y, int _z)
	{
		PathNode node;
		lock (PathNode.pool)
		{
			node = (PathNode.pool.Count > 0) ? PathNode.pool.Pop() : new PathNode();
		}
		node.X = _x;
		node.Y = _y;
		node.Z = _z;
		node.costFromStart = 0f;
		node.costToTarget = 0f;
		node.totalCost = 0f;
		node.modifier = Vector3.zero;
		node.isClimbing = false;
		node.hasYaw = false;
		node.yaw = 0f;
		node.isClosed = false;
		node.previous = null;
		node.heapIndex = -1;
		return node;
	}

	/// <summary>
	/// One number a cell: x and z in 12 bits each, y in 8.
	/// </summary>
	public static int MakeHash(int _x, int _y, int _z)
	{
		return (_x & 4095) | ((_z & 4095) << 12) | ((_y & 255) << 24);
	}

	public void Release()
	{
		lock (PathNode.pool)
		{
			PathNode.pool.Push(this);
		}
	}

	public float DistanceTo(PathNode _other)
	{
		float dx = _other.X - this.X;
		float dy = _other.Y - this.Y;
		float dz = _other.Z - this.Z;
		return (float)Math.Sqrt((double)(dx * dx + dy * dy + dz * dz));
	}

	public float ManhattanDistanceTo(PathNode _other)
	{
		return Math.Abs(_other.X - this.X) + Math.Abs(_other.Y - this.Y) + Math.Abs(_other.Z - this.Z);
	}

	public bool IsInOpenSet()
	{
		return this.heapIndex >= 0;
	}

	/// <summary>
	/// Keeps the offset at which the entity stands in the cell when it comes in through the face.
	/// </summary>
	public PathNode StoreModifier(BlockFace _face, Vector3 _modifier)
	{
		this.modifier = _modifier;
		return this;
	}

	public override string ToString()
	{
		return string.Format("{0}, {1}, {2}", this.X, this.Y, this.Z);
	}
}
