/// <summary>
/// NGUI windows by name; GUIWindowManager parses window ids into these.
/// </summary>
public enum EnumNGUIWindow
{
	Keypad,
	TitleMenu,
	ConnectToServer,
	Loot
}
