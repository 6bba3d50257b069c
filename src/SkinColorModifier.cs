/*
 * Recolors the skin of this object's renderer hierarchy by writing color parameters into its
 * materials. On the first UpdateSkinTexture call, made from Start, renderers are given copies of
 * their materials, with one copy per distinct source material. UpdateSkinTexture then computes the
 * from and tint delta colors and scales both by the factor that gives the from delta unit RGB
 * length. It sets all four colors on every renderer it reaches. Objects named in m_pSkipObjects,
 * along with everything below them, are left out of both passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkinColorModifier : MonoBehaviour {
	/// <summary>
	/// Source skin and outline colors; their RGB difference sets the factor that normalizes both
	/// deltas.
	/// </summary>
	public Color m_FromColor;
	public Color m_FromOutlineColor;

	public Color m_TintColor;
	public Color m_TintOutlineColor;

	/// <summary>
	/// Copies of the public colors as of the last UpdateSkinTexture call.
	/// </summary>
	Color m_FromColor_Current;
	Color m_FromOutlineColor_Current;

	Color m_TintColor_Current;
	Color m_TintOutlineColor_Current;

    /// <summary>
    /// Makes sure materials are duplicated only once per component, on the first update.
    /// </summary>
    bool bDuplicated = false;

    /// <summary>
    /// Child names whose whole subtree is left out of duplication and recoloring.
    /// </summary>
    List<string> m_pSkipObjects = new List<string>(new string[] {
        "face",
        "mouth",
        "accessories_point"
    });
	
	// Use this for initialization
	void Start () {
        UpdateSkinTexture();
	}


	/// <summary>
	/// Callback for DoRecursive; returning false stops the walk from going into that object's
	/// children.
	/// </summary>
	public delegate bool WorkFunction(GameObject child);

    // We duplicate the materials, otherwise changing the color would change all shared materials.
    public void DuplicateSkinMaterials()
    {
        // Maps each original material to its copy, so renderers that shared a material also share
        // the single copy.
        System.Collections.Hashtable pMaterialLookup = new System.Collections.Hashtable();
        DoRecursive(this.gameObject, (GameObject child) =>
        {
            if (m_pSkipObjects.Contains(child.name))
                return false;

            Renderer pRenderer = null;
            SkinnedMeshRenderer pSkinnedMeshRenderer = child.GetComponent<SkinnedMeshRenderer>();
            if (pSkinnedMeshRenderer != null)
                pRenderer = pSkinnedMeshRenderer;

            // When an object has both renderer types, the MeshRenderer is used because it is
            // checked last.
            MeshRenderer pMeshRenderer = child.GetComponent<MeshRenderer>();
            if (pMeshRenderer != null)
                pRenderer = pMeshRenderer;

            if (pRenderer != null)
            {
                if (pRenderer.sharedMaterial != null)
                {
                    pRenderer.sharedMaterial = DuplicateMaterial(pMaterialLookup, pRenderer.sharedMaterial);
                }
                else
                {
                    pRenderer.material = DuplicateMaterial(pMaterialLookup, pRenderer.material);
                }
            }

            return true;
        });
    }

    static Material DuplicateMaterial(System.Collections.Hashtable pMaterialLookup, Material pOldMaterial)
    {
        Material pNewMaterial;
        if (pMaterialLookup.ContainsKey(pOldMaterial))
        {
            pNewMaterial = (pMaterialLookup[pOldMaterial] as Material);
        }
        else
        {
            
            pNewMaterial = new Material(pOldMaterial);
            
            pMaterialLookup[pOldMaterial] = pNewMaterial;
        }
        return pNewMaterial;
    }

    bool ColorEquals(Color pColor1, Color pColor2)
    {
        if (pColor1.r == pColor2.r &&
                pColor1.g == pColor2.g &&
                pColor1.b == pColor2.b &&
                pColor1.a == pColor2.a)
        {
            return true;
        }
        return false;
    }


	public void UpdateSkinTexture()
	{
        if(!bDuplicated)
        {
            DuplicateSkinMaterials();
            bDuplicated = true;
        }
        
		Color l_FromDeltaColor = m_FromColor - m_FromOutlineColor;
		Color l_TintDeltaColor = m_TintColor - m_TintOutlineColor;

		// Example: from (0.8,0.6,0.2) with outline (0.4,0.3,0.2) gives a delta of (0.4,0.3,0),
		// magnitude 0.5 and factor 2, so the from delta becomes (0.8,0.6,0). Alpha is never
		// scaled.
		double l_Magnitude = System.Math.Sqrt (l_FromDeltaColor.r * l_FromDeltaColor.r + l_FromDeltaColor.g * l_FromDeltaColor.g + l_FromDeltaColor.b * l_FromDeltaColor.b);
		// If the from and outline colors have the same RGB, the magnitude is 0 and both deltas
		// stay unnormalized.
		if (l_Magnitude > 0)
		{
			double l_NormalizationFactor = 1 / l_Magnitude;

			l_FromDeltaColor.r *= (float)l_NormalizationFactor;
			l_FromDeltaColor.g *= (float)l_NormalizationFactor;
			l_FromDeltaColor.b *= (float)l_NormalizationFactor;

			// The tint delta is scaled by the from delta's factor, not by its own, so the ratio
			// between the two deltas is kept.
			l_TintDeltaColor.r *= (float)l_NormalizationFactor;
			l_TintDeltaColor.g *= (float)l_NormalizationFactor;
			l_TintDeltaColor.b *= (float)l_NormalizationFactor;
		}

        DoRecursive(this.gameObject, (GameObject child) =>
        {
            if (m_pSkipObjects.Contains(child.name))
                return false;

            Renderer pRenderer = null;
            SkinnedMeshRenderer pSkinnedMeshRenderer = child.GetComponent<SkinnedMeshRenderer>();
            if (pSkinnedMeshRenderer != null)
                pRenderer = pSkinnedMeshRenderer;

            MeshRenderer pMeshRenderer = child.GetComponent<MeshRenderer>();
            if (pMeshRenderer != null)
                pRenderer = pMeshRenderer;

            if (pRenderer != null)
            {
                if (pRenderer.sharedMaterial != null)
                {
                    pRenderer.sharedMaterial.SetColor("_FromColor", m_FromColor);
                    pRenderer.sharedMaterial.SetColor("_TintColor", m_TintColor);
                    pRenderer.sharedMaterial.SetColor("_FromDeltaColor", l_FromDeltaColor);
                    pRenderer.sharedMaterial.SetColor("_TintDeltaColor", l_TintDeltaColor);
                }
                else
                {
                    pRenderer.material.SetColor("_FromColor", m_FromColor);
                    pRenderer.material.SetColor("_TintColor", m_TintColor);
                    pRenderer.material.SetColor("_FromDeltaColor", l_FromDeltaColor);
                    pRenderer.material.SetColor("_TintDeltaColor", l_TintDeltaColor);
                }
            }

            return true;
        });

        m_TintColor_Current = m_TintColor;
        m_FromColor_Current = m_FromColor;
        m_TintOutlineColor_Current = m_TintOutlineColor;
        m_FromOutlineColor_Current = m_FromOutlineColor;
	}

	/// <summary>
	/// Pre-order walk: the callback runs on an object before its children, and a null or destroyed
	/// object is skipped.
	/// </summary>
	public static void DoRecursive(GameObject gameObject, WorkFunction workFunction)
	{
		if(gameObject)
		{
			bool l_DoChildren = workFunction(gameObject);
			if(l_DoChildren)
			{
				foreach(Transform child in gameObject.transform)
				{
					DoRecursive (child.gameObject, workFunction);
				}
			}
		}
	}
}
