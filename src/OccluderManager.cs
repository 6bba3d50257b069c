/*
 * Draws screen-space rectangles as quads in one shared mesh, through a command buffer attached to
 * the main camera before forward opaque rendering while at least one occluder exists. AddOccluder
 * grows the static vertex and index arrays by one quad, writes its corners and returns an
 * OccluderInstance holding its index and vertex ranges. UpdateOccluder rewrites those corners, and
 * Dispose or RemoveOccluder blanks the quad's indices. Each change sets a flag and schedules at
 * most one end-of-frame upload on the singleton. State is static and shared, so Awake must run
 * before any call, and the arrays only return to empty when the last occluder is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.Rendering;

public class OccluderManager : MonoBehaviour
{
    /// <summary>
    /// Handle for one quad; ranges are half-open, e.g. the second quad added holds indices 6 to 12
    /// and vertices 4 to 8.
    /// </summary>
    public class OccluderInstance : IDisposable
    {
        public int StartVertex { get; private set; }
        public int EndVertex { get; private set; }
        public int StartIndex { get; private set; }
        public int EndIndex { get; private set; }

        public OccluderInstance( int nStartIndex, int nEndIndex, int nStartVertex, int nEndVertex )
        {
            StartVertex = nStartVertex;
            EndVertex = nEndVertex;
            StartIndex = nStartIndex;
            EndIndex = nEndIndex;            
        }

        public void Dispose()
        {
            // Every field becomes -1 below, so a second Dispose skips removal and the count is not
            // decremented twice.
            if ( StartIndex != -1 && EndIndex != -1 )
            {
                OccluderManager.RemoveOccluder( this );
            }

            StartVertex = -1;
            EndVertex = -1;
            
            StartIndex = -1;
            EndIndex = -1;
        }
    }
    
    public static OccluderManager Instance { get; private set; }
    
    public Material m_OccluderMaterial;

    private static Mesh m_Mesh;
    private static CommandBuffer m_CommandBuffer;
    
    private static bool m_MeshChanged = false;    
    /// <summary>
    /// Number of live occluders; while nonzero, the command buffer is attached to the main camera.
    /// </summary>
    private static int m_OccluderCount = 0;
    
    private static Vector3[] m_aVertices;
    private static int[] m_aIndices;
    
    private void Awake()
    {
        Instance = this;
        
        m_Mesh = new Mesh();
        m_Mesh.name = "Occluder Manager Mesh";

        m_CommandBuffer = new CommandBuffer();
        m_CommandBuffer.name = "Occluder Manager Command Buffer";
        // The draw is recorded once; later edits to the same mesh are drawn without re-recording.
        m_CommandBuffer.DrawMesh( m_Mesh, Matrix4x4.identity, m_OccluderMaterial, submeshIndex: 0 );
    }

    private void OnDestroy()
    {
        Instance = null;

        // A nonzero count means the buffer is still attached to the main camera, so it is detached
        // before being disposed.
        if ( m_OccluderCount != 0 )
        {
            if ( Camera.main != null )
            {
                Camera.main.RemoveCommandBuffer( CameraEvent.BeforeForwardOpaque, m_CommandBuffer );
            }

            m_OccluderCount = 0;
        }

        if ( m_CommandBuffer != null )
        {
            m_CommandBuffer.Dispose();
            m_CommandBuffer = null;
        }

        if ( m_Mesh != null )
        {
            Destroy( m_Mesh );
            m_Mesh = null;
        }

        m_aVertices = null;
        m_aIndices = null;
    }

    private static void SetVertices( int nStartVertex, Vector2 vViewportTopLeft, Vector2 vViewportBottomRight )
    {
        float fBackClipZ = -1.0f;
        
        // Maps viewport coordinates (0 to 1) to the -1 to 1 range, e.g. 0.25 becomes -0.5 and 0.75
        // becomes 0.5; every corner gets z of -1.
        vViewportTopLeft = ( vViewportTopLeft - (Vector2.one * 0.5f) ) * 2.0f;
        vViewportBottomRight = ( vViewportBottomRight - (Vector2.one * 0.5f) ) * 2.0f;
        
        Vector3 vTL = new Vector3( vViewportTopLeft.x, vViewportTopLeft.y, fBackClipZ );
        Vector3 vTR = new Vector3( vViewportBottomRight.x, vViewportTopLeft.y, fBackClipZ );
        Vector3 vBL = new Vector3( vViewportTopLeft.x, vViewportBottomRight.y, fBackClipZ );
        Vector3 vBR = new Vector3( vViewportBottomRight.x, vViewportBottomRight.y, fBackClipZ );

        m_aVertices[ nStartVertex     ] = vTL;
        m_aVertices[ nStartVertex + 1 ] = vTR;
        m_aVertices[ nStartVertex + 2 ] = vBL;
        m_aVertices[ nStartVertex + 3 ] = vBR;
                
        // The whole array is reassigned because the mesh takes vertices as a complete array.
        m_Mesh.vertices = m_aVertices;
        
        // The flag limits repeated edits within one frame to a single upload coroutine.
        if ( !m_MeshChanged )
        {
            m_MeshChanged = true;
            Instance.StartCoroutine( Instance.crUpdateMesh() );
        }
    }
    
    public static OccluderInstance AddOccluder( Vector2 vViewportTopLeft, Vector2 vViewportBottomRight )
    {
        // Post-increment: the buffer is attached only when the count goes from zero to one.
        if ( m_OccluderCount++ == 0 )
        {
            if ( Camera.main != null )
            {
                Camera.main.AddCommandBuffer( CameraEvent.BeforeForwardOpaque, m_CommandBuffer );
            }
        }

        if ( m_aVertices != null )
        {
            // Arrays are copied into arrays one quad larger, so earlier handles' ranges still
            // point at their own quads.
            Vector3[] aPrev = m_aVertices;
            m_aVertices = new Vector3[ aPrev.Length + 4 ];
            Array.Copy( aPrev, m_aVertices, aPrev.Length );
        }
        else
        {
            m_aVertices = new Vector3[ 4 ];
        }

        if ( m_aIndices != null )
        {
            int[] aPrev = m_aIndices;
            m_aIndices = new int[ aPrev.Length + 6 ];
            Array.Copy( aPrev, m_aIndices, aPrev.Length );
        }
        else
        {
            m_aIndices = new int[ 6 ];
        }
        
        int nStartVertex = m_aVertices.Length - 4;
        int nStartIndex = m_aIndices.Length - 6;
        
        // Two triangles per quad: bottom-left, top-left, top-right, then bottom-left, top-right,
        // bottom-right.
        m_aIndices[ nStartIndex ]     = nStartVertex + 2;
        m_aIndices[ nStartIndex + 1 ] = nStartVertex;
        m_aIndices[ nStartIndex + 2 ] = nStartVertex + 1;
        m_aIndices[ nStartIndex + 3 ] = nStartVertex + 2;
        m_aIndices[ nStartIndex + 4 ] = nStartVertex + 1;
        m_aIndices[ nStartIndex + 5 ] = nStartVertex + 3;
        
        // Vertices are set before indices so the new indices never refer past the mesh's vertex
        // count.
        SetVertices(  nStartVertex, vViewportTopLeft,  vViewportBottomRight );
        m_Mesh.SetIndices( m_aIndices, MeshTopology.Triangles, submesh: 0 );

        return new OccluderInstance( nStartIndex, nStartIndex + 6, nStartVertex, nStartVertex + 4 );
    }

    public static OccluderInstance AddOccluder( Camera oSourceCamera, Vector3 vCameraTopLeft, Vector3 vCameraBottomRight )
    {
        // Viewport depth is dropped; only x and y are kept.
        Vector3 vTopLeft = oSourceCamera.WorldToViewportPoint( vCameraTopLeft );
        Vector3 vBottomRight = oSourceCamera.WorldToViewportPoint( vCameraBottomRight );
        return AddOccluder( new Vector2( vTopLeft.x, vTopLeft.y ), new Vector2( vBottomRight.x, vBottomRight.y ) );
    }

    public static void RemoveOccluder( OccluderInstance oOccluder )
    {
        if ( Instance == null )
        {
            return;
        }

        // While the manager is disabled the removal still applies; only the end-of-frame upload
        // is not scheduled.
        bool bCanUpload = Instance.isActiveAndEnabled;
        
        if ( m_OccluderCount == 0 )
        {
            Debug.LogError( "Attempting to remove an occluder from the OccluderMananger, however there are no occluders.", Instance );
            return;
        }
        
        // On the last removal the mesh and arrays are reset, so the next AddOccluder starts again
        // at index 0.
        if ( --m_OccluderCount == 0 )
        {
            if ( Camera.main != null )
            {
                Camera.main.RemoveCommandBuffer( CameraEvent.BeforeForwardOpaque, m_CommandBuffer );
            }

            m_Mesh.Clear();
            m_aIndices = null;

            m_aVertices = null;
            
            return;
        }

        // Zeroing the quad's six indices collapses its triangles onto vertex 0 so nothing is
        // drawn, and other handles' ranges stay valid because nothing is compacted.
        for ( int nI = oOccluder.StartIndex; nI < oOccluder.EndIndex; nI++ )
        {
            m_aIndices[ nI ] = 0;
        }
            
        m_Mesh.SetIndices( m_aIndices, MeshTopology.Triangles, submesh: 0 );
        
        if ( !m_MeshChanged && bCanUpload )
        {
            m_MeshChanged = true;
            Instance.StartCoroutine( Instance.crUpdateMesh() );
        }
    }

    public static void UpdateOccluder( OccluderInstance oOccluder, Vector2 vViewportTopLeft, Vector2 vViewportBottomRight )
    {
        // A disposed handle has -1 ranges and is ignored.
        if ( oOccluder.StartIndex == -1 )
        {
            return;
        }
    
        SetVertices( oOccluder.StartVertex, vViewportTopLeft, vViewportBottomRight );
    }
    
    public static void UpdateOccluder( OccluderInstance oOccluder, Camera oSourceCamera, Vector3 vCameraTopLeft, Vector3 vCameraBottomRight )
    {
        Vector3 vTopLeft = oSourceCamera.WorldToViewportPoint( vCameraTopLeft );
        Vector3 vBottomRight = oSourceCamera.WorldToViewportPoint( vCameraBottomRight );
        UpdateOccluder( oOccluder, new Vector2( vTopLeft.x, vTopLeft.y ), new Vector2( vBottomRight.x, vBottomRight.y ) );
    }

    private IEnumerator crUpdateMesh()
    {
        // Waiting for end of frame lets every edit made during the frame share one upload.
        yield return new WaitForEndOfFrame();
                    
        m_MeshChanged = false;
        
        m_Mesh.OptimizeIndexBuffers();
        // Keeping the mesh readable lets later frames go on editing its vertices and indices.
        m_Mesh.UploadMeshData( markNoLongerReadable: false );
    }
}
