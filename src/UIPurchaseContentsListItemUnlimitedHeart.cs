/*
 * Labels the quantity as hours, with its own localized text for exactly 1; the base setup and its
 * hiding rule are skipped.
 */
using UnityEngine;

public class UIPurchaseContentsListItemUnlimitedHeart : UIPurchaseContentsListItem 
{
    public override void Setup(int quantity)
    {
        if (quantity == 1)
        {
            m_Label.text = Localization.Get("#OneHour");
        }
        else
        {
            m_Label.text = string.Format(Localization.Get("#Quantity_Hours"), quantity);
        }
    }
}
