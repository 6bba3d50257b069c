/*
 * Plays a list of legacy Animation clips one after another when the component is enabled, with a
 * speed, start offset and delays for each clip, then optionally destroys its GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimationHelper : MonoBehaviour
{
    [System.Serializable]
    public class AnimData
    {
        public string m_Animation;
        public float m_PreDelay;
        public float m_PostDelay;
        public float m_NormalizedTimeOffset;
        public float m_Speed = 1f;
    }

    public List<AnimData> m_Sequence;
    public bool m_DestroyOnComplete;

    void OnEnable()
    {
        StartCoroutine(crSequencer());
    }

    IEnumerator crSequencer()
    {
        // Each entry waits its pre-delay, then plays, then waits until the Animation component is
        // no longer playing, then waits its post-delay before the next entry starts.
        foreach(AnimData ad in m_Sequence)
        {
            yield return new WaitForSeconds(ad.m_PreDelay);

            GetComponent<Animation>()[ad.m_Animation].speed = ad.m_Speed;
            GetComponent<Animation>()[ad.m_Animation].normalizedTime = ad.m_NormalizedTimeOffset;
            GetComponent<Animation>().Play(ad.m_Animation);

            while (GetComponent<Animation>().isPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(ad.m_PostDelay);
        }

        // This line is reached only after every entry has finished, or at once when the list is
        // empty.
        if(m_DestroyOnComplete)
            ZDestroy.Destroy(gameObject, 0f, true);
    }
}
