using System.Collections.Generic;

/// <summary>
/// The feed of one stat: whatever happens in the game that counts toward the stat is reported
/// here, and every listener (a daily challenge, for one) hears each increment with its extra
/// data, such as the gem type collected or the size of a stack.
/// </summary>
public class StatWatcher
{
	private List<IStatListener> m_Listeners = new List<IStatListener>();

	public void AddListener(IStatListener oListener)
	{
		if (oListener != null && !m_Listeners.Contains(oListener))
		{
			m_Listeners.Add(oListener);
		}
	}

	public void RemoveListener(IStatListener oListener)
	{
		m_Listeners.Remove(oListener);
	}

	/// <summary>
	/// Passes the increment on to the listeners. They are called from a copy of the list, since a
	/// listener whose goal is met removes itself while it is being told.
	/// </summary>
	public void Report(double dValueIncrement, int nIntExtraData = 0, string sStringExtraData = null)
	{
		foreach (IStatListener oListener in new List<IStatListener>(m_Listeners))
		{
			oListener.UpdateListener(dValueIncrement, nIntExtraData, sStringExtraData);
		}
	}
}
