using System;
using UnityEngine;

public class NGUIWindowManager : UnityEngine.MonoBehaviour
{
	public static NGUIWindowManager Instance;

	public void Open(EnumNGUIWindow _window)
	{
		throw new NotImplementedException("issue 8");
	}

	public void Close(EnumNGUIWindow _window)
	{
		throw new NotImplementedException("issue 8");
	}

	public Transform GetWindow(EnumNGUIWindow _window)
	{
		throw new NotImplementedException("issue 8");
	}
}
