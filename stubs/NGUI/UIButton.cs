// Stands in for the NGUI plug-in: UIButton keeps whether the button takes clicks.
using UnityEngine;

// NGUI's click is the OnClick message sent to the pressed object; NGUI's camera reaches no disabled button,
// so the host sends it only while isEnabled holds.
public class UIButton : MonoBehaviour
{
	// Used when the object has no collider; with one, the collider's enabled flag is the state, as in NGUI.
	[SerializeField] protected bool mIsEnabled = true;

	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mIsEnabled;
		}
		set
		{
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
		}
	}
}
