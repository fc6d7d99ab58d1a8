using System;
using UnityEngine;

public class NGuiInvGrid : UnityEngine.MonoBehaviour
{
	public static bool TransferItemStackToBagAndBeltNoUpdate(NGuiInvGrid _bag, NGuiInvGrid _belt, ref InventoryField _stack)
	{
		throw new NotImplementedException("issue 8");
	}

	public void UpdateContent()
	{
		throw new NotImplementedException("issue 8");
	}
}
