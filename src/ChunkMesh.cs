/*
 * Each add method appends vertices through addVertex and triangles as indices counted from the
 * vertex count before the add, so earlier geometry stays untouched. AddTriangle and AddFace map
 * unit coordinates from the static arrays into the face's texture rectangle and give every vertex
 * one colour from sun and block light. AddSingleTriangle and AddRect take ready rectangles and a
 * colour for each vertex instead.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The geometry of one mesh of a chunk: vertices with their texture coordinates (a second set for
/// overlays), colours from the light, and triangles as vertex indices.
/// </summary>
public class ChunkMesh
{
	/// <summary>
	/// These arrays hold points in the unit square for inRect to scale into a texture rectangle;
	/// three entries suit AddTriangle, four suit AddFace.
	/// </summary>
	public static Vector2[] uvLeftTop = new Vector2[] { new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(0.5f, 0.5f) };

	public static Vector2[] uvRightBottom = new Vector2[] { new Vector2(1f, 0f), new Vector2(0f, 0f), new Vector2(0.5f, 0.5f) };

	public static Vector2[] uvRightTop = new Vector2[] { new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(0.5f, 0.5f) };

	public static Vector2[] uvLeftBottom = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(0.5f, 0.5f) };

	public static Vector2[] uvBottom = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };

	public List<Vector3> Vertices = new List<Vector3>();

	public List<Vector2> Uvs = new List<Vector2>();

	public List<Vector2> Uvs2 = new List<Vector2>();

	public List<Color> Colors = new List<Color>();

	public List<int> Triangles = new List<int>();

	/// <summary>
	/// _uvs needs at least three entries, one per vertex in order.
	/// </summary>
	public void AddTriangle(Vector3 _v0, Vector3 _v1, Vector3 _v2, int _meshIndex, BlockValue _blockValue, Vector2[] _uvs, BlockFace _face, byte _sun, byte _block)
	{
		Rect rect = TextureUtil.GetUvForFace(_meshIndex, _blockValue, _face);
		Color color = new Lighting(_sun, _block).ToColor();
		int start = this.Vertices.Count;
		Vector3[] v = new Vector3[] { _v0, _v1, _v2 };
		for (int i = 0; i < 3; i++)
		{
			// The second UV set stays zero here.
			this.addVertex(v[i], ChunkMesh.inRect(rect, _uvs[i]), Vector2.zero, color);
		}
		// With 12 vertices already present, start is 12 and the triangle is 12, 13, 14.
		this.Triangles.AddRange(new int[] { start, start + 1, start + 2 });
	}

	public void AddFace(Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3, BlockValue _blockValue, Vector2[] _uvs, BlockFace _face, byte _sun, byte _block, int _meshIndex)
	{
		Rect rect = TextureUtil.GetUvForFace(_meshIndex, _blockValue, _face);
		Color color = new Lighting(_sun, _block).ToColor();
		int start = this.Vertices.Count;
		Vector3[] v = new Vector3[] { _v0, _v1, _v2, _v3 };
		for (int i = 0; i < 4; i++)
		{
			this.addVertex(v[i], ChunkMesh.inRect(rect, _uvs[i]), Vector2.zero, color);
		}
		// Two triangles share the diagonal from v0 to v2, so the four corners should go round the
		// face in order.
		this.Triangles.AddRange(new int[] { start, start + 1, start + 2, start, start + 2, start + 3 });
	}

	public void AddFace(Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3, BlockValue _blockValue, BlockFace _face, Lighting _lighting, int _meshIndex)
	{
		// Corners v0 to v3 take (0,0), (0,1), (1,1) and (1,0) of the face's rectangle.
		this.AddFace(_v0, _v1, _v2, _v3, _blockValue, ChunkMesh.uvBottom, _face, _lighting.sun, _lighting.block, _meshIndex);
	}

	public void AddSingleTriangle(Vector3 _v0, Color _c0, Vector3 _v1, Color _c1, Vector3 _v2, Color _c2, Rect _uv, Rect _uv2)
	{
		int start = this.Vertices.Count;
		// v0 takes the rectangle's minimum corner, v1 its top left, v2 its maximum corner; the
		// second set follows the same pattern in _uv2.
		this.addVertex(_v0, new Vector2(_uv.xMin, _uv.yMin), new Vector2(_uv2.xMin, _uv2.yMin), _c0);
		this.addVertex(_v1, new Vector2(_uv.xMin, _uv.yMax), new Vector2(_uv2.xMin, _uv2.yMax), _c1);
		this.addVertex(_v2, new Vector2(_uv.xMax, _uv.yMax), new Vector2(_uv2.xMax, _uv2.yMax), _c2);
		this.Triangles.AddRange(new int[] { start, start + 1, start + 2 });
	}

	/// <summary>
	/// A right triangle with its right angle at v1, textured with the lower left half of the
	/// rectangle, or the lower right half when flipped; flipped, it also faces the other way.
	/// </summary>
	public void AddRect(Vector3 _v0, Color _c0, Vector3 _v1, Color _c1, Vector3 _v2, Color _c2, Rect _uv, Rect _uv2, bool _bFlip)
	{
		int start = this.Vertices.Count;
		// Flipping swaps only the x ends: with x from 0.25 to 0.5, v0 and v1 get 0.25 and v2 0.5
		// unflipped, the reverse when flipped.
		float near = _bFlip ? _uv.xMax : _uv.xMin;
		float far = _bFlip ? _uv.xMin : _uv.xMax;
		float near2 = _bFlip ? _uv2.xMax : _uv2.xMin;
		float far2 = _bFlip ? _uv2.xMin : _uv2.xMax;
		this.addVertex(_v0, new Vector2(near, _uv.yMax), new Vector2(near2, _uv2.yMax), _c0);
		this.addVertex(_v1, new Vector2(near, _uv.yMin), new Vector2(near2, _uv2.yMin), _c1);
		this.addVertex(_v2, new Vector2(far, _uv.yMin), new Vector2(far2, _uv2.yMin), _c2);
		this.Triangles.AddRange(_bFlip ? new int[] { start, start + 2, start + 1 } : new int[] { start, start + 1, start + 2 });
	}

	/// <summary>
	/// All four lists grow together, so index i in each describes vertex i, which Triangles relies
	/// on.
	/// </summary>
	private void addVertex(Vector3 _v, Vector2 _uv, Vector2 _uv2, Color _color)
	{
		this.Vertices.Add(_v);
		this.Uvs.Add(_uv);
		this.Uvs2.Add(_uv2);
		this.Colors.Add(_color);
	}

	private static Vector2 inRect(Rect _rect, Vector2 _uv)
	{
		// A rectangle at (0.5, 0.25) of size 0.25 maps (0.5, 0.5) to (0.625, 0.375).
		return new Vector2(_rect.x + _uv.x * _rect.width, _rect.y + _uv.y * _rect.height);
	}
}
