/*
 * Draws and collides a wedge-shaped slope block whose rotation codes 0 to 3 choose which side is
 * the full-height face. When drawn face by face, isRenderFace keeps the bottom, drops the top and
 * keeps three sides, renderFace draws the tall side as a quad and the other two as triangles, and
 * renderDecorations adds the sloped surface; renderFull instead builds one fixed wedge from six
 * points. For collision GetBounds approximates the slope with two boxes of heights 0.3 and 0.7,
 * and GetStepHeight reports 0.3 for one crossing face per code and 1 otherwise.
 */
using UnityEngine;

public class BlockShapeSloped : BlockShapeCube
{
    /// <summary>
    /// Scales the y extent of the collision boxes and of the wedge built in renderFull; set to 1
    /// here.
    /// </summary>
    protected float height;
    /// <summary>
    /// Offset added to upper vertices in renderFace and renderDecorations; it is zero as set in the
    /// constructor, so those additions leave positions unchanged unless it is given another value.
    /// </summary>
    protected Vector3 addHeight;

    public BlockShapeSloped()
    {
        boundsArr = new Bounds[2];
        height = 1f;
        addHeight = new Vector3(0f, 0f, 0f);
        snapToGrid = false;
        allowJump = false;
        isSloped = true;
    }

    // Used to decide if a face of the block is rendered
    public override bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue)
    {
        // The bottom is always drawn and the top never; the sloped surface comes from
        // renderDecorations instead.
        if (_face == BlockFace.Bottom)
        {
            return true;
        }
        else if (_face == BlockFace.Top)
        {
            return false;
        }

        // Each rotation leaves out one side, for example code 0 keeps West, North and South and
        // drops East; codes outside 0 to 3 draw no sides.
        switch (_blockValue.rotation)
        {
            case 0:
                return _face == BlockFace.West || _face == BlockFace.North || _face == BlockFace.South;
            case 1:
                return _face == BlockFace.North || _face == BlockFace.East || _face == BlockFace.West;
            case 2:
                return _face == BlockFace.East || _face == BlockFace.North || _face == BlockFace.South;
            case 3:
                return _face == BlockFace.South || _face == BlockFace.East || _face == BlockFace.West;
            default:
                return false;
        }
    }

    public override void renderFace(BlockValue _blockValue, Vector3 _drawPos, BlockFace _face, Vector3[] _vertices, Color[] _colors, ChunkMesh[] _meshes, bool _bWaterLevelReached)
    {

        // Draw the Bottom using the default method
        if (_face == BlockFace.Bottom)
        {
            base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
            return;
        }

        // Both UV rectangles are fetched once here and used by the triangle sides.
        Rect uv = block.GetUvForFace(meshIndex, _face, _vertices, _blockValue);
        Rect uv2 = TextureUtil.GetUvForDynamicPortion(_blockValue);

        // In each rotation the first face tested is the full-height side and goes through the base
        // quad path; the other two are triangles built from vertices 0 and 1 plus one raised
        // corner.
        switch (_blockValue.rotation)
        {
            case 0:
                if (_face == BlockFace.West)
                {
                    // Raising entries 2 and 3 changes the caller's vertex array in place before
                    // the base method reads it.
                    _vertices[2] += addHeight;
                    _vertices[3] += addHeight;
                    base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
                }
                else if (_face == BlockFace.North)
                {
                    _meshes[meshIndex].AddSingleTriangle(
                        _vertices[1], _colors[1],
                        _vertices[2] + addHeight, _colors[2],
                        _vertices[0], _colors[0],
                        uv, uv2
                    );
                }
                else if (_face == BlockFace.South)
                {
                    _meshes[meshIndex].AddSingleTriangle(
                        _vertices[1], _colors[1],
                        _vertices[3] + addHeight, _colors[3],
                        _vertices[0], _colors[0],
                        uv, uv2
                    );
                }
                break;
            case 1:
                if (_face == BlockFace.North)
                {
                    _vertices[2] += addHeight;
                    _vertices[3] += addHeight;
                    base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
                }
                else if (_face == BlockFace.East)
                {
                    _meshes[meshIndex].AddSingleTriangle(
                        _vertices[0], _colors[0],
                        _vertices[1], _colors[1],
                        _vertices[2] + addHeight, _colors[2],
                        uv, uv2
                    );
                }
                else if (_face == BlockFace.West)
                {
                    _meshes[meshIndex].AddSingleTriangle(
                        _vertices[3] + addHeight, _colors[3],
                        _vertices[0], _colors[0],
                        _vertices[1], _colors[1],
                        uv, uv2
                    );
                }
                break;
            case 2:
                if (_face == BlockFace.East)
                {
                    _vertices[2] += addHeight;
                    _vertices[3] += addHeight;
                    base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
                }
                else if (_face == BlockFace.North)
                {
                    _meshes[meshIndex].AddSingleTriangle(
                        _vertices[1], _colors[1],
                        _vertices[3] + addHeight, _colors[3],
                        _vertices[0], _colors[0],
                        uv, uv2
                    );
                }
                else if (_face == BlockFace.South)
                {
                    _meshes[meshIndex].AddSingleTriangle(
                        _vertices[1], _colors[1],
                        _vertices[2] + addHeight, _colors[2],
                        _vertices[0], _colors[0],
                        uv, uv2
                    );
                }
                break;
            case 3:
                if (_face == BlockFace.South)
                {
                    _vertices[2] += addHeight;
                    _vertices[3] += addHeight;
                    base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
                }
                else if (_face == BlockFace.East)
                {
                    _meshes[meshIndex].AddSingleTriangle(
                        _vertices[3] + addHeight, _colors[3],
                        _vertices[0], _colors[0],
                        _vertices[1], _colors[1],
                        uv, uv2
                    );
                }
                else if (_face == BlockFace.West)
                {
                    _meshes[meshIndex].AddSingleTriangle(
                        _vertices[0], _colors[0],
                        _vertices[1], _colors[1],
                        _vertices[2] + addHeight, _colors[2],
                        uv, uv2
                    );
                }
                break;
        }
    }

    // Used to decide if any additional handling for Faces is needed, i.e. sloped surfaces, etc.
    public override bool IsRenderDecoration()
    {
        return true;
    }

    // Used handle rendering of any additional faces, including sloped surfaces, etc.
    public override void renderDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, ChunkMesh[] _meshes)
    {
        // Draws the sloped quad from four corners of the cube vertex array, two of them raised by
        // addHeight, lit by lightTop with the rotation code as its first argument; codes outside 0
        // to 3 add nothing.
        switch (_blockValue.rotation)
        {
            case 0:
                _meshes[meshIndex].AddFace(_vertices[7], _vertices[5] + addHeight, _vertices[1] + addHeight, _vertices[3], _blockValue, BlockFace.West, lightTop(_blockValue.rotation, _lightingAround), meshIndex);
                break;
            case 1:
                _meshes[meshIndex].AddFace(_vertices[0], _vertices[3], _vertices[6] + addHeight, _vertices[5] + addHeight, _blockValue, BlockFace.North, lightTop(_blockValue.rotation, _lightingAround), meshIndex);
                break;
            case 2:
                _meshes[meshIndex].AddFace(_vertices[2] + addHeight, _vertices[6], _vertices[4], _vertices[0], _blockValue, BlockFace.West, lightTop(_blockValue.rotation, _lightingAround), meshIndex);
                break;
            case 3:
                _meshes[meshIndex].AddFace(_vertices[7], _vertices[4], _vertices[1] + addHeight, _vertices[2] + addHeight, _blockValue, BlockFace.North, lightTop(_blockValue.rotation, _lightingAround), meshIndex);
                break;
        }
    }

    // Used to define a bitfield of which faces will be shown if any hijacking is being done of the default drawing method.	
    public override int getFacesDrawnFullBitfield(BlockValue _blockValue)
    {
        // Each nonzero result is 2 plus one other single bit (16, 4, 32 or 8); codes outside 0 to
        // 3 return 0.
        switch (_blockValue.rotation)
        {
            case 0:
                return 18;
            case 1:
                return 6;
            case 2:
                return 34;
            case 3:
                return 10;
            default:
                return 0;
        }
    }

    public override Bounds[] GetBounds(BlockValue _blockValue)
    {
        // Two boxes approximate the slope as a two-step stair, one 0.3 times height tall and one
        // 0.7 times height tall.
        boundsArr[0] = BoundsUtil.GetCube(0f, 0f, 0f, 1f, 0.3f * height, 1f);
        boundsArr[1] = BoundsUtil.GetCube(0f, 0f, 0f, 1f, 0.7f * height, 1f);
        // Each rotation trims both boxes from the same side, the low box by 0.3 and the tall box
        // by 0.7; with height 1 and code 0, box 0 keeps x from 0 to 0.7 and box 1 keeps x from 0
        // to 0.3, so the taller part sits at the low-x side. Codes outside 0 to 3 leave both boxes
        // untrimmed.
        switch (_blockValue.rotation)
        {
            case 0:
                boundsArr[0].max -= new Vector3(0.3f, 0f, 0f);// x
                boundsArr[1].max -= new Vector3(0.7f, 0f, 0f);// x
                break;
            case 3:
                boundsArr[0].max -= new Vector3(0f, 0f, 0.3f);// z
                boundsArr[1].max -= new Vector3(0f, 0f, 0.7f);// z
                break;
            case 2:
                boundsArr[0].min += new Vector3(0.3f, 0f, 0f);// x
                boundsArr[1].min += new Vector3(0.7f, 0f, 0f);// x
                break;
            case 1:
                boundsArr[0].min += new Vector3(0f, 0f, 0.3f);// z
                boundsArr[1].min += new Vector3(0f, 0f, 0.7f);// z
                break;
        }
        // The same boundsArr is returned on every call, so its contents change on the next call.
        return boundsArr;
    }

    /// <summary>
    /// Scratch buffer for renderFull's six wedge points, kept on the instance and overwritten on
    /// every call.
    /// </summary>
    private Vector3[] nwpVector = new Vector3[6];

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, ChunkMesh[] _meshes)
    {
        // Points 0, 2, 3 and 5 are the base corners at drawPos; 1 and 4 form the top edge along
        // the x = drawPos.x side, raised by height.
        nwpVector[0] = new Vector3(_drawPos.x, _drawPos.y, _drawPos.z);
        nwpVector[1] = new Vector3(_drawPos.x, _drawPos.y + height, _drawPos.z);
        nwpVector[2] = new Vector3(_drawPos.x + 1f, _drawPos.y, _drawPos.z);
        nwpVector[3] = new Vector3(_drawPos.x, _drawPos.y, _drawPos.z + 1f);
        nwpVector[4] = new Vector3(_drawPos.x, _drawPos.y + height, _drawPos.z + 1f);
        nwpVector[5] = new Vector3(_drawPos.x + 1f, _drawPos.y, _drawPos.z + 1f);

        // The light index is fixed at 0, and none of the six points depends on the rotation code.
        byte lightIndex = 0;

        ChunkMesh meshDescription = _meshes[meshIndex];
        Rect uv = TextureUtil.GetUvForDynamicPortion(_blockValue);

        Color color = lightSouth(lightIndex, _lightingAround).ToColor();
        // The south and north ends are triangles passed as three points to AddRect; the top face
        // then runs from the raised edge down to the far base edge at x + 1.
        meshDescription.AddRect(nwpVector[1], color, nwpVector[0], color, nwpVector[2], color, TextureUtil.GetUvForFace(meshIndex, _blockValue, BlockFace.South), uv, false);
        Color color2 = lightNorth(lightIndex, _lightingAround).ToColor();
        meshDescription.AddRect(nwpVector[5], color2, nwpVector[3], color2, nwpVector[4], color2, TextureUtil.GetUvForFace(meshIndex, _blockValue, BlockFace.North), uv, true);
        meshDescription.AddFace(nwpVector[1], nwpVector[2], nwpVector[5], nwpVector[4], _blockValue, BlockFace.Top, lightTop(lightIndex, _lightingAround), meshIndex);
        meshDescription.AddFace(nwpVector[2], nwpVector[0], nwpVector[3], nwpVector[5], _blockValue, BlockFace.Bottom, lightBottom(lightIndex, _lightingAround), meshIndex);
        meshDescription.AddFace(nwpVector[0], nwpVector[1], nwpVector[4], nwpVector[3], _blockValue, BlockFace.West, lightWest(lightIndex, _lightingAround), meshIndex);
    }

    public override byte Rotate(bool _bLeft, int _rotation)
    {
        // Cycles 0 to 3 with wrap-around at both ends.
        _rotation += _bLeft ? -1 : 1;
        if (_rotation > 3)
        {
            _rotation = 0;
        }
        if (_rotation < 0)
        {
            _rotation = 3;
        }
        return (byte)_rotation;
    }

    public override BlockValue RotateY(bool _bLeft, BlockValue _blockValue)
    {
        // Only codes 0 to 3 are turned; any other code is returned unchanged. For example 0 turned
        // left becomes 3, and 3 turned right becomes 0.
        byte rotation = _blockValue.rotation;
        if (rotation <= 3)
        {
            if (_bLeft)
            {
                rotation = (byte)(rotation > 0 ? rotation - 1 : 3);
            }
            else
            {
                rotation = (byte)(rotation < 3 ? rotation + 1 : 0);
            }
        }
        _blockValue.rotation = rotation;
        return _blockValue;
    }

    public static float GetStepHeightOnSlope(BlockValue _blockValue, BlockFace crossingFace, float _stepHeightSmall, float _stepHeightBig)
    {
        // Codes 0 to 3 give the small value for exactly one crossing face (South, West, North and
        // East in turn) and the big value for the rest; any other code gives 1 whatever the
        // arguments.
        float result = 1f;
        switch (_blockValue.rotation)
        {
            case 3:
                result = (crossingFace == BlockFace.East) ? _stepHeightSmall : _stepHeightBig;
                break;
            case 2:
                result = (crossingFace == BlockFace.North) ? _stepHeightSmall : _stepHeightBig;
                break;
            case 1:
                result = ((crossingFace == BlockFace.West) ? _stepHeightSmall : _stepHeightBig);
                break;
            case 0:
                result = ((crossingFace == BlockFace.South) ? _stepHeightSmall : _stepHeightBig);
                break;
        }
        return result;
    }

    public override float GetStepHeight(BlockValue _blockValue, BlockFace crossingFace)
    {
        // 0.3 is the small step, the same factor as the lower collision box, and 1 the big one;
        // for example code 2 crossed from North gives 0.3, from East 1.
        return GetStepHeightOnSlope(_blockValue, crossingFace, 0.3f, 1f);
    }
}
