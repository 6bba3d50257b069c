using UnityEngine;

/// <summary>
/// Shows or hides the outfit previews under the chef shop grid (their renderers), so popups over
/// the shop are not drawn through. While m_HackHoldEnable is set the previews stay as they are.
/// </summary>
public class ChefShopHideOutfitsHack : MonoBehaviour
{
	public bool m_HackHoldEnable;

	public void enable(bool bEnable)
	{
		if (m_HackHoldEnable)
		{
			return;
		}
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = bEnable;
		}
	}
}
