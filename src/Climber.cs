using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A friend climbing up a column of the board toward the rope that hangs over its top. It stands
/// on a spot over the piece there; each match made on or next to its spot lifts it one spot up
/// (after the move's fill, when MatchThree_crMoveClimbers runs crMoveAll). A climber on the top
/// spot of its column grabs the rope and jumps off the board, which saves it.
/// </summary>
public class Climber : MonoBehaviour
{
	public Animator m_Animator;
	public float m_ClimbTime = 0.3f;

	static List<Climber> ms_Climbers = new List<Climber>();
	static ZEventBank ms_EventBank = null;

	public CRPair coordinates { get; private set; }
	public ClimberRope rope { get; private set; }
	// Spots earned by matches and not climbed yet.
	public int pendingClimbs { get; private set; }
	public bool isMoving { get; private set; }
	public bool onBoard { get; private set; }
	public bool saved { get; private set; }

	public static List<Climber> all { get { return ms_Climbers; } }

	public void Setup(CRPair crBottom, ClimberRope climberRope)
	{
		coordinates = crBottom;
		rope = climberRope;
		pendingClimbs = 0;
		PlaceAt(coordinates);
	}

	/// <summary>
	/// Puts the climber in play; with bAnimate it plays its entrance.
	/// </summary>
	public void AddToBoard(bool bAnimate)
	{
		if (onBoard)
			return;
		onBoard = true;
		ms_Climbers.Add(this);
		if (ms_EventBank == null)
		{
			ms_EventBank = new ZEventBank(new[] {
				ZEventBank.Listener<DestroyBlockEvent>(OnDestroyBlockEvent),
				ZEventBank.Listener<PuzzleDestroyedEvent>(OnPuzzleDestroyedEvent),
			});
		}
		if (bAnimate && m_Animator != null)
		{
			m_Animator.SetTrigger("enter");
		}
	}

	public void RemoveFromBoard()
	{
		onBoard = false;
		ms_Climbers.Remove(this);
		if (ms_Climbers.Count == 0 && ms_EventBank != null)
		{
			ms_EventBank.RemoveAll();
			ms_EventBank = null;
		}
	}

	/// <summary>
	/// The spot the climber would move to next, or null at the top of its column.
	/// </summary>
	public BoardSpot GetSpotAbove()
	{
		BoardSpot bs = Puzzle.get.GetBoardSpot(coordinates + CRPair.GetRelative(CRPair.eRelatives.top));
		if (bs == null || bs.offBoard || bs.steelBlocked)
			return null;
		return bs;
	}

	public bool IsOnTop()
	{
		return GetSpotAbove() == null;
	}

	public bool IsOnOrNextTo(CRPair cr)
	{
		return Mathf.Abs(cr.row - coordinates.row) + Mathf.Abs(cr.col - coordinates.col) <= 1;
	}

	/// <summary>
	/// Climbs every spot earned: one spot up per pending climb, jumping off from the top.
	/// </summary>
	public IEnumerator crClimb()
	{
		while (pendingClimbs > 0 && onBoard)
		{
			--pendingClimbs;
			isMoving = true;
			if (IsOnTop())
			{
				yield return StartCoroutine(crJump());
				break;
			}

			ZEventSystem.Raise(new ClimberEvent(ClimberEvent.eActions.climb));
			if (m_Animator != null)
				m_Animator.SetTrigger("climb");
			Vector3 vFrom = transform.localPosition;
			coordinates = coordinates + CRPair.GetRelative(CRPair.eRelatives.top);
			Vector3 vTo = SpotPosition(coordinates);
			for (float t = 0.0f; t < m_ClimbTime; t += Time.deltaTime)
			{
				transform.localPosition = Vector3.Lerp(vFrom, vTo, t / m_ClimbTime);
				yield return null;
			}
			transform.localPosition = vTo;
			isMoving = false;
		}
		pendingClimbs = 0;
		isMoving = false;
	}

	IEnumerator crJump()
	{
		saved = true;
		RemoveFromBoard();
		if (rope != null)
			rope.TriggerRopeExit();
		if (m_Animator != null)
			m_Animator.SetTrigger("jump");
		ZEventSystem.Raise(new ClimberEvent(ClimberEvent.eActions.jump));
		yield return new WaitForSeconds(m_ClimbTime);
		ZEventSystem.Raise(new ClimberEvent(ClimberEvent.eActions.destroyed));
		isMoving = false;
		ZDestroy.Destroy(gameObject);
	}

	/// <summary>
	/// Moves every climber with climbs earned; waits until all have arrived.
	/// </summary>
	public static IEnumerator crMoveAll()
	{
		foreach (Climber c in new List<Climber>(ms_Climbers))
		{
			if (c != null && c.pendingClimbs > 0 && !c.isMoving)
				c.StartCoroutine(c.crClimb());
		}
		while (AnyMoving())
			yield return null;
	}

	public static bool AnyMoving()
	{
		foreach (Climber c in ms_Climbers)
		{
			if (c != null && c.isMoving)
				return true;
		}
		return false;
	}

	public static bool AnyPending()
	{
		foreach (Climber c in ms_Climbers)
		{
			if (c != null && c.pendingClimbs > 0)
				return true;
		}
		return false;
	}

	void PlaceAt(CRPair cr)
	{
		transform.localPosition = SpotPosition(cr);
	}

	Vector3 SpotPosition(CRPair cr)
	{
		BoardSpot bs = Puzzle.get.GetBoardSpot(cr);
		Vector3 v = bs != null ? bs.localPosition : transform.localPosition;
		// In front of the pieces.
		v.z = transform.localPosition.z;
		return v;
	}

	void OnDestroy()
	{
		if (onBoard)
			RemoveFromBoard();
	}

	static void OnDestroyBlockEvent(DestroyBlockEvent e)
	{
		if (e.matchBlock == null || Puzzle.get == null)
			return;
		HashSet<BoardSpot> spots = e.matchBlock.ToHashSet(Puzzle.get);
		foreach (Climber c in ms_Climbers)
		{
			foreach (BoardSpot bs in spots)
			{
				if (bs != null && c.IsOnOrNextTo(bs.coordinates))
				{
					++c.pendingClimbs;
					break;
				}
			}
		}
	}

	static void OnPuzzleDestroyedEvent(PuzzleDestroyedEvent e)
	{
		ms_Climbers.Clear();
		if (ms_EventBank != null)
		{
			ms_EventBank.RemoveAll();
			ms_EventBank = null;
		}
	}
}
