using System;
using UnityEngine;

public class BiomeCell
{
	public BiomeIntensity Intensity;

	public BiomeDefinition Definition;

	public BiomeCell.Lot LastLot;

	public byte GetBiomeID()
	{
		throw new NotImplementedException("issue 5");
	}

	public float GetDistanceFromCenter(Vector2 _point)
	{
		throw new NotImplementedException("issue 5");
	}

	public float GetDistanceFromClosestEdge(Vector2 _point)
	{
		throw new NotImplementedException("issue 5");
	}

	public float GetDistanceFromLot(Vector2 _point, out bool _intersection, out bool _inLot)
	{
		throw new NotImplementedException("issue 5");
	}

	public BiomeCell.PathInfo GetPathInfoFromPoint(Vector2 _point)
	{
		throw new NotImplementedException("issue 5");
	}

	public float GetUniqueFloat()
	{
		throw new NotImplementedException("issue 5");
	}

	public float GetUniqueFloat(int _seed)
	{
		throw new NotImplementedException("issue 5");
	}

	public void SetLotHeight(float _height, BiomeCell.Lot _lot)
	{
		throw new NotImplementedException("issue 5");
	}

	public BlockValue GetBlockValueOnLot(Vector2 _point, out BiomeCell.Lot _lot)
	{
		throw new NotImplementedException("issue 5");
	}

	public enum PathType
	{
		River,
		Highway,
		CountryRoad,
	}
	public enum TownshipType
	{
		Wilderness,
	}
	public enum LotType
	{
		CityBlock,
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
		public float Height;

		public float HalfSqDist;

		public bool FlattenGround;

		public Rect Area;

		public Vector3 Center;

		public BiomeCell.TownshipType Township;

		public BiomeCell.LotType Type;

	}
}
