/*
 * Execute destroys the assigned GameObject through ZDestroy and ends immediately.
 */
using System.Collections;
using UnityEngine;

public class UIActionDestroy : UIAction {
    public GameObject m_ObjectToDestroy;

    public override IEnumerator Execute() {
        ZDestroy.Destroy(m_ObjectToDestroy);
        yield break;
    }
}
