/*
 * The server builds the list from its clients. Write puts the type byte first, then the count and
 * each entry's fields. The receiving side's Read starts after the type byte, and Process hands the
 * entries to the world.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The server's list of connected clients, with the entity and the name of each one's player.
/// </summary>
public class NetPackage_ClientInfo : Package
{
	public struct Entry
	{
		public int clientId;

		public int entityId;

		public string name;
	}

	public List<NetPackage_ClientInfo.Entry> entries = new List<NetPackage_ClientInfo.Entry>();

	public NetPackage_ClientInfo()
	{
	}

	public NetPackage_ClientInfo(World _world, Dictionary<int, ClientInfo>.ValueCollection _clients, ConnectionManager _cm)
	{
		foreach (ClientInfo client in _clients)
		{
			int entityId = _cm.GetEntityIdForClientId(client.clientId);
			// If the id has no entity, or that entity is not an Entity, the entry gets an empty
			// name.
			Entity entity = _world.GetEntity(entityId) as Entity;
			this.entries.Add(new NetPackage_ClientInfo.Entry { clientId = client.clientId, entityId = entityId, name = (entity != null) ? entity.EntityName : string.Empty });
		}
	}

	public override PackageType GetPackageType()
	{
		return PackageType.ClientInfo;
	}

	/// <summary>
	/// The fields are read in the order Write writes them: the count, then the id, entity id and
	/// name of each entry.
	/// </summary>
	public override void Read(BinaryReader _reader)
	{
		int count = _reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			this.entries.Add(new NetPackage_ClientInfo.Entry { clientId = _reader.ReadInt32(), entityId = _reader.ReadInt32(), name = _reader.ReadString() });
		}
	}

	public override void Write(BinaryWriter _writer)
	{
		// The base writes the type byte, which PackageQueue.receive uses to choose the package
		// before Read runs.
		base.Write(_writer);
		_writer.Write(this.entries.Count);
		foreach (NetPackage_ClientInfo.Entry entry in this.entries)
		{
			_writer.Write(entry.clientId);
			_writer.Write(entry.entityId);
			_writer.Write(entry.name);
		}
	}

	/// <summary>
	/// The client keeps the list in its world.
	/// </summary>
	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world != null)
		{
			// The world gets this very list as its connectedPlayers and replaces what it held
			// before.
			_world.connectedPlayers = this.entries;
		}
	}

	public override int GetEstimatedPackageSize()
	{
		// This is 4 bytes for the count plus 24 bytes for each entry; 3 entries give 76. It is
		// only the initial capacity of the write buffer, which grows when the names are longer.
		return 4 + this.entries.Count * 24;
	}
}
