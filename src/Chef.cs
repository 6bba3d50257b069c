using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's chef. eParams names its animator parameters (the enum order must stay in step with
/// the lookup built from it in Awake). It wears the player's head and plays what a
/// ChefRequestAnimEvent asks for.
/// </summary>
public class Chef : Body
{
	public enum eParams
	{
		None,
		Idle,
		Counter,
		Version,
		Cheer,
		TriggerRespawn,
		ReactionCheer,
		PlaceDoggyBag,
		PhotoIdle,
		TriggerLocalPhotoPose,
		MapWalk
	}

	List<int> m_AnimatorParams;

	protected override void Awake()
	{
		base.Awake();
		m_AnimatorParams = AIUtils.ConstructAnimatorParamsLookupFromEnum<eParams>();

		// A chef wears the player's head from the start; builders that want another replace it.
		if (headBase == null && Game.Get != null && Game.Get.headPool != null)
		{
			AttachHead(Game.Get.headPool.GetHeadUser(), true);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		ZEventSystem.AddListener<ChefRequestAnimEvent>(OnChefRequestAnimEvent);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		ZEventSystem.RemoveListener<ChefRequestAnimEvent>(OnChefRequestAnimEvent);
	}

	public void Play(eParams play)
	{
		m_Animator.SetBool(m_AnimatorParams[(int)play], true);
	}

	public void ParamSet(eParams param, bool bValue)
	{
		m_Animator.SetBool(m_AnimatorParams[(int)param], bValue);
	}

	public void ParamSet(eParams param, int nValue)
	{
		m_Animator.SetInteger(m_AnimatorParams[(int)param], nValue);
	}

	public void ParamSet(eParams param, float fValue)
	{
		m_Animator.SetFloat(m_AnimatorParams[(int)param], fValue);
	}

	public void ParamSetTrigger(eParams param)
	{
		m_Animator.SetTrigger(m_AnimatorParams[(int)param]);
	}

	public void GetBoolParam(eParams param, ref bool bValue)
	{
		bValue = m_Animator.GetBool(m_AnimatorParams[(int)param]);
	}

	/// <summary>
	/// Clears the head's accessories; when shown, the hat is the given prefab or the chef's own hat.
	/// </summary>
	public void ShowChefHat(bool bShow, GameObject pHatPrefab)
	{
		if (headBase == null)
		{
			return;
		}
		headBase.RemoveAllAccessaries();
		if (bShow)
		{
			if (pHatPrefab != null)
			{
				headBase.AddAccessary(pHatPrefab);
			}
			else
			{
				headBase.AddAccessary(ChefBuilder.CHEF_HAT);
			}
		}
	}

	void OnChefRequestAnimEvent(ChefRequestAnimEvent e)
	{
		// The prop, if any, is CounterProps' to place.
		Play(e.m_anim);
	}
}
