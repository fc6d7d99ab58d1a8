/*
 * Carries an EntityCreationData block, whose own read and write methods define the wire format. On
 * arrival it builds an entity from that block through EntityFactory and spawns it into the world.
 */
using System.IO;

public class NetPackage_EntitySpawn : Package
{
	public override PackageType GetPackageType()
	{
		return PackageType.EntitySpawn;
	}

	public override void Read(BinaryReader _reader)
	{
		// A fresh instance is made on every read, so the packet does not reuse creation data from
		// an earlier read.
		creationData = new EntityCreationData();
		creationData.read(_reader);
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		creationData.write(_writer);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		EntityView entity = EntityFactory.CreateEntity(creationData);
		_world.SpawnEntityInWorld(entity, true);
	}

	public override int GetEstimatedPackageSize()
	{
		return 20;
	}

	public NetPackage_EntitySpawn()
	{
	}

	public NetPackage_EntitySpawn(EntityCreationData _es)
	{
		creationData = _es;
	}

	public EntityCreationData creationData;
}
