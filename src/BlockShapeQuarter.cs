/*
 * Defines a block half a unit tall and half a unit deep across the full width, handing codes 0 to
 * 7 to the inherited half-block rotation and adding codes 8 to 11 that tip it 90 degrees about the
 * forward axis.
 */
using UnityEngine;

public class BlockShapeQuarter : BlockShapeHalf
{
    public BlockShapeQuarter() { }

    protected override void createVertices()
    {
        vertices = new Vector3[]{
            new Vector3( 0f, 0f, 0f),
            new Vector3( 0f, 0.5f, 0f),
            new Vector3( 1f, 0.5f, 0f),
            new Vector3( 1f,  0f, 0f),
            new Vector3( 0f, 0f , 0.5f),
            new Vector3( 0f, 0.5f , 0.5f),
            new Vector3( 1f, 0.5f , 0.5f),
            new Vector3( 1f,  0f , 0.5f)
        };
    }

    public override Quaternion GetRotation(BlockValue _blockValue)
    {
        Quaternion rot = Quaternion.identity;
        switch (_blockValue.rotation)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
                return base.GetRotation(_blockValue);
            // Each of 8 to 11 tips the shape 90 degrees about forward first and then turns it 0,
            // 90, 180 or 270 degrees about up.
            case 8:
                rot = Quaternion.AngleAxis(90, Vector3.forward);
                break;
            case 9:
                rot = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(90, Vector3.forward);
                break;
            case 10:
                rot = Quaternion.AngleAxis(180, Vector3.up) * Quaternion.AngleAxis(90, Vector3.forward);
                break;
            case 11:
                rot = Quaternion.AngleAxis(270, Vector3.up) * Quaternion.AngleAxis(90, Vector3.forward);
                break;
            // Codes above 11 fall through to identity.
            default:
                break;
        }
        return rot;
    }

    public override byte Rotate(bool _bLeft, int _rotation)
    {
        // Cycles 0 to 11 with wrap-around at both ends.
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
}
