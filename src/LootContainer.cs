public class LootContainer
{
	public static LootPlaceholderMap lootPlaceholderMap;
}
