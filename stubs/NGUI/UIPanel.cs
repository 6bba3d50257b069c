// Stands in for the NGUI plug-in: UIPanel, the owner of the widgets below it; it keeps alpha, depth and its clip region and draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip
	}

	[SerializeField] protected float mAlpha = 1f;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Clipping mClipping = Clipping.None;
	// Centre x, y and size width, height of the clip region in the panel's space.
	[SerializeField] protected Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] protected Vector2 mClipOffset = Vector2.zero;
	[SerializeField] protected Vector2 mClipSoftness = new Vector2(4f, 4f);

	int mRefreshCount;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	// The clip region moved by the clip offset, as the panel sees it now.
	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	// How many times the panel has been told to rebuild; a drawing panel would redraw its widgets here.
	public int refreshCount
	{
		get { return mRefreshCount; }
	}

	public void Refresh()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
		{
			if (w.panel == this)
			{
				w.ClearChanged();
			}
		}
		mRefreshCount++;
	}

	// Moves target so that its widgets lie within this panel's clip region (centred when they are larger).
	// Without clipping the panel has no bounds of its own and target stays. The move is immediate either way.
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		if (target == null || mClipping == Clipping.None)
		{
			return false;
		}
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		Vector4 cr = finalClipRegion;
		Vector2 half = new Vector2(cr.z * 0.5f, cr.w * 0.5f);
		if (mClipping == Clipping.SoftClip)
		{
			half -= mClipSoftness;
		}
		Vector2 offset = new Vector2(ConstrainAxis(b.min.x, b.max.x, cr.x - half.x, cr.x + half.x), ConstrainAxis(b.min.y, b.max.y, cr.y - half.y, cr.y + half.y));
		if (offset.sqrMagnitude < 1e-8f)
		{
			return false;
		}
		Vector3 worldOffset = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)) - transform.TransformPoint(Vector3.zero);
		target.position = target.position + worldOffset;
		return true;
	}

	static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		if (max - min > areaMax - areaMin)
		{
			return (areaMin + areaMax) * 0.5f - (min + max) * 0.5f;
		}
		if (min < areaMin)
		{
			return areaMin - min;
		}
		if (max > areaMax)
		{
			return areaMax - max;
		}
		return 0f;
	}
}
