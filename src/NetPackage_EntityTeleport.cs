/*
 * Reuses the absolute position package's fields and wire layout, but places the entity at once
 * instead of easing it over steps. If no matching entity exists, the packet is logged and dropped.
 */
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
			entity.netPos = VectorUtil.ToNetPos(this.pos);
			// Zero steps are followed by direct setters for position, rotation and last-tick
			// position, so the entity lands on the target immediately.
			entity.SetPosAndRotOverSteps(this.pos, this.rot, 0);
			entity.SetPosition(this.pos);
			entity.SetRotation(this.rot);
			entity.SetLastTickPos(this.pos);
			entity.onGround = this.onGround;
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
