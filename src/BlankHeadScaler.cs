/*
 * Each late update resets local scale to one, with x set to -1 while the parent's world x scale is
 * negative.
 */
using UnityEngine;

public class BlankHeadScaler : MonoBehaviour
{
    private void LateUpdate()
    {
        if (transform.parent.lossyScale.x < 0.0f)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
