using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The game's event bus. Listeners register for an event type and hear every event raised with
// exactly that runtime type, in the order they were added; adding a listener twice keeps one entry.
public static class ZEventSystem
{
	// Contravariant, so a handler written for a base event type (e.g. ZGameEvent) can listen to a
	// derived one.
	public delegate void EventDelegate<in T>(T e) where T : ZGameEvent;

	// Calls a stored delegate with an event of the type it was registered for.
	delegate void Invoker(Delegate del, ZGameEvent e);

	static readonly object ms_Lock = new object();
	static readonly Dictionary<Type, List<Delegate>> ms_Listeners = new Dictionary<Type, List<Delegate>>();
	static readonly Dictionary<Type, Invoker> ms_Invokers = new Dictionary<Type, Invoker>();

	public static void AddListener<T>(EventDelegate<T> del) where T : ZGameEvent
	{
		Add(typeof(T), del);
	}

	public static void RemoveListener<T>(EventDelegate<T> del) where T : ZGameEvent
	{
		Remove(typeof(T), del);
	}

	public static void AddListener(ZEventBank.ListenerSet listener)
	{
		Add(listener.type, listener.del);
	}

	public static void RemoveListener(ZEventBank.ListenerSet listener)
	{
		Remove(listener.type, listener.del);
	}

	public static void Raise(ZGameEvent e)
	{
		if (e == null)
		{
			return;
		}
		Type type = e.GetType();
		Delegate[] listeners;
		Invoker invoker;
		lock (ms_Lock)
		{
			List<Delegate> list;
			if (!ms_Listeners.TryGetValue(type, out list) || list.Count == 0)
			{
				return;
			}
			// A copy, so listeners may add or remove listeners while the event is delivered.
			listeners = list.ToArray();
			invoker = GetInvoker(type);
		}
		foreach (Delegate del in listeners)
		{
			try
			{
				invoker(del, e);
			}
			catch (Exception ex)
			{
				// One failing listener must not keep the event from the others.
				Debug.LogException(ex);
			}
		}
	}

	static void Add(Type type, Delegate del)
	{
		if (type == null || del == null)
		{
			return;
		}
		lock (ms_Lock)
		{
			List<Delegate> list;
			if (!ms_Listeners.TryGetValue(type, out list))
			{
				list = new List<Delegate>();
				ms_Listeners[type] = list;
			}
			if (IndexOf(list, del) < 0)
			{
				list.Add(del);
			}
		}
	}

	// Banks may be finalized on the collector's thread, hence the lock.
	static void Remove(Type type, Delegate del)
	{
		if (type == null || del == null)
		{
			return;
		}
		lock (ms_Lock)
		{
			List<Delegate> list;
			int index;
			if (ms_Listeners.TryGetValue(type, out list) && (index = IndexOf(list, del)) >= 0)
			{
				list.RemoveAt(index);
			}
		}
	}

	// The same handler, also when one side was made as a delegate of a base event type.
	static int IndexOf(List<Delegate> list, Delegate del)
	{
		for (int i = 0; i < list.Count; i++)
		{
			Delegate d = list[i];
			if (d.Equals(del) || (d.GetInvocationList().Length == 1 && del.GetInvocationList().Length == 1 && d.Method == del.Method && ReferenceEquals(d.Target, del.Target)))
			{
				return i;
			}
		}
		return -1;
	}

	static Invoker GetInvoker(Type type)
	{
		Invoker invoker;
		if (!ms_Invokers.TryGetValue(type, out invoker))
		{
			MethodInfo m = typeof(ZEventSystem).GetMethod("Invoke", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type);
			invoker = (Invoker)Delegate.CreateDelegate(typeof(Invoker), m);
			ms_Invokers[type] = invoker;
		}
		return invoker;
	}

	static void Invoke<T>(Delegate del, ZGameEvent e) where T : ZGameEvent
	{
		((EventDelegate<T>)del)((T)e);
	}
}
