/*
 * An integer position of one block, with value equality, arithmetic and the six face directions.
 * Equals and GetHashCode both use all three coordinates, so it can serve as a dictionary key, as
 * Prefab's block map uses it. AllDirectionsShuffled shuffles a fresh copy on each read, so
 * AllDirections keeps its order.
 */
using System;
using UnityEngine;

public struct Vector3i : IEquatable<Vector3i>
{
	public int x;

	public int y;

	public int z;

	public static readonly Vector3i zero = new Vector3i(0, 0, 0);

	public static readonly Vector3i up = new Vector3i(0, 1, 0);

	public static readonly Vector3i down = new Vector3i(0, -1, 0);

	/// <summary>
	/// The six face neighbours in BlockFace's order: up, down, north (+z), south (-z), west (-x),
	/// east (+x).
	/// </summary>
	public static Vector3i[] AllDirections = new Vector3i[]
	{
		new Vector3i(0, 1, 0),
		new Vector3i(0, -1, 0),
		new Vector3i(0, 0, 1),
		new Vector3i(0, 0, -1),
		new Vector3i(-1, 0, 0),
		new Vector3i(1, 0, 0)
	};

	private static Random shuffleRandom = new Random();

	/// <summary>
	/// The six face neighbours in a new random order on every read.
	/// </summary>
	public static Vector3i[] AllDirectionsShuffled
	{
		get
		{
			Vector3i[] directions = (Vector3i[])Vector3i.AllDirections.Clone();
			// System.Random is not thread-safe, so every read shares the one instance under a
			// lock.
			lock (Vector3i.shuffleRandom)
			{
				// Fisher–Yates shuffle: each slot, from the last down, swaps with a random slot at
				// or before it, so each of the 720 orders is equally likely.
				for (int i = directions.Length - 1; i > 0; i--)
				{
					int j = Vector3i.shuffleRandom.Next(i + 1);
					Vector3i tmp = directions[i];
					directions[i] = directions[j];
					directions[j] = tmp;
				}
			}
			return directions;
		}
	}

	public Vector3i(int _x, int _y, int _z)
	{
		this.x = _x;
		this.y = _y;
		this.z = _z;
	}

	/// <summary>
	/// The block that holds the point: each coordinate rounded down.
	/// </summary>
	public Vector3i(Vector3 _v)
	{
		// Math.Floor rounds negative coordinates down to the lower block: -0.5 gives -1, where a
		// plain cast would give 0.
		this.x = (int)Math.Floor(_v.x);
		this.y = (int)Math.Floor(_v.y);
		this.z = (int)Math.Floor(_v.z);
	}

	public Vector3 ToVector3()
	{
		return new Vector3(this.x, this.y, this.z);
	}

	public bool Equals(Vector3i _other)
	{
		return this.x == _other.x && this.y == _other.y && this.z == _other.z;
	}

	public override bool Equals(object _obj)
	{
		return _obj is Vector3i && this.Equals((Vector3i)_obj);
	}

	public override int GetHashCode()
	{
		return (this.x * 8976890) ^ (this.y * 981131) ^ this.z;
	}

	public static Vector3i operator +(Vector3i _a, Vector3i _b)
	{
		return new Vector3i(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
	}

	public static Vector3i operator -(Vector3i _a, Vector3i _b)
	{
		return new Vector3i(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
	}

	public static bool operator ==(Vector3i _a, Vector3i _b)
	{
		return _a.Equals(_b);
	}

	public static bool operator !=(Vector3i _a, Vector3i _b)
	{
		return !_a.Equals(_b);
	}

	public override string ToString()
	{
		return string.Format("{0}, {1}, {2}", this.x, this.y, this.z);
	}
}
