/*
 * Builds a square pyramid half a unit tall on a full cell base, drawing its own mesh from one apex
 * and four base corners. Rotation codes 0 to 3 leave it upright, 4 to 7 lay it on its side and 8
 * to 11 flip it, but Rotate only ever yields 0 or codes 4 to 7.
 */
using UnityEngine;

public class BlockShapePyramid : BlockShapeRotatedAbstract
{
    public BlockShapePyramid()
    {
        snapToGrid = false;
        allowJump = false;
        elevationLevel = 0;
    }

    protected override void createVertices()
    {
        // Index 1 is the apex at height 0.5 above the cell centre; 0, 2, 3 and 4 are the base
        // corners.
        vertices = new Vector3[]{
            new Vector3( 0f, 0f, 0f),
            new Vector3( 0.5f, 0.5f, 0.5f),
            new Vector3( 1f, 0f, 0f),
            new Vector3( 0f, 0f, 1f),
            new Vector3( 1f, 0f, 1f)
        };
    }

    public override Quaternion GetRotation(BlockValue _blockValue)
    {
        Quaternion rot = Quaternion.identity;
        // Codes 0 to 3 all give identity, so they render alike.
        switch (_blockValue.rotation)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                break;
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
            case 8:
            case 9:
            case 10:
            case 11:
                rot = Quaternion.AngleAxis(180, Vector3.forward);
                break;
            default:
                break;
        }
        return rot;
    }

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, ChunkMesh[] _meshes)
    {
        // Light is sampled once from the middle position and applied to all five faces.
        byte sunlight = _lightingAround[LightingAround.Pos.Middle].sun;
        byte blocklight = _lightingAround[LightingAround.Pos.Middle].block;

        Vector3[] rotVertices = rotateVertices(vertices, _drawPos, _blockValue);

        ChunkMesh meshDescription = _meshes[meshIndex];
        // The four sides are triangles that all end at the apex, rotVertices[1]; the base is a
        // single quad.
        meshDescription.AddTriangle(rotVertices[0], rotVertices[2], rotVertices[1], meshIndex, _blockValue, ChunkMesh.uvLeftTop, BlockFace.South, sunlight, blocklight);
        meshDescription.AddTriangle(rotVertices[2], rotVertices[4], rotVertices[1], meshIndex, _blockValue, ChunkMesh.uvRightBottom, BlockFace.East, sunlight, blocklight);
        meshDescription.AddTriangle(rotVertices[4], rotVertices[3], rotVertices[1], meshIndex, _blockValue, ChunkMesh.uvRightTop, BlockFace.North, sunlight, blocklight);
        meshDescription.AddTriangle(rotVertices[0], rotVertices[1], rotVertices[3], meshIndex, _blockValue, ChunkMesh.uvLeftBottom, BlockFace.West, sunlight, blocklight);
        meshDescription.AddFace(rotVertices[0], rotVertices[3], rotVertices[4], rotVertices[2], _blockValue, ChunkMesh.uvBottom, BlockFace.Bottom, sunlight, blocklight, meshIndex);
    }

    /// <summary>
    /// Any code 0 to 3 jumps to 4 whatever the direction, and any code above 7 jumps to 0; within 4
    /// to 7 it wraps, so 7 turned right gives 4 and 4 turned left gives 7.
    /// </summary>
    public override byte Rotate(bool _bLeft, int _rotation)
    {
        if (_rotation <= 3)
        {
            _rotation = 4;
        }
        else if (_rotation > 7)
        {
            _rotation = 0;
        }
        else
        {
            _rotation += _bLeft ? -1 : 1;
            if (_rotation > 7)
            {
                _rotation = 4;
            }
            if (_rotation < 4)
            {
                _rotation = 7;
            }
        }
        return (byte)_rotation;
    }

    public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
    {
        // Blocks every face in every orientation.
        return true;
    }
}
