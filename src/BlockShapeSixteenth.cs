/*
 * Defines a cube a quarter unit on each side at the cell's origin corner, with codes 12 and 13
 * shifting it.
 */
using UnityEngine;

public class BlockShapeSixteenth : BlockShapeEighth
{
    public BlockShapeSixteenth()
    {
        elevationLevel = 255;
    }

    protected override void createVertices()
    {
        vertices = new Vector3[]{
            new Vector3( 0f, 0f, 0f),
            new Vector3( 0f, 0.25f, 0f),
            new Vector3( 0.25f, 0.25f, 0f),
            new Vector3( 0.25f,  0f, 0f),
            new Vector3( 0f, 0f , 0.25f),
            new Vector3( 0f, 0.25f , 0.25f),
            new Vector3( 0.25f, 0.25f , 0.25f),
            new Vector3( 0.25f,  0f , 0.25f)
        };
    }

    public override Vector3 GetRotationOffset(BlockValue _blockValue)
    {
        // Code 12 moves it 0.125 along x and z; code 13 does the same and also lifts it by 0.25,
        // its own height.
        if (_blockValue.rotation == 12)
        {
            return new Vector3(0.125f, 0f, 0.125f);
        }
        if (_blockValue.rotation == 13)
        {
            return new Vector3(0.125f, 0.25f, 0.125f);
        }
        return Vector3.zero;
    }

    public override Vector3 GetPreviewPosition()
    {
        return new Vector3(0.4f, 0.2f, 0.5f);
    }
}
