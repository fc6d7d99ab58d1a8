/*
 * Awake makes one inactive child object for each value of EnumNGUIWindow and keys it by that
 * value, so every value has an entry from then on. Open and Close switch the child's active flag,
 * and IsOpen reads it back. A lookup made before Awake runs finds an empty dictionary and throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's windows, one child object a window, shown while open.
/// </summary>
public class NGUIWindowManager : MonoBehaviour
{
	public static NGUIWindowManager Instance;

	private Dictionary<EnumNGUIWindow, Transform> windows = new Dictionary<EnumNGUIWindow, Transform>();

	protected void Awake()
	{
		// The instance that woke last is the one the static field holds.
		NGUIWindowManager.Instance = this;
		foreach (EnumNGUIWindow window in Enum.GetValues(typeof(EnumNGUIWindow)))
		{
			GameObject go = new GameObject(window.ToString());
			go.transform.parent = this.transform;
			go.SetActive(false);
			// Only the ConnectToServer window gets a component; the other windows are bare
			// objects.
			if (window == EnumNGUIWindow.ConnectToServer)
			{
				go.AddComponent<NGuiWdwConnectToServer>();
			}
			this.windows[window] = go.transform;
		}
	}

	public void Open(EnumNGUIWindow _window)
	{
		this.windows[_window].gameObject.SetActive(true);
	}

	public void Close(EnumNGUIWindow _window)
	{
		this.windows[_window].gameObject.SetActive(false);
	}

	public bool IsOpen(EnumNGUIWindow _window)
	{
		// activeSelf is the object's own flag, so an inactive manager still reports its windows as
		// open.
		return this.windows[_window].gameObject.activeSelf;
	}

	public Transform GetWindow(EnumNGUIWindow _window)
	{
		return this.windows[_window];
	}
}
