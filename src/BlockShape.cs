using UnityEngine;

/// <summary>
/// The form of a block: its vertices, how it turns, the room it takes and how it is drawn. The
/// base shape has no vertices: it takes no room and draws nothing.
/// </summary>
public class BlockShape
{
	/// <summary>
	/// The top is whole, so the shape supports what stands on it.
	/// </summary>
	public bool isSolid;

	protected Block block;

	protected Vector3[] vertices;

	protected Bounds[] boundsArr;

	protected bool snapToGrid = true;

	protected bool allowJump = true;

	protected byte elevationLevel;

	protected int meshIndex;

	public Vector3 vecOffset;

	public Quaternion rotDefault = Quaternion.identity;

	private static readonly Vector3 cellCenter = new Vector3(0.5f, 0.5f, 0.5f);

	/// <summary>
	/// The cuboid faces of an eight-vertex shape, in BlockFace's order: vertices 0-3 are the z=0
	/// face going up and across, 4-7 the same at the far z. Each side face starts with its bottom
	/// edge, then the vertex above the second and the one above the first.
	/// </summary>
	protected static readonly int[][] cuboidFaces = new int[][]
	{
		new int[] { 5, 6, 2, 1 },
		new int[] { 0, 3, 7, 4 },
		new int[] { 7, 4, 5, 6 },
		new int[] { 0, 3, 2, 1 },
		new int[] { 4, 0, 1, 5 },
		new int[] { 3, 7, 6, 2 }
	};

	public virtual void Init(Block _block)
	{
		this.block = _block;
		this.meshIndex = _block.meshIndex;
		this.createVertices();
	}

	protected virtual void createVertices()
	{
	}

	/// <summary>
	/// The vertices turned by the block's rotation about the cell's centre, moved by the offsets and
	/// placed at drawPos.
	/// </summary>
	protected Vector3[] rotateVertices(Vector3[] _vertices, Vector3 _drawPos, BlockValue _blockValue)
	{
		Quaternion rotation = this.GetRotation(_blockValue) * this.rotDefault;
		Vector3 offset = _drawPos + this.vecOffset + this.GetRotationOffset(_blockValue);
		Vector3[] result = new Vector3[_vertices.Length];
		for (int i = 0; i < _vertices.Length; i++)
		{
			result[i] = rotation * (_vertices[i] - BlockShape.cellCenter) + BlockShape.cellCenter + offset;
		}
		return result;
	}

	/// <summary>
	/// Rotations 0-3 turn about Y; the shape cannot stand up or lie upside down.
	/// </summary>
	public virtual Quaternion GetRotation(BlockValue _blockValue)
	{
		return Quaternion.AngleAxis(90f * (_blockValue.rotation & 3), Vector3.up);
	}

	public virtual Vector3 GetRotationOffset(BlockValue _blockValue)
	{
		return Vector3.zero;
	}

	/// <summary>
	/// Steps through 0-3 and wraps at both ends.
	/// </summary>
	public virtual byte Rotate(bool _bLeft, int _rotation)
	{
		_rotation += _bLeft ? -1 : 1;
		return (byte)((_rotation + 4) % 4);
	}

	public virtual Vector3 GetPreviewPosition()
	{
		return Vector3.zero;
	}

	public virtual Quaternion GetPreviewRotation()
	{
		return Quaternion.identity;
	}

	/// <summary>
	/// A face blocks movement when it has to be jumped over.
	/// </summary>
	public virtual bool IsMovementBlocked(BlockValue _blockValue, BlockFace _crossingFace)
	{
		return (this.JumpFaces(_blockValue, 0f) & BlockFaceFlags.FromBlockFace(_crossingFace)) != BlockFaceFlag.None;
	}

	public virtual BlockFaceFlag JumpFaces(BlockValue _blockValue, float _stepHeight)
	{
		return BlockFaceFlag.None;
	}

	/// <summary>
	/// How high an entity steps to cross the shape: the top of its highest box.
	/// </summary>
	public virtual float GetStepHeight(BlockValue _blockValue, BlockFace _crossingFace)
	{
		float height = 0f;
		foreach (Bounds bounds in this.GetBounds(_blockValue))
		{
			height = Mathf.Max(height, bounds.max.y);
		}
		return height;
	}

	public virtual Vector3 StepMoveOffsetFromCenter(BlockValue _blockValue, BlockFace _stepFace, BlockFace _orientFace, float _stepHeight)
	{
		return Vector3.zero;
	}

	/// <summary>
	/// Draws the shape's turned vertices as a cuboid, each face lit by the light of the cell.
	/// </summary>
	public virtual void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, ChunkMesh[] _meshes)
	{
		if (this.vertices == null || this.vertices.Length != 8)
		{
			return;
		}
		Vector3[] v = this.rotateVertices(this.vertices, _drawPos, _blockValue);
		Lighting light = _lightingAround[LightingAround.Pos.Middle];
		for (int face = 0; face < 6; face++)
		{
			int[] idx = BlockShape.cuboidFaces[face];
			_meshes[this.meshIndex].AddFace(v[idx[0]], v[idx[1]], v[idx[2]], v[idx[3]], _blockValue, (BlockFace)face, light, this.meshIndex);
		}
	}

	/// <summary>
	/// The box around the turned vertices, in the cell's coordinates.
	/// </summary>
	public virtual Bounds[] GetBounds(BlockValue _blockValue)
	{
		if (this.vertices == null || this.vertices.Length == 0)
		{
			return new Bounds[0];
		}
		Vector3[] v = this.rotateVertices(this.vertices, Vector3.zero, _blockValue);
		Vector3 min = v[0];
		Vector3 max = v[0];
		foreach (Vector3 p in v)
		{
			min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
			max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
		}
		return new Bounds[] { BoundsUtil.GetCube(min.x, min.y, min.z, max.x, max.y, max.z) };
	}
}
