using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A customer waiting at a path entrance for a way to the exit. Matches build path on the spots
/// they clear; once every spot from the follower to its exit has path, the follower walks it and
/// leaves through the exit, which counts toward a build-path objective. Its best path is the way
/// needing the fewest spots still without path.
/// </summary>
public class PathFollower : MonoBehaviour
{
	public Animator m_Animator;
	public float m_StepTime = 0.3f;

	public CRPair coordinates { get; private set; }
	public PathExit exit { get; private set; }
	public List<CRPair> bestPath { get; private set; }
	// Spots on the best path still without path; -1 when no way exists.
	public int hitsLeft { get; private set; }
	public bool isMoving { get; private set; }
	public bool done { get; private set; }

	public void Setup(CRPair crEntrance, PathExit pathExit)
	{
		coordinates = crEntrance;
		exit = pathExit;
		BoardSpot bs = Puzzle.get.GetBoardSpot(coordinates);
		if (bs != null)
		{
			transform.localPosition = bs.localPosition;
		}
		bestPath = new List<CRPair>();
		ZEventSystem.Raise(new PathFollowerEvent(this, PathFollowerEvent.eActions.created));
	}

	public bool canWalk { get { return !done && !isMoving && hitsLeft == 0 && bestPath.Count > 0; } }

	/// <summary>
	/// Finds the way to the exit's bottom spot over spots a follower can stand on, counting one
	/// for each spot without path (a 0-1 breadth-first search).
	/// </summary>
	public void RefreshBestPath()
	{
		Puzzle puzzle = Puzzle.get;
		bestPath = new List<CRPair>();
		hitsLeft = -1;
		if (exit == null || done)
		{
			hitsLeft = 0;
			return;
		}

		Dictionary<CRPair, int> cost = new Dictionary<CRPair, int>();
		Dictionary<CRPair, CRPair> from = new Dictionary<CRPair, CRPair>();
		LinkedList<CRPair> open = new LinkedList<CRPair>();
		cost[coordinates] = 0;
		open.AddFirst(coordinates);
		CRPair crGoal = exit.coords;

		while (open.Count > 0)
		{
			CRPair cr = open.First.Value;
			open.RemoveFirst();
			if (cr == crGoal)
				break;
			for (int i = 0; i < CRPair.m_Sides.Count; ++i)
			{
				CRPair crNext = cr + CRPair.m_Sides[i];
				BoardSpot bs = puzzle.GetBoardSpot(crNext);
				if (bs == null || bs.offBoard || bs.steelBlocked || !bs.isVisible)
					continue;
				int nStep = bs.hasPath ? 0 : 1;
				int nCost = cost[cr] + nStep;
				int nOld;
				if (cost.TryGetValue(crNext, out nOld) && nOld <= nCost)
					continue;
				cost[crNext] = nCost;
				from[crNext] = cr;
				if (nStep == 0)
					open.AddFirst(crNext);
				else
					open.AddLast(crNext);
			}
		}

		int nGoalCost;
		if (!cost.TryGetValue(crGoal, out nGoalCost))
			return;
		hitsLeft = nGoalCost;
		for (CRPair cr = crGoal; cr != coordinates; cr = from[cr])
			bestPath.Insert(0, cr);
	}

	/// <summary>
	/// Walks the best path to the exit and leaves the board.
	/// </summary>
	public IEnumerator crWalk()
	{
		if (!canWalk)
			yield break;
		isMoving = true;
		ZEventSystem.Raise(new PathFollowerEvent(this, PathFollowerEvent.eActions.beginWalk));
		if (m_Animator != null)
			m_Animator.SetBool("walk", true);
		foreach (CRPair cr in bestPath)
		{
			Vector3 vFrom = transform.localPosition;
			Vector3 vTo = Puzzle.get.GetBoardSpot(cr).localPosition;
			for (float t = 0.0f; t < m_StepTime; t += Time.deltaTime)
			{
				transform.localPosition = Vector3.Lerp(vFrom, vTo, t / m_StepTime);
				yield return null;
			}
			transform.localPosition = vTo;
			coordinates = cr;
		}
		ZEventSystem.Raise(new PathFollowerEvent(this, PathFollowerEvent.eActions.endWalk));
		exit.TriggerExitOpen();

		int nScoreID = Puzzle.get.m_ScoreHandler.getID();
		Puzzle.get.m_ScoreHandler.addScore(ScoreRes.Get.m_PathFinished, nScoreID);
		Puzzle.get.m_ScoreHandler.flushScore(nScoreID, transform.position);

		done = true;
		isMoving = false;
		ZEventSystem.Raise(new PathFollowerEvent(this, PathFollowerEvent.eActions.destroyed));
		ZDestroy.Destroy(gameObject);
	}
}
