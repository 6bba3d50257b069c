/*
 * Shows a count in the label, left blank when the count is exactly 1.
 */
using UnityEngine;

public class UIQuantityLabel : MonoBehaviour
{
    public UILabel m_QuantityLabel;

    public void SetQuantity(int count)
    {
        if (m_QuantityLabel != null) m_QuantityLabel.text = (count == 1 ? string.Empty : count.ToString());
    }
}
