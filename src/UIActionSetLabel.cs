/*
 * Execute replaces the assigned label's text with m_SetTo and ends immediately.
 */
using System.Collections;

public class UIActionSetLabel : UIAction {
    public UILabel m_LabelToSet;
    public string m_SetTo;

    public override IEnumerator Execute() {
        m_LabelToSet.text = m_SetTo;
        yield break;
    }
}
