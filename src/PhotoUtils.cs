using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes share screenshots: at the end of the frame it hides what the info lists, raises
/// ToggleElementsForScreenshotEvent around the shot and hands the picture (blank here: nothing is
/// drawn) to the callback with the friend tags it was given.
/// </summary>
public class PhotoUtils : MonoBehaviour
{
	public delegate void TakeScreenshotFinishedCallback(Texture2D texture, List<SharePhotoTag> tags);

	public class CustomScreenShotInfo
	{
		public Camera m_Camera;
		public float m_fDesiredAspectRatio = 1f;
		public float m_fScaleOrthoSize = 1f;
		public Vector3 m_WorldSpaceTopLeft;
		public Vector3 m_WorldSpaceBottomRight;
		public bool m_WorldSpaceDefined;
		public List<GameObject> m_DisableForScreenshot = new List<GameObject>();
	}

	public int m_ShotHeight = 512;

	static PhotoUtils s_Instance;

	public static PhotoUtils Get
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("PhotoUtils");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<PhotoUtils>();
			}
			return s_Instance;
		}
	}

	public Coroutine makeScreenshotTextureCR(List<SharePhotoTag> tags, Action<Texture2D, List<SharePhotoTag>> callback, CustomScreenShotInfo info)
	{
		return StartCoroutine(crMakeScreenshot(tags, callback, info ?? new CustomScreenShotInfo()));
	}

	IEnumerator crMakeScreenshot(List<SharePhotoTag> tags, Action<Texture2D, List<SharePhotoTag>> callback, CustomScreenShotInfo info)
	{
		yield return new WaitForEndOfFrame();

		List<GameObject> hidden = new List<GameObject>();
		foreach (GameObject go in info.m_DisableForScreenshot)
		{
			if (go != null && go.activeSelf)
			{
				go.SetActive(false);
				hidden.Add(go);
			}
		}
		ZEventSystem.Raise(new ToggleElementsForScreenshotEvent(true));

		// The shot covers the defined world rectangle, else the camera's view widened to the ratio.
		float fAspect = info.m_fDesiredAspectRatio > 0f ? info.m_fDesiredAspectRatio : 1f;
		if (info.m_WorldSpaceDefined)
		{
			float fWidth = Mathf.Abs(info.m_WorldSpaceBottomRight.x - info.m_WorldSpaceTopLeft.x);
			float fHeight = Mathf.Abs(info.m_WorldSpaceTopLeft.y - info.m_WorldSpaceBottomRight.y);
			if (fWidth > 0f && fHeight > 0f)
			{
				fAspect = fWidth / fHeight;
			}
		}
		Texture2D texture = new Texture2D(Mathf.Max(1, Mathf.RoundToInt(m_ShotHeight * fAspect)), m_ShotHeight);

		ZEventSystem.Raise(new ToggleElementsForScreenshotEvent(false));
		foreach (GameObject go in hidden)
		{
			if (go != null)
			{
				go.SetActive(true);
			}
		}

		if (callback != null)
		{
			callback(texture, tags);
		}
	}
}
