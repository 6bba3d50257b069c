using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The in-round pause button. The board reads input from the whole screen, so a touch that lands
/// on the button must not count as an invalid move: TestHit tells the board whether a screen
/// point is on an active pause button.
/// </summary>
public class UIPauseButton : MonoBehaviour
{
	static List<UIPauseButton> ms_Active = new List<UIPauseButton>();

	// The widget whose rectangle is the button's hit area; the button's own widget when unset.
	public UIWidget m_HitArea;

	void OnEnable()
	{
		ms_Active.Add(this);
	}

	void OnDisable()
	{
		ms_Active.Remove(this);
	}

	public static bool TestHit(Vector2 vScreenPos)
	{
		foreach (UIPauseButton button in ms_Active)
		{
			if (button != null && button.Contains(vScreenPos))
			{
				return true;
			}
		}
		return false;
	}

	bool Contains(Vector2 vScreenPos)
	{
		UIWidget widget = m_HitArea != null ? m_HitArea : GetComponent<UIWidget>();
		if (widget == null)
		{
			return false;
		}
		Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
		if (cam == null)
		{
			return false;
		}
		// Corners are bottom-left, top-left, top-right, bottom-right.
		Vector3[] corners = widget.worldCorners;
		Vector3 vMin = cam.WorldToScreenPoint(corners[0]);
		Vector3 vMax = cam.WorldToScreenPoint(corners[2]);
		return vScreenPos.x >= Mathf.Min(vMin.x, vMax.x) && vScreenPos.x <= Mathf.Max(vMin.x, vMax.x) &&
			vScreenPos.y >= Mathf.Min(vMin.y, vMax.y) && vScreenPos.y <= Mathf.Max(vMin.y, vMax.y);
	}
}
