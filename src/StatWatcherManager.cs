using System.Collections.Generic;

/// <summary>
/// Holds one StatWatcher for each stat type. The game reports a stat through ReportStat (the
/// puzzle for gems, blockers, boosters, stars, points and finished levels; the social side for
/// hearts and life lines), and whoever counts a stat listens on FindWatcher's watcher.
/// </summary>
public class StatWatcherManager
{
	private static StatWatcherManager ms_Instance;

	private Dictionary<Stat.StatType, StatWatcher> m_Watchers = new Dictionary<Stat.StatType, StatWatcher>();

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
