// Unity engine stand-in: Renderer and its kinds (mesh, skinned mesh, sprite) and MeshFilter; they hold materials, sorting and bounds, and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		[SerializeField] internal Material[] m_Materials = new Material[0];
		[SerializeField] internal string m_SortingLayerName = "Default";
		[SerializeField] internal int m_SortingOrder;

		// The per-renderer copies made by material/materials, slot by slot; not copied by Instantiate.
		readonly List<Material> m_Instances = new List<Material>();

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// The renderer's own copy of its first material, made on first use as Unity does.
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				return Instance(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = Instance(i);
				}
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int slot)
		{
			while (m_Instances.Count <= slot)
			{
				m_Instances.Add(null);
			}
			Material shared = m_Materials[slot];
			if ((object)shared != null && (object)m_Instances[slot] == (object)shared && shared)
			{
				return shared;
			}
			Material copy = shared ? new Material(shared) : new Material((Shader)null);
			copy.name = (shared ? shared.name : "Default-Material") + " (Instance)";
			m_Materials[slot] = copy;
			m_Instances[slot] = copy;
			return copy;
		}

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		// The world-space box around what this renderer shows.
		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!LocalBounds(out local))
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = local.center, e = local.extents;
				Bounds world = new Bounds(m.MultiplyPoint3x4(c - e), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
					world.Encapsulate(m.MultiplyPoint3x4(c + corner));
				}
				return world;
			}
		}

		internal virtual bool LocalBounds(out Bounds local)
		{
			local = new Bounds();
			return false;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override bool LocalBounds(out Bounds local)
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			local = mesh ? mesh.bounds : new Bounds();
			return mesh;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField] internal Mesh m_Mesh;
		[SerializeField] internal bool m_UpdateWhenOffscreen;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		public bool updateWhenOffscreen
		{
			get { return m_UpdateWhenOffscreen; }
			set { m_UpdateWhenOffscreen = value; }
		}

		/// <summary>
		/// Gives the shared mesh's bounds and ignores updateWhenOffscreen, unlike Unity, whose
		/// skinned bounds come from the renderer's localBounds and, with that flag set, follow the
		/// animated pose.
		/// </summary>
		internal override bool LocalBounds(out Bounds local)
		{
			local = m_Mesh ? m_Mesh.bounds : new Bounds();
			return m_Mesh;
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] internal Sprite m_Sprite;
		[SerializeField] internal Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		internal override bool LocalBounds(out Bounds local)
		{
			local = m_Sprite ? m_Sprite.bounds : new Bounds();
			return m_Sprite;
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] internal Mesh m_Mesh;

		// The copy that mesh made for this filter; not copied by Instantiate.
		readonly Mesh[] m_Instance = new Mesh[1];

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		// This filter's own copy of its mesh, made on first use as Unity does.
		public Mesh mesh
		{
			get
			{
				if ((object)m_Instance[0] != (object)m_Mesh || !m_Mesh)
				{
					Mesh copy = m_Mesh ? (Mesh)m_Mesh.CloneForInstantiate() : new Mesh();
					copy.name = (m_Mesh ? m_Mesh.name : "") + " Instance";
					m_Mesh = copy;
					m_Instance[0] = copy;
				}
				return m_Mesh;
			}
			set { sharedMesh = value; }
		}
	}
}
