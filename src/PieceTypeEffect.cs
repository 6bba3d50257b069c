/*
 * Spawns an effect prefab chosen by piece type as a child of this object, first destroying the
 * effect it spawned last. Each Effect entry maps a list of types to one prefab. Play scans every
 * entry and can tie this object's own destruction to the spawned particle's lifetime.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieceTypeEffect : MonoBehaviour
{
    [System.Serializable]
    public class Effect
    {
        public List<PuzzlePiece.eMatchingPieceType> m_Types;
        public GameObject m_Effect;
    }
    public List<Effect> m_Effects;

    
    public bool m_DestroyBasedOnCreatedEffect;

    private GameObject m_go;

    public void Play(
        PuzzlePiece.eMatchingPieceType eMatchingPieceType)
    {
        if (m_go != null)
        {
            ZDestroy.Destroy(m_go, 0);
            m_go = null;
        }


        bool bFoundSomething = false; 

        foreach(Effect e in m_Effects)
        {
            foreach(PuzzlePiece.eMatchingPieceType type in e.m_Types)
            {
                if (type == eMatchingPieceType)
                {
                    bFoundSomething = true; 
                    // Every matching entry builds a prefab, so if several match, m_go keeps only
                    // the last one built.
                    m_go = Prefabber.Build(
                        e.m_Effect, transform); 

                    if (m_DestroyBasedOnCreatedEffect)
                    {
                        OneShotParticle particle = m_go.GetComponent<OneShotParticle>();
                        if (particle != null)
                        {
                            ZDestroy.Destroy(gameObject, 
                                particle.destroyTime, 
                                particle.m_PauseIgnore);
                        }
                    }
                }
            }
        }

        // With no match and self-destruction enabled, the object is destroyed immediately because
        // no particle supplies a delay.
        if (!bFoundSomething && m_DestroyBasedOnCreatedEffect)
        {
            ZDestroy.Destroy(gameObject);
        }
    }
}
