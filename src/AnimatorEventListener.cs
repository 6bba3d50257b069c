/*
 * Animation events call RaiseAnimatorEvent to rebroadcast a non-empty event name, together with
 * this GameObject, through ZEventSystem; an "end" event also disables the sibling Animator unless
 * m_AnimatorAlwaysEnabled is set.
 */
using UnityEngine;

public class AnimatorEventListener : MonoBehaviour
{
    public bool m_AnimatorAlwaysEnabled = false;

    public void RaiseAnimatorEvent(string sEvent)
    {
        if (!string.IsNullOrEmpty(sEvent))
        {
            ZEventSystem.Raise(new AnimatorEvent(sEvent, this.gameObject));

            // if this mesage is "end" then disable the animator (performance)
            if (sEvent.Equals("end") && (m_AnimatorAlwaysEnabled == false))
            {
                this.gameObject.GetComponent<Animator>().enabled = false;
            }
        }
    }
}
