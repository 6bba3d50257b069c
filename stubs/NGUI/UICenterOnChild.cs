// Stands in for the NGUI plug-in: UICenterOnChild, on a scroll view's grid, brings a child to the centre of the panel by moving the scroll view.
using UnityEngine;

// The move is immediate, where NGUI springs over a few frames.
public class UICenterOnChild : MonoBehaviour
{
	GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	// Centres on the active child of this object nearest the panel's centre.
	public void Recenter()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null)
		{
			return;
		}
		Vector3 centre = PanelCentre(sv.panel);
		Transform closest = null;
		float best = float.MaxValue;
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeInHierarchy)
			{
				continue;
			}
			float d = (child.position - centre).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = child;
			}
		}
		if (closest != null)
		{
			CenterOn(closest);
		}
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null || target == null)
		{
			return;
		}
		UIPanel panel = sv.panel;
		Transform pt = panel.transform;
		Vector4 cr = panel.finalClipRegion;
		Vector3 offset = pt.InverseTransformPoint(target.position) - new Vector3(cr.x, cr.y, 0f);
		if (!sv.canMoveHorizontally)
		{
			offset.x = 0f;
		}
		if (!sv.canMoveVertically)
		{
			offset.y = 0f;
		}
		offset.z = 0f;
		// Moving the panel keeps its clip region where it was in the world, as a dragged scroll view does.
		Vector3 worldMove = pt.TransformPoint(Vector3.zero) - pt.TransformPoint(offset);
		pt.position = pt.position + worldMove;
		panel.clipOffset = panel.clipOffset + new Vector2(offset.x, offset.y);
		mCenteredObject = target.gameObject;
	}

	static Vector3 PanelCentre(UIPanel panel)
	{
		Vector4 cr = panel.finalClipRegion;
		return panel.transform.TransformPoint(new Vector3(cr.x, cr.y, 0f));
	}
}
