using UnityEngine;

/// <summary>
/// The HUD's bank button: a click asks for the coin store; it stays up over the store it opened.
/// </summary>
public class UIBankButton : UIHideForPopupCancelable
{
	void OnClick()
	{
		if (!UIGlobal.acceptsClicks || !IsReady || (UIGlobal.instance != null && UIGlobal.instance.IsCoinStoreShowing))
		{
			return;
		}
		CancelHideForPopup = true;
		ZEventSystem.Raise(new ShowCoinStoreEvent());
	}
}
