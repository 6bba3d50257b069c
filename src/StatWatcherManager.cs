using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one StatWatcher for each stat type. The game reports a stat through ReportStat (the
/// puzzle for gems, blockers, boosters, stars, points and finished levels; the social side for
/// hearts and life lines), and whoever counts a stat listens on FindWatcher's watcher.
/// </summary>
public class StatWatcherManager
{
	private static StatWatcherManager ms_Instance;

	private Dictionary<Stat.StatType, StatWatcher> m_Watchers = new Dictionary<Stat.StatType, StatWatcher>();
	private ZEventBank m_EventBank;

	// The round whose result was reported: its progress is raised again on any later score change.
	private PuzzleProgressEvent m_ReportedRound;

	// The puzzle's own events feed the gem stats and the round's result.
	private StatWatcherManager()
	{
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<PuzzlePieceDestroyed>(OnPuzzlePieceDestroyed),
			ZEventBank.Listener<PuzzleProgressEvent>(OnPuzzleProgressEvent));
	}

	/// <summary>
	/// A round's result is reported as its progress ends it, before the round-over presentation
	/// banks the daily challenge: points for a finished round, a level and its stars for a won one.
	/// </summary>
	private void OnPuzzleProgressEvent(PuzzleProgressEvent e)
	{
		if (!e.roundOver || e.quitFail || e == m_ReportedRound)
		{
			return;
		}
		m_ReportedRound = e;
		ReportStat(Stat.StatType.EarnPoints, e.score);
		if (e.goalAchieved)
		{
			ReportStat(Stat.StatType.CompleteLevels, 1);
			ReportStat(Stat.StatType.EarnStars, Mathf.Max(1, e.stars));
		}
	}

	/// <summary>
	/// A gem taken off the board in play counts as any gem and as its own colour; pieces replaced,
	/// leaving silently or torn down with the board (they are not dying) do not count.
	/// </summary>
	private void OnPuzzlePieceDestroyed(PuzzlePieceDestroyed e)
	{
		PuzzlePiece pp = e.pp;
		if (pp == null || !pp.isDying || e.type == PuzzlePieceDestroyed.types.replaced || pp.m_DieMode == PuzzlePiece.eDieModes.silent || pp.m_MatchingPieceType == PuzzlePiece.eMatchingPieceType.none)
		{
			return;
		}
		ReportStat(Stat.StatType.CollectAnyGem, 1);
		ReportStat(Stat.StatType.CollectSingleGem, 1, 0, pp.m_MatchingPieceType.ToString());
	}

	public static StatWatcherManager instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = new StatWatcherManager();
			}
			return ms_Instance;
		}
	}

	/// <summary>
	/// The watcher of a stat; None is no stat and has none.
	/// </summary>
	public StatWatcher FindWatcher(Stat.StatType eType)
	{
		if (eType == Stat.StatType.None)
		{
			return null;
		}
		StatWatcher oWatcher;
		if (!m_Watchers.TryGetValue(eType, out oWatcher))
		{
			oWatcher = new StatWatcher();
			m_Watchers[eType] = oWatcher;
		}
		return oWatcher;
	}

	public void ReportStat(Stat.StatType eType, double dValueIncrement, int nIntExtraData = 0, string sStringExtraData = null)
	{
		StatWatcher oWatcher = FindWatcher(eType);
		if (oWatcher != null)
		{
			oWatcher.Report(dValueIncrement, nIntExtraData, sStringExtraData);
		}
	}
}
