using System;
using UnityEngine;

/// <summary>
/// Beside an event map: names the popups of its map (out of lives, pregame) and keeps the level map it
/// was set up for.
/// </summary>
public class UICustomMap : MonoBehaviour
{
	[Serializable]
	public class UIPaths
	{
		public string m_OutOfLives;
		public string m_PregameScreen;
	}

	public UIPaths m_UI = new UIPaths();

	[NonSerialized]
	public CustomLevelMap m_LevelMap;

	public void Setup(CustomLevelMap levelMap)
	{
		m_LevelMap = levelMap;
	}
}
