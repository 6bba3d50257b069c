/*
 * Holds one public Transform, m_RivalThrowAnchor, serialized with this MonoBehaviour component.
 */
using UnityEngine;

public class BossRestaurant : MonoBehaviour
{
	public Transform m_RivalThrowAnchor;
}
