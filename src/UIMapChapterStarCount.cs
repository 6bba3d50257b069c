/*
 * Holds the label and star icon references for a map chapter's star count display.
 */
using UnityEngine;

public class UIMapChapterStarCount : MonoBehaviour
{
	public UILabel chapterNameLabel;
	public UILabel starCountLabel;
	public GameObject[] m_StarOn;
}
