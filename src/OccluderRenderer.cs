/*
 * Keeps an occluder matching a local rectangle on this object. Each LateUpdate it projects the
 * rectangle's four corners through the camera NGUITools.FindCameraForLayer returns for this layer,
 * takes their viewport bounds, and adds or updates the occluder. OnDisable disposes it.
 */
using UnityEngine;

public class OccluderRenderer : MonoBehaviour
{
    private OccluderManager.OccluderInstance m_Occluder;

    public Vector2 m_TopLeft = new Vector2( -1.0f, -1.0f );
    public Vector2 m_BottomRight = new Vector2( 1.0f, 1.0f );

    private Matrix4x4 m_LastMatrix = Matrix4x4.identity;
    private Vector2 m_LastTopLeft = Vector2.zero;
    private Vector2 m_LastBottomRight = Vector2.zero;

    private void OnDisable()
    {
        if ( m_Occluder != null )
        {
            // Clearing the field makes the next build after re-enabling add a fresh occluder.
            m_Occluder.Dispose();
            m_Occluder = null;
        }
    }

    private void BuildOccluder()
    {
        Matrix4x4 oCurrMatrix = transform.localToWorldMatrix;
        // Skips work when neither the transform nor the rectangle changed; the null check forces
        // the first build.
        if ( oCurrMatrix == m_LastMatrix && m_Occluder != null && m_LastTopLeft == m_TopLeft && m_LastBottomRight == m_BottomRight )
        {
            return;
        }
        
        m_LastMatrix = oCurrMatrix;
        m_LastTopLeft = m_TopLeft;
        m_LastBottomRight = m_BottomRight;

        Camera oCamera = NGUITools.FindCameraForLayer( this.gameObject.layer );
        
        Vector3 vTL = oCamera.WorldToViewportPoint( transform.TransformPoint( m_TopLeft.x, m_TopLeft.y, 0.0f ) );
        Vector3 vTR = oCamera.WorldToViewportPoint( transform.TransformPoint( m_BottomRight.x, m_TopLeft.y, 0.0f ) );
        Vector3 vBR = oCamera.WorldToViewportPoint( transform.TransformPoint( m_BottomRight.x, m_BottomRight.y, 0.0f ) );
        Vector3 vBL = oCamera.WorldToViewportPoint( transform.TransformPoint( m_TopLeft.x, m_BottomRight.y, 0.0f ) );
        // Min and max over all four corners give a viewport box even when the transform rotates or
        // mirrors the rectangle, e.g. corners at x 0.6 and 0.3 give 0.3 to 0.6 whichever corner is
        // which.
        Vector2 vViewportTopLeft = new Vector2( Mathf.Min( vTL.x, vTR.x, vBL.x, vBR.x ), Mathf.Min( vTL.y, vTR.y, vBL.y, vBR.y ) );
        Vector2 vViewportBottomRight = new Vector2( Mathf.Max( vTL.x, vTR.x, vBL.x, vBR.x ), Mathf.Max( vTL.y, vTR.y, vBL.y, vBR.y ) );
        
        if ( m_Occluder != null )
        {
            OccluderManager.UpdateOccluder( m_Occluder, vViewportTopLeft, vViewportBottomRight );
        }
        else
        {
            m_Occluder = OccluderManager.AddOccluder( vViewportTopLeft, vViewportBottomRight );
        }
    }

    private void LateUpdate()
    {
        BuildOccluder();
    }
}
