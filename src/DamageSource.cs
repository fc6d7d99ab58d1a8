/*
 * Describes one source of damage: its type, an optional direction and source entity id, a
 * suppressed flag, and a damage multiplier that starts at 1. Static instances cover common causes
 * with only a type set.
 */
using UnityEngine;

public class DamageSource
{
	private EnumDamageSourceType damageSourceType;
	private bool suppressed;		
	protected int damageSourceEntityId;
	private Vector3 direction;
	private float damageMultiplier = 1f;

	/// <summary>
	/// This constructor leaves damageSourceEntityId at the int default of 0, while the direction
	/// constructor sets it to -1.
	/// </summary>
	public DamageSource(EnumDamageSourceType _dsn)
	{
		this.damageSourceType = _dsn;
	}

	public DamageSource(EnumDamageSourceType _dsn, Vector3 _direction)
	{
		this.damageSourceType = _dsn;
		this.direction = _direction;
		this.damageSourceEntityId = -1;
	}

	/// <summary>
	/// These static instances are shared, so SetSuppressed or DamageMultiplier set on one of them
	/// is seen by every user of it.
	/// </summary>
	public static DamageSource FallingBlockDamage = new DamageSource(EnumDamageSourceType.FallingBlock);

	public static DamageSource StarveDamage = new DamageSource(EnumDamageSourceType.Starve);

	public static DamageSource FallDamage = new DamageSource(EnumDamageSourceType.Fall);

	public static DamageSource RadiationDamage = new DamageSource(EnumDamageSourceType.Radiation);

	public static DamageSource disease = new DamageSource(EnumDamageSourceType.Disease);

	public static DamageSource drowning = new DamageSource(EnumDamageSourceType.Drowning);

	public virtual Vector3 GetDirection()
	{
		return this.direction;
	}

	public virtual int GetEntityId()
	{
		return this.damageSourceEntityId;
	}

	/// <summary>
	/// Returns null here, and the hit position and screen offset below likewise return zero
	/// vectors.
	/// </summary>
	public virtual string GetDeathMessage()
	{
		return null;
	}

	public virtual Vector3 GetHitPosition()
	{
		return Vector3.zero;
	}

	public virtual Vector2 GetScreenOffset()
	{
		return Vector2.zero;
	}

	public virtual EnumDamageSourceType GetName()
	{
		return this.damageSourceType;
	}

	public void SetSuppressed(bool _b)
	{
		this.suppressed = _b;
	}

	public virtual bool IsSuppressed()
	{
		return this.suppressed;
	}

	public float DamageMultiplier
	{
		get
		{
			return this.damageMultiplier;
		}
		set
		{
			this.damageMultiplier = value;
		}
	}
}
