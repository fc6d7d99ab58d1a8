/*
 * Describes a flat slab one eighth of a unit thick spanning the whole cell, which lies flat,
 * stands upright or is flipped according to rotation codes 0 to 11. GetRotation maps each code to
 * a quaternion, Rotate steps through the 12 codes, and IsMovementBlocked reuses the JumpFaces
 * table, so a standing slab blocks crossing through exactly one face of its cell.
 */
using UnityEngine;

public class BlockShapePlate : BlockShapeEighth
{
    public BlockShapePlate()
    {
        widthOfPlate = 1f;
    }
    protected override void createVertices()
    {
        vertices = new Vector3[]{
            new Vector3( 0f, 0f, 0f),
            new Vector3( 0f, 0.125f, 0f),
            new Vector3( 1f, 0.125f, 0f),
            new Vector3( 1f,  0f, 0f),
            new Vector3( 0f, 0f , 1f),
            new Vector3( 0f, 0.125f , 1f),
            new Vector3( 1f, 0.125f , 1f),
            new Vector3( 1f,  0f , 1f)
        };
    }

    public override Quaternion GetRotation(BlockValue _blockValue)
    {
        Quaternion rot = Quaternion.identity;
        switch (_blockValue.rotation)
        {
            case 0:
                break;
            case 1:
                rot = Quaternion.AngleAxis(90, Vector3.up);
                break;
            case 2:
                rot = Quaternion.AngleAxis(180, Vector3.up);
                break;
            case 3:
                rot = Quaternion.AngleAxis(270, Vector3.up);
                break;

            // Codes 4 to 7 tip the slab 90 degrees about the right axis so it stands up, then turn
            // it about up; in each product the right-hand rotation is applied first.
            case 4:
                rot = Quaternion.AngleAxis(90, Vector3.right);
                break;
            case 5:
                rot = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right);
                break;
            case 6:
                rot = Quaternion.AngleAxis(180, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right);
                break;
            case 7:
                rot = Quaternion.AngleAxis(270, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right);
                break;

            // All four codes 8 to 11 give the same 180 degree turn about forward, so they do not
            // differ in orientation here.
            case 8:
            case 9:
            case 10:
            case 11:
                rot = Quaternion.AngleAxis(180, Vector3.forward);
                break;

        }
        return rot;
    }

    public override byte Rotate(bool _bLeft, int _rotation)
    {
        // Wraps both ways: 11 plus one gives 0, and 0 minus one gives 11.
        _rotation += _bLeft ? -1 : 1;
        if (_rotation > 11)
        {
            _rotation = 0;
        }
        if (_rotation < 0)
        {
            _rotation = 11;
        }
        return (byte)_rotation;
    }

    public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
    {
        BlockFaceFlag blockFaceFlag = BlockFaceFlags.FromBlockFace(crossingFace);
        // JumpFaces here ignores the step height, so 0 is passed; only codes 4 to 7 return a face,
        // so lying and flipped slabs block nothing.
        BlockFaceFlag facesBlocked = JumpFaces(_blockValue, 0f);
        return (facesBlocked & blockFaceFlag) != BlockFaceFlag.None;
    }

    public override BlockFaceFlag JumpFaces(BlockValue blockDef, float stepHeight)
    {
        switch (blockDef.rotation)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 8:
            case 9:
            case 10:
            case 11:
                break;
            case 4:
                return BlockFaceFlag.South;
            case 5:
                return BlockFaceFlag.West;
            case 6:
                return BlockFaceFlag.North;
            case 7:
                return BlockFaceFlag.East;
        }
        return BlockFaceFlag.None;
    }
}
