/*
 * Sends a position change as a 16-bit integer delta plus an absolute rotation, reusing the
 * rotation package's id and rotation fields and their wire layout. Process adds the delta to the
 * entity's stored netPos and converts the sum to world units, so the result depends on netPos
 * already holding the sender's base.
 */
using System.IO;
using UnityEngine;

public class NetPackage_EntityRelPosAndRot : NetPackage_EntityRotation
{
	public override PackageType GetPackageType()
	{
		return PackageType.EntityRelPosAndRot;
	}

	public override void Read(BinaryReader _reader)
	{
		base.Read(_reader);
		this.deltaPos = new Vector3i(_reader.ReadInt16(), _reader.ReadInt16(), _reader.ReadInt16());
		this.onGround = _reader.ReadBoolean();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		// Each delta component is cast to a short, so values outside -32768..32767 wrap.
		_writer.Write((short)this.deltaPos.x);
		_writer.Write((short)this.deltaPos.y);
		_writer.Write((short)this.deltaPos.z);
		_writer.Write(this.onGround);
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
		// Entities that the local player is attached to are skipped, so these packets do not move
		// them.
		if (entity.AttachedEntities != null && _world.GetLocalPlayerId() == entity.AttachedEntities.entityId)
		{
			return;
		}
		entity.netPos += this.deltaPos;
		// netPos counts 1/32 of a world unit, so a netPos x of 320 gives 10.0.
		Vector3 pos = entity.netPos.ToVector3() / 32f;
		// Rotation arrives in 1/256 of a turn, so 64 maps to 64*360/256 = 90 degrees.
		Vector3 rot = new Vector3(this.rot.x * 360f / 256f, this.rot.y * 360f / 256f, this.rot.z * 360f / 256f);
		entity.SetPosAndRotOverSteps(pos, rot, 3);
		entity.onGround = this.onGround;
	}

	public override int GetEstimatedPackageSize()
	{
		return 24;
	}

	public NetPackage_EntityRelPosAndRot()
	{
	}

	public NetPackage_EntityRelPosAndRot(int _entityId, Vector3i _deltaPos, Vector3i _absRot, bool _onGround) : base(_entityId, _absRot)
	{
		this.deltaPos = _deltaPos;
		this.onGround = _onGround;
	}

	private Vector3i deltaPos;

	private bool onGround;
}
