/*
 * Applies stored parameter signal data to an animator among its children whenever an animator
 * event with the configured name is broadcast. The global listener is added on enable and removed
 * on disable. The animator is searched for from Start onward until it is found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SetParameterOnAnimatorEvent : MonoBehaviour
{
    public string m_AnimatorEvent;

    public ParameterSignalData m_SignalData;

    Animator m_Animator;

    void Start()
    {
        StartCoroutine(crFindAnimator());
    }

    IEnumerator crFindAnimator()
    {
        // Waits a frame before each search, so a child animator created after Start is still
        // found.
        while (m_Animator == null)
        {
            yield return null;  // wait a frame

            m_Animator = GetComponentInChildren<Animator>();

        }
    }
    
    void OnEnable()
    {
        ZEventSystem.AddListener<AnimatorEvent>(OnAnimatorEvent);
    }

    void OnDisable()
    {
        ZEventSystem.RemoveListener<AnimatorEvent>(OnAnimatorEvent);
    }

    void OnAnimatorEvent(AnimatorEvent e)
    {
        if( e.animatorEvent == m_AnimatorEvent )
        {
            // An event that arrives before the animator is found passes a null animator.
            AnimatorParameterPlaylist.ProcessSignalData(m_Animator, m_SignalData);
        }
    }
}
