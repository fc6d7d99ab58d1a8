using UnityEngine;

public class NetPackage_EntityTeleport : NetPackage_EntityPosAndRot
{
	public override PackageType GetPackageType()
	{
		return PackageType.EntityTeleport;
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
			entity.fd00a0 = VectorUtil.md000b(this.pos);
			entity.md0044(this.pos, this.rot, 0);
			entity.md0040(this.pos);
			entity.mdv0036(this.rot);
			entity.SetLastTickPos(this.pos);
			entity.fd0090 = this.onGround;
			return;
		}
		Log.Out(string.Concat(new object[]
		{
			"Discarding ",
			base.GetType().Name,
			" for entity Id=",
			this.entityId
		}));
	}

	public override int GetEstimatedPackageSize()
	{
		return 20;
	}

	public NetPackage_EntityTeleport()
	{
	}

	public NetPackage_EntityTeleport(EntityView _entity) : base(_entity)
	{
	}
}
