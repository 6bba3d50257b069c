using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Builds a chef body under m_Anchor on Awake or on demand, choosing the prefab in priority order:
/// explicit override, the user's equipped outfit, m_SpecificChef, then Game's default chef.
/// </summary>
public class ChefBuilder : MonoBehaviour
{
    /// <summary>
    /// Never assigned in this class; the fallback prefab comes from Game.Get.m_ChefPrefab instead.
    /// </summary>
    static GameObject m_ChefPrefab = null;

    public static string CHEF_HAT = "pf_hat_chef";

    public GameObject m_SpecificChef;
    public GameObject m_SpecificHat;

    public Transform           m_Anchor;
    public RuntimeAnimatorController m_SpecifyController = null;

    public Chef.eParams m_State;
    public int          m_Counter;
    public string       m_CutsceneActorID;
    public Actor.eParams m_UseFriendControllerState = Actor.eParams.Invalid;

    public List<Body.Attachment> m_Attachments;

    public bool m_ShowChefHat = true;

    public bool m_BuildImmediately = true;

    [System.Serializable]
    public class ChefAnimatorParam
    {
        public Chef.eParams parameter;
        public float value;
    }

    public List<ChefAnimatorParam> m_IntAnimatorParams;
    public List<ChefAnimatorParam> m_BoolAnimatorParams;
    public List<ChefAnimatorParam> m_FloatAnimatorParams;

    public GameObject m_ChefOverride = null;
    public GameObject m_HatOverride = null;

    /// <summary>
    /// When true the equipped outfit is skipped and any hat the built body already shows is
    /// stripped before the chosen hat is applied.
    /// </summary>
    public bool m_IgnoreEquippedOutfit = false;
    
    public bool m_bOverrideHeadScale = false;
    public float m_fOverrideHeadScale = 1.8f;

    public Chef chef
    {
        get
        {
            return m_Chef;
        }
    }

    private bool m_bUseFriendControllerState = false;
    private Chef m_Chef = null;
    private GameObject m_pNonResourceLoadedBodyPrefab = null;
    private GameObject m_pNonResourceLoadedHatPrefab = null;
    private Renderer[] m_DisabledRenderers = null;

    void Awake()
    {
        //default behavior - build 1st thing on the start.
        if (m_BuildImmediately && m_Chef == null)
        {
            BuildChef();
        }
    }

    /// <summary>
    /// Calling this again builds another instance without removing the previous one; m_Chef then
    /// points at the newest.
    /// </summary>
    public void BuildChef(bool bAutoPlayAnim = true)
    {
        bool bFromUser = false;
        GameObject pChefPrefab = null;
        GameObject pHatPrefab = null;

        if (m_ChefOverride != null)
        {
            pChefPrefab = m_ChefOverride;
            // The hat override is taken even when null, so an override chef may end up with no
            // hat.
            pHatPrefab = m_HatOverride;
        }

        //override the chef with the equipped chef outfit
        if (pChefPrefab == null && !m_IgnoreEquippedOutfit )
        {
            ChefShopManager.ChefOutfit.Variation equippedChefOutfitVar = ChefShopManager.Get.GetEquippedOutfitVariation(zCurrentUser.instance);
            if (equippedChefOutfitVar != null)
            {
                // Resources.Load returns null for a missing name, which drops through to
                // m_SpecificChef; a missing hat alone leaves the outfit chef hatless.
                pChefPrefab = (GameObject)Resources.Load(equippedChefOutfitVar.m_ChefOutfitPrefabName);
                pHatPrefab = (GameObject)Resources.Load(equippedChefOutfitVar.m_HatPrefabName);
                bFromUser = true;
            }
        }

        if (pChefPrefab == null)
        {
            // If no outfit chef found, use the specific chef
            pChefPrefab = m_SpecificChef;
            // Replaces the hat together with the body, so an outfit hat is never mixed with a
            // non-outfit body.
            pHatPrefab = m_SpecificHat;
        }
        
        if (pChefPrefab == null)
        {
            // If no chef specified, default to the generic Game chef
            pChefPrefab = Game.Get.m_ChefPrefab;
        }

        if (m_Anchor == null)
        {
            m_Anchor = transform;
        }

        // Assumes the prefab has a Chef component; m_Chef is used without a null check below.
        GameObject pChefPrefabInstance = Prefabber.Build(pChefPrefab, m_Anchor, true, false);
        m_Chef = pChefPrefabInstance.GetComponent<Chef>();
        m_Chef.Attach(m_Attachments);
        
        if (m_IgnoreEquippedOutfit && m_ShowChefHat)
        {
            //remove equipped hat if we are ignoring the actual users outfit
            m_Chef.ShowChefHat(false, null);
        }

        // A false m_ShowChefHat is overwritten here, so any hat prefab forces the hat on, and the
        // new value also feeds CalcCutsceneAnimActorInfo.
        if(!m_ShowChefHat)
        {
            //we didn't want to show it originally but because we defaulted to our custom chef hat, then set to show to true
            m_ShowChefHat = pHatPrefab != null;
        }
        m_Chef.ShowChefHat(m_ShowChefHat, pHatPrefab);

        // The friend controller must be installed before SetController; a non-null
        // m_SpecifyController then replaces it, while the friend-state flag stays set.
        if (m_UseFriendControllerState != Actor.eParams.Invalid)
        {
            RuntimeAnimatorController controller = FriendBuilder.GetControllerForState(m_UseFriendControllerState);

            if (controller != null)
            {
                Animator anim = m_Chef.gameObject.GetComponent<Animator>();
                if (anim != null)
                {
                    anim.runtimeAnimatorController = controller;
                }

                MecanimEventEmitter meEmitter = m_Chef.gameObject.GetComponent<MecanimEventEmitter>();
                if (meEmitter != null)
                {
                    meEmitter.SetController(controller);
                }

                // From here on PlayStartAnim and SetAnimParameters drive the Animator by parameter
                // name, not through Chef.eParams.
                m_bUseFriendControllerState = true;
            }
        }
        
        
        SetController();

        if (bAutoPlayAnim)
        {
            PlayStartAnim();
        }

        // Set the layer throughout this chef prefab to our layer (sets the culling layer)
        Array.ForEach(pChefPrefabInstance.GetComponentsInChildren<Transform>(), trans => trans.gameObject.layer = gameObject.layer);

        if (m_bOverrideHeadScale)
        {
            EnableHeadScaleOverride(true);
        }

        // Outfit prefabs are remembered only by the user reference in cutscene info, so only
        // non-outfit prefabs are stored for replay.
        if (!bFromUser)
        {
            m_pNonResourceLoadedBodyPrefab = pChefPrefab;
            m_pNonResourceLoadedHatPrefab = pHatPrefab;
        }

        // Registration needs both an actor ID and an active cutscene; otherwise the chef is built
        // but not recorded.
        if(!string.IsNullOrEmpty(m_CutsceneActorID) && Game.Get.m_pCurrentCutsceneAnimInfo != null)
        {
            CutsceneAnimInfo.ActorInfo actorInfo = CalcCutsceneAnimActorInfo();
            Game.Get.m_pCurrentCutsceneAnimInfo.AddActorInfo(m_CutsceneActorID, actorInfo);
        }
    }

    /// <summary>
    /// The head comes from the user whose face the chef wears (the one chosen for it in the photo
    /// booth, else the current user); the body is null when the outfit was used.
    /// </summary>
    public CutsceneAnimInfo.ActorInfo CalcCutsceneAnimActorInfo()
    {
        CutsceneAnimInfo.ActorInfo actorInfo = new CutsceneAnimInfo.ActorInfo();
        actorInfo.m_pHeadUserOrPrefab = m_Chef.headBase.m_User;

        actorInfo.m_pBodyPrefab = m_pNonResourceLoadedBodyPrefab;
        // The named default hat is requested only when a stored body had no hat prefab of its own
        // but the hat was shown.
        if (m_pNonResourceLoadedBodyPrefab != null && m_pNonResourceLoadedHatPrefab == null && m_ShowChefHat)
        {
            actorInfo.m_sHeadAccessory = CHEF_HAT;
        }

        return actorInfo;
    }

    /// <summary>
    /// Only rebuilt chefs restart animation; on first enable m_Chef is still null unless Awake
    /// already built it.
    /// </summary>
    void OnEnable()
    {
        if (m_Chef != null)
        {
            PlayStartAnim();
            StartCoroutine(crDelayVisibility());
        }
    }

	void OnDisable()
	{
        // Restores renderers hidden by crDelayVisibility when disabling interrupts it before its
        // second frame.
        SetRenderersEnabled(m_DisabledRenderers, true);
        m_DisabledRenderers = null;

        if (m_bOverrideHeadScale)
        {
            EnableHeadScaleOverride(false);
        }
    }

    void EnableHeadScaleOverride(bool bEnable)
    {
        if (m_Chef != null)
        {
            HeadBase headBase = m_Chef.headBase;

            if (headBase != null)
            {
                // Disabling restores the chef's own m_HeadScale rather than a fixed size.
                float fHeadScale = bEnable ? m_fOverrideHeadScale : m_Chef.m_HeadScale;
                headBase.SetHeadScale(fHeadScale);
            }
        }
    }

    // Delay setting renderers visible for 2 frames so there are no flickering observed when swapping user chefs in the chef shop.
    IEnumerator crDelayVisibility()
    {
        // Collects every renderer under this object, not just the chef's, so other children
        // flicker-hide too.
        m_DisabledRenderers = GetComponentsInChildren<Renderer>();
        SetRenderersEnabled(m_DisabledRenderers, false);
        yield return null;

        yield return null;
        SetRenderersEnabled(m_DisabledRenderers, true);
        m_DisabledRenderers = null;
    }

    void SetRenderersEnabled(Renderer[] renderers, bool enableRenderer)
    {
        if (renderers != null)
        {
            foreach (Renderer renderer in renderers)
            {
                if (renderer != null)
                {
                    renderer.enabled = enableRenderer;
                }
            }
        }
    }

	void PlayStartAnim()
	{
		SetAnimParameters();

        if(m_bUseFriendControllerState)
        {
            // Uses the Actor state name as a bool parameter; the friend controller must define a
            // parameter with that exact name.
            m_Chef.GetAnimator().SetBool(m_UseFriendControllerState.ToString(), true);//provide that the set up controller is setup to respecions to the admin anim states
        }
        else
        {
            m_Chef.Play(m_State);
        }
	}

	void SetAnimParameters()
	{
        // Friend controllers only get Counter; the int, bool and float lists are ignored.
        if (m_bUseFriendControllerState)
        {
            m_Chef.GetAnimator().SetInteger(Actor.eParams.Counter.ToString(), m_Counter);
            return;
        }
        
        m_Chef.ParamSet(Chef.eParams.Counter, m_Counter);

        foreach (ChefAnimatorParam param in m_IntAnimatorParams)
        {
            m_Chef.ParamSet(param.parameter, (int)param.value);
        }

        foreach (ChefAnimatorParam param in m_BoolAnimatorParams)
        {
            // Any nonzero value, including fractions such as 0.5, counts as true.
            m_Chef.ParamSet(param.parameter, param.value == 0 ? false : true);
        }
        
        foreach (ChefAnimatorParam param in m_FloatAnimatorParams)
        {
            m_Chef.ParamSet(param.parameter, (float)param.value);
        }
	}
	
	public void RestartAnim()
	{
		if( m_Chef != null )
		{
			PlayStartAnim();
            if(m_bUseFriendControllerState)
            {
                //const our friend controller doesn't support triggers
                return;
            }
            // Respawn trigger fires after the start state so the restarted state is entered
            // afresh.
            m_Chef.ParamSetTrigger( Chef.eParams.TriggerRespawn );
		}
	}

    //Need to take the FriendBuilder version into account if we want to override the animator for specific purpose
    void SetController()
    {
        if ( m_SpecifyController != null && m_Chef != null)
        {
            // Assumes both Animator and MecanimEventEmitter exist on the chef, unlike the
            // null-checked friend path.
            m_Chef.GetComponent<Animator>().runtimeAnimatorController = m_SpecifyController;
            m_Chef.GetComponent<MecanimEventEmitter>().SetController( m_SpecifyController );
        }
    }
}
