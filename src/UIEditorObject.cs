using UnityEngine;

public class UIEditorObject : MonoBehaviour
{
	public bool m_ShowInWebplayer = false;

	void Start()
	{
		bool bActive = true;
#if UNITY_WEBPLAYER
		bActive = m_ShowInWebplayer;
#endif

		NGUITools.SetActive(gameObject, bActive);
	}
}
