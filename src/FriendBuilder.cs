using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a friend or story character under m_Anchor at Start: the character's own body and head
/// when m_CutsceneCharacterType is set, otherwise a pooled body with the local friend's head. It
/// then plays m_State with the parameters listed here.
/// </summary>
public class FriendBuilder : MonoBehaviour
{
	public enum FriendType
	{
		Local,
		Guest
	}

	[Serializable]
	public class FriendAnimatorParam
	{
		public Actor.eParams parameter;
		public float value;
	}

	// Which animator controller plays which starting state (Resources "Characters/FriendControllers").
	public class ControllerTable : ScriptableObject
	{
		[Serializable]
		public class Entry
		{
			public Actor.eParams m_State;
			public string m_Controller;
		}

		public List<Entry> m_Controllers = new List<Entry>();
	}

	public Transform m_Anchor;
	public FriendType m_FriendType = FriendType.Local;
	public int m_LocalFriendIndex = -1;
	public CharacterType m_CutsceneCharacterType = CharacterType.None;
	public string m_CutsceneActorID;
	public bool m_BuildImmediately = true;

	public Actor.eParams m_State = Actor.eParams.Idle;
	public int m_Counter;
	public List<FriendAnimatorParam> m_IntAnimatorParams = new List<FriendAnimatorParam>();
	public List<FriendAnimatorParam> m_BoolAnimatorParams = new List<FriendAnimatorParam>();
	public List<FriendAnimatorParam> m_FloatAnimatorParams = new List<FriendAnimatorParam>();

	public Body body
	{
		get { return m_Actor; }
	}

	public Actor actor
	{
		get { return m_Actor; }
	}

	Actor m_Actor;

	static ControllerTable s_Controllers;

	void Start()
	{
		if (m_BuildImmediately && m_Actor == null)
		{
			BuildFriend();
		}
	}

	public void BuildFriend()
	{
		if (m_Anchor == null)
		{
			m_Anchor = transform;
		}

		if (m_CutsceneCharacterType != CharacterType.None)
		{
			m_Actor = Game.Get.bodyPool.GetBody(m_Anchor, m_CutsceneCharacterType, HeadUse.defaultUse);
			m_Actor.headBase.ShowCutsceneCharacterHat(m_CutsceneCharacterType);
		}
		else
		{
			string sUserID = null;
			if (m_FriendType == FriendType.Local)
			{
				zUser user = zCurrentUser.instance.getLocalFriend(m_LocalFriendIndex);
				if (user != null && zFriendFlixUser.isHeadTextureReadyForUse(user))
				{
					sUserID = user.localID;
				}
			}
			m_Actor = Game.Get.bodyPool.GetBody(m_Anchor, HeadUse.defaultUse, eGender.nuetral, sUserID, null, false);
			MatchHatWithBody(m_Actor);
		}

		SetupControllerForActor(m_Actor, m_State);
		m_Actor.gameObject.layer = gameObject.layer;

		if (!string.IsNullOrEmpty(m_CutsceneActorID) && Game.Get.m_pCurrentCutsceneAnimInfo != null)
		{
			CutsceneAnimInfo.ActorInfo info = new CutsceneAnimInfo.ActorInfo();
			HeadBase head = m_Actor.headBase;
			if (head != null)
			{
				info.m_pHeadUserOrPrefab = head.m_User != null ? head.m_User : head.m_pPrefab;
			}
			// The hat the head wears (ShowCutsceneCharacterHat), for a share scene to put on.
			info.m_sHeadAccessory = ChefGuestHeads.Get.GetCharacterHat(m_CutsceneCharacterType, false);
			Game.Get.m_pCurrentCutsceneAnimInfo.AddActorInfo(m_CutsceneActorID, info);
		}

		PlayStartAnim();
	}

	public void PlayStartAnim()
	{
		if (m_Actor == null)
		{
			return;
		}
		m_Actor.ParamSet(Actor.eParams.Counter, m_Counter);
		foreach (FriendAnimatorParam param in m_IntAnimatorParams)
		{
			m_Actor.ParamSet(param.parameter, (int)param.value);
		}
		foreach (FriendAnimatorParam param in m_BoolAnimatorParams)
		{
			m_Actor.ParamSet(param.parameter, param.value != 0f);
		}
		foreach (FriendAnimatorParam param in m_FloatAnimatorParams)
		{
			m_Actor.ParamSet(param.parameter, param.value);
		}
		m_Actor.Play(m_State);
	}

	public void RestartAnim()
	{
		PlayStartAnim();
	}

	/// <summary>
	/// Puts the user's head on the body in place of the one it wears.
	/// </summary>
	public void RebuildHead(zUser user)
	{
		if (m_Actor == null)
		{
			BuildFriend();
		}
		m_Actor.RemoveHead();
		HeadBase head = Game.Get.headPool.GetHead(eGender.nuetral, user != null ? user.localID : null, HeadUse.defaultUse, false);
		m_Actor.AttachHead(head, true);
		if (m_CutsceneCharacterType != CharacterType.None)
		{
			head.ShowCutsceneCharacterHat(m_CutsceneCharacterType);
		}
		// A share scene dresses this actor in the face it wears now.
		CutsceneAnimInfo.ActorInfo info = Game.Get.m_pCurrentCutsceneAnimInfo != null ? Game.Get.m_pCurrentCutsceneAnimInfo.GetActorInfo(m_CutsceneActorID) : null;
		if (info != null)
		{
			info.m_pHeadUserOrPrefab = head.m_User != null ? head.m_User : head.m_pPrefab;
		}
	}

	public static RuntimeAnimatorController GetControllerForState(Actor.eParams state)
	{
		if (s_Controllers == null)
		{
			s_Controllers = Resources.Load<ControllerTable>("Characters/FriendControllers");
		}
		if (s_Controllers != null)
		{
			foreach (ControllerTable.Entry entry in s_Controllers.m_Controllers)
			{
				if (entry.m_State == state)
				{
					return Resources.Load<RuntimeAnimatorController>(entry.m_Controller);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Gives the actor the controller that plays the state; without one it keeps its own.
	/// </summary>
	public static void SetupControllerForActor(Actor actor, Actor.eParams state)
	{
		RuntimeAnimatorController controller = GetControllerForState(state);
		if (controller != null)
		{
			SetupControllerForActor(actor, controller, false);
		}
	}

	/// <summary>
	/// Puts the controller on the actor's animator; bSetEvents also gives its event emitter the
	/// controller's animation events (a character's own controller brings its own).
	/// </summary>
	public static void SetupControllerForActor(Actor actor, RuntimeAnimatorController controller, bool bSetEvents)
	{
		Animator animator = actor.GetAnimator();
		if (animator != null)
		{
			animator.runtimeAnimatorController = controller;
		}
		MecanimEventEmitter emitter = actor.GetComponent<MecanimEventEmitter>();
		if (bSetEvents && emitter != null)
		{
			emitter.SetController(controller);
		}
	}

	/// <summary>
	/// Some bodies come with a hat (ChefGuestHeads' body-hat pairs), worn m_HatPercentage of the time.
	/// </summary>
	public static void MatchHatWithBody(Actor actor)
	{
		if (actor == null || actor.headBase == null || ChefGuestHeads.Get == null)
		{
			return;
		}
		BodyBase bodyBase = actor.GetComponent<BodyBase>();
		string sBody = bodyBase != null && bodyBase.m_pPrefab != null ? bodyBase.m_pPrefab.name : actor.name.Replace("(Clone)", string.Empty);
		string sHat = ChefGuestHeads.Get.GetHat(sBody);
		if (!string.IsNullOrEmpty(sHat) && UnityEngine.Random.Range(0f, 1f) < ChefGuestHeads.Get.m_HatPercentage)
		{
			actor.headBase.RemoveAllAccessaries();
			actor.headBase.AddAccessary(sHat);
		}
	}
}
