using UnityEngine;
using System.Collections;

public class DelayedAnimatorEvent : MonoBehaviour 
{
    #region Public
    // amt of time in seconds to wait before raising the event
    public float m_WaitTime = 0f;

    // the animator event to raise
    public string m_AnimatorEvent = null;

    // should we also raise the event when we are destroyed (even if we havent waited the specified amount of time)?
    public bool m_RaiseOnDestroy = false;
    #endregion

    #region Public Monobehaviour
    void Start () 
	{
        StartCoroutine( crWaitThenRaiseAnimatorEvent() );
	}
    #endregion

    #region Private
    IEnumerator crWaitThenRaiseAnimatorEvent()
    {
        // A zero wait time or an empty event name means nothing is raised after a delay.
        if( (m_WaitTime > 0) && (!string.IsNullOrEmpty( m_AnimatorEvent )) )
        {
            yield return new WaitForSeconds( m_WaitTime );

            ZEventSystem.Raise( new AnimatorEvent( m_AnimatorEvent, this.gameObject ) );
        }
    }

    void OnDestroy()
    {
        // Raised with a null GameObject, and even when the delayed event has already fired, so
        // listeners can receive it twice.
        if (m_RaiseOnDestroy)
            ZEventSystem.Raise (new AnimatorEvent (m_AnimatorEvent, null));
    }
    #endregion
}
