/*
 * Tile entity for secure doors: it reports the SecureDoor type and leaves all reading and writing
 * to the secure tile entity base.
 */
using System.IO;

public class SecureDoorTileEntity : SecureTileEntity
{
    public SecureDoorTileEntity(Chunk _chunk)
        : base(_chunk)
    {
    }

    public override void read(BinaryReader _br)
    {
        base.read(_br);
    }

    public override void write(BinaryWriter stream)
    {
        base.write(stream);
    }

    public override TileEntityType GetTileEntityType()
    {
        return TileEntityType.SecureDoor;
    }
}
