using UnityEngine;

/// <summary>
/// Shake camera - Triggers the entire game camera to shake.
/// The camera has an animator to allow for intensity control on the layers, so a weight variable has been added for that.
/// </summary>
public class CameraShake : MonoBehaviour
{
	#region Fields
	private Animator m_Animator;
	#endregion Fields

	#region Unity Main Methods
	private void Awake()
	{
		m_Animator = GetComponent<Animator>();
		if(m_Animator == null)
		{
			Destroy(this);
		}
	}


	private void OnEnable()
	{
		ZEventSystem.AddListener<CameraShakeEvent>(OnCameraShakeEvent);
	}

	private void OnDisable()
	{
		ZEventSystem.RemoveListener<CameraShakeEvent>(OnCameraShakeEvent);
	}

	
	#endregion Unity Main Methods

	#region Events
	private void OnCameraShakeEvent(CameraShakeEvent e)
	{
		// Layer 1 carries the shake animation; its weight sets how strong the shake is.
		m_Animator.SetLayerWeight(1, e.intensity);
		m_Animator.SetTrigger("shake");
	}
	#endregion Events


}
