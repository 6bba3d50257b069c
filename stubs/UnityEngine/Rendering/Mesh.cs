// Unity engine stand-in: Mesh, holding vertices, indices, UVs and colours (arrays are copied in and out, as Unity does), and MeshTopology.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		[SerializeField] internal Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] internal Vector3[] m_Normals = new Vector3[0];
		[SerializeField] internal Color[] m_Colors = new Color[0];
		[SerializeField] internal Vector2[] m_UV = new Vector2[0];
		[SerializeField] internal Vector2[] m_UV2 = new Vector2[0];
		[SerializeField] internal List<int[]> m_SubMeshes = new List<int[]>();
		[SerializeField] internal List<MeshTopology> m_Topologies = new List<MeshTopology>();
		[SerializeField] internal Bounds m_Bounds;
		internal bool m_Readable = true;

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])m_UV2.Clone(); }
			set { m_UV2 = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		// All submeshes' indices, one after the other.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in m_SubMeshes)
				{
					all.AddRange(s);
				}
				return all.ToArray();
			}
			set
			{
				m_SubMeshes.Clear();
				m_Topologies.Clear();
				SetIndices(value, MeshTopology.Triangles, 0);
			}
		}

		internal int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
					m_Topologies.Add(MeshTopology.Triangles);
				}
				if (m_SubMeshes.Count > value)
				{
					m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
					m_Topologies.RemoveRange(value, m_Topologies.Count - value);
				}
			}
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		public void SetVertices(List<Vector3> inVertices)
		{
			vertices = inVertices.ToArray();
		}

		public void SetTriangles(List<int> inTriangles, int submesh)
		{
			SetIndices(inTriangles.ToArray(), MeshTopology.Triangles, submesh);
		}

		public void SetTriangles(int[] inTriangles, int submesh)
		{
			SetIndices(inTriangles, MeshTopology.Triangles, submesh);
		}

		/// <summary>
		/// Channels other than 0 and 1 are ignored, unlike Unity, which accepts UV channels 0 to 7.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> uvs)
		{
			if (channel == 0)
			{
				uv = uvs.ToArray();
			}
			else if (channel == 1)
			{
				uv2 = uvs.ToArray();
			}
		}

		/// <summary>
		/// Indices are not checked against the vertex count and any submesh index is accepted by
		/// growing the list, unlike Unity, which logs an error and sets nothing in either case.
		/// </summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (submesh >= subMeshCount)
			{
				subMeshCount = submesh + 1;
			}
			m_SubMeshes[submesh] = indices != null ? (int[])indices.Clone() : new int[0];
			m_Topologies[submesh] = topology;
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Colors = new Color[0];
			m_UV = new Vector2[0];
			m_UV2 = new Vector2[0];
			m_SubMeshes.Clear();
			m_Topologies.Clear();
			m_Bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices)
			{
				b.Encapsulate(v);
			}
			m_Bounds = b;
		}

		// Each vertex's normal is the sum of its triangles' face normals, normalized.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int s = 0; s < m_SubMeshes.Count; s++)
			{
				if (m_Topologies[s] != MeshTopology.Triangles)
				{
					continue;
				}
				int[] t = m_SubMeshes[s];
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					if (t[i] >= n.Length || t[i + 1] >= n.Length || t[i + 2] >= n.Length)
					{
						continue;
					}
					Vector3 face = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
					n[t[i]] += face;
					n[t[i + 1]] += face;
					n[t[i + 2]] += face;
				}
			}
			for (int i = 0; i < n.Length; i++)
			{
				n[i] = n[i].normalized;
			}
			m_Normals = n;
		}

		/// <summary>
		/// Does nothing, unlike Unity, which reorders the mesh data for faster rendering.
		/// </summary>
		public void Optimize()
		{
		}

		/// <summary>
		/// Does nothing, unlike Unity, which reorders the index buffers.
		/// </summary>
		public void OptimizeIndexBuffers()
		{
		}

		/// <summary>
		/// Only sets a flag that nothing reads, so the arrays stay readable, unlike Unity, which
		/// frees the script-side copy of the mesh data.
		/// </summary>
		public void UploadMeshData(bool markNoLongerReadable)
		{
			if (markNoLongerReadable)
			{
				m_Readable = false;
			}
		}
	}

	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
		LineStrip = 4,
		Points = 5
	}
}
