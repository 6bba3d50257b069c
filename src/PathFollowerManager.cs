using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds a build-path level's followers, entrances and exits, keeps each follower's best path
/// up to date and sends followers on their way once their path is complete.
/// </summary>
public class PathFollowerManager
{
	List<PathFollower> m_Followers = new List<PathFollower>();
	List<PathExit> m_Exits = new List<PathExit>();
	ZEventBank m_EventBank = null;

	public PathFollowerManager()
	{
		m_EventBank = new ZEventBank(new[] {
			ZEventBank.Listener<PuzzleMoveCompleteEvent>(OnPuzzleMoveCompleteEvent),
		});
	}

	public List<PathFollower> followers { get { return m_Followers; } }

	public void ClearListeners()
	{
		if (m_EventBank != null)
		{
			m_EventBank.RemoveAll();
			m_EventBank = null;
		}
	}

	public List<PathFollower> BuildAll(List<PuzzleLevel.PathFollowerData> dataList)
	{
		m_Followers = new List<PathFollower>();
		m_Exits = new List<PathExit>();
		if (dataList == null)
			return m_Followers;

		Puzzle puzzle = Puzzle.get;
		ObjectiveBuildPathRes res = ObjectiveResManager.instance != null ?
			ObjectiveResManager.instance.GetLoadedObjectiveRes(PuzzleLevel.CollectibleRequirement.CTypes.BuildPath.ToString()) as ObjectiveBuildPathRes : null;

		foreach (PuzzleLevel.PathFollowerData data in dataList)
		{
			CRPair crEntrance = new CRPair(data.m_Start);
			CRPair crExit = new CRPair(data.m_Exit);

			// Followers sharing an exit share its object.
			PathExit exit = null;
			foreach (PathExit pe in m_Exits)
			{
				if (pe.coords == crExit)
					exit = pe;
			}
			if (exit == null)
			{
				GameObject pfExit = res != null ? res.GetPathExitPrefab() : null;
				GameObject goExit = pfExit != null ? Prefabber.Build(pfExit, puzzle.transform, true) : NewObject("PathExit", puzzle.transform);
				exit = goExit.GetComponent<PathExit>();
				if (exit == null)
					exit = goExit.AddComponent<PathExit>();
				if (exit.m_Animator == null)
					exit.m_Animator = goExit.GetComponent<Animator>();
				if (exit.m_Animator == null)
					exit.m_Animator = goExit.AddComponent<Animator>();
				exit.Setup(pfExit != null ? pfExit : goExit, crExit);
				m_Exits.Add(exit);
			}

			GameObject pfEntrance = res != null ? res.GetPathEntrancePrefab() : null;
			if (pfEntrance != null)
			{
				GameObject goEntrance = Prefabber.Build(pfEntrance, puzzle.transform, true);
				goEntrance.transform.localPosition = puzzle.GetBoardSpot(crEntrance).localPosition;
			}
			// The follower's own spot is path.
			puzzle.GetBoardSpot(crEntrance).ForceAddPath();

			GameObject pfFollower = res != null ? res.GetPathFollowerPrefab() : null;
			GameObject goFollower = pfFollower != null ? Prefabber.Build(pfFollower, puzzle.transform, true) : NewObject("PathFollower", puzzle.transform);
			PathFollower follower = goFollower.GetComponent<PathFollower>();
			if (follower == null)
				follower = goFollower.AddComponent<PathFollower>();
			follower.Setup(crEntrance, exit);
			m_Followers.Add(follower);
		}
		RefreshBestPaths();
		return m_Followers;
	}

	static GameObject NewObject(string sName, Transform tParent)
	{
		GameObject go = new GameObject(sName);
		go.transform.SetParent(tParent, false);
		return go;
	}

	public List<PathExit> GetExits()
	{
		return m_Exits;
	}

	public void RefreshBestPaths()
	{
		foreach (PathFollower pf in m_Followers)
		{
			if (pf != null && !pf.done)
				pf.RefreshBestPath();
		}
	}

	/// <summary>
	/// Spots still needing path over every follower's best way; a follower with no way at all
	/// counts the board's spot count.
	/// </summary>
	public int CalcHitsLeftEstimate()
	{
		int n = 0;
		foreach (PathFollower pf in m_Followers)
		{
			if (pf == null || pf.done)
				continue;
			n += pf.hitsLeft >= 0 ? pf.hitsLeft : Puzzle.get.rows * Puzzle.get.cols;
		}
		return n;
	}

	public bool AnyMoving()
	{
		foreach (PathFollower pf in m_Followers)
		{
			if (pf != null && pf.isMoving)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Sends every follower with a complete path on its way and waits until they have left;
	/// reports whether any walked.
	/// </summary>
	public IEnumerator crCheckPaths(System.Action<bool> anyWalked)
	{
		RefreshBestPaths();
		bool bAny = false;
		foreach (PathFollower pf in m_Followers)
		{
			if (pf != null && pf.canWalk)
			{
				bAny = true;
				pf.StartCoroutine(pf.crWalk());
			}
		}
		while (AnyMoving())
			yield return null;
		if (anyWalked != null)
			anyWalked(bAny);
	}

	void OnPuzzleMoveCompleteEvent(PuzzleMoveCompleteEvent e)
	{
		RefreshBestPaths();
	}
}
