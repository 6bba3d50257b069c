// Stands in for the NGUI plug-in: UICamera, the event camera of the UI; it keeps its settings and knows the live UI cameras.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static readonly List<UICamera> list = new List<UICamera>();

	public bool allowMultiTouch = true;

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
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
