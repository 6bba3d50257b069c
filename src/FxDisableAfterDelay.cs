/*
 * Deactivates this GameObject once delay seconds have passed after Start.
 */
using UnityEngine;
using System.Collections;

public class FxDisableAfterDelay : MonoBehaviour {

    public float delay;

    void Start()
    {
        StartCoroutine(WaitForRandTime());
    }

    IEnumerator WaitForRandTime()
    {
        // WaitForSeconds counts scaled time, so a time scale of zero stops the countdown.
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);
    }

}
