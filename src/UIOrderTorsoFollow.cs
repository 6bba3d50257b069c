/*
 * After Setup supplies a joint, eases this object toward it every LateUpdate while keeping its own
 * z and a zero world rotation.
 */
using UnityEngine;

public class UIOrderTorsoFollow : MonoBehaviour
{
    Transform m_FollowJoint;
    public float m_FollowSpeed = 1.6f;

    public void Setup(Transform tFollow)
    {
        m_FollowJoint = tFollow;
    }

    private void LateUpdate()
    {
        if (m_FollowJoint == null)
        { return; }

        // At speed 1.6 and 60 fps, t is about 0.027, so each frame closes roughly 2.7% of the
        // remaining gap.
        Vector3 vPos = Vector3.Lerp(transform.position, m_FollowJoint.position, (Time.deltaTime * m_FollowSpeed));
        vPos = new Vector3(vPos.x, vPos.y, transform.position.z);
        transform.position = vPos;
        transform.eulerAngles = Vector3.zero;
    }
}
