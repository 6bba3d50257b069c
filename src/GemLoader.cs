/*
 * On Awake, registers one material for texture loading: the assigned m_Material, or else this
 * object's renderer's shared material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GemLoader : GemLoaderBase 
{
	public Material		m_Material;
	
	private Material	m_MatUsed;

    private void Awake()
    {
        if(m_AssetName != null)
        {
			Material mat = (m_Material != null) ? m_Material : gameObject.GetComponent<Renderer>().sharedMaterial;
            AddMaterial(mat);
        }
    }
}
