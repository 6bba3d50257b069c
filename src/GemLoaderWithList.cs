/*
 * Works like GemLoader, but on Awake registers every material in m_MaterialList, in list order,
 * when m_AssetName is set.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GemLoaderWithList : GemLoaderBase 
{
    public List<Material> m_MaterialList;
	
	private Material	m_MatUsed;

    private void Awake()
    {
        if(m_AssetName != null)
        {
            foreach(Material m in m_MaterialList)
            {
                AddMaterial(m);
            }
        }
    }
}
