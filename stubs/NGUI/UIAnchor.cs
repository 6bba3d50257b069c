// Stands in for the NGUI plug-in: UIAnchor keeps its object at a side of a container widget, or of the screen seen by its camera.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center
	}

	public Camera uiCamera;
	public GameObject container;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	bool mStarted;

	void Start()
	{
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		mStarted = true;
		Update();
	}

	void Update()
	{
		if (!mStarted)
		{
			return;
		}
		ForceUpdate();
		if (runOnlyOnce)
		{
			enabled = false;
		}
	}

	// Places the object now.
	public void ForceUpdate()
	{
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		Vector2 f = SideFactor(side) + relativeOffset;
		// Only a UIWidget container is used here; NGUI's UIAnchor also anchors to a UIPanel
		// container.
		UIWidget widget = container != null ? container.GetComponent<UIWidget>() : null;
		Vector3 world;
		if (widget != null)
		{
			Vector3[] c = widget.worldCorners;
			Vector3 alongX = c[3] - c[0];
			Vector3 alongY = c[1] - c[0];
			world = c[0] + alongX * f.x + alongY * f.y;
		}
		else if (uiCamera != null)
		{
			world = uiCamera.ViewportToWorldPoint(new Vector3(f.x, f.y, 0f));
		}
		else
		{
			return;
		}
		if (pixelOffset != Vector2.zero)
		{
			if (uiCamera != null)
			{
				Vector3 screen = uiCamera.WorldToScreenPoint(world);
				world = uiCamera.ScreenToWorldPoint(new Vector3(screen.x + pixelOffset.x, screen.y + pixelOffset.y, screen.z));
			}
			else
			{
				world += new Vector3(pixelOffset.x, pixelOffset.y, 0f);
			}
		}
		world.z = transform.position.z;
		transform.position = world;
	}

	static Vector2 SideFactor(Side s)
	{
		switch (s)
		{
			case Side.BottomLeft: return new Vector2(0f, 0f);
			case Side.Left: return new Vector2(0f, 0.5f);
			case Side.TopLeft: return new Vector2(0f, 1f);
			case Side.Top: return new Vector2(0.5f, 1f);
			case Side.TopRight: return new Vector2(1f, 1f);
			case Side.Right: return new Vector2(1f, 0.5f);
			case Side.BottomRight: return new Vector2(1f, 0f);
			case Side.Bottom: return new Vector2(0.5f, 0f);
			default: return new Vector2(0.5f, 0.5f);
		}
	}
}
