// Unity engine stand-in: AnimationClip (a blank placeholder with a length, wrap mode and the events it fires), AnimationEvent, WrapMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds no curves, so length is the stored value and not measured from keyframes as in Unity,
	/// and a clip only gives a player its length, wrap mode and the events it sends.
	/// </summary>
	public sealed class AnimationClip : Object
	{
		[SerializeField] internal float m_Length;
		[SerializeField] internal WrapMode m_WrapMode = WrapMode.Default;
		[SerializeField] internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public float length
		{
			get { return m_Length; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

		public bool isLooping
		{
			get { return m_WrapMode == WrapMode.Loop || m_WrapMode == WrapMode.PingPong; }
		}

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set
			{
				m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]);
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			m_Events.Add(evt);
		}

		// Sends the events whose time lies in the played span [from, to] (from itself only when first), cycle by cycle when looping.
		internal void FireEvents(GameObject target, float from, float to, bool loop, bool first)
		{
			if (m_Events.Count == 0 || target == null)
			{
				return;
			}
			List<AnimationEvent> due = new List<AnimationEvent>();
			if (to < from)
			{
				foreach (AnimationEvent e in m_Events)
				{
					if (e.time >= to && (first ? e.time <= from : e.time < from))
					{
						due.Add(e);
					}
				}
			}
			else if (loop && m_Length > 0f)
			{
				int k0 = (int)Math.Floor(from / m_Length);
				int k1 = (int)Math.Floor(to / m_Length);
				for (int k = k0; k <= k1; k++)
				{
					foreach (AnimationEvent e in m_Events)
					{
						float g = k * m_Length + e.time;
						if ((first ? g >= from : g > from) && g <= to)
						{
							due.Add(e);
						}
					}
				}
			}
			else
			{
				foreach (AnimationEvent e in m_Events)
				{
					if ((first ? e.time >= from : e.time > from) && e.time <= to)
					{
						due.Add(e);
					}
				}
			}
			due.Sort((a, b) => a.time.CompareTo(b.time));
			foreach (AnimationEvent e in due)
			{
				Send(target, e);
			}
		}

		// Calls the event's function on the object's scripts, passing the parameter its signature asks for.
		internal static void Send(GameObject target, AnimationEvent e)
		{
			if (target == null || !target.activeInHierarchy || string.IsNullOrEmpty(e.functionName))
			{
				return;
			}
			bool received = target.Deliver(e.functionName, t => Argument(e, t));
			if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("'" + target.name + "' AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
			}
		}

		// The parameter of the event that a receiver's signature asks for.
		static object Argument(AnimationEvent e, Type t)
		{
			if (t == typeof(string))
			{
				return e.stringParameter;
			}
			if (t == typeof(int))
			{
				return e.intParameter;
			}
			if (t == typeof(float))
			{
				return e.floatParameter;
			}
			if (t.IsEnum)
			{
				return Enum.ToObject(t, e.intParameter);
			}
			if (t == typeof(AnimationEvent))
			{
				return e;
			}
			if (t.IsInstanceOfType(e.objectReferenceParameter))
			{
				return e.objectReferenceParameter;
			}
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}
	}

	[Serializable]
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public string stringParameter = "";
		public int intParameter;
		public float floatParameter;
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}
}
