using System;
using UnityEngine;

public class NGuiWdwConnectToServer : UnityEngine.MonoBehaviour
{
	public void ShowPasswordWindow(bool _show)
	{
		throw new NotImplementedException("issue 8");
	}
}
