// Stands in for the NGUI plug-in: UIScrollView, the draggable content of a clipped panel; it keeps its direction and content bounds.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom
	}

	public Movement movement = Movement.Horizontal;

	Bounds mBounds;
	bool mCalculatedBounds;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || movement == Movement.Custom; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || movement == Movement.Custom; }
	}

	// The box around the content's widgets in the panel's space.
	public Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
			}
			return mBounds;
		}
	}

	// There are no scroll bars to move; the content bounds are measured again when asked.
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds)
		{
			mCalculatedBounds = false;
		}
	}
}
