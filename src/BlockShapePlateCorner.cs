/*
 * Builds a corner piece out of two plate shapes, one as constructed and one turned 90 degrees
 * about the forward axis, and forwards initialisation, rendering and bounds to both instead of
 * having geometry of its own. Rotation codes cycle through 0 to 7, and codes 4 to 7 report two
 * adjacent faces for jumping.
 */
using UnityEngine;

public class BlockShapePlateCorner : BlockShapeRotatedAbstract
{
    static protected Quaternion rot90Up = Quaternion.AngleAxis(90, Vector3.forward);

    BlockShapePlate[] corners;

    public BlockShapePlateCorner()
    {
        // Only the first plate is nudged by 0.001 on every axis, and only the second takes rot90Up
        // as its default rotation.
        corners = new BlockShapePlate[] { new BlockShapePlate(), new BlockShapePlate() };
        boundsArr = new Bounds[2];
        corners[0].vecOffset += new Vector3(0.001f, 0.001f, 0.001f);
        corners[1].rotDefault = rot90Up;

        snapToGrid = false;
        allowJump = false;
        elevationLevel = 0;
    }

    public override void Init(Block _block)
    {
        // Each sub-plate needs the same Init as this shape, since render and bounds calls go
        // straight to them.
        base.Init(_block);
        foreach (BlockShape shape in corners)
        {
            shape.Init(_block);
        }
    }

    protected override void createVertices()
    {
    }

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, ChunkMesh[] _meshes)
    {
        corners[0].renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
        corners[1].renderFull(_blockValue, _drawPos, _vertices, _lightingAround, _meshes);
    }

    public override Bounds[] GetBounds(BlockValue _blockValue)
    {
        // Takes the first box from each plate; boundsArr is one shared two-slot array, so a later
        // call overwrites what an earlier caller was given.
        boundsArr[0] = corners[0].GetBounds(_blockValue)[0];
        boundsArr[1] = corners[1].GetBounds(_blockValue)[0];
        return boundsArr;
    }

    public override byte Rotate(bool _bLeft, int _rotation)
    {
        _rotation += _bLeft ? -1 : 1;
        if (_rotation > 7)
        {
            _rotation = 0;
        }
        if (_rotation < 0)
        {
            _rotation = 7;
        }
        return (byte)_rotation;
    }

    public override Quaternion GetPreviewRotation()
    {
        return Quaternion.AngleAxis(180, Vector3.up);
    }

    public override bool IsMovementBlocked(BlockValue _blockValueblockDef, BlockFace crossingFace)
    {
        // Blocks every crossing face, whatever the rotation.
        return true;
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
            default:
                break;
            case 4:
                return BlockFaceFlag.South | BlockFaceFlag.East;
            case 5:
                return BlockFaceFlag.West | BlockFaceFlag.South;
            case 6:
                return BlockFaceFlag.North | BlockFaceFlag.West;
            case 7:
                return BlockFaceFlag.North | BlockFaceFlag.East;
        }
        return BlockFaceFlag.None;
    }
}
