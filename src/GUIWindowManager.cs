using System;
using UnityEngine;

public class GUIWindowManager : UnityEngine.MonoBehaviour
{
	public BaseWindow GetWindow(string _windowId)
	{
		throw new NotImplementedException("issue 8");
	}

	public void Open(BaseWindow _window, bool _bModal)
	{
		throw new NotImplementedException("issue 8");
	}

	public void Open(string _windowId, bool _bModal)
	{
		throw new NotImplementedException("issue 8");
	}
}
