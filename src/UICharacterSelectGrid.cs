/*
 * Lays out the active children in one horizontal row centered on this transform, then scales each
 * child's avatar by its horizontal world distance from the parent, largest when nearest. Update
 * reruns the layout whenever this transform's or its parent's local x changes; repositionNow
 * defers a run to LateUpdate. GetCenterMostChild picks a child by the same distance measure.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICharacterSelectGrid : MonoBehaviour
{
	public delegate void OnReposition();

	public bool hideInactive = true;

	public Vector2 padding = Vector2.zero;

	public bool keepWithinPanel;

	public OnReposition onReposition;

	protected UIPanel mPanel;

	protected List<Transform> mChildren = new List<Transform>();

	protected bool mInitDone;

	protected bool mReposition;
	private float x;
	private float px;

	public bool repositionNow
	{
		set
		{
			if (value)
			{
				mReposition = true;
				base.enabled = true;
			}
		}
	}

	public List<Transform> children
	{
		get
		{
			// The list is cached and rescanned only when empty, which is why Reposition clears it
			// first.
			if (mChildren.Count == 0)
			{
				Transform transform = base.transform;
				mChildren.Clear();
				for (int i = 0; i < transform.childCount; i++)
				{
					Transform child = transform.GetChild(i);
					if (!(child == null) && !(child.gameObject == null) && (!hideInactive || NGUITools.GetActive(child.gameObject)))
					{
						mChildren.Add(child);
					}
				}
			}
			return mChildren;
		}
	}

	protected void RepositionVariableSize(List<Transform> children)
	{
		float offset = 0f;
		Bounds[] allBounds = new Bounds[children.Count];
		float totalWidth = 0f;
		for (int i = 0; i < children.Count; i++)
		{
			Transform transform = children[i];
			Bounds bounds = (allBounds[i] = NGUIMath.CalculateRelativeWidgetBounds(transform, !hideInactive));
			totalWidth += bounds.max.x - bounds.min.x + padding.x;
		}
		// Widths 100 and 60 with padding.x 10 give totalWidth 180 and a starting offset of -90.
		// The first child's bounds then span -90..10, and the second's span 20..80.
		offset = (0f - totalWidth) * 0.5f;
		for (int j = 0; j < children.Count; j++)
		{
			Transform child = children[j];
			Bounds childBounds = allBounds[j];
			Vector3 localPosition = child.localPosition;
			localPosition.x = offset + childBounds.extents.x - childBounds.center.x;
			offset += childBounds.max.x - childBounds.min.x + padding.x;
			child.localPosition = localPosition;
		}
		for (int k = 0; k < children.Count; k++)
		{
			float distanceScale = 3.5f;
			float maxScale = 2.25f;
			float minScale = 0.6f;
			// Distance is clamped to 1 and then multiplied by 3.5, and Lerp clamps t to at most 1.
			// Scale therefore falls from 2.25 at distance 0 to 0.6 at about 0.29 units. At
			// distance 0.1, t is 0.35 and the scale is about 1.67.
			float distance = Mathf.Abs(base.transform.parent.position.x - children[k].gameObject.transform.position.x);
			float value = Mathf.Min(Mathf.Abs(distance), 1f);
			float t = value * distanceScale;
			float scale = Mathf.Lerp(maxScale, minScale, t);
			Transform avatar = children[k].FindChild("pf_local_friend_avatar");
			// Children without this avatar child keep their current scale.
			if (avatar != null)
			{
				avatar.localScale = new Vector3(scale, scale, scale);
			}
		}
	}

	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		// Before Init has run in play mode, the run is deferred to LateUpdate. From the editor
		// context menu it initializes and lays out at once.
		if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
		{
			mReposition = true;
			return;
		}
		if (!mInitDone)
		{
			Init();
		}
		mReposition = false;
		Transform transform = base.transform;
		// Clearing forces the getter to rescan, so added, removed or toggled children are
		// included.
		mChildren.Clear();
		List<Transform> list = children;
		if (list.Count > 0)
		{
			RepositionVariableSize(list);
		}
		if (keepWithinPanel && mPanel != null)
		{
			mPanel.ConstrainTargetToBounds(transform, true);
			UIScrollView component = mPanel.GetComponent<UIScrollView>();
			if (component != null)
			{
				component.UpdateScrollbars(true);
			}
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}

	protected virtual void Start()
	{
		Init();
		Reposition();
	}

	protected virtual void Init()
	{
		mInitDone = true;
		mPanel = NGUITools.FindInParents<UIPanel>(base.gameObject);
	}

	protected virtual void LateUpdate()
	{
		if (mReposition)
		{
			Reposition();
		}
	}
	
	/// <summary>
	/// If both x values change in one frame, Reposition runs twice. A missing parent throws here.
	/// </summary>
	private void Update(){
		if(base.transform.localPosition.x != x){
			x = base.transform.localPosition.x;
			Reposition();
		}
		if(base.transform.parent.localPosition.x != px){
			px = base.transform.parent.localPosition.x;
			Reposition();
		}	
	}

	public GameObject GetCenterMostChild()
	{
		GameObject result = null;
		// Distances are clamped to 1, so beyond one unit every child ties. The strict < then keeps
		// the earliest of them.
		float bestDistance = 0f;
		for (int i = 0; i < children.Count; i++)
		{
			float distance = Mathf.Abs(base.transform.parent.position.x - children[i].gameObject.transform.position.x);
			float valueScaleLinear = Mathf.Min(Mathf.Abs(distance), 1f);
			if (result == null || valueScaleLinear < bestDistance)
			{
				result = children[i].gameObject;
				bestDistance = valueScaleLinear;
			}
		}
		return result;
	}
}
