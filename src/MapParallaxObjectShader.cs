using UnityEngine;

public class MapParallaxObjectShader : MapParallaxObject
{
    float m_CurrentOffset;

    Material m_Mat;
    float m_Height;

    public override void Start()
    {
        m_Mat = GetComponent<Renderer>().material;

        // Height of "screen"
        m_Height = GetComponent<Renderer>().bounds.extents.y * 2;

        // Get y value at the start of the screen
        float startY = transform.position.y - m_Height / 2.0f;

        // Get offset based on movement from start
        m_CurrentOffset = Mathf.Abs( Camera.main.transform.position.y - startY ) * -m_Ratio / m_Height;
        // Repeat wraps the offset into 0 to 1 so the texture loops instead of drifting without
        // bound.
        m_Mat.SetFloat( "_ParallaxOffset", Mathf.Repeat( m_CurrentOffset, 1.0f ) );
    }   

    public override void CameraMoved(float dist )
    {
        // Offset is in texture units: camera distance scaled by ratio and divided by the rendered
        // height.
        m_CurrentOffset += dist * -m_Ratio / m_Height;
        m_Mat.SetFloat( "_ParallaxOffset", Mathf.Repeat( m_CurrentOffset, 1.0f ) );
    }
}
