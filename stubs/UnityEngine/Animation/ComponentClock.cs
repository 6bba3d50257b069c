// Unity engine stand-in: the per-frame clock of the engine's own playing components (animations, sounds, particles).
using System.Collections.Generic;

namespace UnityEngine
{
	// A component that advances with the frame loop while it is live.
	internal interface IClockedComponent
	{
		void Tick(float deltaTime, float unscaledDeltaTime);
	}

	// The frame loop steps these after Update and the coroutines, before LateUpdate, as Unity evaluates its animations.
	internal static class ComponentClock
	{
		static readonly List<IClockedComponent> s_Live = new List<IClockedComponent>();

		internal static void Add(IClockedComponent c)
		{
			if (!s_Live.Contains(c))
			{
				s_Live.Add(c);
			}
		}

		internal static void Remove(IClockedComponent c)
		{
			s_Live.Remove(c);
		}

		internal static void Step()
		{
			foreach (IClockedComponent c in s_Live.ToArray())
			{
				Component comp = c as Component;
				if (!s_Live.Contains(c) || comp.m_Destroyed || comp.gameObject == null || !comp.gameObject.activeInHierarchy)
				{
					continue;
				}
				try
				{
					c.Tick(Time.deltaTime, EngineLoop.FrameTime);
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void Clear()
		{
			s_Live.Clear();
		}
	}
}
