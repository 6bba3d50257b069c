// Stands in for the NGUI plug-in: UIToggle, a checkbox that a click (the OnClick message) flips; each change runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	// Shown (alpha 1) while the toggle is on, hidden (alpha 0) while it is off.
	public UIWidget activeSprite;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected bool mIsActive;

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value)
			{
				return;
			}
			mIsActive = value;
			if (activeSprite != null)
			{
				activeSprite.alpha = value ? 1f : 0f;
			}
			UIToggle previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}

	void Start()
	{
		if (activeSprite != null)
		{
			activeSprite.alpha = mIsActive ? 1f : 0f;
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}
}
