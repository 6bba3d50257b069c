/*
 * Execute simulates a click on the assigned button and ends immediately.
 */
using System.Collections;

public class UIActionClickButton : UIAction {
    public UIButtonZ m_ButtonToClick;

    public override IEnumerator Execute() {
        m_ButtonToClick.simulateClick();
        yield break;
    }
}
