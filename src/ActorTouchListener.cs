/*
 * Turns a touch on this object's collider into actor state: each InputStartEvent arms the
 * listener, and only the next InputMoveEvent is tested. On that first armed move, the child Actor
 * and its collider are found once and cached until OnDisable clears them. Then a ray is cast from
 * the main camera through the touch point. A hit sets Touched, can play a sound and can add one to
 * an Animator integer.
 */
using UnityEngine;

/////////////////////////////////////
// Listens for touch input and if it detects
// the collider for this object touched,
// sets the Touched parameter of its child Actor
// to true - then when the animation system
// encounters the will_be_touched action,
// it will conditionally run its actions if
// the Touched parameter is true.
/////////////////////////////////////

public class ActorTouchListener : MonoBehaviour
{
    public Collider m_SpecifyCollider;
    public string m_IncrementParameter;
    public bool m_PlaySound;
    public string m_SoundToPlay;

    Collider m_Collider;
    Actor m_Actor;

    /// <summary>
    /// Shared by all instances; goes up in OnEnable and down in OnDisable.
    /// </summary>
    static int m_InputListenerCount;

    string m_ForDebugSavingName;

    bool m_AllowTrigger;
    bool m_bCheckedChildren;

    void OnEnable()
    {
        m_ForDebugSavingName = gameObject.name;

        ZEventSystem.AddListener<InputMoveEvent>(OnInputMoveEvent);
        ZEventSystem.AddListener<InputStartEvent>(OnInputStartEvent);

        ++m_InputListenerCount;
    }

    void OnDisable()
    {
        ZEventSystem.RemoveListener<InputMoveEvent>(OnInputMoveEvent);
        ZEventSystem.RemoveListener<InputStartEvent>(OnInputStartEvent);

        --m_InputListenerCount;

        if (m_Collider != null)
        {
            m_Collider.enabled = false;
        }

        m_Collider = null;
        m_Actor = null;

        // Resetting this makes the next armed move after re-enabling look up the Actor and
        // collider again.
        m_bCheckedChildren = false;
    }

    void OnInputStartEvent(InputStartEvent e)
    {
        m_AllowTrigger = true;
    }

    void OnInputMoveEvent(InputMoveEvent e)
    {
        if (!m_AllowTrigger)
        {
            return;
        }

        // Disarms at once, so later moves in the same gesture are ignored until the next
        // InputStartEvent.
        m_AllowTrigger = false;

        if (!m_bCheckedChildren)
        {
            m_Actor = GetComponentInChildren<Actor>();

            // An assigned m_SpecifyCollider wins; otherwise the Actor's own collider is used, and
            // with no Actor there is none and the handler returns below.
            m_Collider = m_SpecifyCollider ? m_SpecifyCollider : (m_Actor ? m_Actor.GetCollider() : null);

            if (m_Collider != null)
            {
                m_Collider.enabled = true;
            }

            m_bCheckedChildren = true;
        }

        if (m_Actor == null ||
            m_Collider == null ||
            e == null || 
            e.posTime == null)
        {
            return;
        }

        Ray ray = Camera.main.ScreenPointToRay(e.posTime.m_vPos);
        RaycastHit hit = new RaycastHit();

        // Tests only this one collider, out to 100 world units, so other colliders in front cannot
        // block the hit.
        bool raycastHit = m_Collider.Raycast(ray, out hit, 100.0f);

        if (raycastHit)
        {
            m_Actor.ParamSet(Actor.eParams.Touched, true);

            if (m_PlaySound)
            {
                zAudioController.Play(m_SoundToPlay, 1f, 0f, 0f);
            }

            if( !string.IsNullOrEmpty( m_IncrementParameter ) )
            {
                Animator animator =  m_Actor.GetAnimator();
                // Read-modify-write: a stored value of 2 becomes 3 on each touch.
                int oldVal = animator.GetInteger( m_IncrementParameter );
                animator.SetInteger(m_IncrementParameter, oldVal + 1 );
            }



        }
    }
}
