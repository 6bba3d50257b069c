/*
 * On Start, writes colours chosen in the Inspector into this object's mesh vertex colours, one
 * colour for each group of vertex indices.
 */
using UnityEngine;

public class MeshVertexColorsOverride : MonoBehaviour 
{
    [System.Serializable]
    public class VertexColorAtIndex
    {
        public Color vertColor;
        public int[] vertices;
    }

    public VertexColorAtIndex[] m_VertColors;

    //===========================================
    // Start
    //===========================================
    void Start()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = mesh.vertices;
        Color[] colors = mesh.colors;

        // A mesh without vertex colours returns a shorter array, so a full-length one is created
        // instead. Vertices that are not listed then keep the default Color value.
        if (colors.Length < vertices.Length)
        {
            colors = new Color[vertices.Length];
        }

        // set the vertex colors for all vertices listed in m_VertColors
        foreach( VertexColorAtIndex vertData in m_VertColors )
        {
            foreach( int vertIndex in vertData.vertices )
            {
                // Indices at or beyond the vertex count are skipped. Where groups share an index,
                // a later group overwrites an earlier one.
                if( vertIndex < vertices.Length )
                {
                    colors[vertIndex] = vertData.vertColor;
                }
            }
           
        }

        mesh.colors = colors;
    }

}
