using System.IO;

/// <summary>
/// A tile entity with an owner, kept as the owner's player id.
/// </summary>
public class OwnedTileEntity : TileEntityBase
{
	protected string owner = string.Empty;

	public OwnedTileEntity(Chunk _chunk) : base(_chunk)
	{
	}

	public void SetOwner(string _playerId)
	{
		this.owner = _playerId;
	}

	public override void read(BinaryReader _br)
	{
		base.read(_br);
		this.owner = _br.ReadString();
	}

	public override void write(BinaryWriter _bw)
	{
		base.write(_bw);
		_bw.Write(this.owner);
	}
}
