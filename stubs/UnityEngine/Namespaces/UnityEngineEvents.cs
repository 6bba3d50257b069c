// Unity engine stand-in: UnityEngine.Events, imported by the scripts but barely used; UnityAction and a UnityEvent that calls its listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			m_Listeners.Remove(call);
		}

		public void Invoke()
		{
			foreach (UnityAction a in m_Listeners.ToArray())
			{
				a();
			}
		}
	}
}
