/*
 * Drives the restaurant backdrop's camera and door animations from game events. While enabled, the
 * component exposes itself through the static get and subscribes to collectible, path-follower and
 * animator events through an event bank; OnDisable clears both the bank and the static reference.
 * Queued customers, and path followers starting to walk or being destroyed, fire scene triggers. A
 * sous chef enable event flips a kitchen flag, which is pushed to the scene animator's Kitchen
 * bool after a one-second delay.
 */
using UnityEngine;
using System.Collections;

public class Restaurant : MonoBehaviour
{
    public static Restaurant get { get; private set; }

    public Animator m_AnimatedScene;
    public Animator m_DoorAnimator;
    public Transform m_RoundOverCelebrationAnchor;
    public Transform m_SousChefPowerupPositionAnchor;
    public Transform m_SousChefPowerupKitchenPositionAnchor;
    public bool IsKitchenVisible { get { return m_bShowKitchen; } }
    /// <summary>
    /// The anchor follows the flag, not the animator, so it already reflects the last toggle while
    /// the delayed SetBool is still pending.
    /// </summary>
    public Transform roundOverSousAnchor { get { return IsKitchenVisible ? m_SousChefPowerupKitchenPositionAnchor : m_SousChefPowerupPositionAnchor; } }

    private ZEventBank m_EventBank;

    private bool m_bShowKitchen;

    void Start()
    {
        SetupCustomerOrderCamera();
    }

    void OnEnable()
    {
        get = this;
        m_EventBank = new ZEventBank(new[] {
            ZEventBank.Listener<CollectibleUpdateEvent>(OnCollectibleUpdateEvent),
            ZEventBank.Listener<PathFollowerEvent>(OnPathFollowerEvent),
            ZEventBank.Listener<AnimatorEvent>(OnAnimatorEvent),
        });
    }

    void OnDisable()
    {
        get = null;
        m_EventBank.RemoveAll();
    }

    void OnCollectibleUpdateEvent(CollectibleUpdateEvent e)
    {
        // Customers only react to being queued; their other actions are ignored.
        if (e.collectible.isCustomer)
        {
            if (e.action == CollectibleUpdateEvent.eAction.queued)
            {
                m_AnimatedScene.SetTrigger("CustomerEnter");
            }
        }
        else if (e.collectible.isSousChef &&
                 e.action == CollectibleUpdateEvent.eAction.enabled &&
                 m_AnimatedScene != null)
        {
            // This toggles rather than sets, so a second sous chef enable event brings the view
            // back out of the kitchen.
            m_bShowKitchen = !m_bShowKitchen;

            // Each toggle starts its own coroutine, so rapid toggles queue several delayed SetBool
            // calls that land one second after each toggle.
            StartCoroutine(crShowKitchen(m_bShowKitchen, 1.0f));
        }
    }

    IEnumerator crShowKitchen(bool bShow, float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        m_AnimatedScene.SetBool("Kitchen", bShow);

        yield break;
    }

    void SetupCustomerOrderCamera()
    {
        // Reads through Puzzle.get, so the puzzle and its level data must already exist when Start
        // runs.
        if (Puzzle.get.puzzleLevelData.collectibleManager.collectible.requirement.m_Type ==
            PuzzleLevel.CollectibleRequirement.CTypes.CustomerOrder)
        {
            m_AnimatedScene.SetTrigger("JumpToDoor");
        }
    }

    void OnPathFollowerEvent(PathFollowerEvent e)
    {
        switch (e.action)
        {
            case PathFollowerEvent.eActions.beginWalk:
                m_AnimatedScene.SetTrigger("PanToDoor");
                break;
            case PathFollowerEvent.eActions.destroyed:
                m_AnimatedScene.SetTrigger("PanToKitchen");
                // The door opens here and also when the animator reports CustomerEnterDoorOpen.
                TriggerDoorOpen();
                break;
            default:
                break;
        }
    }

    void OnAnimatorEvent(AnimatorEvent e)
    {
        switch (e.animatorEvent)
        {
            case "CustomerEnterDoorOpen":
                TriggerDoorOpen();
                break;
        }
    }

    private void TriggerDoorOpen()
    {
        // The door animator is optional; without one, the open trigger is skipped.
        if(m_DoorAnimator)
            m_DoorAnimator.SetTrigger("open");
    }
}
