using System;
using UnityEngine;

public class BlockShapeCube : BlockShape
{
	protected bool isSloped;

	public virtual bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual void renderFace(BlockValue _blockValue, Vector3 _drawPos, BlockFace _face, Vector3[] _vertices, Color[] _colors, ChunkMesh[] _meshes, bool _bWaterLevelReached)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual bool IsRenderDecoration()
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual void renderDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, ChunkMesh[] _meshes)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual int getFacesDrawnFullBitfield(BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual BlockValue RotateY(bool _bLeft, BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}

	protected Lighting lightTop(byte _rotation, LightingAround _lightingAround)
	{
		throw new NotImplementedException("issue 3");
	}

	protected Lighting lightBottom(byte _rotation, LightingAround _lightingAround)
	{
		throw new NotImplementedException("issue 3");
	}

	protected Lighting lightNorth(byte _rotation, LightingAround _lightingAround)
	{
		throw new NotImplementedException("issue 3");
	}

	protected Lighting lightSouth(byte _rotation, LightingAround _lightingAround)
	{
		throw new NotImplementedException("issue 3");
	}

	protected Lighting lightWest(byte _rotation, LightingAround _lightingAround)
	{
		throw new NotImplementedException("issue 3");
	}
}
