/*
 * Execute forwards to the gift component's CloseClicked and ends immediately.
 */
using System.Collections;

public class UIActionGiftClosed : UIAction {
    public UIGiftPresent m_GiftUIComponent;

    public override IEnumerator Execute() {
        m_GiftUIComponent.CloseClicked();
        yield break;
    }
}
