using System;
using UnityEngine;

public class BlockShape
{
	public bool fd0030;

	protected Block block;

	protected Vector3[] vertices;

	protected Bounds[] boundsArr;

	protected bool snapToGrid;

	protected bool allowJump;

	protected byte elevationLevel;

	protected int meshIndex;

	public Vector3 vecOffset;

	public Quaternion rotDefault;

	public virtual void Init(Block _block)
	{
		this.block = _block;
	}

	protected virtual void createVertices()
	{
		throw new NotImplementedException("issue 3");
	}

	protected Vector3[] rotateVertices(Vector3[] _vertices, Vector3 _drawPos, BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual Quaternion GetRotation(BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual Vector3 GetRotationOffset(BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual byte Rotate(bool _bLeft, int _rotation)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual Vector3 GetPreviewPosition()
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual Quaternion GetPreviewRotation()
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual bool IsMovementBlocked(BlockValue _blockValue, BlockFace _crossingFace)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual BlockFaceFlag JumpFaces(BlockValue _blockValue, float _stepHeight)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual float GetStepHeight(BlockValue _blockValue, BlockFace _crossingFace)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual Vector3 StepMoveOffsetFromCenter(BlockValue _blockValue, BlockFace _stepFace, BlockFace _orientFace, float _stepHeight)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, ChunkMesh[] _meshes)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual Bounds[] GetBounds(BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}
}
