using UnityEngine;

/// <summary>
/// A shape with twelve rotations: 0-3 turn it about Y, 4-7 stand it upright and turn it, 8-11 lay
/// it upside down and turn it.
/// </summary>
public class BlockShapeRotatedAbstract : BlockShape
{
	public override Quaternion GetRotation(BlockValue _blockValue)
	{
		Quaternion turn = Quaternion.AngleAxis(90f * (_blockValue.rotation & 3), Vector3.up);
		if (_blockValue.rotation >= 4 && _blockValue.rotation <= 7)
		{
			return turn * Quaternion.AngleAxis(90f, Vector3.right);
		}
		if (_blockValue.rotation >= 8 && _blockValue.rotation <= 11)
		{
			return turn * Quaternion.AngleAxis(180f, Vector3.forward);
		}
		return turn;
	}

	/// <summary>
	/// Steps through 0-11 and wraps at both ends.
	/// </summary>
	public override byte Rotate(bool _bLeft, int _rotation)
	{
		_rotation += _bLeft ? -1 : 1;
		return (byte)((_rotation + 12) % 12);
	}
}
