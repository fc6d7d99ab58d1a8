/*
 * Carries an entity id and a SimpleRPCType, and Process forwards them to the callbacks' SimpleRPC
 * along with true and the world's IsRemote result.
 */
using System.IO;

public class NetPackage_SimpleRPC : Package
{
	public int entityId;
	public SimpleRPCType type;

	public NetPackage_SimpleRPC()
	{
	}

	public NetPackage_SimpleRPC(int _entityId, SimpleRPCType _type)
	{
		this.entityId = _entityId;
		this.type = _type;
	}

	public override PackageType GetPackageType()
	{
		return PackageType.SimpleRPC;
	}

	public override void Read(BinaryReader _reader)
	{
		this.entityId = _reader.ReadInt32();
		this.type = (SimpleRPCType)_reader.ReadByte();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this.entityId);
		// The type is sent as one byte, so only enum values 0..255 survive the round trip
		// unchanged.
		_writer.Write((byte)this.type);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		_netConnectionCallback.SimpleRPC(this.entityId, this.type, true, _world.IsRemote());
	}

	public override int GetEstimatedPackageSize()
	{
		return 10;
	}
}
