using UnityEngine;

/// <summary>
/// A full cell. Drawn face by face: a face is left out where the neighbour covers it in full.
/// </summary>
public class BlockShapeCube : BlockShape
{
	protected bool isSloped;

	public BlockShapeCube()
	{
		this.isSolid = true;
	}

	protected override void createVertices()
	{
		this.vertices = new Vector3[]
		{
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 1f, 0f),
			new Vector3(1f, 1f, 0f),
			new Vector3(1f, 0f, 0f),
			new Vector3(0f, 0f, 1f),
			new Vector3(0f, 1f, 1f),
			new Vector3(1f, 1f, 1f),
			new Vector3(1f, 0f, 1f)
		};
	}

	public override BlockFaceFlag JumpFaces(BlockValue _blockValue, float _stepHeight)
	{
		return BlockFaceFlag.North | BlockFaceFlag.South | BlockFaceFlag.West | BlockFaceFlag.East;
	}

	/// <summary>
	/// A face is drawn unless the neighbour on that side draws its facing side in full.
	/// </summary>
	public virtual bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue)
	{
		Block adjBlock = Block.list[_adjBlockValue.type];
		BlockShapeCube adjShape = (adjBlock != null) ? (adjBlock.shape as BlockShapeCube) : null;
		if (_adjBlockValue.type == 0 || adjShape == null || adjBlock.meshIndex != this.meshIndex)
		{
			return true;
		}
		return (adjShape.getFacesDrawnFullBitfield(_adjBlockValue) & (1 << (int)BlockFaceFlags.OppositeFace(_face))) == 0;
	}

	/// <summary>
	/// Draws one face from its four vertices and their colours as two triangles.
	/// </summary>
	public virtual void renderFace(BlockValue _blockValue, Vector3 _drawPos, BlockFace _face, Vector3[] _vertices, Color[] _colors, ChunkMesh[] _meshes, bool _bWaterLevelReached)
	{
		Rect uv = this.block.GetUvForFace(this.meshIndex, _face, _vertices, _blockValue);
		Rect uv2 = TextureUtil.GetUvForDynamicPortion(_blockValue);
		_meshes[this.meshIndex].AddSingleTriangle(_vertices[0], _colors[0], _vertices[1], _colors[1], _vertices[2], _colors[2], uv, uv2);
		_meshes[this.meshIndex].AddSingleTriangle(_vertices[0], _colors[0], _vertices[2], _colors[2], _vertices[3], _colors[3], uv, uv2);
	}

	public virtual bool IsRenderDecoration()
	{
		return false;
	}

	public virtual void renderDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, ChunkMesh[] _meshes)
	{
	}

	/// <summary>
	/// One bit a face, by BlockFace, for the faces drawn in full.
	/// </summary>
	public virtual int getFacesDrawnFullBitfield(BlockValue _blockValue)
	{
		return 63;
	}

	public virtual BlockValue RotateY(bool _bLeft, BlockValue _blockValue)
	{
		_blockValue.rotation = this.Rotate(_bLeft, _blockValue.rotation);
		return _blockValue;
	}

	/// <summary>
	/// Draws the faces that show, then the decorations, each face lit by the light on its side. A
	/// slope picks its vertices by its rotation itself, so it gets them unturned.
	/// </summary>
	public void renderFaces(BlockValue _blockValue, Vector3 _drawPos, BlockValue[] _neighbours, LightingAround _lightingAround, ChunkMesh[] _meshes)
	{
		Vector3[] v = this.rotateVertices(this.vertices, _drawPos, this.isSloped ? BlockValue.Air : _blockValue);
		for (int face = 0; face < 6; face++)
		{
			if (!this.isRenderFace(_blockValue, (BlockFace)face, _neighbours[face]))
			{
				continue;
			}
			int[] idx = BlockShape.cuboidFaces[face];
			Color color = _lightingAround[(LightingAround.Pos)(face + 1)].ToColor();
			this.renderFace(_blockValue, _drawPos, (BlockFace)face, new Vector3[] { v[idx[0]], v[idx[1]], v[idx[2]], v[idx[3]] }, new Color[] { color, color, color, color }, _meshes, false);
		}
		if (this.IsRenderDecoration())
		{
			this.renderDecorations(_blockValue, _drawPos, v, _lightingAround, _meshes);
		}
	}

	protected Lighting lightTop(byte _rotation, LightingAround _lightingAround)
	{
		return _lightingAround[LightingAround.Pos.Top];
	}

	protected Lighting lightBottom(byte _rotation, LightingAround _lightingAround)
	{
		return _lightingAround[LightingAround.Pos.Bottom];
	}

	protected Lighting lightNorth(byte _rotation, LightingAround _lightingAround)
	{
		return _lightingAround[BlockShapeCube.turned(BlockFace.North, _rotation)];
	}

	protected Lighting lightSouth(byte _rotation, LightingAround _lightingAround)
	{
		return _lightingAround[BlockShapeCube.turned(BlockFace.South, _rotation)];
	}

	protected Lighting lightWest(byte _rotation, LightingAround _lightingAround)
	{
		return _lightingAround[BlockShapeCube.turned(BlockFace.West, _rotation)];
	}

	/// <summary>
	/// The side that a side of the shape faces once turned by rotation quarter turns about Y.
	/// </summary>
	private static LightingAround.Pos turned(BlockFace _side, byte _rotation)
	{
		BlockFace[] order = new BlockFace[] { BlockFace.North, BlockFace.East, BlockFace.South, BlockFace.West };
		BlockFace face = order[(System.Array.IndexOf(order, _side) + (_rotation & 3)) % 4];
		return (LightingAround.Pos)((int)face + 1);
	}
}
