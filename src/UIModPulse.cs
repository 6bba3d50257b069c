/*
 * Replays the object's Animation at random intervals between minWait and maxWait seconds. If no
 * Animation component is attached, the coroutine ends without doing anything.
 */
using System.Collections;
using UnityEngine;

public class UIModPulse : MonoBehaviour
{
    public float minWait = 3.0f;
    public float maxWait = 10.0f;
    void Start()
    {
        StartCoroutine(crRandomPulse());
    }

    IEnumerator crRandomPulse()
    {
        var anim = GetComponent<Animation>();

        if (anim == null) yield break;

        while (true)
        {
            // A new wait is drawn each loop; with the defaults it falls between 3 and 10 seconds.
            yield return new WaitForSeconds(Random.Range(minWait, maxWait));
            anim.Play();
        }
    }
}
