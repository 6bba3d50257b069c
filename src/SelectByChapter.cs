/*
 * On each enable, deactivates every listed object, then activates only the one at the selected
 * level set index; an out-of-range index leaves all of them hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectByChapter : MonoBehaviour
{
	public List<GameObject> objectsByChapter;

	void OnEnable()
	{
		foreach(var obj in objectsByChapter )
			obj.SetActive(false);

        int nChapter = Game.Get.selected.levelSetIndex;
		if( nChapter >= 0 && nChapter < objectsByChapter.Count ) objectsByChapter[nChapter].SetActive(true);
	}
}
