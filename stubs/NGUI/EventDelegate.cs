// Stands in for the NGUI plug-in: EventDelegate, a method named on a target that prefab data wires to a toggle's or slider's change.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public EventDelegate()
	{
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; }
	}

	public bool isValid
	{
		get { return mTarget != null && !string.IsNullOrEmpty(mMethodName); }
	}

	// Calls the target's method of that name that takes no arguments.
	public bool Execute()
	{
		if (!isValid)
		{
			return false;
		}
		MethodInfo m = null;
		for (Type t = mTarget.GetType(); t != null && m == null; t = t.BaseType)
		{
			m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		}
		if (m == null)
		{
			Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
			return false;
		}
		try
		{
			m.Invoke(mTarget, null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
		}
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate d in list.ToArray())
		{
			if (d != null)
			{
				d.Execute();
			}
		}
	}
}
