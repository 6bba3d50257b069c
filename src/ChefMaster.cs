/*
 * Drives the chef master's animator through the eParams enum, and lets other code request an
 * animation by raising a ChefMasterRequestAnimEvent. Awake builds a lookup list indexed by each
 * enum value's integer, and every Play, ParamSet and ParamGet call reads it, so Awake must run
 * before any of them. While enabled, the component listens for request events and turns each one
 * into a Play call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ChefMasterRequestAnimEvent : ZGameEvent
{
	public ChefMaster.eParams m_anim;
	
	public ChefMasterRequestAnimEvent( ChefMaster.eParams anim )
	{
		m_anim = anim;
	}
}


public class ChefMaster : Body
{
    public enum eParams
    {
        Idle,
        Talk,
        Cheer,
        TitleLoop,
        HammerGift,
        Ready,
        Touched,
        MixerGift,
        MapLoop,
        Chapter,
        Version,

        Counter,
        ChapterIntro,
        ChapterMid,
        ChapterOutro,
        DoubleSpatulaGift
    };

    /// <summary>
    /// One entry per eParams value, reached by casting the enum to int, so the list's order has to
    /// match the enum's order.
    /// </summary>
    List<int> m_AnimatorParams;

    override protected void Awake()
    {
        base.Awake();
        m_AnimatorParams = AIUtils.ConstructAnimatorParamsLookupFromEnum<eParams>();
    }

	protected override void OnEnable()
	{
		base.OnEnable();
		ZEventSystem.AddListener<ChefMasterRequestAnimEvent>( OnChefMasterRequestAnimEvent );
	}

	protected override void OnDisable()
	{
        base.OnDisable();
		ZEventSystem.RemoveListener<ChefMasterRequestAnimEvent>( OnChefMasterRequestAnimEvent );
    }

	/// <summary>
	/// Only sets the bool to true; nothing here clears it.
	/// </summary>
	public void Play( eParams play )
	{
		m_Animator.SetBool( m_AnimatorParams[(int)(play)] , true );
	}

	public void ParamSet( eParams param, bool bValue)
	{
		m_Animator.SetBool( m_AnimatorParams[(int)(param)], bValue );
	}

	public void ParamSet( eParams param, int nValue)
	{
		m_Animator.SetInteger( m_AnimatorParams[(int)(param)], nValue );
	}
	
	/// <summary>
	/// Sets the integer, then a coroutine sets it back to 0 after 0.2 seconds, making it act as a
	/// short pulse.
	/// </summary>
	public void ParamSetReset( eParams param, int nValue)
	{
		m_Animator.SetInteger( m_AnimatorParams[(int)(param)], nValue );
		StartCoroutine( IntReset( param ) );
	}
	
	IEnumerator IntReset( eParams param )
	{
		yield return new WaitForSeconds (0.2f);
		m_Animator.SetInteger( m_AnimatorParams[(int)(param)], 0 );
	}
	
	public void ParamSet( eParams param, float fValue)
	{
		m_Animator.SetFloat( m_AnimatorParams[(int)(param)], fValue );
	}

	public bool ParamGetBool( eParams param )
	{
		return m_Animator.GetBool( m_AnimatorParams[(int)(param)] );
	}

	public int ParamGetInt( eParams param )
	{
		return m_Animator.GetInteger( m_AnimatorParams[(int)(param)] );
	}

	public float ParamGetFloat( eParams param )
	{
		return m_Animator.GetFloat( m_AnimatorParams[(int)(param)] );
	}
    
	/// <summary>
	/// Raised from anywhere through ZEventSystem, but only heard while this component is enabled.
	/// </summary>
	void OnChefMasterRequestAnimEvent( ChefMasterRequestAnimEvent e )
	{
		Play( e.m_anim );
	}
}
