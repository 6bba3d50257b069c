/*
 * Holds Inspector references to a frame and its top-left and bottom-right corner objects.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenshotFrameInfo : MonoBehaviour 
{
    #region Inspector Variables
    public GameObject m_TopLeftCorner = null;
    public GameObject m_BottomRightCorner = null;
    public GameObject m_Frame = null;
    #endregion
}
