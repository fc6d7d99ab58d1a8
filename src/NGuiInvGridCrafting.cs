using UnityEngine;

/// <summary>
/// The inventory window: the local player's bag and belt as two grids.
/// </summary>
public class NGuiInvGridCrafting : MonoBehaviour
{
	public static NGuiInvGridCrafting Instance;

	public NGuiInvGrid uiBag;

	public NGuiInvGrid uiQuickAccess;

	protected void Awake()
	{
		NGuiInvGridCrafting.Instance = this;
		this.uiBag = new GameObject("Bag").AddComponent<NGuiInvGrid>();
		this.uiQuickAccess = new GameObject("QuickAccess").AddComponent<NGuiInvGrid>();
		this.uiBag.transform.parent = this.transform;
		this.uiQuickAccess.transform.parent = this.transform;
	}

	/// <summary>
	/// Shows the player's bag and belt.
	/// </summary>
	public void Init(EntityPlayer _player)
	{
		this.uiBag.items = _player.bag;
		this.uiQuickAccess.items = _player.inventory.slots;
	}
}
