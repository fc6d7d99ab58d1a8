/*
 * Window whose open and close overrides show and hide the keypad NGUI window through the window
 * manager.
 */
using UnityEngine;

public class KeypadWindow : BaseWindow
{
	public static string TypeName = typeof(KeypadWindow).Name;

	public KeypadWindow(GameManager _gm) : base(TypeName, 0, 0, false)
	{
	}

	public override void OpenKeypad()
	{
		NGUIWindowManager.Instance.Open(EnumNGUIWindow.Keypad);
	}

	public override void CloseKeypad()
	{
		NGUIWindowManager.Instance.Close(EnumNGUIWindow.Keypad);
	}
}
