using UnityEngine;

/// <summary>
/// Items lying in the world, removed when their lifetime has run out.
/// </summary>
public class EntityItem : Entity
{
	public InventoryField itemStack;

	public float lifetime;

	protected override void Update()
	{
		base.Update();
		this.lifetime -= Time.deltaTime;
		if (this.lifetime <= 0f && this.world != null)
		{
			this.world.RemoveEntity(this.entityId, EnumRemoveEntityReason.Despawned);
		}
	}
}
