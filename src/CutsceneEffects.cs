/*
 * Reacts to AnimatorEvents broadcast through ZEventSystem, but only while the component is
 * enabled. Each event is first passed to the overridable OnAnimatorEventInternal hook and then
 * compared with every entry of m_CutsceneEffects. Every entry with a matching name runs all of its
 * actions in turn: it spawns an effect prefab at a transform, switches objects on or off, starts
 * friend animations, steps through the counted objects and plays or stops particle systems.
 */
using System;
using UnityEngine;

public class CutsceneEffects : MonoBehaviour
{
    [Serializable]
    public class animationEffects
    {
        public string m_AnimationEvent;
        public GameObject m_Effect;
        public Transform m_Transform;
        public GameObject[] m_EnableOn;
        public GameObject[] m_EnableOff;
        public GameObject[] m_EnableOnCount;
        public GameObject[] m_EnableOffCount;
        /// <summary>
        /// These track each entry's progress through the two count arrays. They are hidden from the
        /// Inspector and are not reset when the component is disabled.
        /// </summary>
        [HideInInspector]
        public int m_EventOnCount;
        [HideInInspector]
        public int m_EventOffCount;
        public FriendBuilder[] m_FriendTriggerStartAnim;
        public ParticleSystem[] m_StartParticles;
        public ParticleSystem[] m_StopParticles;
    }

    public CutsceneEffects.animationEffects[] m_CutsceneEffects;

    /// <summary>
    /// Subclasses override this to see every event, matched or not, before the effect table is
    /// processed.
    /// </summary>
    protected virtual void OnAnimatorEventInternal(AnimatorEvent e)
    {
    }

    private void OnEnable()
    {
        // The listener is registered only while enabled, so events raised while the component is
        // disabled are not handled.
        ZEventSystem.AddListener<AnimatorEvent>(new ZEventSystem.EventDelegate<AnimatorEvent>(this.OnAnimatorEvent));
    }

    private void OnDisable()
    {
        ZEventSystem.RemoveListener<AnimatorEvent>(new ZEventSystem.EventDelegate<AnimatorEvent>(this.OnAnimatorEvent));
    }

    private void OnAnimatorEvent(AnimatorEvent e)
    {
        this.OnAnimatorEventInternal(e);
        foreach (CutsceneEffects.animationEffects effects in this.m_CutsceneEffects)
        {
			// This is plain string equality, so names must match exactly, including case.
			if (e.animatorEvent == effects.m_AnimationEvent) {
				if ((effects.m_Effect != null) && (effects.m_Transform != null)) {
					Prefabber.Build (effects.m_Effect, effects.m_Transform, false, false);
				}
				foreach (GameObject enableObject in effects.m_EnableOn) {
					UIGlobal.setActiveSafe (enableObject, true);
				}
				foreach (GameObject disableObject in effects.m_EnableOff) {
					UIGlobal.setActiveSafe (disableObject, false);
				}

				foreach (FriendBuilder friend in effects.m_FriendTriggerStartAnim) {
					if (friend != null) {
						friend.PlayStartAnim ();
					}
				}

				// Each match activates just the next object. With three entries, the first three
				// matches activate indices 0, 1 and 2, and later matches do nothing here.
				if (effects.m_EnableOnCount.Length > effects.m_EventOnCount) {
					UIGlobal.setActiveSafe (effects.m_EnableOnCount [effects.m_EventOnCount], true);
					effects.m_EventOnCount++;
				}
				if (effects.m_EnableOffCount.Length > effects.m_EventOffCount) {
					UIGlobal.setActiveSafe (effects.m_EnableOffCount [effects.m_EventOffCount], false);
					effects.m_EventOffCount++;
				}

				foreach (ParticleSystem startParticles in effects.m_StartParticles) {
					if (startParticles != null) {
						startParticles.Play ();
					}
				}

				foreach (ParticleSystem stopParticles in effects.m_StopParticles) {
					if (stopParticles != null) {
						stopParticles.Stop ();
					}
				}
			}
        }
    }
}
