/*
 * Turns on this object's Animator after initalDelay seconds plus a random extra wait, so
 * animations on several objects start at different times.
 */
using UnityEngine;
using System.Collections;

public class FxAnimationRandStart : MonoBehaviour {

    public float initalDelay;

    void Start()
    {
        StartCoroutine(WaitForRandTime());
    }

    IEnumerator WaitForRandTime()
    {

        yield return new WaitForSeconds(initalDelay);

        // The float overload of Random.Range includes both ends, so the extra wait is between 0
        // and 1 second.
        float wait = Random.Range(0f, 1f);

        yield return new WaitForSeconds(wait);
        // With no Animator, the coroutine ends without doing anything.
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().enabled = true;
        }
    }

}
