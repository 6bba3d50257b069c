/*
 * Hands out a fill's piece set ids in loop order, wrapping at the end, and can restart the loop at
 * each move.
 */
using System.Collections.Generic;
using System.Linq;

public class Filler
{
	FillerData m_Data;
	int m_nNext;

	public Filler(FillerData fd)
	{
		m_Data = fd;
		m_nNext = 0;
	}

	public IEnumerable<string> allPSDs { get { return m_Data.m_FillLoop.Distinct(); } }

	public int GetNumInFill(string setid)
	{
		return m_Data.m_FillLoop.Count(s => s == setid);
	}

	public void ResetTimedFillForMove()
	{
		if (m_Data.m_RestartEachMove)
		{
			m_nNext = 0;
		}
	}

	public string CalcNextFill()
	{
		if (m_Data.m_FillLoop.Count == 0)
		{
			return null;
		}
		// With a loop of three, calls return items 0, 1, 2, 0 and so on.
		string s = m_Data.m_FillLoop[m_nNext % m_Data.m_FillLoop.Count];
		m_nNext = (m_nNext + 1) % m_Data.m_FillLoop.Count;
		return s;
	}
}
