// Unity engine stand-in: the base of every engine object, with Unity's null semantics
// (a destroyed object equals null), Destroy at the end of the frame and Instantiate as a deep copy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;
		int m_InstanceID = --s_NextInstanceID;
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;
		string m_Name = "";

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value ?? ""; }
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.m_Destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && (object)o == null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			EngineLoop.QueueDestroy(obj, t);
		}

		/// <summary>
		/// The body is empty, so the call has no effect. In Unity it keeps the object alive when a
		/// new scene is loaded.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		// Called by the frame loop when a queued Destroy comes due.
		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		// A copy of this object for Instantiate; the object model overrides it for GameObjects and components.
		internal virtual Object CloneForInstantiate()
		{
			Object copy = EngineSerializer.CloneAsset(this);
			copy.m_InstanceID = --s_NextInstanceID;
			copy.m_Destroyed = false;
			copy.m_DestroyQueued = false;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			return InstantiateInternal(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return InstantiateInternal(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return InstantiateInternal(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return InstantiateInternal(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return InstantiateInternal(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)InstantiateInternal(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)InstantiateInternal(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)InstantiateInternal(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)InstantiateInternal(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)InstantiateInternal(original, parent, true, position, rotation);
		}

		static Object InstantiateInternal(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)go == null && (object)comp == null)
			{
				Object copy = original.CloneForInstantiate();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = (object)go != null ? go : comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = GameObject.CloneHierarchy(source, map);
			clone.name = source.name + "(Clone)";
			Transform t = clone.transform;
			if (parent != null)
			{
				if (position.HasValue)
				{
					t.SetParent(parent, false);
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
				else if (worldSpace)
				{
					t.SetParent(parent, false);
					t.position = source.transform.position;
					t.rotation = source.transform.rotation;
				}
				else
				{
					t.SetParent(parent, false);
				}
			}
			else if (position.HasValue)
			{
				t.localPosition = position.Value;
				t.localRotation = rotation.Value;
			}
			clone.ActivateClone();
			return (object)go != null ? (Object)clone : map[comp];
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject root in EngineLoop.RootObjects())
			{
				foreach (Component c in root.GetComponentsInChildren(type, false))
				{
					found.Add(c);
				}
				if (type.IsAssignableFrom(typeof(GameObject)))
				{
					foreach (Transform t in root.GetComponentsInChildren<Transform>(false))
					{
						found.Add(t.gameObject);
					}
				}
			}
			return found.ToArray();
		}
	}
}
