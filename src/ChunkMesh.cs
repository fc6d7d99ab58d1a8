using System;
using UnityEngine;

public class ChunkMesh
{
	public static Vector2[] uvLeftTop;

	public static Vector2[] uvRightBottom;

	public static Vector2[] uvRightTop;

	public static Vector2[] uvLeftBottom;

	public static Vector2[] uvBottom;

	public void AddTriangle(Vector3 _v0, Vector3 _v1, Vector3 _v2, int _meshIndex, BlockValue _blockValue, Vector2[] _uvs, BlockFace _face, byte _sun, byte _block)
	{
		throw new NotImplementedException("issue 3");
	}

	public void AddFace(Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3, BlockValue _blockValue, Vector2[] _uvs, BlockFace _face, byte _sun, byte _block, int _meshIndex)
	{
		throw new NotImplementedException("issue 3");
	}

	public void AddFace(Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3, BlockValue _blockValue, BlockFace _face, Lighting _lighting, int _meshIndex)
	{
		throw new NotImplementedException("issue 3");
	}

	public void AddSingleTriangle(Vector3 _v0, Color _c0, Vector3 _v1, Color _c1, Vector3 _v2, Color _c2, Rect _uv, Rect _uv2)
	{
		throw new NotImplementedException("issue 3");
	}

	public void AddRect(Vector3 _v0, Color _c0, Vector3 _v1, Color _c1, Vector3 _v2, Color _c2, Rect _uv, Rect _uv2, bool _bFlip)
	{
		throw new NotImplementedException("issue 3");
	}
}
