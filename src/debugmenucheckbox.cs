/*
 * Binds a UIToggle to a boolean item: setup loads the item's value into the toggle, and each click
 * stores the toggle's value back.
 */
using UnityEngine;

public class debugmenucheckbox : debugmenucomponent
{
	public UIToggle checkbox;
	
	public override void SetupComponent ()
	{
		base.SetupComponent();	
		checkbox.value = oItem.GetBool();
	}
	
	public void OnCheckBoxClicked()
	{
		oItem.UpdateBoolValue(checkbox.value, false);
		
		// Repaints the active sprite's panel after the value is stored.
		if(checkbox != null && 
			checkbox.activeSprite != null && 
			checkbox.activeSprite.panel != null)
		{
			checkbox.activeSprite.panel.Refresh();
		}
	}
}
