using UnityEngine;

public class NGuiInvGridCrafting : UnityEngine.MonoBehaviour
{
	public static NGuiInvGridCrafting Instance;

	public NGuiInvGrid uiBag;

	public NGuiInvGrid uiQuickAccess;
}
