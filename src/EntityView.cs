using System;
using UnityEngine;

public class EntityView : UnityEngine.MonoBehaviour
{
	public int entityId;

	public int fd008e { get { return this.entityId; } set { this.entityId = value; } }

	/// <summary>
	/// On the ground.
	/// </summary>
	public bool fd0090;

	/// <summary>
	/// The position in 1/32 units, as the network sends it.
	/// </summary>
	public Vector3i fd00a0;

	/// <summary>
	/// The motion.
	/// </summary>
	public Vector3 fd00a2;

	public float fd00ad;

	public Vector3 position;

	public Vector3 rotation;

	public EntityView AttachedEntities;

	/// <summary>
	/// The world the entity was spawned in.
	/// </summary>
	public World world;

	public void md0044(Vector3 _pos, Vector3 _rot, int _steps)
	{
		throw new NotImplementedException("issue 6");
	}

	public void md0043(Vector3 _rot, int _steps)
	{
		throw new NotImplementedException("issue 6");
	}

	public void md0040(Vector3 _pos)
	{
		throw new NotImplementedException("issue 6");
	}

	public virtual void mdv0036(Vector3 _rot)
	{
		throw new NotImplementedException("issue 6");
	}

	public void SetLastTickPos(Vector3 _pos)
	{
		throw new NotImplementedException("issue 6");
	}
}
