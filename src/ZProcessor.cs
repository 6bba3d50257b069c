/*
 * Runs all registered callbacks once per Update of each active instance, holding them in one
 * static multicast delegate.
 */
using UnityEngine;

public class ZProcessor : MonoBehaviour
{
    // Delegate for all callbacks registered with the processor.
    public delegate void Delegate();
    static private Delegate ms_oCallbacks;
    public static void Register(Delegate pfnCallback)
    {
        ms_oCallbacks += pfnCallback;
    }
    public static void Unregister(Delegate pfnCallback)
    {
        ms_oCallbacks -= pfnCallback;
    }

    void Update()
    {
        // The delegate is null when nothing is registered.
        if (ms_oCallbacks != null)
        {
            ms_oCallbacks();
        }
    }
}
