/*
 * Base debug menu widget holding its item and name label; subclasses extend setup and fill in the
 * empty value-change hook.
 */
using UnityEngine;

public class debugmenucomponent : MonoBehaviour {
	
	public UILabel NameLabel;
	[HideInInspector]
	public string NameString;
	public DebugMenuItem oItem;
	
	public virtual void SetupComponent()
	{
		NameLabel.text = NameString;
	}
	
	public virtual void ValueChanged()
	{
		
	}
}
