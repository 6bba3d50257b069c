using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What each actor of the cutscene playing now wears, by actor ID, so a share scene can dress its
/// actors the same way (Game.m_pCurrentCutsceneAnimInfo).
/// </summary>
public class CutsceneAnimInfo
{
	public class ActorInfo
	{
		// A zUser whose face the head shows, or the head prefab.
		public object m_pHeadUserOrPrefab;
		public GameObject m_pBodyPrefab;
		public string m_sHeadAccessory;
	}

	Dictionary<string, ActorInfo> m_Actors = new Dictionary<string, ActorInfo>();

	public void AddActorInfo(string sActorID, ActorInfo info)
	{
		m_Actors[sActorID] = info;
	}

	public ActorInfo GetActorInfo(string sActorID)
	{
		ActorInfo info;
		if (sActorID != null && m_Actors.TryGetValue(sActorID, out info))
		{
			return info;
		}
		return null;
	}
}
