// Unity engine stand-in: ScriptableObject, a data asset whose Awake and OnEnable run when it is made or loaded.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineSerializer.FillNulls(so);
			so.Wake();
			return so;
		}

		// Runs Awake and OnEnable, as the engine does for a new or loaded asset.
		internal void Wake()
		{
			foreach (string message in new string[] { "Awake", "OnEnable" })
			{
				System.Reflection.MethodInfo m = EngineLoop.FindMethod(GetType(), message);
				if (m != null && m.GetParameters().Length == 0)
				{
					EngineLoop.Invoke(this, m, null);
				}
			}
		}

		internal override Object CloneForInstantiate()
		{
			ScriptableObject copy = (ScriptableObject)base.CloneForInstantiate();
			copy.Wake();
			return copy;
		}
	}
}
