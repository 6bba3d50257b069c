// Unity engine stand-in: JsonUtility, reading and writing the fields Unity serializes (public or
// [SerializeField], of serializable types) with the same code as the Resources loader. As in Unity,
// fields the JSON lacks keep their values, keys without a field are skipped silently, enums are written
// as numbers and engine objects as {"instanceID": n}.
using System;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			Type type = obj.GetType();
			Object engineObject = obj as Object;
			if ((object)engineObject != null && !(obj is MonoBehaviour) && !(obj is ScriptableObject))
			{
				throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
			}
			JsonWriter w = new JsonWriter(prettyPrint);
			if (type.IsPrimitive || type.IsEnum || obj is string || type.IsArray || obj is System.Collections.IList)
			{
				w.BeginObject();
				w.EndObject();
				return w.ToString();
			}
			DataSerializer.WriteObject(w, obj, 0);
			return w.ToString();
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
			{
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			}
			if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
			{
				throw new ArgumentException("JsonUtility.FromJson can't make a " + type.Name);
			}
			if (string.IsNullOrEmpty(json))
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			object target = DataSerializer.CreateValue(type);
			Read(json, target);
			return target;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null)
			{
				throw new ArgumentNullException("objectToOverwrite");
			}
			Object engineObject = objectToOverwrite as Object;
			if ((object)engineObject != null && !(objectToOverwrite is MonoBehaviour) && !(objectToOverwrite is ScriptableObject))
			{
				throw new ArgumentException("Engine object types cannot be overwritten from JSON.");
			}
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			if (objectToOverwrite.GetType().IsValueType)
			{
				throw new ArgumentException("FromJsonOverwrite can't overwrite a value type; use FromJson.");
			}
			Read(json, objectToOverwrite);
		}

		static void Read(string json, object target)
		{
			object tree;
			try
			{
				tree = JsonReader.Parse(json);
			}
			catch (FormatException e)
			{
				throw new ArgumentException(e.Message);
			}
			JsonObject obj = tree as JsonObject;
			if (obj == null)
			{
				throw new ArgumentException("JSON must be an object to read into " + target.GetType().Name);
			}
			DataContext ctx = new DataContext();
			ctx.source = "JsonUtility (" + target.GetType().Name + ")";
			ctx.fromResources = false;
			DataSerializer.Fill(target, obj, ctx, null);
		}
	}
}
