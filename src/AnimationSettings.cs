/*
 * Starts the object's default animation clip when the component starts, after an optional delay
 * measured in real time. In real-time mode the clip is handed to ActiveAnimation, looping when its
 * wrap mode is Loop; otherwise its state gets the configured speed and normalized start offset and
 * plays on the normal clock.
 */
using System.Collections;


using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationSettings : MonoBehaviour
{
    public bool m_bPlayRealTime = false;
    public float m_StartDelay = 0.0f;
    public float m_NormalizedTimeOffset = 0.0f;
    public float m_Speed = 1.0f;

    void Start()
    {
        // Without a clip there is nothing to start, so no coroutine runs.
        if (GetComponent<Animation>() == null || GetComponent<Animation>().clip == null)
        {
            return;
        }

        StartCoroutine(crStartAnimation());
    }

    private IEnumerator crStartAnimation()
    {
        if (m_StartDelay > 0.0f)
        {
            yield return (StartCoroutine(crWaitForSecondsRealTime(m_StartDelay)));
        }

        if (m_bPlayRealTime)
        {
            ActiveAnimation.Play(GetComponent<Animation>(), GetComponent<Animation>().clip.name, AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DoNotDisable, (GetComponent<Animation>().clip.wrapMode == WrapMode.Loop));
        }
        else
        {
            AnimationState animState = GetComponent<Animation>()[GetComponent<Animation>().clip.name];

            animState.speed = m_Speed;
            animState.normalizedTime = m_NormalizedTimeOffset;

            GetComponent<Animation>().Play();
        }
    }

    private IEnumerator crWaitForSecondsRealTime(float delay)
    {
        // realtimeSinceStartup is unaffected by Time.timeScale, so the delay still elapses when
        // the game clock is stopped.
        float fEndTime = Time.realtimeSinceStartup + delay;
        while (fEndTime > Time.realtimeSinceStartup)
        {
            yield return null;
        }
    }
}
