using UnityEngine;

/// <summary>
/// The light of a block's model, switched on and off.
/// </summary>
public class LightLOD : MonoBehaviour
{
	public bool isOn;

	public void SwitchOnOff(bool _on)
	{
		this.isOn = _on;
	}
}
