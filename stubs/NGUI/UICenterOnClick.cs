// Stands in for the NGUI plug-in: UICenterOnClick, on a child of a centring grid, brings its object to the centre when it is clicked.
using UnityEngine;

public class UICenterOnClick : MonoBehaviour
{
	void OnClick()
	{
		UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		if (center != null && center.enabled)
		{
			center.CenterOn(transform);
		}
	}
}
