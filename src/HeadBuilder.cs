/*
 * Builds a head in Start: it takes one from the game's head pool via GetHeadUser for chef, or a
 * neutral-gender head for friend, anchors it at the given transform and scale, and then applies
 * optional extras. Those extras are an open mouth, a cutscene actor entry, shader overrides and a
 * skin tint. The tint step runs last because it reads the skin colors of the pooled head.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class HeadBuilder : MonoBehaviour
{
	public enum HeadTypes
	{
		chef = 0,
		friend = 1
	}
	public Transform	m_Anchor;
	public float		m_Scale;

	public HeadTypes			m_HeadType;
	public FriendBuilder.FriendType		m_FriendType;

	public bool m_MouthOpen;
	public string m_CutsceneActorID;

	public Shader m_ShaderOverride;

	public HeadUse intendedUse;

	public SkinColorModifier m_SkinColorModifier;

	public int m_ForceLocalFriendIndex = -1;

	public HeadBase m_pHeadBase
	{
		get; private set;
	}

	void Start()
	{
		// Falls back to this object's own transform, so Anchor always gets a target.
		if (m_Anchor == null)
		{
			m_Anchor = transform;
		}

		m_pHeadBase = null;

		switch (m_HeadType)
		{
			case HeadTypes.chef:
			{
				m_pHeadBase = Game.Get.headPool.GetHeadUser();

				break;
			}
			case HeadTypes.friend:
			{
				// Stays null for any non-Local friend type, or when the local friend's head
				// texture isn't ready. GetHead is then called without a user ID.
				string userID = null;
				switch(m_FriendType)
				{
					case FriendBuilder.FriendType.Local:
					{
						zUser user = zCurrentUser.instance.getLocalFriend(m_ForceLocalFriendIndex);

						if (zFriendFlixUser.isHeadTextureReadyForUse(user))
						{
							userID = user.localID;
						}

						break;
					}
					default:
					{
						break;
					}
				}

				m_pHeadBase = Game.Get.headPool.GetHead(eGender.nuetral, userID, intendedUse, false);
				
				break;
			}
		}

		m_pHeadBase.Anchor( m_Anchor, m_Scale );
		

		if (m_MouthOpen)
		{
			var headTalkListener = m_pHeadBase.gameObject.GetComponentInChildren<HeadTalkListener>();

			if (headTalkListener != null)
			{
				ZEventSystem.Raise(new AnimatorEvent("MouthOpen", headTalkListener.gameObject));
			}
		}

		if (!string.IsNullOrEmpty(m_CutsceneActorID) && Game.Get.m_pCurrentCutsceneAnimInfo != null)
		{
			var actorInfo = new CutsceneAnimInfo.ActorInfo();

			// The actor entry points at the head's user if it has one, otherwise at its prefab.
			if (m_pHeadBase.m_User != null)
			{
				actorInfo.m_pHeadUserOrPrefab = m_pHeadBase.m_User;
			}
			else
			{
				actorInfo.m_pHeadUserOrPrefab = m_pHeadBase.m_pPrefab;
			}

			Game.Get.m_pCurrentCutsceneAnimInfo.AddActorInfo(m_CutsceneActorID, actorInfo);
		}

		if (m_ShaderOverride != null)
		{
			Renderer[] renderer = m_pHeadBase.GetComponentsInChildren<Renderer>();

			foreach (Renderer r in renderer)
			{
				// Each renderer in the head's hierarchy gets its own ShaderOverride.
				ShaderOverride o = r.gameObject.AddComponent<ShaderOverride>();
				o.m_OverrideShader = m_ShaderOverride;
			}
		}

		UpdateSkinColorModifier();
	}

	void UpdateSkinColorModifier()
	{
		HeadBase headBase = m_pHeadBase;
		SkinColorModifier modifier = m_SkinColorModifier;

		if (headBase != null && modifier != null)
		{
			// The tint is reset to the modifier's "from" colors first. A black skin color counts
			// as unset, so the defaults stay in that case.
			modifier.m_TintColor = modifier.m_FromColor;
			modifier.m_TintOutlineColor = modifier.m_FromOutlineColor;

			if (!headBase.m_SkinColor.Equals(Color.black))
			{
				modifier.m_TintColor = headBase.m_SkinColor;
				modifier.m_TintOutlineColor = headBase.m_SkinOutlineColor;
			}

			modifier.UpdateSkinTexture();
		}
	}
}
