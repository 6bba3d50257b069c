/*
 * While enabled, applies nonzero near and far clip plane values to the main camera and remembers
 * the values they replaced, then puts those back on disable; a zero override leaves that plane
 * untouched.
 */
using UnityEngine;

public class CameraPropertyOverride : MonoBehaviour
{
	// used to override the default camera properties.
	public float m_FarClipPlane;
	public float m_NearClipPlane;

	// store off the original values.
	float oldFarClipPlane;
	float oldNearClipPlane;

	void OnEnable()
	{
		Camera camera = Camera.main;

		if (camera != null) 
		{			
			// A saved value that stays zero is how OnDisable tells that this plane was never
			// overridden.
			if (m_FarClipPlane != 0)
			{
				oldFarClipPlane = camera.farClipPlane;
				camera.farClipPlane = m_FarClipPlane;
			}

			if (m_NearClipPlane != 0)
			{
				oldNearClipPlane = camera.nearClipPlane;
				camera.nearClipPlane = m_NearClipPlane;
			}
		}
	}

	void OnDisable()
	{
		Camera camera = Camera.main;

		if (camera != null) 
		{
			if (oldFarClipPlane != 0)
			{
				camera.farClipPlane = oldFarClipPlane;
			}

			if (oldNearClipPlane != 0)
			{
				camera.nearClipPlane = oldNearClipPlane;
			}
		}
	}

}
