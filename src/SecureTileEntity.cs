using System.Collections.Generic;
using System.IO;

/// <summary>
/// An owned tile entity that only its owner and the users it allows may use.
/// </summary>
public class SecureTileEntity : OwnedTileEntity
{
	protected List<string> allowedUsers = new List<string>();

	public SecureTileEntity(Chunk _chunk) : base(_chunk)
	{
	}

	public bool IsUserAllowed(string _playerId)
	{
		return _playerId == this.owner || this.allowedUsers.Contains(_playerId);
	}

	public override void read(BinaryReader _br)
	{
		base.read(_br);
		this.allowedUsers.Clear();
		int count = _br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			this.allowedUsers.Add(_br.ReadString());
		}
	}

	public override void write(BinaryWriter _bw)
	{
		base.write(_bw);
		_bw.Write(this.allowedUsers.Count);
		foreach (string user in this.allowedUsers)
		{
			_bw.Write(user);
		}
	}
}
