using UnityEngine;

/// <summary>
/// Script that is made specifically to receive
/// a floating point number to trigger camera shake
/// in request.
/// </summary>
public class CameraShakeEventRaiser : MonoBehaviour 
{
	#region Interface
	/// <summary>
	/// Raises the camera shake event.
	/// </summary>
	/// <param name="intensity">Intensity of the shake from 0-1.</param>
	public void RaiseCameraShakeEvent(float intensity)
	{
		ZEventSystem.Raise(new CameraShakeEvent(intensity));
	}
	#endregion Interface
}
