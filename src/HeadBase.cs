using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's head: its gender, skin colours, the user whose face it shows (none for a ready-made
/// head), and the hats and props on its "accessories_point".
/// </summary>
public class HeadBase : MonoBehaviour
{
	public eGender m_Type;
	public Color m_SkinColor = Color.black;
	public Color m_SkinOutlineColor = Color.black;

	[NonSerialized] public zUser m_User;
	[NonSerialized] public GameObject m_pPrefab;

	public HeadPool pool { get; set; }

	List<GameObject> m_Accessaries = new List<GameObject>();

	/// <summary>
	/// Places the head on the anchor at the given scale, in the anchor's layer.
	/// </summary>
	public void Anchor(Transform tAnchor, float fScale)
	{
		transform.parent = tAnchor;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		SetHeadScale(fScale);
		if (tAnchor != null)
		{
			NGUITools.SetLayer(gameObject, tAnchor.gameObject.layer);
		}
	}

	public void SetHeadScale(float fScale)
	{
		// A flipped blank head keeps its mirror.
		Vector3 v = transform.localScale;
		transform.localScale = new Vector3(v.x < 0f ? -fScale : fScale, fScale, fScale);
	}

	Transform accessoryAnchor
	{
		get
		{
			Transform t = AIUtils.FindChildRecursive(transform, "accessories_point");
			return t != null ? t : transform;
		}
	}

	/// <summary>
	/// Adds the accessory of that resource name; an unknown name adds nothing.
	/// </summary>
	public GameObject AddAccessary(string sResource)
	{
		if (string.IsNullOrEmpty(sResource))
		{
			return null;
		}
		return AddAccessary(Resources.Load<GameObject>(sResource));
	}

	public GameObject AddAccessary(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject go = Instantiate(prefab, accessoryAnchor, false);
		go.layer = gameObject.layer;
		m_Accessaries.Add(go);
		return go;
	}

	public void RemoveAllAccessaries()
	{
		foreach (GameObject go in m_Accessaries)
		{
			if (go != null)
			{
				Destroy(go);
			}
		}
		m_Accessaries.Clear();
	}

	/// <summary>
	/// Dresses the head in the story character's hat, replacing its accessories.
	/// </summary>
	public void ShowCutsceneCharacterHat(CharacterType type)
	{
		if (type == CharacterType.None || ChefGuestHeads.Get == null)
		{
			return;
		}
		string sHat = ChefGuestHeads.Get.GetCharacterHat(type, false);
		if (!string.IsNullOrEmpty(sHat))
		{
			RemoveAllAccessaries();
			AddAccessary(sHat);
		}
	}
}
