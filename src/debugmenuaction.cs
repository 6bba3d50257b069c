/*
 * Forwards a button press to the bound item's action update.
 */
using UnityEngine;

public class debugmenuaction : debugmenucomponent
{
	public void OnButtonPressed()
	{
		oItem.UpdateActionValue();
	}
}
