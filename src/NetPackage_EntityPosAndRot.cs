/*
 * Carries an entity's absolute position, rotation and ground flag as full floats, and applies them
 * to the matching entity in the receiving world. The constructor that takes an entity captures its
 * current state for sending. The parameterless constructor leaves the fields for Read to fill.
 */
using System.IO;
using UnityEngine;

public class NetPackage_EntityPosAndRot : Package
{
	public override PackageType GetPackageType()
	{
		return PackageType.EntityPosAndRot;
	}

	/// <summary>
	/// Reads the fields in the same order that Write emits them after base.Write: id, three
	/// position floats, three rotation floats, then the ground flag.
	/// </summary>
	public override void Read(BinaryReader _reader)
	{
		this.entityId = _reader.ReadInt32();
		this.pos = new Vector3(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());
		this.rot = new Vector3(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());
		this.onGround = _reader.ReadBoolean();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this.entityId);
		_writer.Write(this.pos.x);
		_writer.Write(this.pos.y);
		_writer.Write(this.pos.z);
		_writer.Write(this.rot.x);
		_writer.Write(this.rot.y);
		_writer.Write(this.rot.z);
		_writer.Write(this.onGround);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		EntityView entity = _world.GetEntity(this.entityId);
		if (entity != null)
		{
			// Seeding netPos with the absolute position gives relative packages a base to add
			// their deltas to.
			entity.netPos = VectorUtil.ToNetPos(this.pos);
			// Eases the entity toward the new pose over 3 steps instead of placing it there at
			// once.
			entity.SetPosAndRotOverSteps(this.pos, this.rot, 3);
			entity.onGround = this.onGround;
		}
	}

	public override int GetEstimatedPackageSize()
	{
		return 25;
	}

	public NetPackage_EntityPosAndRot()
	{
	}

	public NetPackage_EntityPosAndRot(EntityView _entity)
	{
		this.entityId = _entity.entityId;
		this.pos = _entity.position;
		this.rot = _entity.rotation;
		this.onGround = _entity.onGround;
	}

	protected int entityId;

	protected Vector3 pos;

	protected Vector3 rot;

	protected bool onGround;
}
