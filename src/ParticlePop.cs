/*
 * Emits particle bursts and trails by script at chosen world positions, moving each new particle
 * from its system's origin to that position and optionally tinting it. PlayPop plays each
 * non-trail system's burst, either at once or after its start delay. For systems with an emission
 * rate, PlayPop also starts a coroutine that queues further emits over the system's duration.
 * PlayTrail and that coroutine add entries to a per-system queue, which Update drains each frame
 * with at most one Emit per system. Every system shares one scratch particle buffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class ParticlePop : MonoBehaviour
{
    private int m_nQueuedParticleCount;

    /// <summary>
    /// Shared scratch buffer reused for every system's GetParticles and SetParticles calls.
    /// </summary>
    private ParticleSystem.Particle[] m_particles = new ParticleSystem.Particle[ 2048 ];

    /// <summary>
    /// True when any listed system is marked as a trail.
    /// </summary>
    public bool HasTrail { get; private set; }

    [ Serializable ]
    public class SystemInfo
    {
        public ParticleSystem m_System;
        public bool m_UseColor = false;
        public bool m_IsTrail = false;
        public int m_Burst = 1;

        public ParticlePop.QueuedEmit[] Queue { get; set; }
        public int NumQueued { get; set; }

        public float m_startDelay { get; private set; }

        public void Init()
        {
            // Fixed 128 slots; emits queued beyond that within one frame are dropped.
            Queue = new ParticlePop.QueuedEmit[ 128 ];
            NumQueued = 0;

            // The system's own start delay is moved here and zeroed on the system, and
            // crPlayDelayed applies it instead.
            m_startDelay = m_System.startDelay;
            m_System.startDelay = 0f;
        }
    }

    public List< SystemInfo > m_ParticleSystems;

    public void Awake()
    {
        HasTrail = false;

        for ( int i = 0; i < m_ParticleSystems.Count; i++ )
        {
            SystemInfo system = m_ParticleSystems[ i ];
            system.Init();

            HasTrail |= system.m_IsTrail;
        }
    }

    public void Update()
    {
        PlayQueued();
    }

    public void PlayPop( Vector3 position, Color pieceColor )
    {
        for ( int i = 0; i < m_ParticleSystems.Count; i++ )
        {
            SystemInfo system = m_ParticleSystems[ i ];

            if ( system.m_IsTrail )
            {
                continue;
            }

            // Systems with a start delay play their burst through crPlayDelayed.
            if ( system.m_startDelay > 0f )
            {
                StartCoroutine( crPlayDelayed( position, pieceColor, system ) );
            }
            else
            {
                Play( system.m_Burst, position, Vector3.zero, pieceColor, system );
            }

            if ( system.m_System.emissionRate > 0f )
            {
                StartCoroutine( crPlayEmission( position, pieceColor, system ) );
            }
        }
    }

    public void PlayTrail( int nNumParticles, float fDeltaTime, Vector3 position, Vector3 velocity, Color pieceColor, SystemInfo systemInfo )
    {
        QueueEmit( nNumParticles, fDeltaTime, position, velocity, pieceColor, systemInfo );
    }

    private void Play( int nNumParticles, Vector3 position, Vector3 velocity, Color pieceColor, SystemInfo systemInfo )
    {
        ParticleSystem system = systemInfo.m_System;

        // Clamped to free capacity, e.g. max 100 with 95 alive emits at most 5.
        nNumParticles = Mathf.Min( nNumParticles, system.maxParticles - system.particleCount );
        if ( nNumParticles <= 0 )
        {
            return;
        }

        var emission = system.emission;
        // Emission is turned off, so the system produces particles only through Emit calls here.
        emission.enabled = false;

        system.Emit( nNumParticles );
        system.GetParticles( m_particles );

        // The freshly emitted particles are taken to be the last ones in the buffer.
        int nStart = system.particleCount - nNumParticles;
        bool useColor = systemInfo.m_UseColor;
        Vector3 systemPosition = system.transform.position;
        for ( int i = 0; i < nNumParticles; i++ )
        {
            int j = i + nStart;

            // Shifts each particle from the system's position to the requested one, keeping its
            // offset from the emitter.
            m_particles[ j ].position = m_particles[ j ].position - systemPosition + position;
            if ( useColor )
            {
                Color col = pieceColor;
                // startColor is a Color32, so its 0 to 255 alpha is scaled to 0 to 1, e.g. 128
                // becomes about 0.5.
                col.a = m_particles[ j ].startColor.a / 255f;
                m_particles[ j ].startColor = col;
            }
        }

        system.SetParticles( m_particles, system.particleCount );
    }

    IEnumerator crPlayDelayed( Vector3 position, Color pieceColor, SystemInfo system )
    {
        yield return new WaitForSeconds( system.m_startDelay );
        Play( system.m_Burst, position, Vector3.zero, pieceColor, system );
    }

    IEnumerator crPlayEmission( Vector3 position, Color pieceColor, SystemInfo system )
    {
        float fTime = 0.0f;
        int nNumEmitted = 0;

        while ( fTime < system.m_System.duration )
        {
            float fDeltaTime = Time.deltaTime;
            fTime += fDeltaTime;

            // Cumulative count; Init has zeroed the system's start delay, so this is fTime times
            // the rate. E.g. at rate 30 it is 3 at 0.1 s, and only the difference over what was
            // already emitted is queued.
            int nNumParticles = Mathf.FloorToInt( ( fTime - system.m_System.startDelay ) * system.m_System.emissionRate );
            if ( nNumParticles > nNumEmitted )
            {
                int nNumNewParticles = nNumParticles - nNumEmitted;

                PlayTrail( nNumNewParticles, fDeltaTime, position, Vector3.zero, pieceColor, system );
                nNumEmitted = nNumParticles;
            }

            yield return null;
        }
    }

    public struct QueuedEmit
    {
        public int m_NumParticles;
        public Vector3 m_Position;
        public Vector3 m_Velocity;
        public Color m_Color;
        public float m_DeltaTime;
    }

    private void QueueEmit( int nNumParticles, float fDeltaTime, Vector3 position, Vector3 velocity, Color pieceColor, SystemInfo systemInfo )
    {
        var queuedEmit = new QueuedEmit();
        queuedEmit.m_NumParticles = nNumParticles;
        queuedEmit.m_Position = position;
        queuedEmit.m_Velocity = velocity;
        queuedEmit.m_Color = pieceColor;
        queuedEmit.m_DeltaTime = fDeltaTime;

        if ( systemInfo.NumQueued < systemInfo.Queue.Length )
        {
            systemInfo.Queue[ systemInfo.NumQueued ] = queuedEmit;
            systemInfo.NumQueued += 1;
        }
    }
    

    private void PlayQueued()
    {
        for ( int i = 0; i < m_ParticleSystems.Count; i++ )
        {
            SystemInfo systemInfo = m_ParticleSystems[ i ];
            ParticleSystem system = systemInfo.m_System;

            int nNumParticles = 0;
            int queuedIndex;
            for ( queuedIndex = 0; queuedIndex < systemInfo.NumQueued; queuedIndex++ )
            {
                nNumParticles += systemInfo.Queue[ queuedIndex ].m_NumParticles;
            }

            // One Emit covers all of the frame's queued entries; when there is no room, the queue
            // is left as it is for the next frame.
            nNumParticles = Mathf.Min( nNumParticles, system.maxParticles - system.particleCount );
            if ( nNumParticles <= 0 )
            {
                continue;
            }

            var emission = system.emission;
            emission.enabled = false;

            system.Emit( nNumParticles );
            system.GetParticles( m_particles );
            if ( m_particles == null )
            {
                continue;
            }

            int nStart = system.particleCount - nNumParticles;

            for ( queuedIndex = 0; queuedIndex < systemInfo.NumQueued; queuedIndex++ )
            {
                int nLocalNumParticles = systemInfo.Queue[ queuedIndex ].m_NumParticles;
                // Entries are served in queue order, and a later entry gets fewer particles or
                // none once the clamped total runs out.
                nLocalNumParticles = Mathf.Min( nLocalNumParticles, system.particleCount-nStart );

                Vector3 position = systemInfo.Queue[ queuedIndex ].m_Position;
                Vector3 velocity = systemInfo.Queue[ queuedIndex ].m_Velocity;
                Color pieceColor = systemInfo.Queue[ queuedIndex ].m_Color;
                float fDeltaTime = systemInfo.Queue[ queuedIndex ].m_DeltaTime;

                bool useColor = systemInfo.m_UseColor;
                Vector3 systemPosition = system.transform.position;
                for ( int j = 0; j < nLocalNumParticles; j++ )
                {
                    // Spreads an entry's particles along its velocity over its frame time, e.g. 4
                    // particles sit at 0.25, 0.5, 0.75 and 1 of velocity times delta time.
                    float fDelta = (float)( j + 1 ) / (float) ( nLocalNumParticles );
                    int k = j + nStart;

                    m_particles[ k ].position = m_particles[ k ].position - systemPosition + position + velocity * fDelta * fDeltaTime;
                    if ( useColor )
                    {
                        Color col = pieceColor;
                        col.a = m_particles[ k ].startColor.a / 255f;
                        m_particles[ k ].startColor = col;
                    }
                }

                nStart += nLocalNumParticles;
            }

            // Resetting the count empties the queue once its emits are applied.
            systemInfo.NumQueued = 0;

            system.SetParticles( m_particles, system.particleCount );
        }
    }
}
