// Unity engine stand-in: MonoBehaviour, whose messages (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit) the frame loop finds by reflection.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_EnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator routine = m.Invoke(this, args) as IEnumerator;
			if (routine == null)
			{
				return null;
			}
			Coroutine c = StartCoroutine(routine);
			if (c != null)
			{
				c.m_MethodName = methodName;
			}
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutine.StopMatching(this, c => c.m_Routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutine.StopMatching(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutine.StopMatching(this, c => c.m_MethodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Coroutine.StopMatching(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}

	}
}
