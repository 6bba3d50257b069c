/*
 * Plays the Fx particle system once, after a random wait begun in Start.
 */
using System.Collections;
using UnityEngine;

public class FxRandomDelay : MonoBehaviour {

    public GameObject Fx;
    public float minDelay = 10f, maxDelay = 30f;

    private void Start() {
        StartCoroutine(RandomDelayLoop());
    }

    public IEnumerator RandomDelayLoop()
    {
        // Drawn once between minDelay and maxDelay, which is 10 to 30 seconds by default.
        float delay = Random.Range(minDelay, maxDelay);
        yield return new WaitForSeconds(delay);
        Fx.GetComponent<ParticleSystem>().Play();
    }

}
