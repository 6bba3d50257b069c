/*
 * Stress-tests audio playback from Update. On each firing frame it runs whichever tests are
 * enabled. One test plays a clip through a reused pool of plain AudioSources. The others call
 * zAudioController to play, to play and stop, or to hold one looping clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[System.Serializable]
public class Unity5AudioTester : MonoBehaviour
{
	public bool bTestSimpleUnity5Audio;
	public bool bTestZAudioController;
	public bool bTestZAudioControllerPlayAndStop;
	public bool bTestZAudioControllerLoop;	
	public AudioClip clip;

	public string clipName = "PuzzlePieceSelect";
	public string loopClipName = "KitchenAmbience";
	[Range(0, 1)]
	public float fZAudioControllerTestFadeOutTime = 0.2f;

	[Range(0, 300)]
	public int nFramesPerPlay = 3;

	private int m_nCount = 0;
	Queue<AudioSource> m_pooledSources = new Queue<AudioSource>();
	zAudioController.zAudioItem m_loopedAudioObject = null;

	// Update is called once per frame
	void Update () 
	{
		// Pre-increment then reset means the tests fire every nFramesPerPlay + 1 frames. With 3,
		// counts run 1 to 4 and fire on frames 4, 8 and 12.
		if (++m_nCount > nFramesPerPlay)
		{
			m_nCount = 0;

			if (bTestSimpleUnity5Audio)
			{
				// Only the oldest source is reused, and only once it has finished. Otherwise a new
				// source is made, so the pool grows while clips overlap.
				AudioSource source = ( m_pooledSources.Count > 0 && !m_pooledSources.Peek().isPlaying ) ? m_pooledSources.Dequeue() : null;

				if (source == null)
				{
					GameObject go = new GameObject();
					source = go.AddComponent<AudioSource>();
					source.clip = clip;
					source.volume = 0.2f;
				}
				
				// Reused and new sources alike go to the tail, keeping the oldest at the head.
				m_pooledSources.Enqueue(source);
				
				source.Play();
			}

			if (bTestZAudioController)
			{
				zAudioController.Play(clipName, 1f, 0f, 0f);
			}

			if (bTestZAudioControllerPlayAndStop)
			{
				zAudioController.Play(clipName, 1f, 0f, 0f);
				zAudioController.Stop(clipName, fZAudioControllerTestFadeOutTime);
			}

			if (bTestZAudioControllerLoop)
			{
				// Starts the loop once and keeps the handle, so it is not restarted every firing
				// frame.
				if (m_loopedAudioObject == null)
				{
					m_loopedAudioObject = zAudioController.Play(loopClipName, 1f, 0f, 0f);
				}
			}
			else
			{
				if (m_loopedAudioObject != null)
				{
					m_loopedAudioObject.Stop(0f, false);

					// Clearing the handle lets re-enabling the toggle start a fresh loop.
					m_loopedAudioObject = null;
				}
			}
		}
	}
}
