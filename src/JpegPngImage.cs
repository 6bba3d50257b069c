/*
 * Serializable ScriptableObject holding two TextAsset fields, one per image format.
 */
using UnityEngine;

[System.Serializable]
public class JpegPngImage : ScriptableObject
{
	public TextAsset		m_JpgImage;	
	public TextAsset 		m_PngImage;	
}
