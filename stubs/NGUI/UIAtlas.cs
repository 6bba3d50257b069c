// Stands in for the NGUI plug-in: UIAtlas, the component of an atlas prefab that sprites name; the game only fetches and assigns it.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
