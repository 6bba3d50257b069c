/*
 * On each enable, copies m_SortingOrder onto the mesh renderer and the particle system's renderer;
 * either may be left unassigned.
 */
using UnityEngine;

public class OverrideMeshSortingOrder : MonoBehaviour
{
    public MeshRenderer m_Renderer;

    public ParticleSystem m_Particles;
    
	public int m_SortingOrder;

    void OnEnable()
    {
        if ( m_Renderer != null )
        {
            m_Renderer.sortingOrder = m_SortingOrder;
        }

        if ( m_Particles != null )
        {
            m_Particles.GetComponent<Renderer>().sortingOrder = m_SortingOrder;
        }
    }
}
