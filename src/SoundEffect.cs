/// <summary>
/// An optional sound named in the inspector, played through a PlaySoundEvent.
/// </summary>
[System.Serializable]
public class SoundEffect
{
	public bool m_playSound = false;
	public string m_soundName;
}
