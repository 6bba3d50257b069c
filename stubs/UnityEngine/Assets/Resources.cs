// Unity engine stand-in: Resources, loading prefabs and assets described in JSON from the Resources folder
// next to the program (the build copies src/Resources there).
//
// The data format (FORMAT.md says the same):
// - Resources.Load("Path/Name") reads Resources/Path/Name.json; Name.txt, .bytes (and .xml, .csv...) are
//   TextAssets. A .json loaded as TextAsset is its raw text, and so is a .json that describes no object.
//   Paths are matched case-insensitively; a loaded object is cached by path (the same object each time).
// - A prefab (an object with "components" or "children", or "type": "GameObject"):
//     {"name": "Root", "active": true, "layer": 0, "tag": "Untagged",
//      "position": [x, y, z], "rotation": [x, y, z] (Euler; [x, y, z, w] a quaternion), "scale": [x, y, z],
//      "components": [ {"type": "ClassName", "enabled": true, "<field>": value, ...} ],
//      "children": [ <objects of the same shape> ]}
//   It becomes a GameObject outside the scene (GameObject.NewAsset) whose scripts never wake; Instantiate
//   makes the live copy. "name" defaults to the file name, the rest to Unity's defaults.
// - An asset: {"type": "ClassName", "name": "...", "<field>": value, ...}: a ScriptableObject (woken with
//   Awake/OnEnable after its fields are filled) or an engine asset (Material, AnimationClip, TextAsset...).
//   A component type makes a prefab holding that one component.
// - Type names: simple or full, nested as Outer+Inner or Outer.Inner; the game's assembly
//   (Assembly-CSharp) first, then UnityEngine, then the other loaded assemblies.
// - Fields are the ones Unity serializes (EngineSerializer.SerializedFields: public or [SerializeField] for
//   scripts, every state field of an engine type, written as declared, e.g. "m_Color"; an engine type also
//   takes its public settable properties, e.g. "text"). Values: numbers; true/false; strings; enums by name
//   ("A, B" or "A|B" for flags) or number; Vector2/3/4 and Quaternion as [x, y, z(, w)] or {"x": .., ...}
//   (a Quaternion without w is Euler angles); Color as [r, g, b(, a)], {"r": ..} or "#RRGGBB(AA)"; Rect as
//   [x, y, width, height] or an object; arrays and List<T> as arrays; nested [Serializable] classes as
//   objects; null. Engine objects: "@res:Path/Name" loads another resource (a component-typed field takes
//   a prefab path and gets that prefab's component of the field's type); "@child:Path/To/Child" is an
//   object of the same prefab ("" the root), the GameObject or its component of the field's type; an
//   object {"type": ...} is an asset written in place. Unknown fields are ignored with a warning; keys
//   starting with "//" are comments.
// - A missing resource is null, except art: a missing (or mismatched) texture, material, mesh, sprite,
//   clip, shader or other engine asset type gives a blank placeholder of that type named after the file.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset
		{
			get { return m_Asset; }
		}
	}

	public static class Resources
	{
		static readonly object s_Lock = new object();
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, TextAsset> s_Texts = new Dictionary<string, TextAsset>();
		static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();
		static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly HashSet<string> s_NodeKeys = new HashSet<string> { "name", "active", "layer", "tag", "position", "rotation", "scale", "components", "children", "type" };
		static readonly string[] s_TypeKey = { "type" };
		static readonly string[] s_BehaviourKeys = { "type", "enabled" };
		static Dictionary<string, string> s_FileIndex;
		static string s_IndexedRoot;

		static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == null)
			{
				throw new ArgumentNullException("systemTypeInstance");
			}
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			lock (s_Lock)
			{
				string clean = path.Replace('\\', '/').Trim().Trim('/');
				string key = clean.ToLowerInvariant();
				Type type = systemTypeInstance;
				if (typeof(TextAsset).IsAssignableFrom(type))
				{
					return LoadText(clean, key);
				}
				string json = FindFile(clean, ".json");
				if (json != null)
				{
					Object main = LoadMain(clean, key, json);
					Object match = Match(main, type);
					if ((object)match != null || !IsArt(type))
					{
						return match;
					}
				}
				else if (type.IsAssignableFrom(typeof(TextAsset)))
				{
					TextAsset text = LoadText(clean, key);
					if ((object)text != null)
					{
						return text;
					}
				}
				return IsArt(type) ? Placeholder(clean, key, type) : null;
			}
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		// Loads at once: the request is done when it is returned, and a coroutine yielding it goes on next frame.
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request.m_Asset = Load(path, type);
			return request;
		}

		// Drops an asset from the cache; the next Load reads it again.
		public static void UnloadAsset(Object assetToUnload)
		{
			if ((object)assetToUnload == null)
			{
				return;
			}
			if (assetToUnload is GameObject || assetToUnload is Component)
			{
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
				return;
			}
			lock (s_Lock)
			{
				RemoveValue(s_Assets, assetToUnload);
				RemoveValue(s_Texts, assetToUnload);
				RemoveValue(s_Placeholders, assetToUnload);
			}
		}

		static void RemoveValue<T>(Dictionary<string, T> cache, Object value) where T : Object
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, T> pair in cache)
			{
				if ((object)pair.Value == (object)value)
				{
					keys.Add(pair.Key);
				}
			}
			foreach (string k in keys)
			{
				cache.Remove(k);
			}
		}

		// A loaded resource by instance id, for references JsonUtility wrote.
		internal static Object FindLoaded(int id)
		{
			lock (s_Lock)
			{
				foreach (Dictionary<string, Object> cache in new Dictionary<string, Object>[] { s_Assets, s_Placeholders })
				{
					foreach (Object o in cache.Values)
					{
						if ((object)o != null && o.GetInstanceID() == id)
						{
							return o;
						}
					}
				}
				foreach (TextAsset t in s_Texts.Values)
				{
					if (t.GetInstanceID() == id)
					{
						return t;
					}
				}
			}
			return null;
		}

		// The loaded object as the type asked for: itself, or a prefab's component of that type.
		static Object Match(Object main, Type type)
		{
			if ((object)main == null)
			{
				return null;
			}
			if (type.IsInstanceOfType(main))
			{
				return main;
			}
			GameObject go = main as GameObject;
			if ((object)go != null && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return null;
		}

		static string FileName(string clean)
		{
			int slash = clean.LastIndexOf('/');
			return slash < 0 ? clean : clean.Substring(slash + 1);
		}

		// The file Resources/<path><ext>, the exact name first, then any case.
		static string FindFile(string clean, string ext)
		{
			string root = Root;
			string exact = Path.Combine(root, clean + ext);
			if (File.Exists(exact))
			{
				return exact;
			}
			if (s_FileIndex == null || s_IndexedRoot != root)
			{
				s_IndexedRoot = root;
				s_FileIndex = new Dictionary<string, string>();
				if (Directory.Exists(root))
				{
					foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
					{
						string rel = Path.GetRelativePath(root, file).Replace('\\', '/').ToLowerInvariant();
						if (!s_FileIndex.ContainsKey(rel))
						{
							s_FileIndex[rel] = file;
						}
					}
				}
			}
			string found;
			return s_FileIndex.TryGetValue((clean + ext).ToLowerInvariant(), out found) && File.Exists(found) ? found : null;
		}

		static TextAsset LoadText(string clean, string key)
		{
			TextAsset cached;
			if (s_Texts.TryGetValue(key, out cached))
			{
				return cached;
			}
			foreach (string ext in s_TextExtensions)
			{
				string file = FindFile(clean, ext);
				if (file != null)
				{
					TextAsset text = new TextAsset(File.ReadAllBytes(file));
					text.name = FileName(clean);
					s_Texts[key] = text;
					return text;
				}
			}
			return null;
		}

		// The object a .json file describes (cached), or its text when it describes none.
		static Object LoadMain(string clean, string key, string file)
		{
			Object cached;
			if (s_Assets.TryGetValue(key, out cached))
			{
				return cached;
			}
			DataContext ctx = new DataContext();
			ctx.source = "Resources/" + clean + ".json";
			ctx.fromResources = true;
			object tree;
			try
			{
				tree = JsonReader.Parse(File.ReadAllText(file));
			}
			catch (FormatException e)
			{
				Debug.LogError(ctx.source + ": " + e.Message);
				return null;
			}
			JsonObject obj = tree as JsonObject;
			if (obj == null)
			{
				return AsText(clean, key);
			}
			string typeName = obj["type"] as string;
			if (obj.ContainsKey("components") || obj.ContainsKey("children") || typeName == "GameObject")
			{
				return BuildPrefab(obj, FileName(clean), key, ctx);
			}
			if (typeName == null)
			{
				return AsText(clean, key);
			}
			Type type = DataSerializer.FindType(typeName);
			if (type == null)
			{
				ctx.Warn("no type \"" + typeName + "\"; loaded as text");
				return AsText(clean, key);
			}
			if (!typeof(Object).IsAssignableFrom(type))
			{
				return AsText(clean, key);
			}
			return BuildAsset(type, obj, FileName(clean), key, ctx);
		}

		// A .json that describes no object is a data file: its TextAsset, cached as its main object.
		static Object AsText(string clean, string key)
		{
			TextAsset text = LoadText(clean, key);
			s_Assets[key] = text;
			return text;
		}

		// A prefab: its objects and components first, then their fields, so "@child:" finds any object.
		static GameObject BuildPrefab(JsonObject obj, string defaultName, string cacheKey, DataContext ctx)
		{
			List<KeyValuePair<Component, JsonObject>> fills = new List<KeyValuePair<Component, JsonObject>>();
			GameObject root = BuildNode(obj, null, defaultName, fills, ctx);
			if (cacheKey != null)
			{
				s_Assets[cacheKey] = root;
			}
			DataContext inner = new DataContext();
			inner.source = ctx.source;
			inner.fromResources = ctx.fromResources;
			inner.root = root;
			foreach (KeyValuePair<Component, JsonObject> fill in fills)
			{
				DataSerializer.Fill(fill.Key, fill.Value, inner, fill.Key is Behaviour ? s_BehaviourKeys : s_TypeKey);
			}
			return root;
		}

		static GameObject BuildNode(JsonObject obj, GameObject parent, string defaultName, List<KeyValuePair<Component, JsonObject>> fills, DataContext ctx)
		{
			string name = obj["name"] as string ?? defaultName ?? "GameObject";
			GameObject go = GameObject.NewAsset(name);
			string where = parent == null ? name : parent.name + "/" + name;
			if ((object)parent != null)
			{
				go.transform.SetParentInternal(parent.transform);
			}
			foreach (KeyValuePair<string, object> pair in obj)
			{
				if (!s_NodeKeys.Contains(pair.Key) && !pair.Key.StartsWith("//", StringComparison.Ordinal))
				{
					ctx.Warn("object \"" + where + "\" has unknown key '" + pair.Key + "'; ignored");
				}
			}
			try
			{
				object value;
				if (obj.TryGetValue("active", out value) && value != null)
				{
					go.SetActive((bool)DataSerializer.ReadValue(typeof(bool), value, null, ctx, where + ".active", 0));
				}
				if (obj.TryGetValue("layer", out value) && value != null)
				{
					go.layer = value is string ? LayerMask.NameToLayer((string)value) : (int)DataSerializer.ReadValue(typeof(int), value, null, ctx, where + ".layer", 0);
				}
				if (obj.TryGetValue("tag", out value) && value != null)
				{
					go.tag = value.ToString();
				}
				Transform t = go.transform;
				if (obj.TryGetValue("position", out value))
				{
					t.m_LocalPosition = (Vector3)DataSerializer.ReadValue(typeof(Vector3), value, null, ctx, where + ".position", 0);
				}
				if (obj.TryGetValue("rotation", out value))
				{
					List<object> list = value as List<object>;
					JsonObject angles = value as JsonObject;
					if ((list != null && list.Count == 3) || (angles != null && !angles.ContainsKey("w")))
					{
						t.m_LocalRotation = Quaternion.Euler((Vector3)DataSerializer.ReadValue(typeof(Vector3), value, null, ctx, where + ".rotation", 0));
					}
					else
					{
						t.m_LocalRotation = (Quaternion)DataSerializer.ReadValue(typeof(Quaternion), value, null, ctx, where + ".rotation", 0);
					}
				}
				if (obj.TryGetValue("scale", out value))
				{
					t.m_LocalScale = (Vector3)DataSerializer.ReadValue(typeof(Vector3), value, null, ctx, where + ".scale", 0);
				}
			}
			catch (Exception e)
			{
				ctx.Warn(e.Message);
			}
			List<object> components = obj["components"] as List<object>;
			if (components != null)
			{
				List<Component> claimed = new List<Component>();
				claimed.Add(go.transform);
				foreach (object entry in components)
				{
					AddComponent(go, entry as JsonObject, where, claimed, fills, ctx);
				}
			}
			List<object> children = obj["children"] as List<object>;
			if (children != null)
			{
				foreach (object child in children)
				{
					JsonObject childObj = child as JsonObject;
					if (childObj == null)
					{
						ctx.Warn("a child of \"" + where + "\" is not an object; ignored");
						continue;
					}
					BuildNode(childObj, go, null, fills, ctx);
				}
			}
			return go;
		}

		static void AddComponent(GameObject go, JsonObject entry, string where, List<Component> claimed, List<KeyValuePair<Component, JsonObject>> fills, DataContext ctx)
		{
			string typeName = entry == null ? null : entry["type"] as string;
			if (typeName == null)
			{
				ctx.Warn("a component of \"" + where + "\" has no \"type\"; ignored");
				return;
			}
			Type type = DataSerializer.FindType(typeName);
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				ctx.Warn("\"" + where + "\": no component type \"" + typeName + "\"; ignored");
				return;
			}
			Component c = null;
			if (type == typeof(Transform))
			{
				c = go.transform;
			}
			else if (typeof(Transform).IsAssignableFrom(type))
			{
				ctx.Warn("\"" + where + "\": " + typeName + " can't replace the object's Transform; ignored");
				return;
			}
			else
			{
				// A component added earlier by [RequireComponent] is the one the data goes on.
				foreach (Component existing in go.m_Components)
				{
					if (existing.GetType() == type && !claimed.Contains(existing))
					{
						c = existing;
						break;
					}
				}
				if ((object)c == null)
				{
					c = go.CreateComponent(type);
				}
			}
			claimed.Add(c);
			object enabled;
			Behaviour b = c as Behaviour;
			if ((object)b != null && entry.TryGetValue("enabled", out enabled) && enabled != null)
			{
				b.m_Enabled = (bool)DataSerializer.ReadValue(typeof(bool), enabled, null, ctx, where + "." + typeName + ".enabled", 0);
			}
			fills.Add(new KeyValuePair<Component, JsonObject>(c, entry));
		}

		// An asset of the given type from its fields; a component type gives a prefab holding that component.
		static Object BuildAsset(Type type, JsonObject obj, string defaultName, string cacheKey, DataContext ctx)
		{
			if (typeof(GameObject).IsAssignableFrom(type))
			{
				return BuildPrefab(obj, defaultName, cacheKey, ctx);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				JsonObject node = new JsonObject();
				node.Add("name", obj["name"] as string ?? defaultName);
				node.Add("components", new List<object> { obj });
				return BuildPrefab(node, defaultName, cacheKey, ctx);
			}
			Type concrete = ConcreteType(type);
			if (concrete == null)
			{
				ctx.Warn("can't make an object of abstract type " + type.Name);
				return null;
			}
			Object asset = (Object)DataSerializer.CreateValue(concrete);
			asset.name = defaultName ?? "";
			if (cacheKey != null)
			{
				s_Assets[cacheKey] = asset;
			}
			DataSerializer.Fill(asset, obj, ctx, s_TypeKey);
			ScriptableObject so = asset as ScriptableObject;
			if ((object)so != null)
			{
				so.Wake();
			}
			return asset;
		}

		// An asset written in place of a reference: {"type": "Material", ...}, or the field's own type.
		internal static Object BuildInline(Type fieldType, JsonObject obj, DataContext ctx, string where)
		{
			string typeName = obj["type"] as string;
			Type type = typeName != null ? DataSerializer.FindType(typeName) : fieldType;
			if (type == null || !fieldType.IsAssignableFrom(type) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
			{
				ctx.Warn(where + ": can't write a " + (typeName ?? fieldType.Name) + " in place");
				return null;
			}
			lock (s_Lock)
			{
				return BuildAsset(type, obj, obj["name"] as string ?? type.Name, null, ctx);
			}
		}

		// Art the data doesn't hold: the engine's asset types other than objects, components, scripts' data and text.
		static bool IsArt(Type type)
		{
			return typeof(Object).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly && type != typeof(Object)
				&& !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
				&& !typeof(ScriptableObject).IsAssignableFrom(type) && !typeof(TextAsset).IsAssignableFrom(type);
		}

		// A type that can be made for the one asked: itself, or for an abstract one (Texture) a concrete kind (Texture2D).
		static Type ConcreteType(Type type)
		{
			if (!type.IsAbstract)
			{
				return type;
			}
			Type best = null;
			foreach (Type t in type.Assembly.GetTypes())
			{
				if (t.IsAbstract || t.IsGenericTypeDefinition || !type.IsAssignableFrom(t))
				{
					continue;
				}
				if (t.Name == type.Name + "2D")
				{
					return t;
				}
				if (best == null || string.CompareOrdinal(t.Name, best.Name) < 0)
				{
					best = t;
				}
			}
			return best;
		}

		static Object Placeholder(string clean, string key, Type type)
		{
			string cacheKey = key + "|" + type.FullName;
			Object cached;
			if (s_Placeholders.TryGetValue(cacheKey, out cached))
			{
				return cached;
			}
			Type concrete = ConcreteType(type);
			if (concrete == null)
			{
				return null;
			}
			Object blank;
			try
			{
				blank = (Object)DataSerializer.CreateValue(concrete);
			}
			catch (Exception e)
			{
				Debug.LogWarning("Resources/" + clean + ": can't make a blank " + concrete.Name + ": " + e.Message);
				return null;
			}
			blank.name = FileName(clean);
			s_Placeholders[cacheKey] = blank;
			return blank;
		}
	}
}
