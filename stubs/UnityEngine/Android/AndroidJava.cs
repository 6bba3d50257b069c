// Unity engine stand-in: AndroidJavaObject, AndroidJavaClass and AndroidJNI with no Java machine behind them; every call answers its type's default (null, 0, false),
// except a static call to a Java class for which a plug-in's stand-in has registered a handler in staticHandlers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		// Java class name -> the stand-in answering its static methods (method name, arguments -> answer, null for the default).
		public static readonly Dictionary<string, Func<string, object[], object>> staticHandlers = new Dictionary<string, Func<string, object[], object>>();

		readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			CallStatic<object>(methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Func<string, object[], object> handler;
			object answer = m_ClassName != null && staticHandlers.TryGetValue(m_ClassName, out handler) ? handler(methodName, args) : null;
			return answer is ReturnType ? (ReturnType)answer : default(ReturnType);
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			return default(FieldType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return default(FieldType);
		}

		// No class was loaded: the null handle, as for a class that isn't there.
		public IntPtr GetRawClass()
		{
			return IntPtr.Zero;
		}

		public void Dispose()
		{
		}

		public override string ToString()
		{
			return m_ClassName;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}
	}
}
