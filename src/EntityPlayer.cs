public class EntityPlayer : Entity
{
	public ChunkManager.ChunkObserver ChunkObserver;
}
