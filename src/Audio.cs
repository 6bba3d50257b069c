using UnityEngine;

public class Audio : MonoBehaviour {

	public string CreateSFX = null;
	public string DestroySFX = null;

	// set to true to for objects that create at the start outside of level
	public bool AlwaysPlayOverride = false;


	/// <summary>
	/// Plays only during a puzzle round unless the override is set, so objects built outside a
	/// level stay silent.
	/// </summary>
	void Start()
	{
		if((Game.Get != null && Game.Get.puzzleRoundInProgress) ||
			AlwaysPlayOverride) // or used by something else other than puzzle gameplay)
		{
			SafePlay(CreateSFX);
		}
	}

	void OnDestroy()
	{
		if((Game.Get !=null && Game.Get.puzzleRoundInProgress) || 
			AlwaysPlayOverride) // or used by something else other than puzzle gameplay)
		{
			SafePlay(DestroySFX);
		}
	}

    /// <summary>
    /// Null or empty names are skipped, so a blank CreateSFX or DestroySFX means no sound.
    /// </summary>
    public void SafePlay(string s)
    {
		if(string.IsNullOrEmpty(s))
			return;
	    zAudioController.Play(s, 1f, 0f, 0f);
    }
}
