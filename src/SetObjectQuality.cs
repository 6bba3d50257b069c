/*
 * Deactivates its object on Awake when the game's quality level is below the required one.
 */
using UnityEngine;

public class SetObjectQuality : MonoBehaviour
{
	public Game.eQuality m_RequiredQuality = Game.eQuality.normal;

	void Awake()
	{
		if( Game.qualityLevel < m_RequiredQuality ) gameObject.SetActive(false);
	}
}
