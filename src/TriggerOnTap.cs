/*
 * Fires an animator trigger, and optionally a sound, when a touch lands on this object's collider.
 * Start finds an Animator and a Collider on the object or its children and destroys the component
 * if either is missing. OnEnable and OnDisable add and remove the input listeners. A start event
 * arms the check, and the next move event disarms it and raycasts, so each touch is tested at most
 * once.
 */
using UnityEngine;

public class TriggerOnTap : MonoBehaviour 
{	
	public string m_TriggerName = "Touched";
	public int m_TimesAnimActivated;
	public bool m_PlaySound;
	public string m_SoundToPlay;
	public bool m_SoundOnSpecificIncrementValues;
	public bool[] m_PlaySoundOnIncrementValue;
	public enum SpecialSoundInstruction
	{
		none,
		babySheep
	}
	public SpecialSoundInstruction m_SpecialSoundInstruction = SpecialSoundInstruction.none;
	Animator m_Animator;
	Collider m_Collider;

	// Use this for initialization
	void Start () 
	{
		m_Animator = GetComponent<Animator>();
		if(m_Animator == null)
		{
			m_Animator = GetComponentInChildren<Animator>();
		}
		if(m_Animator == null)
		{ 
			Destroy(this);
			return; 
		}

		m_Collider = GetComponent<Collider>();
		if(m_Collider == null)
		{
			m_Collider = GetComponentInChildren<Collider>();
		}
		if(m_Collider == null)
		{ 
			Destroy(this);
			return; 
		}
	}
	
	void OnEnable()
	{
		ZEventSystem.AddListener<InputMoveEvent>(OnInputMoveEvent);
		ZEventSystem.AddListener<InputStartEvent>(OnInputStartEvent);
	}

	void OnDisable()
	{
		ZEventSystem.RemoveListener<InputMoveEvent>(OnInputMoveEvent);
		ZEventSystem.RemoveListener<InputStartEvent>(OnInputStartEvent);
	}

	bool allowTrigger = false;
	void OnInputStartEvent(InputStartEvent e)
	{
		allowTrigger = true;
	}
	void OnInputMoveEvent(InputMoveEvent e)
	{
		if(allowTrigger == false)
			return;

		allowTrigger = false;

		if(e == null || e.posTime == null || m_Animator == null || m_Collider == null)
		{
			return;
		}

		// The ray runs from Camera.main through the touch position and is tested only against this
		// collider, up to 100 units, so other colliders in front do not block it.
		Ray oRay = Camera.main.ScreenPointToRay(e.posTime.m_vPos);

		RaycastHit Hit = new RaycastHit();
		bool bHitSomething = m_Collider.Raycast(oRay, out Hit, 100.0f);

		if(bHitSomething)
		{
			m_Animator.enabled = true;
			m_Animator.SetTrigger(m_TriggerName);
			if(m_PlaySound)
			{
				// Sound plays on every hit unless the per-increment filter is on; then the flag at
				// the current count decides.
				if(!m_SoundOnSpecificIncrementValues ||
					(m_SoundOnSpecificIncrementValues && m_PlaySoundOnIncrementValue[m_TimesAnimActivated]))
				{
					switch(m_SpecialSoundInstruction)
					{
					case SpecialSoundInstruction.none:
						zAudioController.Play(m_SoundToPlay);
						break;
					case SpecialSoundInstruction.babySheep:
						zAudioController.zAudioItem playingSound = zAudioController.Play(m_SoundToPlay);
						if(playingSound != null && playingSound.m_audioSources.Count > 0)
						{
							playingSound.SetRate(playingSound.m_audioSources[0].pitch += 8.0f);
						}
						break;
					default:

						break;
					}
				}
			}
			// Counts hits up to the last flag index and then holds there: with three flags the
			// count goes 0, 1, 2, 2.
			m_TimesAnimActivated = m_TimesAnimActivated == m_PlaySoundOnIncrementValue.Length -1 ? m_TimesAnimActivated : m_TimesAnimActivated += 1;
		}
	}
}
