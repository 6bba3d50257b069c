using System.Collections.Generic;
using UnityEngine;

public class MapParallaxObject : MonoBehaviour 
{
    public float m_Ratio;

    float m_ScreenRange;
    /// <summary>
    /// Adds a margin to the camera's orthographic size so objects just off screen still move.
    /// </summary>
    int m_ExtraCameraRange = 5;

    public virtual void Start()
    {
        // We'll determine of this object should be visible and offset based on it's y position compared to the camera.
        // This y position should be offset to account for parallax recycling of this object.

        m_ScreenRange = Camera.main.orthographicSize + m_ExtraCameraRange;

        // Example: range 10 and ratio 0.5 give 10 / 1.5 * 0.5, about 3.33, shifting the object
        // toward the camera by that amount.
        float offsetValue = (m_ScreenRange / (1 + m_Ratio)) * m_Ratio;
        Vector3 pos = Camera.main.transform.position;
        // The sign moves the object toward the camera side whether it starts above or below it.
        offsetValue = Mathf.Sign( pos.y - transform.position.y ) * offsetValue;

        transform.position -= new Vector3( 0, offsetValue, 0 );
    }

    void OnEnable()
    {
        if( Map.Get == null )
            return;

        if( Map.Get.m_RegisteredMapParallaxObjects == null )
            return;

        // Only registered objects receive CameraMoved; if the map or its list is missing at
        // enable, this object never moves.
        Map.Get.m_RegisteredMapParallaxObjects.Add( this );
    }

    void OnDisable()
    {
        if( Map.Get == null )
            return;

        if( Map.Get.m_RegisteredMapParallaxObjects == null )
            return;

        Map.Get.m_RegisteredMapParallaxObjects.Remove( this );
    }

    public virtual void CameraMoved( float dist )
    {
        float ownY = transform.position.y;
        float camY = Camera.main.transform.position.y;

        // Objects outside the screen range stay put, so distant layers cost nothing until they
        // come near.
        if( camY - m_ScreenRange < ownY && camY + m_ScreenRange > ownY )
        {
            transform.position -= new Vector3( 0, dist * m_Ratio, 0 );
        }
    }
}
