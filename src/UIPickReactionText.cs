/*
 * Activates one randomly picked text object each time this component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPickReactionText : MonoBehaviour
{
	public List<GameObject> m_TextOptions = new List<GameObject>();

	void OnEnable ()
	{
		int numTextOptions = m_TextOptions.Count;
		// The integer overload excludes the maximum, so three options give 0 to 2.
		int ranNum = Random.Range (0, numTextOptions);
		m_TextOptions [ranNum].SetActive (true);
	}
}
