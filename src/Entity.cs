/*
 * An entity with its game state: name, animation and movement flags, score counters, health,
 * inventory, equipment, a dead flag and a link to the entity it rides. SetDead and SetAlive switch
 * the dead flag. SetAttachedTo keeps both ends of the rider link in step.
 */
using UnityEngine;

public class Entity : EntityView
{
	public string EntityName { get; set; }

	public bool RightArmAnimationAttack { get; set; }

	public bool RightArmAnimationUse { get; set; }

	public bool JetpackActive { get; set; }

	public bool JetpackWearing { get; set; }

	public bool ParachuteWearing { get; set; }

	public bool ApproachingEnemy { get; set; }

	public bool ApproachingPlayer { get; set; }

	public bool AimingGun { get; set; }

	public bool MovementRunning { get; set; }

	public bool Crouching { get; set; }

	public bool Spawned { get; set; }

	public bool Jumping { get; set; }

	public bool Climbing { get; set; }

	public bool SpecialAttack { get; set; }

	public bool SpecialAttack2 { get; set; }

	public bool IsBreakingBlocks { get; set; }

	public bool Raging { get; set; }

	public int Died { get; set; }

	public int Score { get; set; }

	public int Credit { get; set; }

	public int KilledZombies { get; set; }

	public int KilledPlayers { get; set; }

	public int Health { get; set; }

	public int TeamNumber { get; set; }

	public EntityView AttachedToEntity { get; private set; }

	public SpawnPointList SpawnPoints { get; } = new SpawnPointList();

	public Inventory inventory = new Inventory();

	public Equipment equipment = new Equipment();

	public bool bPlayerStatsChanged;

	public bool bNetworkUpdatePlayerModifier;

	public Bounds boundingBox;

	public float width = 0.6f;

	public float height = 1.8f;

	public float depth = 0.6f;

	public float rotationYaw;

	public int MaxLedgeHeight;

	/// <summary>
	/// Kept apart from Health: SetDead also sets Health to 0, but SetAlive only clears this flag
	/// and leaves Health as it is.
	/// </summary>
	private bool dead;

	/// <summary>
	/// The engine time at which the gun the entity reloads is ready.
	/// </summary>
	public float reloadingUntil;

	public bool IsDead()
	{
		return this.dead;
	}

	public void SetDead()
	{
		this.dead = true;
		this.Health = 0;
	}

	public void SetAlive()
	{
		this.dead = false;
	}

	/// <summary>
	/// Attaches this entity to another, as a rider; null detaches it.
	/// </summary>
	public void SetAttachedTo(int _slot, EntityView _entity)
	{
		// Clears the old mount's back link first, so the entity it leaves no longer names this one
		// as its rider.
		if (this.AttachedToEntity != null)
		{
			this.AttachedToEntity.AttachedEntities = null;
		}
		this.AttachedToEntity = _entity;
		if (_entity != null)
		{
			// Sets the back link, so the mount and the rider name each other.
			_entity.AttachedEntities = this;
		}
	}

	/// <summary>
	/// Plays a sound from the entity.
	/// </summary>
	public void PlayOneShot(string _clipName, bool _b)
	{
		// Uses the object's audio source and adds one when there is none.
		AudioSource source = this.GetComponent<AudioSource>() ?? this.gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(_clipName);
	}

	public Vector3 GetPosition()
	{
		return this.position;
	}

	/// <summary>
	/// The cell at the entity's feet holds liquid.
	/// </summary>
	public bool IsInWater()
	{
		// False without a world; otherwise the position becomes a block cell through Vector3i, and
		// that cell's block type is looked up in Block.list to ask its material.
		return this.world != null && Block.list[this.world.GetBlock(new Vector3i(this.position)).type].blockMaterial.IsLiquid;
	}
}
