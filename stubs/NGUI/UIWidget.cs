// Stands in for the NGUI plug-in: UIWidget, the base of every drawn element; it holds colour, size and depth and draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	protected bool mChanged = true;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				MarkAsChanged();
			}
		}
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				MarkAsChanged();
			}
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				MarkAsChanged();
			}
		}
	}

	public int width
	{
		get { return mWidth; }
		set
		{
			if (mWidth != value)
			{
				mWidth = value;
				MarkAsChanged();
			}
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			if (mHeight != value)
			{
				mHeight = value;
				MarkAsChanged();
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				MarkAsChanged();
			}
		}
	}

	// The nearest panel at or above this widget, which would draw it.
	public UIPanel panel
	{
		get { return NGUITools.FindInParents<UIPanel>(gameObject); }
	}

	// Where the pivot sits within the rectangle: (0, 0) bottom left, (1, 1) top right.
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	// The rectangle's corners in this widget's own space: bottom left, top left, top right, bottom right.
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	// The same corners in world space.
	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < corners.Length; i++)
			{
				corners[i] = transform.TransformPoint(corners[i]);
			}
			return corners;
		}
	}

	// Nothing is drawn: the flag only records that the widget's look changed since its panel last refreshed.
	public virtual void MarkAsChanged()
	{
		mChanged = true;
	}

	internal bool hasChanged
	{
		get { return mChanged; }
	}

	internal void ClearChanged()
	{
		mChanged = false;
	}
}
