// Unity engine stand-in: the serializer behind Resources and JsonUtility. It fills an object's serialized
// fields (EngineSerializer.SerializedFields: public or [SerializeField] for scripts, all state for engine
// types) from the JSON tree and writes them back; the field rules are listed in Resources.cs and FORMAT.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	// What a read is part of: the file for messages, the prefab root for "@child:" references.
	internal sealed class DataContext
	{
		public string source;
		// Read from a Resources file: unknown keys warn and "name" names the object.
		public bool fromResources;
		public GameObject root;

		public void Warn(string message)
		{
			Debug.LogWarning(source + ": " + message);
		}
	}

	internal static class DataSerializer
	{
		internal const string ResPrefix = "@res:";
		internal const string ChildPrefix = "@child:";
		const int MaxDepth = 10;
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		// Objects written by JsonUtility.ToJson by instance id, so FromJson in the same run finds them again.
		static readonly Dictionary<int, WeakReference<Object>> s_Written = new Dictionary<int, WeakReference<Object>>();

		// Positional member names for values written as arrays.
		static readonly Dictionary<Type, string[]> s_Positional = new Dictionary<Type, string[]>
		{
			{ typeof(Vector2), new string[] { "x", "y" } },
			{ typeof(Vector3), new string[] { "x", "y", "z" } },
			{ typeof(Vector4), new string[] { "x", "y", "z", "w" } },
			{ typeof(Quaternion), new string[] { "x", "y", "z", "w" } },
			{ typeof(Vector2Int), new string[] { "x", "y" } },
			{ typeof(Vector3Int), new string[] { "x", "y", "z" } },
			{ typeof(Color), new string[] { "r", "g", "b", "a" } },
			{ typeof(Color32), new string[] { "r", "g", "b", "a" } },
			{ typeof(Rect), new string[] { "x", "y", "width", "height" } },
			{ typeof(Keyframe), new string[] { "time", "value", "inTangent", "outTangent" } },
		};

		// ---- reading ----

		// Fills the serialized fields of target (a boxed struct is filled in its box) from a JSON object;
		// keys in skip are the caller's own.
		public static void Fill(object target, JsonObject data, DataContext ctx, ICollection<string> skip)
		{
			Type type = target.GetType();
			FieldInfo[] fields = EngineSerializer.SerializedFields(type);
			foreach (KeyValuePair<string, object> pair in data)
			{
				if ((skip != null && skip.Contains(pair.Key)) || pair.Key.StartsWith("//", StringComparison.Ordinal))
				{
					continue;
				}
				try
				{
					FieldInfo f = FindField(fields, pair.Key);
					if (f != null)
					{
						f.SetValue(target, ReadValue(f.FieldType, pair.Value, f.GetValue(target), ctx, type.Name + "." + f.Name, 0));
						continue;
					}
					PropertyInfo p = type.Assembly == s_Engine ? FindProperty(type, pair.Key) : null;
					if (p != null)
					{
						object current = null;
						if (p.CanRead)
						{
							try
							{
								current = p.GetValue(target, null);
							}
							catch (Exception)
							{
							}
						}
						p.SetValue(target, ReadValue(p.PropertyType, pair.Value, current, ctx, type.Name + "." + p.Name, 0), null);
						continue;
					}
					if (pair.Key == "name" && ctx.fromResources && target is Object)
					{
						((Object)target).name = Convert.ToString(pair.Value is JsonNumber ? pair.Value.ToString() : pair.Value, CultureInfo.InvariantCulture);
						continue;
					}
					if (ctx.fromResources)
					{
						ctx.Warn(type.Name + " has no serialized field '" + pair.Key + "'; ignored");
					}
				}
				catch (Exception e)
				{
					ctx.Warn("can't set " + type.Name + "." + pair.Key + ": " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException.Message : e.Message));
				}
			}
		}

		static FieldInfo FindField(FieldInfo[] fields, string name)
		{
			foreach (FieldInfo f in fields)
			{
				if (f.Name == name)
				{
					return f;
				}
			}
			return null;
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (p.Name == name && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null)
				{
					return p;
				}
			}
			return null;
		}

		// The value of a field of the given type from a JSON node; existing is the field's current value,
		// which a nested object is filled into.
		public static object ReadValue(Type type, object node, object existing, DataContext ctx, string where, int depth)
		{
			if (node == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (depth > MaxDepth)
			{
				throw new FormatException("nested too deeply at " + where);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return ReadReference(type, node, ctx, where);
			}
			if (type == typeof(string))
			{
				if (node is string || node is JsonNumber)
				{
					return node.ToString();
				}
				if (node is bool)
				{
					return (bool)node ? "true" : "false";
				}
				throw Mismatch(type, node, where);
			}
			if (type == typeof(bool))
			{
				if (node is bool)
				{
					return node;
				}
				if (node is JsonNumber)
				{
					return ((JsonNumber)node).ToDouble() != 0.0;
				}
				if (node is string)
				{
					return bool.Parse((string)node);
				}
				throw Mismatch(type, node, where);
			}
			if (type.IsEnum)
			{
				return ReadEnum(type, node, where);
			}
			if (type == typeof(char))
			{
				string s = node.ToString();
				return s.Length > 0 ? s[0] : '\0';
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return ReadNumber(type, node, where);
			}
			if (type == typeof(LayerMask) && !(node is JsonObject))
			{
				LayerMask mask = (int)ReadNumber(typeof(int), node, where);
				return mask;
			}
			// Unity's JsonUtility takes a colour only as an object with its members; this stub
			// also accepts a hex string.
			if ((type == typeof(Color) || type == typeof(Color32)) && node is string)
			{
				Color c;
				if (!TryParseHexColor((string)node, out c))
				{
					throw new FormatException("bad colour \"" + node + "\" at " + where);
				}
				return type == typeof(Color) ? (object)c : (Color32)c;
			}
			if (type.IsArray)
			{
				List<object> items = AsList(node, type, where);
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					array.SetValue(ReadValue(element, items[i], null, ctx, where + "[" + i + "]", depth + 1), i);
				}
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				List<object> items = AsList(node, type, where);
				Type element = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					list.Add(ReadValue(element, items[i], null, ctx, where + "[" + i + "]", depth + 1));
				}
				return list;
			}
			// Unity's serializer skips Dictionary fields, while this stub reads them from a JSON
			// object, parsing each key as the key type.
			if (type.IsGenericType && typeof(IDictionary).IsAssignableFrom(type) && node is JsonObject)
			{
				Type[] args = type.GetGenericArguments();
				IDictionary dict = (IDictionary)Activator.CreateInstance(type);
				foreach (KeyValuePair<string, object> pair in (JsonObject)node)
				{
					object key = ReadValue(args[0], pair.Key, null, ctx, where, depth + 1);
					dict[key] = ReadValue(args[1], pair.Value, null, ctx, where + "[" + pair.Key + "]", depth + 1);
				}
				return dict;
			}
			JsonObject obj = node as JsonObject;
			bool euler = false;
			// Unity's JsonUtility reads vectors, quaternions, colours and rects only from objects;
			// this stub also accepts arrays of their members.
			if (obj == null && node is List<object>)
			{
				obj = Positional(type, (List<object>)node, where, out euler);
			}
			if (obj == null)
			{
				throw Mismatch(type, node, where);
			}
			// A quaternion with no "w" is read as Euler angles here; Unity's JsonUtility has no
			// such form.
			if (type == typeof(Quaternion) && !obj.ContainsKey("w"))
			{
				euler = true;
			}
			if (euler)
			{
				Vector3 angles = (Vector3)ReadValue(typeof(Vector3), obj, null, ctx, where, depth + 1);
				return Quaternion.Euler(angles);
			}
			if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type))
			{
				throw new FormatException("can't make a " + type.Name + " at " + where);
			}
			object target = existing != null && existing.GetType() == type ? existing : CreateValue(type);
			Fill(target, obj, ctx, null);
			return target;
		}

		static FormatException Mismatch(Type type, object node, string where)
		{
			string what = node is JsonObject ? "an object" : node is List<object> ? "an array" : node is string ? "\"" + node + "\"" : Convert.ToString(node, CultureInfo.InvariantCulture);
			return new FormatException(where + " (" + type.Name + ") can't take " + what);
		}

		// "#RRGGBB" or "#RRGGBBAA" (the '#' may be left out).
		internal static bool TryParseHexColor(string s, out Color c)
		{
			c = Color.white;
			s = s.Trim().TrimStart('#');
			uint v;
			if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
			{
				return false;
			}
			if (s.Length == 6)
			{
				v = (v << 8) | 0xFF;
			}
			c = new Color((v >> 24 & 0xFF) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
			return true;
		}

		static List<object> AsList(object node, Type type, string where)
		{
			List<object> items = node as List<object>;
			if (items == null)
			{
				throw Mismatch(type, node, where);
			}
			return items;
		}

		// An array written for a vector, quaternion, colour or rect, as the object with its member names.
		static JsonObject Positional(Type type, List<object> items, string where, out bool euler)
		{
			euler = false;
			string[] names;
			if (!s_Positional.TryGetValue(type, out names) || items.Count > names.Length)
			{
				return null;
			}
			JsonObject obj = new JsonObject();
			for (int i = 0; i < items.Count; i++)
			{
				obj.Add(names[i], items[i]);
			}
			if (type == typeof(Quaternion) && items.Count == 3)
			{
				euler = true;
			}
			if (type == typeof(Color) && items.Count == 3)
			{
				obj.Add("a", new JsonNumber("1"));
			}
			if (type == typeof(Color32) && items.Count == 3)
			{
				obj.Add("a", new JsonNumber("255"));
			}
			return obj;
		}

		static object ReadEnum(Type type, object node, string where)
		{
			if (node is JsonNumber)
			{
				return Enum.ToObject(type, (long)((JsonNumber)node).ToDouble());
			}
			string s = node as string;
			if (s == null)
			{
				throw Mismatch(type, node, where);
			}
			object value;
			s = s.Replace('|', ',');
			if (Enum.TryParse(type, s, false, out value) || Enum.TryParse(type, s, true, out value))
			{
				return value;
			}
			throw new FormatException(where + ": " + type.Name + " has no value \"" + node + "\"");
		}

		static object ReadNumber(Type type, object node, string where)
		{
			string text;
			if (node is JsonNumber)
			{
				text = ((JsonNumber)node).text;
			}
			else if (node is string)
			{
				text = ((string)node).Trim();
			}
			else if (node is bool)
			{
				text = (bool)node ? "1" : "0";
			}
			else
			{
				throw Mismatch(type, node, where);
			}
			if (type == typeof(float))
			{
				return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if (type == typeof(double))
			{
				return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if (type == typeof(decimal))
			{
				return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if (type == typeof(ulong))
			{
				ulong u;
				if (ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out u))
				{
					return u;
				}
			}
			long l;
			if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
			{
				l = (long)Math.Truncate(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
			}
			return Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
		}

		// A reference to an engine object: "@res:Path" loads a resource, "@child:Path" finds an object of the
		// prefab being built, {"instanceID": n} an object JsonUtility wrote, {"type": ...} an asset written inline.
		static object ReadReference(Type type, object node, DataContext ctx, string where)
		{
			string s = node as string;
			if (s != null)
			{
				if (s.Length == 0)
				{
					return null;
				}
				if (s.StartsWith(ChildPrefix, StringComparison.Ordinal))
				{
					return ReadChild(type, s.Substring(ChildPrefix.Length), ctx, where);
				}
				string path = s.StartsWith(ResPrefix, StringComparison.Ordinal) ? s.Substring(ResPrefix.Length) : s;
				Object loaded = Resources.Load(path, type);
				if ((object)loaded == null)
				{
					ctx.Warn(where + ": no " + type.Name + " at Resources/" + path);
				}
				return loaded;
			}
			JsonObject obj = node as JsonObject;
			if (obj != null && obj.ContainsKey("instanceID"))
			{
				node = obj["instanceID"];
				obj = null;
			}
			if (node is JsonNumber)
			{
				int id = (int)((JsonNumber)node).ToDouble();
				if (id == 0)
				{
					return null;
				}
				Object found = FindWritten(id);
				return (object)found != null && type.IsInstanceOfType(found) ? found : null;
			}
			if (obj != null)
			{
				return Resources.BuildInline(type, obj, ctx, where);
			}
			throw Mismatch(type, node, where);
		}

		static object ReadChild(Type type, string path, DataContext ctx, string where)
		{
			if ((object)ctx.root == null)
			{
				ctx.Warn(where + ": \"" + ChildPrefix + path + "\" outside a prefab");
				return null;
			}
			path = path.Trim('/');
			Transform t = ctx.root.transform;
			if (path.Length > 0)
			{
				Transform found = t.Find(path);
				if ((object)found == null && (path == ctx.root.name || path.StartsWith(ctx.root.name + "/", StringComparison.Ordinal)))
				{
					found = path == ctx.root.name ? t : t.Find(path.Substring(ctx.root.name.Length + 1));
				}
				if ((object)found == null)
				{
					ctx.Warn(where + ": the prefab has no child \"" + path + "\"");
					return null;
				}
				t = found;
			}
			object result = ObjectAs(t.gameObject, type);
			if (result == null)
			{
				ctx.Warn(where + ": child \"" + path + "\" has no " + type.Name);
			}
			return result;
		}

		// The object itself, or its component of the wanted type.
		internal static Object ObjectAs(GameObject go, Type type)
		{
			if (type.IsInstanceOfType(go))
			{
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return null;
		}

		static Object FindWritten(int id)
		{
			lock (s_Written)
			{
				WeakReference<Object> weak;
				Object o;
				if (s_Written.TryGetValue(id, out weak) && weak.TryGetTarget(out o))
				{
					return o;
				}
			}
			return Resources.FindLoaded(id);
		}

		// A new value of a serializable class or struct, or of an engine type without a plain constructor.
		internal static object CreateValue(Type type)
		{
			object value = NewValue(type);
			if (value != null && !type.IsValueType)
			{
				EngineSerializer.FillNulls(value);
			}
			return value;
		}

		static object NewValue(Type type)
		{
			if (type.IsValueType)
			{
				return Activator.CreateInstance(type);
			}
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
			}
			if (type.Assembly != typeof(Object).Assembly)
			{
				return EngineSerializer.NewSerializable(type);
			}
			ConstructorInfo best = null;
			foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (best == null || c.GetParameters().Length < best.GetParameters().Length)
				{
					best = c;
				}
			}
			if (best == null)
			{
				throw new MissingMethodException("no constructor for " + type.FullName);
			}
			ParameterInfo[] ps = best.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				Type pt = ps[i].ParameterType;
				args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : pt.IsValueType ? Activator.CreateInstance(pt) : null;
			}
			return best.Invoke(args);
		}

		// ---- writing ----

		// Writes the serialized fields of a script, asset or serializable value as a JSON object.
		public static void WriteObject(JsonWriter w, object value, int depth)
		{
			w.BeginObject();
			foreach (FieldInfo f in EngineSerializer.SerializedFields(value.GetType()))
			{
				w.Key(f.Name);
				WriteValue(w, f.GetValue(value), f.FieldType, depth + 1);
			}
			w.EndObject();
		}

		static void WriteValue(JsonWriter w, object value, Type type, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object o = value as Object;
				int id = o ? o.GetInstanceID() : 0;
				if (id != 0)
				{
					lock (s_Written)
					{
						s_Written[id] = new WeakReference<Object>(o);
					}
				}
				w.BeginObject();
				w.Key("instanceID");
				w.Raw(id.ToString(CultureInfo.InvariantCulture));
				w.EndObject();
				return;
			}
			if (type == typeof(string))
			{
				w.String((string)value);
				return;
			}
			if (type == typeof(bool))
			{
				w.Bool((bool)value);
				return;
			}
			if (type == typeof(float) || type == typeof(double))
			{
				w.Float(Convert.ToDouble(value, CultureInfo.InvariantCulture), type == typeof(float));
				return;
			}
			if (type == typeof(char))
			{
				w.Raw(((int)(char)value).ToString(CultureInfo.InvariantCulture));
				return;
			}
			if (type.IsEnum)
			{
				w.Raw(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
				return;
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				w.Raw(Convert.ToString(value, CultureInfo.InvariantCulture));
				return;
			}
			IEnumerable items = value as IEnumerable;
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				w.BeginArray();
				if (items != null && depth < MaxDepth)
				{
					foreach (object item in items)
					{
						WriteValue(w, item, element, depth + 1);
					}
				}
				w.EndArray();
				return;
			}
			// Unity's serializer writes no Dictionary; this stub writes it as an object, with each
			// key converted to a string.
			IDictionary dict = value as IDictionary;
			if (dict != null && type.IsGenericType)
			{
				Type valueType = type.GetGenericArguments()[1];
				w.BeginObject();
				foreach (DictionaryEntry e in dict)
				{
					w.Key(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
					WriteValue(w, e.Value, valueType, depth + 1);
				}
				w.EndObject();
				return;
			}
			if (value == null && !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type))
			{
				// Unity's serializer has no null for a nested class: it writes a fresh one.
				try
				{
					value = CreateValue(type);
				}
				catch (Exception)
				{
				}
			}
			if (value == null || depth >= MaxDepth || value is Delegate)
			{
				w.Null();
				return;
			}
			WriteObject(w, value, depth);
		}

		// ---- type names ----

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static readonly Dictionary<string, Type> s_Found = new Dictionary<string, Type>();
		static int s_IndexedAssemblies = -1;
		static bool s_TriedGameAssembly;

		// The type a data file names: simple or full name, a nested type as Outer+Inner or Outer.Inner;
		// the game's assembly first, then the engine's, then the rest.
		public static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			lock (s_Types)
			{
				Type t;
				if (s_Found.TryGetValue(name, out t))
				{
					return t;
				}
				t = Lookup(name);
				if (t == null && !s_TriedGameAssembly)
				{
					s_TriedGameAssembly = true;
					try
					{
						Assembly.Load("Assembly-CSharp");
					}
					catch (Exception)
					{
					}
					t = Lookup(name);
				}
				if (t == null)
				{
					t = Type.GetType(name, false);
				}
				if (t != null)
				{
					s_Found[name] = t;
				}
				return t;
			}
		}

		static Type Lookup(string name)
		{
			Type t;
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			int count = 0;
			foreach (Assembly a in assemblies)
			{
				if (!a.IsDynamic && Rank(a) < 3)
				{
					count++;
				}
			}
			if (count != s_IndexedAssemblies)
			{
				s_IndexedAssemblies = count;
				Index(assemblies);
			}
			return s_Types.TryGetValue(name, out t) ? t : null;
		}

		static int Rank(Assembly a)
		{
			string n = a.GetName().Name;
			if (n == "Assembly-CSharp")
			{
				return 0;
			}
			if (a == s_Engine)
			{
				return 1;
			}
			if (n.StartsWith("System", StringComparison.Ordinal) || n.StartsWith("Microsoft", StringComparison.Ordinal) || n == "mscorlib" || n == "netstandard")
			{
				return 3;
			}
			return 2;
		}

		static void Index(Assembly[] assemblies)
		{
			s_Types.Clear();
			List<Assembly> ordered = new List<Assembly>(assemblies);
			ordered.RemoveAll(a => a.IsDynamic || Rank(a) == 3);
			ordered.Sort((a, b) => Rank(a).CompareTo(Rank(b)));
			foreach (Assembly a in ordered)
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				catch (Exception)
				{
					continue;
				}
				foreach (Type t in types)
				{
					if (t == null || t.Name.IndexOf('<') >= 0 || t.IsGenericTypeDefinition)
					{
						continue;
					}
					string full = t.FullName;
					AddName(full, t);
					AddName(full.Replace('+', '.'), t);
					string relative = t.Name;
					for (Type outer = t.DeclaringType; outer != null; outer = outer.DeclaringType)
					{
						relative = outer.Name + "+" + relative;
					}
					AddName(relative, t);
					AddName(relative.Replace('+', '.'), t);
				}
			}
		}

		static void AddName(string name, Type t)
		{
			if (!s_Types.ContainsKey(name))
			{
				s_Types[name] = t;
			}
		}
	}
}
