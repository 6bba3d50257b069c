/*
 * Caps a shader's maximum LOD once on Awake, using the low value on low-memory devices and the
 * high one otherwise. If no shader is assigned, it takes the one from the renderer's shared
 * material.
 */
using UnityEngine;

public class ShaderLOD : MonoBehaviour {

	public Shader m_Shader;
	public int m_LowEndLOD = 360;
	public int m_HighEndLOD = 410;

	// Use this for initialization
	void Awake () 
	{
		if( m_Shader == null 
           && GetComponent<Renderer>() != null 
           && GetComponent<Renderer>().sharedMaterial != null )
		{
			m_Shader = GetComponent<Renderer>().sharedMaterial.shader;
		}

        int nNewLOD;

        if (zApplication.isLowMemoryDevice)
            nNewLOD = m_LowEndLOD;
		else 
			nNewLOD = m_HighEndLOD;

		SetLOD(nNewLOD);
	}

    void OnDestroy()
    {

    }

	void SetLOD(int nNewLOD)
	{
		// With no shader assigned and none found on a renderer, nothing changes.
		if(m_Shader == null)
			return;

        // Shader.maximumLOD belongs to the shader, so this affects every material that uses it,
        // not only this object.
        m_Shader.maximumLOD = nNewLOD;
	}
}
