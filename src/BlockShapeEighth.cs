using UnityEngine;

/// <summary>
/// A half cube in each direction, in the origin corner. Besides the twelve rotations, 12 and 13
/// are placements that its smaller shapes move away from the corner.
/// </summary>
public class BlockShapeEighth : BlockShapeRotatedAbstract
{
	protected float widthOfPlate = 0.5f;

	protected override void createVertices()
	{
		this.vertices = new Vector3[]
		{
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0.5f, 0f),
			new Vector3(this.widthOfPlate, 0.5f, 0f),
			new Vector3(this.widthOfPlate, 0f, 0f),
			new Vector3(0f, 0f, 0.5f),
			new Vector3(0f, 0.5f, 0.5f),
			new Vector3(this.widthOfPlate, 0.5f, 0.5f),
			new Vector3(this.widthOfPlate, 0f, 0.5f)
		};
	}

	public override Quaternion GetRotation(BlockValue _blockValue)
	{
		if (_blockValue.rotation > 11)
		{
			return Quaternion.identity;
		}
		return base.GetRotation(_blockValue);
	}

	/// <summary>
	/// Steps through 0-13 and wraps at both ends.
	/// </summary>
	public override byte Rotate(bool _bLeft, int _rotation)
	{
		_rotation += _bLeft ? -1 : 1;
		return (byte)((_rotation + 14) % 14);
	}
}
