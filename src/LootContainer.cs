/// <summary>
/// Holds one static LootPlaceholderMap, the process-wide table of placeholder replacements.
/// </summary>
public class LootContainer
{
	public static LootPlaceholderMap lootPlaceholderMap = new LootPlaceholderMap();
}
