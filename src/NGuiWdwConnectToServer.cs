using UnityEngine;

/// <summary>
/// The connect-to-server window, with its password box.
/// </summary>
public class NGuiWdwConnectToServer : MonoBehaviour
{
	public bool passwordShown;

	public void ShowPasswordWindow(bool _show)
	{
		this.passwordShown = _show;
	}
}
