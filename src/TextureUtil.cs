using UnityEngine;

/// <summary>
/// Where a block's textures lie in the texture atlas, 16 by 16 textures.
/// </summary>
public class TextureUtil
{
	private const float tile = 1f / 16f;

	public static Rect GetUvForFace(int _meshIndex, BlockValue _blockValue, BlockFace _face)
	{
		int texture = Block.list[_blockValue.type].textureId;
		return new Rect(texture % 16 * TextureUtil.tile, texture / 16 % 16 * TextureUtil.tile, TextureUtil.tile, TextureUtil.tile);
	}

	/// <summary>
	/// The part of the overlay atlas that shows the block's data.
	/// </summary>
	public static Rect GetUvForDynamicPortion(BlockValue _blockValue)
	{
		return new Rect((_blockValue.meta & 15) * TextureUtil.tile, 0f, TextureUtil.tile, TextureUtil.tile);
	}
}
