using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the game's windows by id; a window it does not hold is one of NGUI's, opened there. One
/// window is open at a time.
/// </summary>
public class GUIWindowManager : MonoBehaviour
{
	private Dictionary<string, BaseWindow> windows = new Dictionary<string, BaseWindow>();

	/// <summary>
	/// The id of the window open last.
	/// </summary>
	public string openWindow;

	protected void Awake()
	{
		foreach (BaseWindow window in new BaseWindow[] { new ErrorWindow(), new ConnectingWindow(), new KeypadWindow(null) })
		{
			this.windows[window.id] = window;
		}
	}

	public BaseWindow GetWindow(string _windowId)
	{
		BaseWindow window;
		this.windows.TryGetValue(_windowId, out window);
		return window;
	}

	public void Open(BaseWindow _window, bool _bModal)
	{
		this.closeOpen();
		_window.isOpen = true;
		_window.isModal = _bModal;
		this.openWindow = _window.id;
		_window.OnOpen();
	}

	public void Open(string _windowId, bool _bModal)
	{
		BaseWindow window = this.GetWindow(_windowId);
		if (window != null)
		{
			this.Open(window, _bModal);
			return;
		}
		this.closeOpen();
		this.openWindow = _windowId;
		NGUIWindowManager.Instance.Open((EnumNGUIWindow)Enum.Parse(typeof(EnumNGUIWindow), _windowId));
	}

	private void closeOpen()
	{
		BaseWindow open = (this.openWindow != null) ? this.GetWindow(this.openWindow) : null;
		if (open != null)
		{
			open.isOpen = false;
		}
		EnumNGUIWindow ngui;
		if (this.openWindow != null && Enum.TryParse<EnumNGUIWindow>(this.openWindow, out ngui) && NGUIWindowManager.Instance != null)
		{
			NGUIWindowManager.Instance.Close(ngui);
		}
	}
}
