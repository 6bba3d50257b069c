using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The story characters (Resources "CharacterRes", updated from the characters bundle): each one's
/// body, hats, default head, customer controller and timing. A non-chef character is played by
/// one of the player's local friends, whose head the player picks in the photo booth.
/// </summary>
public class CharacterRes : SimpleRes<CharacterRes>, CDNImportable
{
	[Serializable]
	public class Character
	{
		public CharacterType m_Type;
		public string m_BodyResource;
		public string m_HatResourceForPhoto;
		public string m_HatResourceForDefaultHead;
		public ChefGuestHeads.GuestHead m_DefaultHead = new ChefGuestHeads.GuestHead();
		public string m_CustomerAnimationController;
		public List<Body.Attachment> m_CustomerAttachments = new List<Body.Attachment>();
		public ActorManager.CustomerTimingInfoOverride m_CustomerTimingOverrides = new ActorManager.CustomerTimingInfoOverride();
		// The local friend slot of the user who plays this character; -1 for none (the chef is the player).
		public int m_LocalFriendIndex = -1;
	}

	public GameObject m_OverwriteFacebookDialog;
	public List<Character> m_Characters = new List<Character>();

	public static CharacterRes Get
	{
		get
		{
			if (instance == null)
			{
				LoadInstance("CharacterRes", true);
			}
			return instance;
		}
	}

	public IEnumerable<CharacterType> CharacterTypes
	{
		get
		{
			foreach (Character c in m_Characters)
			{
				yield return c.m_Type;
			}
		}
	}

	public Character GetCharacter(CharacterType type)
	{
		foreach (Character c in m_Characters)
		{
			if (c.m_Type == type)
			{
				return c;
			}
		}
		return null;
	}

	/// <summary>
	/// A character can appear once its body can be loaded (a bundle body once its bundle is fetched).
	/// </summary>
	public bool IsAvailable(CharacterType type)
	{
		Character c = GetCharacter(type);
		return c != null && !string.IsNullOrEmpty(c.m_BodyResource) && Prefabber.IsAssetAvailable(c.m_BodyResource, false);
	}

	public void Import()
	{
		Get.Merge(this);
	}

	/// <summary>
	/// An imported character replaces the one of the same type.
	/// </summary>
	public void Merge(CharacterRes other)
	{
		if (other == this)
		{
			return;
		}
		foreach (Character c in other.m_Characters)
		{
			m_Characters.RemoveAll(existing => existing.m_Type == c.m_Type);
			m_Characters.Add(c);
		}
	}

	public static string GetCharacterDefaultHead(CharacterType type)
	{
		Character c = Get.GetCharacter(type);
		return c != null && c.m_DefaultHead != null ? c.m_DefaultHead.m_Name : string.Empty;
	}

	public static string GetCharacterStringFromType(CharacterType type)
	{
		return type.ToString();
	}

	public static string GetUnlockedSaveDataKeyForType(CharacterType type)
	{
		return "CharacterUnlocked_" + GetCharacterStringFromType(type);
	}

	/// <summary>
	/// The chef is always there; another character once its first cutscene gave it a head.
	/// </summary>
	public static bool IsCharacterUnlocked(CharacterType type)
	{
		if (type == CharacterType.Chef)
		{
			return true;
		}
		return zCurrentUser.instance.getBool(GetUnlockedSaveDataKeyForType(type), false, UserDataStore.LocalAndServer);
	}

	public static zUser GetCharacterUser(CharacterType type)
	{
		Character c = Get.GetCharacter(type);
		if (c == null || c.m_LocalFriendIndex < 0)
		{
			return null;
		}
		return zCurrentUser.instance.getLocalFriend(c.m_LocalFriendIndex);
	}

	/// <summary>
	/// Clears the face of the local friend who plays the character, so a new one can be chosen.
	/// </summary>
	public static zUser ReplaceWithNewEmptyUser(CharacterType type)
	{
		zUser user = GetCharacterUser(type);
		if (user == null)
		{
			return null;
		}
		user.setString(zUser.data.FacebookId.ToString(), string.Empty, UserDataStore.LocalAndServer);
		user.setString("LocalHeadTextureCoordindates", string.Empty, UserDataStore.Local);
		user.setString("HeadTextureCoordinates", string.Empty, UserDataStore.LocalAndServer);
		user.setBool("HeadTexutreIsCameraPhoto", false, UserDataStore.LocalAndServer);
		user.setString("GuestHeadName", string.Empty, UserDataStore.LocalAndServer);
		user.setString("CutsceneCharacterType", GetCharacterStringFromType(type), UserDataStore.LocalAndServer);
		return user;
	}

	/// <summary>
	/// The character already played by the Facebook user with that ID (the user the head pool keeps
	/// as chosen for it); None when there is none.
	/// </summary>
	public static CharacterType CheckForFacebookFriendDuplication(string sFacebookId)
	{
		if (string.IsNullOrEmpty(sFacebookId))
		{
			return CharacterType.None;
		}
		foreach (CharacterType type in Get.CharacterTypes)
		{
			zUser user = Game.Get.headPool.GetCutsceneCharacterUser(type);
			if (user != null && user.getString(zUser.data.FacebookId, string.Empty, UserDataStore.LocalAndServer) == sFacebookId)
			{
				return type;
			}
		}
		return CharacterType.None;
	}

	/// <summary>
	/// Asks whether the friend should leave the character they already play; the answer goes to
	/// callback. From the settings screen the question names the settings.
	/// </summary>
	public static void ShowOverwriteFacebookSettingDialog(CharacterType collision, Action<bool> callback, bool bFromSettings)
	{
		GameObject dialog = Get.m_OverwriteFacebookDialog != null ? UIPrefabber.Build(Get.m_OverwriteFacebookDialog) : null;
		if (dialog == null)
		{
			// Without a dialog nothing is overwritten.
			callback(false);
			return;
		}
		UILabel label = dialog.GetComponentInChildren<UILabel>();
		if (label != null)
		{
			string sKey = bFromSettings ? "#Overwrite_Facebook_Settings_" : "#Overwrite_Facebook_Friend_";
			label.text = Localization.Get(sKey + GetCharacterStringFromType(collision));
		}
		OverwriteDialog answer = dialog.AddComponent<OverwriteDialog>();
		answer.m_Callback = callback;
	}

	/// <summary>
	/// The overwrite dialog's buttons: "overwrite" says yes, "cancel" and "backbutton" say no.
	/// </summary>
	public class OverwriteDialog : MonoBehaviour
	{
		public Action<bool> m_Callback;

		void OnEnable()
		{
			ZEventSystem.AddListener<UIMessageEvent>(OnUIMessageEvent);
		}

		void OnDisable()
		{
			ZEventSystem.RemoveListener<UIMessageEvent>(OnUIMessageEvent);
		}

		void OnUIMessageEvent(UIMessageEvent e)
		{
			switch (e.buttonZ.m_ClickCommand)
			{
				case "overwrite":
					Answer(true);
					break;
				case "cancel":
				case "backbutton":
					Answer(false);
					break;
			}
		}

		void Answer(bool bAccepted)
		{
			Action<bool> callback = m_Callback;
			m_Callback = null;
			ZDestroy.Destroy(gameObject, 0f, true);
			if (callback != null)
			{
				callback(bAccepted);
			}
		}
	}
}
