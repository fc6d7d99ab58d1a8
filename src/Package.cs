using System.IO;

/// <summary>
/// One message between server and client. A written package starts with its type, so the reading
/// side makes the package of that type and lets it read the rest.
/// </summary>
public class Package
{
	/// <summary>
	/// A new package of the type, to read into.
	/// </summary>
	public static Package Create(PackageType _type)
	{
		switch (_type)
		{
		case PackageType.EntitySpawn:
			return new NetPackage_EntitySpawn();
		case PackageType.EntityRemove:
			return new NetPackage_EntityRemove();
		case PackageType.EntityPosAndRot:
			return new NetPackage_EntityPosAndRot();
		case PackageType.EntityRelPosAndRot:
			return new NetPackage_EntityRelPosAndRot();
		case PackageType.EntityRotation:
			return new NetPackage_EntityRotation();
		case PackageType.EntityTeleport:
			return new NetPackage_EntityTeleport();
		case PackageType.RequestToEnterGame:
			return new NetPackage_RequestToEnterGame();
		case PackageType.RequestToSpawnPlayer:
			return new NetPackage_RequestToSpawnPlayer();
		case PackageType.SimpleRPC:
			return new NetPackage_SimpleRPC();
		case PackageType.Chunk:
			return new NetPackage_Chunk();
		case PackageType.PlayerStats:
			return new NetPackage_PlayerStats();
		case PackageType.ClientInfo:
			return new NetPackage_ClientInfo();
		}
		throw new InvalidDataException("Unknown package type " + _type);
	}

	public virtual PackageType GetPackageType()
	{
		throw new System.NotSupportedException(base.GetType().Name + " has no package type");
	}

	/// <summary>
	/// The type was read already; a package reads its own fields.
	/// </summary>
	public virtual void Read(BinaryReader _reader)
	{
	}

	public virtual void Write(BinaryWriter _writer)
	{
		_writer.Write((byte)this.GetPackageType());
	}

	public virtual void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
	}

	public virtual int GetEstimatedPackageSize()
	{
		return 8;
	}
}
