/*
 * Maps character types, guest head names and body names to resource name strings. Awake publishes
 * the instance through the static Get, so callers need it to have run first. Character lookups
 * defer to CharacterRes.Get, and name lookups scan the serialized lists in order and return the
 * first match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChefGuestHeads : MonoBehaviour
{
	[Serializable]
	public class GuestHead
	{
		public string m_Name;

		public string m_ResourceName;
	}

	[Serializable]
	public class BodyHat
	{
		public string m_BodyName;

		public string m_HatName;
	}

	public float m_HatPercentage;

	public List<GuestHead> m_GuestHeads = new List<GuestHead>();

	public List<GuestHead> m_LegacyNameResourcePairings = new List<GuestHead>();

	public List<BodyHat> m_BodyHats = new List<BodyHat>();

	public static ChefGuestHeads Get { get; private set; }

	private void Awake()
	{
		Get = this;
	}

	public string GetCharacterBodyResource(CharacterType type)
	{
		CharacterRes.Character character = CharacterRes.Get.GetCharacter(type);
		if (character == null)
		{
			// An unknown type gives an empty string, whereas the name lookups below return null.
			return string.Empty;
		}
		return character.m_BodyResource;
	}

	public string GetCharacterHat(CharacterType type, bool bForPhoto)
	{
		CharacterRes.Character character = CharacterRes.Get.GetCharacter(type);
		if (character == null)
		{
			return string.Empty;
		}
		if (bForPhoto)
		{
			return character.m_HatResourceForPhoto;
		}
		return character.m_HatResourceForDefaultHead;
	}

	/// <summary>
	/// Searches m_GuestHeads, then each character's default head, then the legacy pairings, so an
	/// earlier entry shadows a later one with the same name.
	/// </summary>
	public string GetGuestHeadResource(string name)
	{
		foreach (GuestHead guestHead in m_GuestHeads)
		{
			if (guestHead.m_Name.Equals(name))
			{
				return guestHead.m_ResourceName;
			}
		}
		foreach (CharacterType characterType in CharacterRes.Get.CharacterTypes)
		{
			CharacterRes.Character character = CharacterRes.Get.GetCharacter(characterType);
			if (character != null && character.m_DefaultHead.m_Name.Equals(name))
			{
				return character.m_DefaultHead.m_ResourceName;
			}
		}
		foreach (GuestHead item in m_LegacyNameResourcePairings)
		{
			if (item.m_Name.Equals(name))
			{
				return item.m_ResourceName;
			}
		}
		return null;
	}

	/// <summary>
	/// Ordinal, case-sensitive match on the body name; null when no entry matches.
	/// </summary>
	public string GetHat(string sBody)
	{
		foreach (BodyHat bodyHat in m_BodyHats)
		{
			if (bodyHat.m_BodyName.Equals(sBody))
			{
				return bodyHat.m_HatName;
			}
		}
		return null;
	}
}
