/*
 * Contract for an asset loaded asynchronously by name, with a settable priority, a coroutine to
 * wait on and a keepWaiting flag.
 */
using UnityEngine;
using System.Collections;

public interface AsyncLoadable
{
    void LoadAsync(string assetname);
    IEnumerator Wait();
    int m_Priority { get; set; }
    Object m_Asset { get; }
    bool keepWaiting { get; }
}
