/*
 * Component holding serialized references to a mesh filter, a GameObject and a transform.
 */
using UnityEngine;

public class PictureFrame : MonoBehaviour
{
    public MeshFilter m_PictureMesh;
    public GameObject m_DarkenImage;

	public Transform m_HeadAnchor;
}
