/*
 * Holds a reference to the map HUD's downloading animation object.
 */
using UnityEngine;

public class UIMapHUDDownloading : MonoBehaviour
{
	public GameObject m_DownloadingAnimationObject;
}
