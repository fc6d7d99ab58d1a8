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

	private Vector3 targetPos;

	private Vector3 targetRot;

	private int posSteps;

	private int rotSteps;

	public Vector3 lastTickPos;

	/// <summary>
	/// Moves to the position and turns to the rotation over the steps of the next frames.
	/// </summary>
	public void md0044(Vector3 _pos, Vector3 _rot, int _steps)
	{
		this.targetPos = _pos;
		this.posSteps = _steps;
		this.md0043(_rot, _steps);
		if (_steps <= 0)
		{
			this.md0040(_pos);
		}
	}

	/// <summary>
	/// Turns to the rotation over the steps of the next frames.
	/// </summary>
	public void md0043(Vector3 _rot, int _steps)
	{
		this.targetRot = _rot;
		this.rotSteps = _steps;
		if (_steps <= 0)
		{
			this.mdv0036(_rot);
		}
	}

	public void md0040(Vector3 _pos)
	{
		this.position = _pos;
		this.transform.position = _pos;
	}

	public virtual void mdv0036(Vector3 _rot)
	{
		this.rotation = _rot;
	}

	public void SetLastTickPos(Vector3 _pos)
	{
		this.lastTickPos = _pos;
	}

	protected virtual void Update()
	{
		if (this.posSteps > 0)
		{
			this.md0040(this.position + (this.targetPos - this.position) / (float)this.posSteps);
			this.posSteps--;
		}
		if (this.rotSteps > 0)
		{
			this.mdv0036(this.rotation + (this.targetRot - this.rotation) / (float)this.rotSteps);
			this.rotSteps--;
		}
	}
}
