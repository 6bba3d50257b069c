/*
 * Sets Animator parameters on a schedule: each entry of m_ParameterSignals names a parameter, its
 * type, a value and a delay in seconds. Start waits, checking once per frame, until an Animator is
 * assigned or found among the children, then starts one coroutine per entry with a non-empty name;
 * each waits its signalTime and applies the value. The static helpers apply one signal or a whole
 * list at once with no delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ParameterSignalData
{
    public string parameterName;
    public AnimatorParameterType parameterType;
    public float value;
    public float signalTime;

    public ParameterSignalData()
    {
    }
}

public class AnimatorParameterPlaylist : MonoBehaviour
{
    public Animator m_Animator;
    public List<ParameterSignalData> m_ParameterSignals;

    private void Start()
    {
        StartCoroutine(crFindAnimator());
    }

    private IEnumerator crFindAnimator()
    {
        while (m_Animator == null)
        {
            yield return null;

            m_Animator = GetComponentInChildren<Animator>();
        }

        foreach (ParameterSignalData ps in m_ParameterSignals)
        {
            if (!string.IsNullOrEmpty(ps.parameterName))
            {
                StartCoroutine(crDelayedParameter(ps));
            }
        }
    }

    private IEnumerator crDelayedParameter(ParameterSignalData signalData)
    {
        if (signalData == null)
        {
            yield break;
        }

        // With an Animator present, a zero or negative signalTime applies the signal in the same
        // frame the coroutine starts.
        if (signalData.signalTime > 0.0f || m_Animator == null)
        {
            yield return(new WaitForSeconds(signalData.signalTime));
        }

        ProcessSignalData(m_Animator, signalData);
    }

    public static void ProcessSignalData(Animator animator, ParameterSignalData signalData)
    {
        if (animator != null && !string.IsNullOrEmpty(signalData.parameterName))
        {
            switch (signalData.parameterType)
            {
                case AnimatorParameterType.tBool:
                    // Any nonzero value sets the bool true, so 0.5 gives true and only 0 gives
                    // false.
                    animator.SetBool(signalData.parameterName, ((signalData.value == 0) ? false : true));
                    break;
                case AnimatorParameterType.tInt:
                    // The cast truncates toward zero, so 2.9 becomes 2 and -1.5 becomes -1.
                    animator.SetInteger(signalData.parameterName, (int)signalData.value);
                    break;
                case AnimatorParameterType.tFloat:
                    animator.SetFloat(signalData.parameterName, signalData.value);
                    break;
                case AnimatorParameterType.tTrigger:
                    animator.SetTrigger(signalData.parameterName);
                    break;
                default:
                    break;
            }
        }
    }

    public static void ProcessSignalDataList(Animator animator, IEnumerable<ParameterSignalData> signalDataList)
    {
        foreach (ParameterSignalData signalData in signalDataList)
        {
            ProcessSignalData(animator, signalData);
        }
    }
}
