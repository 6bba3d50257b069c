using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out heads and takes them back (Game.headPool). Users' heads are built from the base head
/// and show that user's face; other heads are the ready-made guest heads of ChefGuestHeads. A head
/// that comes back is kept, per prefab, for the next request.
/// </summary>
public class HeadPool
{
	// Chance that a customer wears the photo head of a story character rather than a guest head.
	public float m_PhotoHeadChance = 0.5f;

	const string CUTSCENE_USER_KEY = "CutsceneCharacterUser_";

	GameObject m_pfBaseHead;
	Transform m_tParent;
	Dictionary<GameObject, List<HeadBase>> m_Available = new Dictionary<GameObject, List<HeadBase>>();
	Dictionary<CharacterType, zUser> m_CharacterUsers = new Dictionary<CharacterType, zUser>();

	public int inuse { get; private set; }

	public HeadPool(GameObject pfBaseHead, Transform tParent)
	{
		m_pfBaseHead = pfBaseHead;
		m_tParent = tParent;
	}

	/// <summary>
	/// The chef's head: the face chosen for it in the photo booth (a Facebook friend's), else the player's.
	/// </summary>
	public HeadBase GetHeadUser()
	{
		zUser user = GetCutsceneCharacterUser(CharacterType.Chef);
		return GetUserHead(user != null ? user : zCurrentUser.instance);
	}

	/// <summary>
	/// The head of the user with that local ID when there is one; otherwise, unless noPhoto, perhaps
	/// a story character's photo head, else a guest head that fits the gender.
	/// </summary>
	public HeadBase GetHead(eGender type, string userID, HeadUse intendedUse, bool noPhoto)
	{
		if (!string.IsNullOrEmpty(userID))
		{
			zUser user = zUserManager.instance.getUser(userID);
			if (user != null)
			{
				return GetUserHead(user);
			}
		}

		if (!noPhoto && intendedUse != HeadUse.defaultUse && Random.Range(0f, 1f) < m_PhotoHeadChance)
		{
			List<zUser> photoUsers = new List<zUser>();
			foreach (zUser user in m_CharacterUsers.Values)
			{
				if (user != null && zFriendFlixUser.isHeadTextureReadyForUse(user))
				{
					photoUsers.Add(user);
				}
			}
			if (photoUsers.Count > 0)
			{
				return GetUserHead(photoUsers[Random.Range(0, photoUsers.Count)]);
			}
		}

		GameObject prefab = PickGuestHead(type);
		return Take(prefab != null ? prefab : m_pfBaseHead);
	}

	/// <summary>
	/// The head of the user who plays the story character, wearing its hat; null when nobody does
	/// yet (a Facebook friend chosen in a cutscene, else the character's local friend once unlocked).
	/// </summary>
	public HeadBase GetCharacterHead(CharacterType type)
	{
		zUser user = GetCutsceneCharacterUser(type);
		if (user == null)
		{
			user = type != CharacterType.None && CharacterRes.IsCharacterUnlocked(type) ? CharacterRes.GetCharacterUser(type) : null;
		}
		if (user == null)
		{
			return null;
		}
		HeadBase head = GetUserHead(user);
		head.ShowCutsceneCharacterHat(type);
		return head;
	}

	/// <summary>
	/// The user chosen in a cutscene to play the character; kept with the player's data, so later runs keep it.
	/// </summary>
	public void AddCutsceneCharacterHead(zUser user, CharacterType type)
	{
		m_CharacterUsers[type] = user;
		zCurrentUser.instance.setString(CUTSCENE_USER_KEY + CharacterRes.GetCharacterStringFromType(type), user.localID, UserDataStore.LocalAndServer);
	}

	public zUser GetCutsceneCharacterUser(CharacterType type)
	{
		zUser user;
		if (!m_CharacterUsers.TryGetValue(type, out user) || user == null)
		{
			user = zUserManager.instance.getUser(zCurrentUser.instance.getString(CUTSCENE_USER_KEY + CharacterRes.GetCharacterStringFromType(type), string.Empty, UserDataStore.LocalAndServer));
		}
		return user;
	}

	/// <summary>
	/// Takes a head back: its accessories and user go, and it waits, hidden, under the pool.
	/// </summary>
	public void ReturnHead(HeadBase head)
	{
		if (head == null || head.m_pPrefab == null)
		{
			return;
		}
		List<HeadBase> available = GetAvailable(head.m_pPrefab);
		if (available.Contains(head))
		{
			return;
		}
		head.RemoveAllAccessaries();
		head.m_User = null;
		head.transform.parent = m_tParent;
		head.gameObject.SetActive(false);
		available.Add(head);
		inuse--;
	}

	HeadBase GetUserHead(zUser user)
	{
		HeadBase head = Take(m_pfBaseHead);
		head.m_User = user;
		UserHead userHead = head.GetComponentInChildren<UserHead>();
		if (userHead != null)
		{
			userHead.setup(user);
		}
		return head;
	}

	GameObject PickGuestHead(eGender type)
	{
		if (ChefGuestHeads.Get == null)
		{
			return null;
		}
		List<GameObject> fits = new List<GameObject>();
		foreach (ChefGuestHeads.GuestHead guest in ChefGuestHeads.Get.m_GuestHeads)
		{
			GameObject prefab = Resources.Load<GameObject>(guest.m_ResourceName);
			HeadBase head = prefab != null ? prefab.GetComponent<HeadBase>() : null;
			if (head != null && (type == eGender.nuetral || head.m_Type == eGender.nuetral || head.m_Type == type))
			{
				fits.Add(prefab);
			}
		}
		return fits.Count > 0 ? fits[Random.Range(0, fits.Count)] : null;
	}

	List<HeadBase> GetAvailable(GameObject prefab)
	{
		List<HeadBase> available;
		if (!m_Available.TryGetValue(prefab, out available))
		{
			available = new List<HeadBase>();
			m_Available[prefab] = available;
		}
		return available;
	}

	HeadBase Take(GameObject prefab)
	{
		List<HeadBase> available = GetAvailable(prefab);
		HeadBase head = null;
		while (head == null && available.Count > 0)
		{
			head = available[available.Count - 1];
			available.RemoveAt(available.Count - 1);
		}
		if (head == null)
		{
			GameObject go = Object.Instantiate(prefab, m_tParent, false);
			head = go.GetComponent<HeadBase>();
			head.m_pPrefab = prefab;
			head.pool = this;
		}
		head.gameObject.SetActive(true);
		inuse++;
		return head;
	}
}
