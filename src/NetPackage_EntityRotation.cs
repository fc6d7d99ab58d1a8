/*
 * Carries an entity id and a rotation packed as three 16-bit integers, and on arrival eases the
 * matching entity toward that rotation over 3 steps. The id and rotation fields are protected so
 * the relative position package can extend this layout.
 */
using System.IO;
using UnityEngine;

public class NetPackage_EntityRotation : Package
{
	public override PackageType GetPackageType()
	{
		return PackageType.EntityRotation;
	}

	public override void Read(BinaryReader _reader)
	{
		this.entityId = _reader.ReadInt32();
		this.rot = new Vector3i(_reader.ReadInt16(), _reader.ReadInt16(), _reader.ReadInt16());
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(this.entityId);
		_writer.Write((short)this.rot.x);
		_writer.Write((short)this.rot.y);
		_writer.Write((short)this.rot.z);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		EntityView entity = _world.GetEntity(this.entityId);
		if (entity == null)
		{
			return;
		}
		// Entities that the local player is attached to are left alone.
		if (entity.AttachedEntities != null && _world.GetLocalPlayerId() == entity.AttachedEntities.entityId)
		{
			return;
		}
		// Each component counts 1/256 of a full turn, so 128 becomes 180 degrees and values past
		// 255 give angles past 360.
		Vector3 rot = new Vector3(this.rot.x * 360f / 256f, this.rot.y * 360f / 256f, this.rot.z * 360f / 256f);
		entity.SetRotOverSteps(rot, 3);
	}

	public override int GetEstimatedPackageSize()
	{
		return 12;
	}

	public NetPackage_EntityRotation()
	{
	}

	public NetPackage_EntityRotation(int _entityId, Vector3i _rot)
	{
		this.entityId = _entityId;
		this.rot = _rot;
	}

	protected int entityId;

	protected Vector3i rot;
}
