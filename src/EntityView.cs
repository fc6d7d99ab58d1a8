using UnityEngine;

public class EntityView : UnityEngine.MonoBehaviour
{
	public int entityId;

	public bool onGround;

	/// <summary>
	/// The position in 1/32 units, as the network sends it.
	/// </summary>
	public Vector3i netPos;

	public Vector3 motion;

	public float speed;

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
	public void SetPosAndRotOverSteps(Vector3 _pos, Vector3 _rot, int _steps)
	{
		this.targetPos = _pos;
		this.posSteps = _steps;
		this.SetRotOverSteps(_rot, _steps);
		if (_steps <= 0)
		{
			this.SetPosition(_pos);
		}
	}

	/// <summary>
	/// Turns to the rotation over the steps of the next frames.
	/// </summary>
	public void SetRotOverSteps(Vector3 _rot, int _steps)
	{
		this.targetRot = _rot;
		this.rotSteps = _steps;
		if (_steps <= 0)
		{
			this.SetRotation(_rot);
		}
	}

	public void SetPosition(Vector3 _pos)
	{
		this.position = _pos;
		this.transform.position = _pos;
	}

	public virtual void SetRotation(Vector3 _rot)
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
			this.SetPosition(this.position + (this.targetPos - this.position) / this.posSteps);
			this.posSteps--;
		}
		if (this.rotSteps > 0)
		{
			this.SetRotation(this.rotation + (this.targetRot - this.rotation) / this.rotSteps);
			this.rotSteps--;
		}
	}
}
