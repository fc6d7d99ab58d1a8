/// <summary>
/// A player entity with its chunk observer and a 32-slot bag.
/// </summary>
public class EntityPlayer : Entity
{
	public ChunkManager.ChunkObserver ChunkObserver;

	public InventoryField[] bag = new InventoryField[32];
}
