/*
 * Plays the configured audio ID whenever this component is disabled.
 */
using UnityEngine;

public class PlaySoundOnDisable : MonoBehaviour
{
	public string audioID;
	private void OnDisable()
	{
		zAudioController.Play(audioID, 1f, 0, 0);
	}
}
