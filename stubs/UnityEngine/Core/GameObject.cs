// Unity engine stand-in: GameObject, holding its components and active flag.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		Transform m_Transform;
		bool m_ActiveSelf = true;
		int m_Layer;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		GameObject(string name, bool register)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (register)
			{
				EngineLoop.AddRoot(this);
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				// A destroyed object reads as inactive here. Unity throws a
				// MissingReferenceException when a destroyed GameObject is accessed.
				if (!m_ActiveSelf || m_Destroyed)
				{
					return false;
				}
				Transform p = m_Transform.m_Parent;
				return (object)p == null || p.gameObject.activeInHierarchy;
			}
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored in this stub. Unity logs an error for a layer outside 0 to 31 and
			// does not apply it.
			set { m_Layer = value; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted as a tag in this stub. Unity throws a UnityException when a
			// tag that is not defined in the tag manager is assigned.
			set { m_Tag = value; }
		}

		public bool CompareTag(string tag)
		{
			// This is a plain string comparison, so a tag that is not defined just gives false.
			// Unity reports an error for a tag that is not defined.
			return m_Tag == tag;
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive)
			{
				HierarchyActiveChanged(isActive);
			}
		}

		// Runs the enable or disable messages for this object and its children whose state follows it.
		internal void HierarchyActiveChanged(bool active)
		{
			if (m_Destroyed)
			{
				return;
			}
			if (!m_ActiveSelf && active)
			{
				return;
			}
			foreach (Component c in m_Components.ToArray())
			{
				if (active)
				{
					EngineLoop.Activate(c);
				}
				else
				{
					EngineLoop.Deactivate(c, true);
				}
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				if (child.gameObject.m_ActiveSelf)
				{
					child.gameObject.HierarchyActiveChanged(active);
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = CreateComponent(componentType);
			if (activeInHierarchy)
			{
				EngineLoop.Activate(c);
			}
			return c;
		}

		internal Component CreateComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return m_Transform;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			EngineSerializer.FillNulls(c);
			c.m_GameObject = this;
			m_Components.Add(c);
			EngineLoop.Register(c);
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && GetComponent(t) == null)
					{
						AddComponent(t);
					}
				}
			}
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			m_Components.Remove(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (c.GetType().Name == type && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect<T>(this, false, true, list);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					list.Add(c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (t.gameObject.activeInHierarchy)
				{
					T c = t.gameObject.GetComponent<T>();
					if (c != null)
					{
						return c;
					}
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect<T>(this, includeInactive, false, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			Collect<T>(this, includeInactive, false, result);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in GetComponentsInChildren<Component>(includeInactive))
			{
				if (type.IsInstanceOfType(c))
				{
					list.Add(c);
				}
			}
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, bool selfOnly, List<T> list)
		{
			if (!selfOnly && !includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					list.Add((T)(object)c);
				}
			}
			if (selfOnly)
			{
				return;
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				Collect<T>(child.gameObject, includeInactive, false, list);
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in GetComponentsInChildren<Transform>(false))
			{
				received |= t.gameObject.Deliver(methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		// Calls the method of that name on every script of this object; true if one had it.
		bool Deliver(string methodName, object value)
		{
			return Deliver(methodName, t => value == null && t.IsValueType ? Activator.CreateInstance(t) : value);
		}

		// The same, with the argument a one-parameter method gets chosen from that parameter's type.
		internal bool Deliver(string methodName, Func<Type, object> argumentFor)
		{
			if (!activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed)
				{
					continue;
				}
				MethodInfo m = EngineLoop.FindMethod(c.GetType(), methodName);
				if (m == null)
				{
					continue;
				}
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				EngineLoop.Invoke(c, m, ps.Length == 1 ? new object[] { argumentFor(ps[0].ParameterType) } : null);
			}
			return received;
		}

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject root in EngineLoop.RootObjects())
			{
				if (!root.activeInHierarchy)
				{
					continue;
				}
				GameObject found = FindPath(root, path, 0, name.StartsWith("/"));
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		static GameObject FindPath(GameObject go, string[] path, int index, bool rooted)
		{
			if (go.name == path[index])
			{
				if (index == path.Length - 1)
				{
					return go;
				}
				foreach (Transform child in go.m_Transform.m_Children)
				{
					if (child.gameObject.activeInHierarchy)
					{
						GameObject found = FindPath(child.gameObject, path, index + 1, true);
						if (found != null)
						{
							return found;
						}
					}
				}
			}
			if (!rooted && index == 0)
			{
				foreach (Transform child in go.m_Transform.m_Children)
				{
					if (child.gameObject.activeInHierarchy)
					{
						GameObject found = FindPath(child.gameObject, path, 0, false);
						if (found != null)
						{
							return found;
						}
					}
				}
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
			{
				return;
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			bool live = activeInHierarchy;
			foreach (Component c in m_Components.ToArray())
			{
				if (live)
				{
					EngineLoop.Deactivate(c, true);
				}
				EngineLoop.NotifyDestroy(c);
				c.m_Destroyed = true;
			}
			m_Destroyed = true;
			m_Transform.SetParentInternal(null);
			EngineLoop.RemoveRoot(this);
		}

		// Copies this object and its children, components and serialized fields; map takes originals to copies.
		internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObjects(source, null, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				EngineSerializer.CopyFields(pair.Key, pair.Value, map);
			}
			return root;
		}

		static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name, (object)parent == null);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.m_Layer = source.m_Layer;
			go.m_Tag = source.m_Tag;
			go.m_ClonePending = true;
			go.m_IsAsset = false;
			map[source] = go;
			map[source.m_Transform] = go.m_Transform;
			go.m_Transform.m_LocalPosition = source.m_Transform.m_LocalPosition;
			go.m_Transform.m_LocalRotation = source.m_Transform.m_LocalRotation;
			go.m_Transform.m_LocalScale = source.m_Transform.m_LocalScale;
			if ((object)parent != null)
			{
				go.m_Transform.SetParentInternal(parent);
			}
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				Behaviour b = c as Behaviour;
				if ((object)b != null)
				{
					((Behaviour)copy).m_Enabled = b.m_Enabled;
				}
				go.m_Components.Add(copy);
				EngineLoop.Register(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.m_Transform.m_Children)
			{
				CloneObjects(child.gameObject, go.m_Transform, map, pairs);
			}
			return go;
		}

		internal bool m_ClonePending;

		// A prefab or other asset object (from Resources): outside the scene, its scripts never wake.
		internal bool m_IsAsset;

		internal static GameObject NewAsset(string name)
		{
			GameObject go = new GameObject(name, false);
			go.m_IsAsset = true;
			return go;
		}

		internal bool isAsset
		{
			get { return m_IsAsset || ((object)m_Transform.m_Parent != null && m_Transform.m_Parent.gameObject.isAsset); }
		}

		// Wakes a freshly cloned hierarchy once it has its place, as Instantiate does before it returns.
		internal void ActivateClone()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
			{
				all.Add(t.gameObject);
			}
			foreach (GameObject go in all)
			{
				go.m_ClonePending = false;
			}
			if (activeInHierarchy)
			{
				HierarchyActiveChanged(true);
			}
		}
	}
}
