/*
 * On each enable, copies the Canvas sorting layer and order to every renderer on this object and
 * its active children, so meshes sort with it.
 */
using UnityEngine;

[RequireComponent (typeof(Canvas))]
public class SortMeshesWithCanvas : MonoBehaviour {

	void OnEnable () {
		Renderer[] meshRenderers = GetComponentsInChildren<Renderer>();
		Canvas canvas = GetComponent<Canvas>();
		string layerName = canvas.sortingLayerName;
		int sortingOrder = canvas.sortingOrder;
		
		foreach(Renderer renderer in meshRenderers)
		{
			renderer.sortingLayerName = layerName;
			renderer.sortingOrder = sortingOrder;
		}
	}
}
