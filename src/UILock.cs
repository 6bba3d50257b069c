/*
 * Holds a lock flag, on by default, and a lock id that defaults to -1.
 */
using UnityEngine;

public class UILock : MonoBehaviour {
    public bool m_ignoreLock = true;

    public int m_lockId = -1;
}
