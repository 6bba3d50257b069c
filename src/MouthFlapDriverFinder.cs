using UnityEngine;

/// <summary>
/// Marks the jaw of a head prefab, so a body's MouthFlapDriver can find it once the head is on.
/// </summary>
public class MouthFlapDriverFinder : MonoBehaviour
{
}
