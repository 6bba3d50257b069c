/*
 * Sets the confirmation title to the localized retry text when the flag is true, and to the quit
 * text otherwise.
 */
using UnityEngine;

public class UIQuitConfirmScreen : MonoBehaviour
{
    public UILabel m_TitleLabel;
    public GameObject m_BackgroundDim;

	void Start ()
    {
	}

    public void SetupQuitConfirm(bool bIsRetry)
    {
        if (bIsRetry)
        {
            UIGlobal.setLabelTextSafe(m_TitleLabel, Localization.Get("#Retry"));
        }
        else
        {
            UIGlobal.setLabelTextSafe(m_TitleLabel, Localization.Get("#Quit"));
        }
    }
}
