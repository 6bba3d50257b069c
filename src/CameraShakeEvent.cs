using UnityEngine;

/// <summary>
/// CameraShake event. When raised, a camera shake is triggered to shake the camera.
/// </summary>
public class CameraShakeEvent : ZGameEvent
{
    /// <summary>
    /// Constructor for the inputted intensity
    /// </summary>
    /// <param name="intensity">Intensity of the shake.</param>
	public CameraShakeEvent(float intensity)
	{
		this.intensity = intensity;
	}

	/// <summary>
	/// Gets the intensity of the animation from 0-1.
	/// </summary>
	/// <value>The intensity of the shake.</value>
	public float intensity { get; private set; }
}
