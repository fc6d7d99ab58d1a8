/*
 * Sets a bounced entity's vertical motion to 3 and gives the top face as its support face.
 */
using UnityEngine;

public class BouncyBlock: Block
{
	public BouncyBlock()
	{
	}

	public override void BounceEntity(World2 _world, int _x, int _y, int _z, BlockValue _blockValue, EntityView entity)
	{
		entity.motion.y = 3f;
	}

	public override BlockFace GetSupportFace()
	{
		return BlockFace.Top;
	}
}
