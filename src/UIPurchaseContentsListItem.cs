/*
 * Shows a quantity as label text and hides an optional object when the quantity is at or below a
 * set threshold.
 */
using UnityEngine;

public class UIPurchaseContentsListItem : MonoBehaviour
{
    public UILabel m_Label;
    public int m_QuantityBelowWhichToDisable;
    public GameObject m_DisableOnQuantity;

    public virtual void Setup(int quantity)
    {
        m_Label.text = quantity.ToString();

        // The check includes the threshold: with a threshold of 1, quantity 1 hides the object and
        // 2 leaves it alone.
        if (m_DisableOnQuantity != null && quantity <= m_QuantityBelowWhichToDisable) 
        {
            m_DisableOnQuantity.SetActive(false);
        }
    }
}
