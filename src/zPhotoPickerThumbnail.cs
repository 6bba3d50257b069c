/*
 * Holds inspector references for a photo picker thumbnail: button, textures and album labels.
 */
using UnityEngine;

public class zPhotoPickerThumbnail : MonoBehaviour
{
	public GameObject m_Button;
	public GameObject m_MainTexture;
	public GameObject m_LoadingTexture;

	public GameObject m_TextGroup;
	public UILabel	m_AlbumName;
	public UILabel	m_PhotosCount;
}
