/*
 * Builds mesh UVs from vertex XY positions: each is offset from m_MeshCenter, rotated by m_Rotate
 * degrees, divided by m_UVScale, centred on 0.5 and mirrored in U. Runs at Start, and again every
 * frame when m_Update is set.
 */
using UnityEngine;
using System.Collections;

public class UVControl : MonoBehaviour {
	
	private Vector2 m_vUVCenter = new Vector2(0.5f, 0.5f);
	private Vector2 m_vUVScale = new Vector2(-1.0f, 1.0f);
	
	public MeshFilter m_MeshFilter;
	public Vector2 m_MeshCenter;
	public float m_Rotate;
	public float m_UVScale = 1.0f;
	
	public bool m_Update;

	// Use this for initialization
	void Start () {
		UpdateUVs();
		if (m_Update)
			StartCoroutine(crUpdater());
	}
	
	private IEnumerator crUpdater()
	{
		while(true)
		{
			yield return null;
			UpdateUVs();
		}
	}

	private void UpdateUVs()
	{
		// Reading MeshFilter.mesh gives this object its own mesh instance, so the shared asset's
		// UVs are left unchanged.
		Vector3[] vertices = m_MeshFilter.mesh.vertices;
		Vector2[] uvs = new Vector2[vertices.Length];
		for (int i = 0; i < uvs.Length; i++)
			uvs[i] = Vector2.Scale(m_vUVCenter + AIUtils.Rotate((Vector2)vertices[i] - m_MeshCenter, Mathf.Deg2Rad * m_Rotate) / m_UVScale, m_vUVScale);
		m_MeshFilter.mesh.uv = uvs;
	}
}
