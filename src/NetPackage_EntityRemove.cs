/*
 * Tells receivers to remove an entity by id. The removal reason travels as one byte and is cast
 * back to EnumRemoveEntityReason on arrival.
 */
using System.IO;

public class NetPackage_EntityRemove : Package
{
	public override PackageType GetPackageType()
	{
		return PackageType.EntityRemove;
	}

	public override void Read(BinaryReader _reader)
	{
		entityId = _reader.ReadInt32();
		reason = _reader.ReadByte();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(entityId);
		_writer.Write(reason);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world != null)
		{
			_world.RemoveEntity(entityId, (EnumRemoveEntityReason) reason);
		}
	}

	public override int GetEstimatedPackageSize()
	{
		return 4;
	}

	public NetPackage_EntityRemove()
	{
	}

	public NetPackage_EntityRemove(int _entityId, EnumRemoveEntityReason _reason)
	{
		entityId = _entityId;
		// Reason values must fit in a byte, because the cast keeps only the low 8 bits.
		reason = (byte) _reason;
	}

	private int entityId;

	private byte reason;
}
