/*
 * Mirrors a player-like entity's status between peers: animation and movement flags, counters,
 * health, team, held item, equipment, flashlight, spawn points, attachment and name. The Entity
 * constructor snapshots these values, and Write emits them in a fixed order that Read must follow
 * exactly. Process copies them onto the matching Entity in the receiving world and revives a dead
 * player whose health is positive. It changes the attachment, held slot and held item only where
 * they differ, and logs and drops the packet when no matching Entity exists.
 */
using System;
using System.IO;
using UnityEngine;

public class NetPackage_PlayerStats : Package
{
	public override PackageType GetPackageType()
	{
		return PackageType.PlayerStats;
	}

	/// <summary>
	/// Field order here must match Write one for one, so a new field has to go at the same place in
	/// both methods.
	/// </summary>
	public override void Read(BinaryReader _reader)
	{
		entityId = _reader.ReadInt32();
		rightArmAnimationAttack = _reader.ReadBoolean();
		rightArmAnimationUse = _reader.ReadBoolean();
		jetpackActive = _reader.ReadBoolean();
		jetpackWearing = _reader.ReadBoolean();
		parachuteWearing = _reader.ReadBoolean();
		approachingEnemy = _reader.ReadBoolean();
		approachingPlayer = _reader.ReadBoolean();
		aimingGun = _reader.ReadBoolean();
		movementRunning = _reader.ReadBoolean();
		crouching = _reader.ReadBoolean();
		spawned = _reader.ReadBoolean();
		jumping = _reader.ReadBoolean();
		climbing = _reader.ReadBoolean();
		specialAttack = _reader.ReadBoolean();
		specialAttack2 = _reader.ReadBoolean();
		isBreakingBlocks = _reader.ReadBoolean();
		raging = _reader.ReadBoolean();
		// Died, both kill counts and health travel as 16-bit values and the team number as one
		// byte, so the casts in Write cut larger values down.
		died = _reader.ReadInt16();
		score = _reader.ReadInt32();
		credit = _reader.ReadInt32();
		killedZombies = _reader.ReadInt16();
		killedPlayers = _reader.ReadInt16();
		// The held item and the equipment use their own read and write methods, so their bytes sit
		// between the counters and the flashlight flag and must stay in step with those formats.
		holdingItem.Read(_reader);
		holdingItemIdx = _reader.ReadByte();
		health = _reader.ReadInt16();
		teamNumber = _reader.ReadByte();
		flashlightOn = _reader.ReadBoolean();
		equipment = Equipment.Read(_reader);
		// A count of zero yields null rather than an empty array, so an empty list and null both
		// arrive as null.
		byte b = _reader.ReadByte();
		if (b > 0)
		{
			spawnPoints = new Vector3i[b];
			for (int i = 0; i < b; i++)
			{
				spawnPoints[i] = new Vector3i(_reader.ReadInt32(), _reader.ReadInt32(), _reader.ReadInt32());
			}
		}
		else
		{
			spawnPoints = null;
		}
		// A value of -1 means the entity is not attached to anything.
		attachedToEntityId = _reader.ReadInt32();
		entityName = _reader.ReadString();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(entityId);
		_writer.Write(rightArmAnimationAttack);
		_writer.Write(rightArmAnimationUse);
		_writer.Write(jetpackActive);
		_writer.Write(jetpackWearing);
		_writer.Write(parachuteWearing);
		_writer.Write(approachingEnemy);
		_writer.Write(approachingPlayer);
		_writer.Write(aimingGun);
		_writer.Write(movementRunning);
		_writer.Write(crouching);
		_writer.Write(spawned);
		_writer.Write(jumping);
		_writer.Write(climbing);
		_writer.Write(specialAttack);
		_writer.Write(specialAttack2);
		_writer.Write(isBreakingBlocks);
		_writer.Write(raging);
		_writer.Write((short) died);
		_writer.Write(score);
		_writer.Write(credit);
		_writer.Write((short) killedZombies);
		_writer.Write((short) killedPlayers);
		holdingItem.Write(_writer);
		_writer.Write(holdingItemIdx);
		_writer.Write((short) health);
		_writer.Write((byte) teamNumber);
		_writer.Write(flashlightOn);
		equipment.Write(_writer);
		// The count is a single byte, so at most 255 spawn points fit. A null list writes a count
		// of 0 and no points.
		_writer.Write((byte) ((this.spawnPoints != null) ? this.spawnPoints.Length : 0));
		if (this.spawnPoints != null)
		{
			for (int i = 0; i < this.spawnPoints.Length; i++)
			{
				Vector3i spawnPoint = this.spawnPoints[i];
				_writer.Write(spawnPoint.x);
				_writer.Write(spawnPoint.y);
				_writer.Write(spawnPoint.z);
			}
		}
		_writer.Write(attachedToEntityId);
		_writer.Write(entityName);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		EntityView entity = _world.GetEntity(entityId);
		// A missing entity, or one that is not an Entity, falls through to the discard log below.
		if (entity != null && entity is Entity)
		{
			Entity entityAlive = (Entity)entity;
			entityAlive.RightArmAnimationAttack = rightArmAnimationAttack;
			entityAlive.RightArmAnimationUse = rightArmAnimationUse;
			entityAlive.JetpackActive = jetpackActive;
			entityAlive.JetpackWearing = jetpackWearing;
			entityAlive.ParachuteWearing = parachuteWearing;
			entityAlive.ApproachingEnemy = approachingEnemy;
			entityAlive.ApproachingPlayer = approachingPlayer;
			entityAlive.AimingGun = aimingGun;
			entityAlive.MovementRunning = movementRunning;
			entityAlive.Crouching = crouching;
			entityAlive.Spawned = spawned;
			entityAlive.Jumping = jumping;
			entityAlive.Climbing = climbing;
			entityAlive.SpecialAttack = specialAttack;
			entityAlive.SpecialAttack2 = specialAttack2;
			entityAlive.IsBreakingBlocks = isBreakingBlocks;
			entityAlive.Raging = raging;
			entityAlive.Died = died;
			entityAlive.Score = score;
			entityAlive.Credit = credit;
			entityAlive.KilledZombies = killedZombies;
			entityAlive.KilledPlayers = killedPlayers;
			entityAlive.Health = health;
			entityAlive.TeamNumber = teamNumber;
			// Only players are revived: a dead EntityPlayer whose incoming health is above zero,
			// such as 20, is set alive again.
			if (entityAlive.IsDead() && health > 0 && entityAlive is EntityPlayer)
			{
				entityAlive.SetAlive();
			}
			EntityView entity2 = null;
			if (attachedToEntityId != -1)
			{
				// The entity is reattached only when it has no current attachment or points
				// elsewhere. If the target id is not found in this world, the old attachment
				// stays.
				if (entityAlive.AttachedToEntity == null || entityAlive.AttachedToEntity.entityId != attachedToEntityId)
				{
					if ((entity2 = _world.GetEntity(attachedToEntityId)) != null)
					{
						entityAlive.SetAttachedTo(0, entity2);
					}
				}
			}
			// A -1 from the sender clears any attachment held here.
			if (attachedToEntityId == -1 && entityAlive.AttachedToEntity != null)
			{
				entityAlive.SetAttachedTo(0, null);
			}
			// The slot is overwritten only when its item differs from the held item that was sent.
			if (!entityAlive.inventory.GetItem(holdingItemIdx).Equals(holdingItem))
			{
				entityAlive.inventory.SetItem(holdingItemIdx, holdingItem);
			}
			// The held slot index is switched only when it differs from the local one.
			if (entityAlive.inventory.holdingItemIdx != holdingItemIdx)
			{
				entityAlive.inventory.SetHoldingItemIdxNoHolsterTime(holdingItemIdx);
			}
			entityAlive.equipment.Apply(equipment);
			entityAlive.inventory.SetFlashlight(flashlightOn);
			entityAlive.SpawnPoints.Set(spawnPoints);
			// Only the server raises bPlayerStatsChanged; clients apply the values without setting
			// it.
			if (Network.isServer)
			{
				entityAlive.bPlayerStatsChanged = true;
			}
			entityAlive.EntityName = entityName;
			return;
		}
		Log.Out(string.Concat(new object[]
		{
			"Discarding ",
			base.GetType().Name,
			" for entity Id=",
			entityId
		}));
	}

	public override int GetEstimatedPackageSize()
	{
		return 60;
	}

	public NetPackage_PlayerStats()
	{
	}

	public NetPackage_PlayerStats(Entity _entity)
	{
		entityId = _entity.entityId;
		rightArmAnimationAttack = _entity.RightArmAnimationAttack;
		rightArmAnimationUse = _entity.RightArmAnimationUse;
		jetpackActive = _entity.JetpackActive;
		jetpackWearing = _entity.JetpackWearing;
		parachuteWearing = _entity.ParachuteWearing;
		approachingEnemy = _entity.ApproachingEnemy;
		approachingPlayer = _entity.ApproachingPlayer;
		aimingGun = _entity.AimingGun;
		movementRunning = _entity.MovementRunning;
		crouching = _entity.Crouching;
		spawned = _entity.Spawned;
		jumping = _entity.Jumping;
		climbing = _entity.Climbing;
		specialAttack = _entity.SpecialAttack;
		specialAttack2 = _entity.SpecialAttack2;
		isBreakingBlocks = _entity.IsBreakingBlocks;
		raging = _entity.Raging;
		died = _entity.Died;
		score = _entity.Score;
		credit = _entity.Credit;
		killedPlayers = _entity.KilledPlayers;
		killedZombies = _entity.KilledZombies;
		holdingItem = _entity.inventory.holdingItemStack;
		// The slot index is narrowed to a byte to match the one-byte field on the wire.
		holdingItemIdx = (byte) _entity.inventory.holdingItemIdx;
		health = _entity.Health;
		teamNumber = _entity.TeamNumber;
		flashlightOn = _entity.inventory.IsFlashlightOn;
		equipment = _entity.equipment.CloneForSerialize();
		spawnPoints = _entity.SpawnPoints.GetCopy();
		// A value of -1 stands for no attachment, and Process reads it the same way.
		attachedToEntityId = ((_entity.AttachedToEntity != null) ? _entity.AttachedToEntity.entityId : -1);
		entityName = _entity.EntityName;
	}

	private int entityId;

	private bool rightArmAnimationAttack;

	private bool rightArmAnimationUse;

	private bool jetpackActive;

	private bool jetpackWearing;

	private bool parachuteWearing;

	private bool approachingEnemy;

	private bool approachingPlayer;

	private bool aimingGun;

	private bool movementRunning;

	private bool crouching;

	private bool spawned;

	private bool jumping;

	private bool climbing;

	private bool raging;

	private bool specialAttack;

	private bool specialAttack2;

	private bool isBreakingBlocks;

	private int died;

	private int score;

	private int credit;

	private int killedZombies;

	private int killedPlayers;

	private InventoryField holdingItem;

	/// <summary>
	/// This is the inventory slot index of the held item, and it is sent as one byte.
	/// </summary>
	private byte holdingItemIdx;

	private int health;

	private int teamNumber;

	private Vector3i[] spawnPoints;

	private global::Equipment equipment;

	private bool flashlightOn;

	/// <summary>
	/// This holds the id of the entity this one is attached to, or -1 when it is not attached.
	/// </summary>
	private int attachedToEntityId;

	private string entityName;
}
