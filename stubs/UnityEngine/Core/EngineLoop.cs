// Unity engine stand-in: the player loop. One frame a Step, with a fixed time step so runs repeat:
// Start for new scripts, Update, Invoke timers, coroutines, LateUpdate, end-of-frame coroutines,
// then the objects destroyed during the frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public const float FrameTime = 1f / 60f;

		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<float, Object>> s_Destroy = new List<KeyValuePair<float, Object>>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float repeat;
		}

		// Runs one frame.
		public static void Step()
		{
			Time.Advance(FrameTime);
			RunStarts();
			CallAll("FixedUpdate");
			CallAll("Update");
			RunInvokes();
			Coroutine.Step(false);
			ComponentClock.Step();
			RunStarts();
			CallAll("LateUpdate");
			Coroutine.Step(true);
			RunDestroys();
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		// Sends a message to every live script, as the player does for OnApplicationPause and OnApplicationQuit.
		public static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy)
				{
					MethodInfo m = FindMethod(mb.GetType(), message);
					if (m != null)
					{
						Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { arg } : null);
					}
				}
			}
		}

		// Empties the scene and the clock, for a fresh start.
		public static void Reset()
		{
			foreach (GameObject root in s_Roots.ToArray())
			{
				root.DestroyNow();
			}
			s_Roots.Clear();
			s_Behaviours.Clear();
			s_PendingStart.Clear();
			s_Destroy.Clear();
			s_Invokes.Clear();
			Coroutine.Clear();
			ComponentClock.Clear();
			Time.Reset();
			Input.Reset();
			Random.Reset();
		}

		public static GameObject[] RootObjects()
		{
			return s_Roots.ToArray();
		}

		internal static void AddRoot(GameObject go)
		{
			if (!s_Roots.Contains(go))
			{
				s_Roots.Add(go);
			}
		}

		internal static void RemoveRoot(GameObject go)
		{
			s_Roots.Remove(go);
		}

		// A prefab's scripts (asset objects) never wake, so the loop doesn't hold them; their clones register.
		internal static void Register(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !c.gameObject.isAsset)
			{
				s_Behaviours.Add(mb);
			}
		}

		// The component became live: its object is active in the hierarchy and, for a script, it is enabled.
		internal static void Activate(Component c)
		{
			if (c.m_Destroyed || !c.gameObject.activeInHierarchy || c.gameObject.isAsset)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null)
			{
				c.OnActiveChanged(true);
				return;
			}
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
				if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy)
				{
					return;
				}
			}
			if (mb.m_Enabled && !mb.m_EnableCalled)
			{
				mb.m_EnableCalled = true;
				CallMessage(mb, "OnEnable");
			}
			if (mb.m_Enabled && !mb.m_Started && !s_PendingStart.Contains(mb))
			{
				s_PendingStart.Add(mb);
			}
		}

		internal static void Deactivate(Component c)
		{
			Deactivate(c, false);
		}

		// The component stops being live; objectInactive when its object left the active hierarchy (coroutines stop).
		internal static void Deactivate(Component c, bool objectInactive)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null)
			{
				c.OnActiveChanged(false);
				return;
			}
			if (mb.m_EnableCalled)
			{
				mb.m_EnableCalled = false;
				CallMessage(mb, "OnDisable");
			}
			if (objectInactive)
			{
				Coroutine.StopAll(mb);
			}
		}

		internal static void NotifyDestroy(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null)
			{
				return;
			}
			Coroutine.StopAll(mb);
			CancelInvoke(mb, null);
			s_PendingStart.Remove(mb);
			if (mb.m_Awoken)
			{
				CallMessage(mb, "OnDestroy");
			}
			s_Behaviours.Remove(mb);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj.m_DestroyQueued && delay <= 0f)
			{
				return;
			}
			obj.m_DestroyQueued = true;
			s_Destroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<float, Object> entry in s_Destroy.ToArray())
			{
				if (entry.Key <= Time.time + 1e-5f)
				{
					s_Destroy.Remove(entry);
					if (!entry.Value.m_Destroyed)
					{
						entry.Value.DestroyNow();
					}
				}
			}
		}

		static void RunStarts()
		{
			while (s_PendingStart.Count > 0)
			{
				MonoBehaviour mb = s_PendingStart[0];
				s_PendingStart.RemoveAt(0);
				if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled)
				{
					continue;
				}
				mb.m_Started = true;
				CallMessage(mb, "Start");
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Started || mb.m_Destroyed || !mb.m_Enabled || !mb.gameObject.activeInHierarchy)
				{
					continue;
				}
				CallMessage(mb, message);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Exists(e => e.owner == (object)owner && e.method == method);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.due > Time.time + 1e-5f || !s_Invokes.Contains(e))
				{
					continue;
				}
				if (e.repeat > 0f)
				{
					e.due += e.repeat;
				}
				else
				{
					s_Invokes.Remove(e);
				}
				if (e.owner.m_Destroyed)
				{
					s_Invokes.Remove(e);
					continue;
				}
				CallMessage(e.owner, e.method);
			}
		}

		static void CallMessage(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null)
			{
				return;
			}
			object result = Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { GetDefault(m.GetParameters()[0].ParameterType) } : null);
			System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
			if (routine != null && mb.gameObject.activeInHierarchy)
			{
				// Start (and other messages) may be written as coroutines.
				mb.StartCoroutine(routine);
			}
		}

		static object GetDefault(Type t)
		{
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}

		// Calls a script method, logging what it throws as the player does.
		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// The method of that name on the type or a base type, public or not (first the one without parameters).
		internal static MethodInfo FindMethod(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					{
						if (found == null || m.GetParameters().Length == 0)
						{
							found = m;
						}
					}
				}
			}
			s_Methods[key] = found;
			return found;
		}
	}
}
