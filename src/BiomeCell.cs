using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the biome grid: its biome, its centre, the paths that cross it (a road and, across
/// it, a river, each a line of points) and the lots beyond the road.
/// </summary>
public class BiomeCell
{
	public const byte RiverBiomeID = 6;

	public BiomeIntensity Intensity;

	public BiomeDefinition Definition;

	/// <summary>
	/// The lot that the last GetDistanceFromLot found closest.
	/// </summary>
	public BiomeCell.Lot LastLot;

	public Rect Area;

	public Vector2 Center;

	/// <summary>
	/// Where a player starts in this cell: between the road and the lots, with the river in reach.
	/// </summary>
	public Vector2 SpawnPoint;

	public List<BiomeCell.Path> Paths = new List<BiomeCell.Path>();

	public List<BiomeCell.Lot> Lots = new List<BiomeCell.Lot>();

	private byte biomeId;

	private int uniqueSeed;

	public BiomeCell(System.Random _random, int _cellX, int _cellZ, byte _biomeId, BiomeDefinition _definition)
	{
		int size = BiomeGrid.CellSize;
		this.biomeId = _biomeId;
		this.Definition = _definition;
		this.uniqueSeed = _random.Next();
		this.Intensity.Temperature = (float)_random.NextDouble() * 255f;
		this.Area = new Rect(_cellX * size, _cellZ * size, size, size);
		this.Center = this.Area.center + new Vector2(_random.Next(-16, 17), _random.Next(-16, 17));
		float angle = (float)(_random.NextDouble() * Math.PI);
		Vector2 along = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
		Vector2 across = new Vector2(-along.y, along.x);
		bool highway = _random.Next(2) == 0;
		BlockValue road = new BlockValue(Block.GetBlockByName(highway ? "asphalt" : "gravel").blockID);
		this.addPath(highway ? BiomeCell.PathType.Highway : BiomeCell.PathType.CountryRoad, highway ? 4f : 2.5f, road, highway, this.Center - across * _random.Next(8, 17), along);
		BlockValue water = new BlockValue(Block.GetBlockByName("water").blockID);
		this.addPath(BiomeCell.PathType.River, 6f + _random.Next(4), water, false, this.Center - along * _random.Next(45, 56), across);
		this.SpawnPoint = this.Center + across * 40f + along * 20f;
		for (int i = 0; i < 2; i++)
		{
			float half = _random.Next(8, 13);
			Vector2 center = this.Center + across * _random.Next(75, 86) + along * (35 + i * 30);
			BiomeCell.Lot lot = new BiomeCell.Lot();
			lot.Area = new Rect(center.x - half, center.y - half, 2f * half, 2f * half);
			lot.Center = new Vector3(center.x, 0f, center.y);
			lot.HalfSqDist = half;
			lot.Township = (i == 0) ? BiomeCell.TownshipType.Town : BiomeCell.TownshipType.Wilderness;
			lot.Type = (i == 0) ? BiomeCell.LotType.CityBlock : BiomeCell.LotType.Residential;
			lot.FlattenGround = true;
			lot.Surface = new BlockValue(Block.GetBlockByName((i == 0) ? "stone" : "dirt").blockID);
			this.Lots.Add(lot);
		}
	}

	private void addPath(BiomeCell.PathType _type, float _radius, BlockValue _material, bool _paintedLines, Vector2 _center, Vector2 _along)
	{
		BiomeCell.Path path = new BiomeCell.Path();
		path.Type = _type;
		path.Radius = _radius;
		path.PathMaterial = _material;
		path.HasPaintedLines = _paintedLines;
		Vector2 normal = new Vector2(-_along.y, _along.x);
		float length = BiomeGrid.CellSize;
		foreach (float t in new float[] { -length, 0f, length })
		{
			path.Points.Add(new BiomeCell.PathPoint { Point = _center + _along * t, Normal = normal });
		}
		this.Paths.Add(path);
	}

	public byte GetBiomeID()
	{
		return this.biomeId;
	}

	public float GetDistanceFromCenter(Vector2 _point)
	{
		return Vector2.Distance(_point, this.Center);
	}

	public float GetDistanceFromClosestEdge(Vector2 _point)
	{
		return Math.Min(Math.Min(_point.x - this.Area.xMin, this.Area.xMax - _point.x), Math.Min(_point.y - this.Area.yMin, this.Area.yMax - _point.y));
	}

	/// <summary>
	/// The distance from the centre of the closest lot, which becomes LastLot; intersection and
	/// inLot tell whether the point lies in that lot.
	/// </summary>
	public float GetDistanceFromLot(Vector2 _point, out bool _intersection, out bool _inLot)
	{
		float best = float.MaxValue;
		foreach (BiomeCell.Lot lot in this.Lots)
		{
			float distance = Vector2.Distance(_point, new Vector2(lot.Center.x, lot.Center.z));
			if (distance < best)
			{
				best = distance;
				this.LastLot = lot;
			}
		}
		_intersection = this.LastLot.Area.Contains(_point);
		_inLot = _intersection;
		return best;
	}

	/// <summary>
	/// The closest point of the cell's paths: its distance, the two path points around it and the
	/// side of the path it lies on.
	/// </summary>
	public BiomeCell.PathInfo GetPathInfoFromPoint(Vector2 _point)
	{
		BiomeCell.PathInfo info = default(BiomeCell.PathInfo);
		info.distance = float.MaxValue;
		foreach (BiomeCell.Path path in this.Paths)
		{
			for (int i = 0; i + 1 < path.Points.Count; i++)
			{
				Vector2 a = path.Points[i].Point;
				Vector2 b = path.Points[i + 1].Point;
				Vector2 ab = b - a;
				float t = Mathf.Clamp(((_point.x - a.x) * ab.x + (_point.y - a.y) * ab.y) / (ab.x * ab.x + ab.y * ab.y), 0f, 1f);
				float distance = Vector2.Distance(_point, a + ab * t);
				if (distance < info.distance)
				{
					info.HasData = true;
					info.distance = distance;
					info.path = path;
					info.pathPointA = path.Points[i];
					info.pathPointB = path.Points[i + 1];
					info.isOnPath = distance <= path.Radius;
					info.pointIsOnRight = ab.x * (_point.y - a.y) - ab.y * (_point.x - a.x) < 0f;
				}
			}
		}
		return info;
	}

	public float GetUniqueFloat()
	{
		return (float)new System.Random(this.uniqueSeed).NextDouble();
	}

	public float GetUniqueFloat(int _seed)
	{
		return (float)new System.Random(this.uniqueSeed ^ _seed).NextDouble();
	}

	public void SetLotHeight(float _height, BiomeCell.Lot _lot)
	{
		_lot.Height = _height;
		_lot.Center.y = _height;
	}

	/// <summary>
	/// The surface block of the lot that holds the point, or air.
	/// </summary>
	public BlockValue GetBlockValueOnLot(Vector2 _point, out BiomeCell.Lot _lot)
	{
		foreach (BiomeCell.Lot lot in this.Lots)
		{
			if (lot.Area.Contains(_point))
			{
				_lot = lot;
				return lot.Surface;
			}
		}
		_lot = null;
		return BlockValue.Air;
	}

	public enum PathType
	{
		River,
		Highway,
		CountryRoad
	}

	public enum TownshipType
	{
		Wilderness,
		Town
	}

	public enum LotType
	{
		CityBlock,
		Residential
	}

	public class PathPoint
	{
		public Vector2 Point;

		public Vector2 Normal;
	}

	public class Path
	{
		public BiomeCell.PathType Type;

		public float Radius;

		public BlockValue PathMaterial;

		public bool HasPaintedLines;

		public List<BiomeCell.PathPoint> Points = new List<BiomeCell.PathPoint>();
	}

	public struct PathInfo
	{
		public bool HasData;

		public bool isOnPath;

		public bool pointIsOnRight;

		public float distance;

		public BiomeCell.Path path;

		public BiomeCell.PathPoint pathPointA;

		public BiomeCell.PathPoint pathPointB;
	}

	public class Lot
	{
		/// <summary>
		/// The lot's ground height; 0 until the terrain has set it.
		/// </summary>
		public float Height;

		/// <summary>
		/// Half the lot's side: the terrain blends back to its own height within as much again.
		/// </summary>
		public float HalfSqDist;

		public bool FlattenGround;

		public Rect Area;

		public Vector3 Center;

		public BiomeCell.TownshipType Township;

		public BiomeCell.LotType Type;

		public BlockValue Surface;
	}
}
