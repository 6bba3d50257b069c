using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints the map's lit materials by how far up the map the camera is: colour keys by world
/// height, blended between the two around the camera.
/// </summary>
public class MapAmbientLightDriver : MonoBehaviour
{
	[Serializable]
	public class ColorKey
	{
		public float m_Height;
		public Color m_Color = Color.white;
	}

	public static MapAmbientLightDriver instance { get; private set; }

	public string m_ColorProperty = "_AmbientColor";
	public List<Material> m_Materials = new List<Material>();
	// In rising height.
	public List<ColorKey> m_Keys = new List<ColorKey>();

	public Color currentColor { get; private set; }

	void Awake()
	{
		instance = this;
		currentColor = Color.white;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void UpdateColor()
	{
		Camera cam = Camera.main;
		if (cam == null || m_Keys.Count == 0)
		{
			return;
		}
		currentColor = CalcColor(cam.transform.position.y);
		foreach (Material mat in m_Materials)
		{
			if (mat != null)
			{
				mat.SetColor(m_ColorProperty, currentColor);
			}
		}
	}

	public Color CalcColor(float fHeight)
	{
		if (fHeight <= m_Keys[0].m_Height)
		{
			return m_Keys[0].m_Color;
		}
		for (int i = 1; i < m_Keys.Count; i++)
		{
			if (fHeight < m_Keys[i].m_Height)
			{
				float t = Mathf.InverseLerp(m_Keys[i - 1].m_Height, m_Keys[i].m_Height, fHeight);
				return Color.Lerp(m_Keys[i - 1].m_Color, m_Keys[i].m_Color, t);
			}
		}
		return m_Keys[m_Keys.Count - 1].m_Color;
	}
}
