using System;
using UnityEngine;

public class LightLOD : UnityEngine.MonoBehaviour
{
	public void SwitchOnOff(bool _on)
	{
		throw new NotImplementedException("issue 8");
	}
}
