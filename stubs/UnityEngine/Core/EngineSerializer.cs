// Unity engine stand-in: which fields Unity's serializer keeps (public or [SerializeField], of a
// serializable type, not static, readonly or [NonSerialized]) and the copy Instantiate makes of them.
// Engine-defined types copy all their state; script types copy their serialized fields only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineSerializer
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		// The fields of a type (bases included) that Unity serializes, or, for the engine's own types, all its state.
		public static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			if (s_Cache.TryGetValue(type, out result))
			{
				return result;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject))
				{
					break;
				}
				bool engine = t.Assembly == s_Engine;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (engine ? !f.IsLiteral && !f.IsInitOnly : IsSerialized(f))
					{
						list.Add(f);
					}
				}
			}
			result = list.ToArray();
			s_Cache[type] = result;
			return result;
		}

		public static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
			{
				return false;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializableType(f.FieldType, 0);
		}

		public static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return depth == 0 && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), 1);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], 1);
			}
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericTypeDefinition || IsFrameworkType(t))
			{
				return false;
			}
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		// .NET's own types (Dictionary, HashSet, DateTime...) carry [Serializable] but Unity's serializer skips them.
		static bool IsFrameworkType(Type t)
		{
			string n = t.Assembly.GetName().Name;
			return t.Assembly == typeof(object).Assembly || n.StartsWith("System.", StringComparison.Ordinal) || n == "System" || n == "mscorlib" || n == "netstandard";
		}

		// Copies the serialized state of one object into another, re-pointing references found in map.
		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object obj = value as Object;
			if ((object)obj != null)
			{
				Object mapped;
				return map != null && map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || depth > 10)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, map, depth + 1));
				}
				return list;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsValueType && t.Assembly != s_Engine && !(value is Delegate))
			{
				object copy = NewSerializable(t);
				foreach (FieldInfo f in SerializedFields(t))
				{
					f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				}
				return copy;
			}
			return value;
		}

		// A new instance of a serialized class: through its parameterless constructor, or, as Unity does
		// for a class without one, with no constructor run.
		public static object NewSerializable(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		// Unity's serializer leaves no serialized list, array or serializable class null: a script's such
		// fields that nothing set are made empty when the object is made or loaded.
		public static void FillNulls(object target)
		{
			FillNulls(target, 0);
		}

		static void FillNulls(object target, int depth)
		{
			Type type = target.GetType();
			if (type.Assembly == s_Engine || depth > 7)
			{
				return;
			}
			foreach (FieldInfo f in SerializedFields(type))
			{
				Type ft = f.FieldType;
				if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(ft) || ft == typeof(string) || ft.IsValueType)
				{
					continue;
				}
				object value;
				if (ft.IsArray)
				{
					value = Array.CreateInstance(ft.GetElementType(), 0);
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
				{
					value = Activator.CreateInstance(ft);
				}
				else
				{
					value = NewSerializable(ft);
					FillNulls(value, depth + 1);
				}
				f.SetValue(target, value);
			}
		}

		// The copy Instantiate makes of an asset (a material, a scriptable object).
		internal static Object CloneAsset(Object original)
		{
			Type t = original.GetType();
			if (t.Assembly == s_Engine && !(original is ScriptableObject))
			{
				Object shallow = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				foreach (FieldInfo f in SerializedFields(t))
				{
					object v = f.GetValue(shallow);
					if (v is Array || (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) || v is IDictionary)
					{
						f.SetValue(shallow, v is IDictionary ? Activator.CreateInstance(v.GetType(), v) : CopyValue(v, null, 0));
					}
				}
				return shallow;
			}
			Object copy = (Object)Activator.CreateInstance(t, true);
			CopyFields(original, copy, null);
			return copy;
		}
	}
}
