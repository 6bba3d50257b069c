/*
 * Adds gold visuals to the quantity item: after the base label and hiding step, the sprite name
 * and sparkle visibility come from the gold sprite info for that amount.
 */
using UnityEngine;

public class UIPurchaseContentsListItemGold : UIPurchaseContentsListItem
{
    public UISprite m_Sprite;
    public GameObject m_Sparkle;

    public override void Setup(int quantity)
    {
        base.Setup(quantity);

        GoldSpriteRes.GoldSpriteInfo spriteInfo = GoldSpriteRes.GetGoldSpriteInfo(quantity);
        UIGlobal.setSpriteNameSafe(m_Sprite, spriteInfo.m_SpriteName);
        UIGlobal.setActiveSafe(m_Sparkle, spriteInfo.m_ShowFX);
    }
}
