// Unity engine stand-in: coroutines and the yield instructions they wait on.
// A coroutine runs to its first yield when started; the frame loop resumes it after Update
// (null, WaitForSeconds, a finished Coroutine, an AsyncOperation, a CustomYieldInstruction)
// or at the end of the frame (WaitForEndOfFrame). A yielded IEnumerator runs nested.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone = true;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public float progress
		{
			// Progress is only 0 or 1 in this stub; Unity reports values in between while the
			// operation runs.
			get { return m_IsDone ? 1f : 0f; }
		}

		public int priority { get; set; }

	}

	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		float m_ResumeAt;
		int m_LastStepFrame;
		internal bool m_Done;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			c.m_Stack.Push(routine);
			s_Running.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopMatching(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Owner == (object)owner && match(c))
				{
					c.Finish();
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			StopMatching(owner, c => true);
		}

		internal static void Clear()
		{
			s_Running.Clear();
		}

		// Resumes the coroutines whose wait is over; endOfFrame selects those waiting for WaitForEndOfFrame.
		internal static void Step(bool endOfFrame)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done)
				{
					continue;
				}
				if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy)
				{
					c.Finish();
					continue;
				}
				if (c.IsReady(endOfFrame))
				{
					c.Advance();
				}
			}
		}

		bool IsReady(bool endOfFrame)
		{
			if (m_Wait is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || m_LastStepFrame == Time.frameCount)
			{
				return false;
			}
			if (m_Wait is WaitForSeconds)
			{
				return Time.time >= m_ResumeAt;
			}
			Coroutine other = m_Wait as Coroutine;
			if (other != null)
			{
				return other.m_Done;
			}
			AsyncOperation op = m_Wait as AsyncOperation;
			if (op != null)
			{
				return op.isDone;
			}
			CustomYieldInstruction custom = m_Wait as CustomYieldInstruction;
			if (custom != null)
			{
				return !custom.keepWaiting;
			}
			return true;
		}

		void Advance()
		{
			m_LastStepFrame = Time.frameCount;
			m_Wait = null;
			while (!m_Done && m_Stack.Count > 0)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (m_Done)
				{
					return;
				}
				if (!moved)
				{
					m_Stack.Pop();
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null && !(current is CustomYieldInstruction))
				{
					m_Stack.Push(nested);
					continue;
				}
				m_Wait = current;
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null)
				{
					m_ResumeAt = Time.time + seconds.m_Seconds;
				}
				return;
			}
			Finish();
		}

		void Finish()
		{
			m_Done = true;
			m_Stack.Clear();
			s_Running.Remove(this);
		}
	}
}
