// Stands in for the NGUI plug-in: UISlider keeps a value from 0 to 1, snapped to its steps, and runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public static UISlider current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	// 0 or 1 for a smooth slider; otherwise the value takes only numberOfSteps evenly spaced values.
	public int numberOfSteps = 0;

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return Snap(mValue); }
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (Mathf.Abs(this.value - before) > 0.0001f)
			{
				UISlider previous = current;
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
	}

	float Snap(float v)
	{
		v = Mathf.Clamp01(v);
		if (numberOfSteps > 1)
		{
			v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
		}
		return v;
	}
}
