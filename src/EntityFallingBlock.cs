/// <summary>
/// A block falling as an entity; the world sets it again where it lands.
/// </summary>
public class EntityFallingBlock : Entity
{
	public BlockValue blockValue;
}
