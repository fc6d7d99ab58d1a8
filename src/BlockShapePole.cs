/*
 * Models a thin post a quarter unit square and a full unit tall, anchored at the cell's origin
 * corner, with 13 rotation codes 0 to 12, where 12 places it centrally. JumpFaces names the faces
 * the post sits against, GetStepHeight says when crossing a face yields a full step, and
 * StepMoveOffsetFromCenter picks where beside the post a mover is placed, taking its y value from
 * GetStepHeight. These three share one face table per code, so changing the sides for a code means
 * changing all of them together.
 */
using UnityEngine;

public class BlockShapePole : BlockShapeEighth
{
    public BlockShapePole() { }

    protected override void createVertices()
    {
        vertices = new Vector3[]{
            new Vector3( 0f, 0f, 0f),
            new Vector3( 0f, 1f, 0f),
            new Vector3( 0.25f, 1f, 0f),
            new Vector3( 0.25f,  0f, 0f),
            new Vector3( 0f, 0f , 0.25f),
            new Vector3( 0f, 1f , 0.25f),
            new Vector3( 0.25f, 1f , 0.25f),
            new Vector3( 0.25f,  0f , 0.25f)
        };
    }

    /// <summary>
    /// Code 12 shifts the post by 0.375 on x and z: with the post 0.25 wide, 0.375 plus 0.125 puts
    /// its centre at 0.5, the middle of the cell.
    /// </summary>
    public override Vector3 GetRotationOffset(BlockValue _blockValue)
    {
        if (_blockValue.rotation == 12)
        {
            return new Vector3(0.375f, 0f, 0.375f);
        }
        return Vector3.zero;
    }

    public override byte Rotate(bool _bLeft, int _rotation)
    {
        // Cycles through 13 codes, 0 to 12, wrapping at both ends.
        _rotation += _bLeft ? -1 : 1;
        if (_rotation > 12)
        {
            _rotation = 0;
        }
        if (_rotation < 0)
        {
            _rotation = 12;
        }
        return (byte)_rotation;
    }

    public override Vector3 GetPreviewPosition()
    {
        // Fixed preview offset, independent of the rotation code.
        return new Vector3(0.40f, 0f, 0.1f);
    }

    public override float GetStepHeight(BlockValue blockDef, BlockFace crossingFace)
    {
        // Only block types flagged isMultiBlock get any step height; every other type gets 0.
        if (Block.list[blockDef.type].isMultiBlock)
        {
            // A centred post gives a full step from every face.
            if (blockDef.rotation == 12)
            {
                return 1f;
            }
            switch (blockDef.rotation)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    break;
                // For codes 4 to 7 one crossing face gives a full step; for example code 4 returns
                // 1 only when crossing West and 0 for every other face.
                case 4:
                    if (crossingFace == BlockFace.West)
                    {
                        return 1f;
                    }
                    break;
                case 5:
                    if (crossingFace == BlockFace.North)
                    {
                        return 1f;
                    }
                    break;
                case 6:
                    if (crossingFace == BlockFace.East)
                    {
                        return 1f;
                    }
                    break;
                case 7:
                    if (crossingFace == BlockFace.South)
                    {
                        return 1f;
                    }
                    break;
            }
        }
        return 0f;
    }

    public override BlockFaceFlag JumpFaces(BlockValue blockDef, float stepHeight)
    {
        // Codes 0 to 3 cover two adjacent faces and codes 4 to 7 one face; 8 to 12 and anything
        // higher give None.
        switch (blockDef.rotation)
        {
            case 0:
                return BlockFaceFlag.West | BlockFaceFlag.South;
            case 1:
                return BlockFaceFlag.North | BlockFaceFlag.West;
            case 2:
                return BlockFaceFlag.North | BlockFaceFlag.East;
            case 3:
                return BlockFaceFlag.South | BlockFaceFlag.East;
            case 4:
                return BlockFaceFlag.West;
            case 5:
                return BlockFaceFlag.North;
            case 6:
                return BlockFaceFlag.East;
            case 7:
                return BlockFaceFlag.South;
        }
        return BlockFaceFlag.None;
    }

    public override Vector3 StepMoveOffsetFromCenter(BlockValue blockDef, BlockFace stepFace, BlockFace orientFace, float stepHeight)
    {
        // No step face, or codes 8 to 12, give no offset at all.
        if (stepFace == BlockFace.None || (blockDef.rotation >= 8 && blockDef.rotation <= 12))
        {
            return Vector3.zero;
        }
        // The step height for the step face, so it is 0 for types that are not multi-block and the
        // offset then moves only horizontally.
        float height = GetStepHeight(blockDef, stepFace);
        switch (blockDef.rotation)
        {
            case 0:
                if (orientFace == BlockFace.South)
                {
                    return new Vector3(0.15f, height, -0.5f);
                }
                if (orientFace == BlockFace.West)
                {
                    return new Vector3(-0.5f, height, 0.15f);
                }
                break;
            case 1:
                if (orientFace == BlockFace.North)
                {
                    return new Vector3(0.15f, height, 0.5f);
                }
                if (orientFace == BlockFace.West)
                {
                    return new Vector3(-0.5f, height, 0.15f);
                }
                break;
            case 2:
                if (orientFace == BlockFace.North)
                {
                    return new Vector3(-0.15f, height, 0.5f);
                }
                if (orientFace == BlockFace.East)
                {
                    return new Vector3(0.5f, height, -0.15f);
                }
                break;
            case 3:
                if (orientFace == BlockFace.South)
                {
                    return new Vector3(-0.15f, height, -0.5f);
                }
                if (orientFace == BlockFace.East)
                {
                    return new Vector3(0.5f, height, 0.15f);
                }
                break;
            case 4:
                if (orientFace == BlockFace.West)
                {
                    return new Vector3(-0.5f, height, 0f);
                }
                break;
            case 5:
                if (orientFace == BlockFace.North)
                {
                    return new Vector3(0f, height, 0.5f);
                }
                break;
            case 6:
                if (orientFace == BlockFace.East)
                {
                    return new Vector3(0.5f, height, 0f);
                }
                break;
            case 7:
                if (orientFace == BlockFace.South)
                {
                    return new Vector3(0f, height, -0.5f);
                }
                break;
        }
        // Second pass, reached only when the first found no match and the mover faces directly
        // away from the step face: return a point on the sides the post does not cover, for
        // example code 0 facing North gives (0.15, height, 0.5).
        if (orientFace == BlockFaceFlags.OppositeFace(stepFace))
        {
            switch (blockDef.rotation)
            {
                case 0:
                    if (orientFace == BlockFace.North)
                    {
                        return new Vector3(0.15f, height, 0.5f);
                    }
                    if (orientFace == BlockFace.East)
                    {
                        return new Vector3(0.5f, height, 0.15f);
                    }
                    break;
                case 1:
                    if (orientFace == BlockFace.South)
                    {
                        return new Vector3(0.15f, height, -0.5f);
                    }
                    if (orientFace == BlockFace.East)
                    {
                        return new Vector3(0.5f, height, 0.15f);
                    }
                    break;
                case 2:
                    if (orientFace == BlockFace.South)
                    {
                        return new Vector3(-0.15f, height, -0.5f);
                    }
                    if (orientFace == BlockFace.West)
                    {
                        return new Vector3(-0.5f, height, -0.15f);
                    }
                    break;
                case 3:
                    if (orientFace == BlockFace.North)
                    {
                        return new Vector3(-0.15f, height, 0.5f);
                    }
                    if (orientFace == BlockFace.West)
                    {
                        return new Vector3(-0.5f, height, 0.15f);
                    }
                    break;
                case 4:
                    if (orientFace == BlockFace.East)
                    {
                        return new Vector3(0.5f, height, 0f);
                    }
                    break;
                case 5:
                    if (orientFace == BlockFace.South)
                    {
                        return new Vector3(0f, height, -0.5f);
                    }
                    break;
                case 6:
                    if (orientFace == BlockFace.West)
                    {
                        return new Vector3(-0.5f, height, 0f);
                    }
                    break;
                case 7:
                    if (orientFace == BlockFace.North)
                    {
                        return new Vector3(0f, height, 0.5f);
                    }
                    break;
            }
        }
        // Any other combination of code and faces gives a zero offset.
        return Vector3.zero;
    }
}
