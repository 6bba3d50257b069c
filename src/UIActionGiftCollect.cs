/*
 * Execute notifies the gift component through CollectStarted and ends immediately.
 */
using System.Collections;

public class UIActionGiftCollect : UIAction {
    public UIGiftPresent m_GiftUIComponent;

    public override IEnumerator Execute() {
        m_GiftUIComponent.CollectStarted();
        yield break;
    }
}
