// Stands in for the NGUI plug-in: UICamera, an event camera. It keeps its settings, knows the live event cameras and,
// as NGUI's touch handling, turns the pointer (as the host feeds Input) into messages to the collider under it:
// OnPress(true) at a press, OnPress(false) at the release and OnClick when the release is on the pressed object.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// The live event cameras, the deepest first (the one drawn on top takes a touch first).
	public static readonly List<UICamera> list = new List<UICamera>();

	public bool allowMultiTouch = true;

	// The object the pointer went down on, until it is released.
	static GameObject mPressed;

	Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null)
			{
				mCam = GetComponent<Camera>();
			}
			return mCam;
		}
	}

	void OnEnable()
	{
		if (!list.Contains(this))
		{
			list.Add(this);
		}
		list.Sort((a, b) => Depth(b).CompareTo(Depth(a)));
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	static float Depth(UICamera uic)
	{
		return uic.cachedCamera != null ? uic.cachedCamera.depth : 0f;
	}

	// Only the first event camera handles the pointer, for all of them.
	void Update()
	{
		if (list.Count == 0 || list[0] != this)
		{
			return;
		}
		Vector3 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			mPressed = Raycast(pos);
			Notify(mPressed, "OnPress", true);
		}
		if (Input.GetMouseButtonUp(0))
		{
			GameObject pressed = mPressed;
			mPressed = null;
			Notify(pressed, "OnPress", false);
			if (pressed != null && Raycast(pos) == pressed)
			{
				Notify(pressed, "OnClick", null);
			}
		}
	}

	static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	// The object of the nearest active, enabled collider under the screen point, each collider seen through the camera
	// that draws it; the event cameras are tried in turn and the first that finds one wins.
	public static GameObject Raycast(Vector3 screenPos)
	{
		Collider[] colliders = Object.FindObjectsOfType<Collider>();
		foreach (UICamera uic in list)
		{
			Camera cam = uic.cachedCamera;
			if (cam == null || !cam.isActiveAndEnabled)
			{
				continue;
			}
			Ray ray = cam.ScreenPointToRay(screenPos);
			float nearest = cam.farClipPlane - cam.nearClipPlane;
			GameObject found = null;
			foreach (Collider col in colliders)
			{
				RaycastHit hit;
				if (FindCameraFor(col.gameObject) == cam && col.Raycast(ray, out hit, nearest))
				{
					nearest = hit.distance;
					found = col.gameObject;
				}
			}
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	// The camera that draws go: a widget is drawn by its panel, on the panel's layer; any other object on its own layer.
	public static Camera FindCameraFor(GameObject go)
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(go);
		return NGUITools.FindCameraForLayer(panel != null ? panel.gameObject.layer : go.layer);
	}
}
