/*
 * Runs a scrollable outfit shop. On Start it turns the Slot1–Slot7 children of the grid into
 * OutfitSlot entries, each pairing a ChefShopOutfit snapshot of catalog data with the slot's child
 * objects. When the grid repositions, the centred slot's button m_IntData gives a list index, and
 * SelectOutfit uses it to update the buy/equip buttons, price, variation buttons and the outfit
 * and heart panels. Button clicks arrive as UIMessageEvent commands and go through a static
 * name-to-case table to equip, buy, pick a variation, or open and close the single help popup.
 * Buying runs as a coroutine that hands a CBuyChefShopOutfitWalletModifier to the coin purchase
 * flow and, on success, plays the unlock, heart and coin effects and equips the outfit. Most
 * handlers index the list with the shared m_nCurrentSelectedOutfit, so a selection must exist
 * before they run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#region ChefShop
public class ChefShop : MonoBehaviour
    {
    #region Variables

    #region Static

    /// <summary>
    /// Outfit identifier to centre on the next time the shop opens. HackCenterNextFrame uses it
    /// once and resets it to -1, and any negative value means centre on the equipped outfit
    /// instead.
    /// </summary>
    public static int CenteredOutfitOverride { get; set; } = -1;

    #endregion

    #region Inspector

    public GameObject m_ChefPrefab;
    /// <summary>
    /// Its children Slot1 to Slot7 hold the outfit slots, and its onReposition callback drives the
    /// selection.
    /// </summary>
    public UICharacterSelectGrid m_Grid;
    public GameObject m_EquipButton;
    public GameObject m_BuyButton;

    public UILabel m_PriceLabel;
    public UILabel m_OutfitNameLabel;
    public UILabel m_OutfitDailyBonusValueLabel;
    public UILabel m_OutfitDailyLabel;
    public UILabel m_OutfitDailyBonusAdditionalValueLabel;
    public UIWidget m_OutfitDailyBonusIcon;
    public UILabel m_OutfitMaxHeartsValueLabel;
    public UIWidget m_OutfitMaxHeartsIcon;
    /// <summary>
    /// Shown together with the extra outfit widgets only while the selected outfit is unowned.
    /// </summary>
    public GameObject m_OpenLockIcon;

    /// <summary>
    /// Parent of the heart_slot_1 to heart_slot_12 children used by the heart total and the heart
    /// animation; when unassigned, both heart routines return at once.
    /// </summary>
    public GameObject m_TotalInfo;
    public GameObject m_OutfitInfo;
    public GameObject m_CoinGlow;

    public UILabel m_TotalDailyBonusValueLabel;
    public UILabel m_TotalMaxHeartsValueLabel;

    /// <summary>
    /// There are only two variation buttons and two checkmarks, so only variations 0 and 1 can be
    /// shown or picked.
    /// </summary>
    public GameObject m_VariationButton1;
    public GameObject m_VariationButton2;
    public GameObject m_VariationCheckmark1;
    public GameObject m_VariationCheckmark2;

    public GameObject m_OutfitPurchaseFX;
    public GameObject m_OutfitHelpPopupPrefab;
    public GameObject m_HelpButton;

    public GameObject m_AnimHeartPrefab;
    public GameObject m_AnimCoinPrefab;

    /// <summary>
    /// Two faces of the equip button: the check shows when the selected owned outfit is already
    /// equipped, the use face otherwise.
    /// </summary>
    public GameObject m_EquipButtonCheck;
    public GameObject m_EquipButtonUse;

    /// <summary>
    /// Its first UILabel child shows the pre-discount cost; the object is shown only for a
    /// discounted outfit the user doesn't own.
    /// </summary>
    public GameObject m_OriginalPrice;
    /// <summary>
    /// Its button is enabled only while neither the coin store nor the gift confirmation is
    /// showing.
    /// </summary>
    public GameObject m_BankButton;

    #endregion

    #region Statics

    /// <summary>
    /// Built on the first click and shared by every instance; maps a button's click command to a
    /// case number in OnUIMessageEvent.
    /// </summary>
    private static Dictionary<string, int> s_CommandIndices;

    #endregion

    #region Internal

    /// <summary>
    /// Only slots that resolved to an outfit are added, so a list index can differ from the SlotN
    /// number. That is why buttons store the list index.
    /// </summary>
    private List<OutfitSlot> m_oOutfits = new List<OutfitSlot>();
    /// <summary>
    /// Stays -1 until the first selection; most handlers index m_oOutfits with it and don't check
    /// the range.
    /// </summary>
    private int m_nCurrentSelectedOutfit = -1;
    /// <summary>
    /// Only one popup is open at a time: showPopup refuses a new one while this is set, and
    /// destroyPopup clears it.
    /// </summary>
    private GameObject m_CurPopupInstance;
    /// <summary>
    /// Set in OnDisable and cleared in OnEnable, so the help-popup wait loop can stop once the shop
    /// goes inactive.
    /// </summary>
    private bool m_Destroyed;
    private bool m_bCoinStoreShowing = false;
    private bool m_bGiftConfirmShowing = false;
    /// <summary>
    /// Created in OnEnable and emptied in OnDisable.
    /// </summary>
    private ZEventBank m_EventBank;

    #endregion

    #endregion

    #region Functions

    #region Unity

    /// <summary>
    /// Order matters here. Slots must exist before SelectOutfit(0) can index the list, and the
    /// selection sets the buttons and panels before the slot check icons are set.
    /// </summary>
    private void Start()
        {
        m_PriceLabel.text = string.Empty;
        m_OutfitNameLabel.text = string.Empty;
        m_OutfitDailyBonusValueLabel.text = string.Empty;
        m_OutfitMaxHeartsValueLabel.text = string.Empty;
        m_OutfitDailyBonusAdditionalValueLabel.text = string.Empty;

        // The totals start at the user's current daily coin bonus and max lives. After that, the
        // coin total is rewritten only by DisplayTotalCoins at the end of a purchase.
        int nDailyCoinBonus = zFriendFlixUser.GetDailyCoinBonus(zCurrentUser.instance);
        int nTotalHearts = zFriendFlixUser.MaxLives;

        m_TotalDailyBonusValueLabel.text = nDailyCoinBonus.ToString();
        m_TotalMaxHeartsValueLabel.text = nTotalHearts.ToString();

        // This count matches grid children Slot1 through Slot7. A missing child is skipped, and a
        // slot whose outfit can't be resolved is hidden.
        int nTotalOutfits = 7;
        for (int i = 0; i < nTotalOutfits; i++)
            {
            BuildOutfitSlot(i);
            }

        // If no slot resolved, nothing is selected and m_nCurrentSelectedOutfit stays -1.
        if (m_oOutfits.Count > 0)
            {
            SelectOutfit(0);
            }

        UpdateSlotIcons();

        // The true argument includes inactive children, so render-queue overrides on hidden slots
        // are refreshed too.
        var oPointParticles = m_Grid.GetComponentsInChildren<RenderQueueOverride>(true);
        foreach (var oParticle in oPointParticles)
            {
            oParticle.ForceUpdate();
            }

        StartCoroutine(HackCenterNextFrame());
        }

    /// <summary>
    /// The button's m_IntData keeps the slot's position in m_oOutfits, which SelectOutfit uses
    /// as a list index.
    /// </summary>
    private void BuildOutfitSlot(int nSlotIndex)
        {
        // Slot names are 1-based while nSlotIndex starts at 0, so index 0 looks up Slot1.
        Transform t = m_Grid.gameObject.transform.FindChild("Slot" + (nSlotIndex + 1));
        if (t != null)
            {
            GameObject oSlotObj = t.gameObject;
            ChefShopSlot oSlot = oSlotObj.GetComponent<ChefShopSlot>();
            if (oSlot != null)
                {
                ChefShopOutfit oShopOutfit = null;
                // The name "default" builds the built-in outfit, which has no coin product. Any
                // other name is looked up in ChefShopManager, and an unknown name leaves
                // oShopOutfit null so the slot is hidden.
                if (oSlot.m_ChefShopOutfit == "default")
                    {
                    oShopOutfit = ChefShopOutfit.CreateDefaultOutfit();
                    }
                else
                    {
                    ChefShopManager.ChefOutfit oOutfit = ChefShopManager.Get.GetOutfit(oSlot.m_ChefShopOutfit);
                    if (oOutfit != null)
                        {
                        oShopOutfit = new ChefShopOutfit(oOutfit);
                        }
                    }

                if (oShopOutfit == null)
                    {
                    oSlotObj.SetActive(false);
                    }
                else
                    {
                    oSlotObj.SetActive(true);
                    m_oOutfits.Add(new OutfitSlot(oShopOutfit, oSlotObj));

                    UIButtonZ oButton = t.gameObject.GetComponentInChildren<UIButtonZ>();
                    if (oButton != null)
                        {
                        // Count - 1 is the index just added. For example, if Slot2 was hidden,
                        // Slot3's button gets 1.
                        oButton.m_IntData = m_oOutfits.Count - 1;
                        }
                    }
                }
            }
        }

    /// <summary>
    /// Runs one frame after Start. It centres the grid on an outfit, then on the first visit waits
    /// up to 20 frames with input blocked and opens the help popup.
    /// </summary>
    private IEnumerator HackCenterNextFrame()
        {
        // Wait for the object to be set active.
        yield return null;

        int nEquippedOutfitIdentifier = -1;
        int nEquippedVariation = -1;
        zFriendFlixUser.GetEquippedOutfit(zCurrentUser.instance, out nEquippedOutfitIdentifier, out nEquippedVariation);

        Transform oCenter = null;

        // No equipped outfit (-1) means the default outfit, as for the slot icons.
        int nCenteredOutfit = nEquippedOutfitIdentifier == -1 ? ChefShopManager.DEFAULT_OUTFIT_IDENTIFIER : nEquippedOutfitIdentifier;
        // An override of 0 or more wins over the equipped outfit and is cleared, so it applies to
        // one opening only.
        if (ChefShop.CenteredOutfitOverride >= 0)
            {
            nCenteredOutfit = ChefShop.CenteredOutfitOverride;
            ChefShop.CenteredOutfitOverride = -1;
            }

        // If no slot has that identifier, for example because its slot was hidden, oCenter stays
        // null and the grid just recentres.
        foreach (var oOutfitSlot in m_oOutfits)
            {
            if (oOutfitSlot.Outfit.Identifier == nCenteredOutfit)
                {
                oCenter = oOutfitSlot.SlotObject.transform;
                break;
                }
            }

        // Center on the equipped or overridden outfit.
        if (oCenter != null)
            {
            m_Grid.gameObject.GetComponent<UICenterOnChild>().CenterOn(oCenter);
            }
        else
            {
            m_Grid.gameObject.GetComponent<UICenterOnChild>().Recenter();
            }

        // just show help if they haven't seen popup
        if (LocalSaveData.getBool("HasSeenChefShopInfoPopup") == false)
            {
            // had to keep the call to .enableInput in here so it can wait a few frames
            UIGlobal.instance.EnableInput(false);
            // If the shop is disabled during the wait, the loop ends early and the help is neither
            // shown nor marked as seen.
            for (int i = 0; i < 20 && !m_Destroyed; ++i)
                {
                yield return null;
                }

            if (!m_Destroyed)
                {
                UIGlobal.instance.EnableInput(true);

                // The flag is saved before help is shown, so help opens by itself only once per
                // local save.
                LocalSaveData.setBool("HasSeenChefShopInfoPopup", true);
                LocalSaveData.save();

                showHelp();
                }
            }

        yield break;
        }

    /// <summary>
    /// Subscribes to UI, particle-reset and coin store events and to the grid's reposition
    /// callback, and OnDisable undoes each. Multi-touch on the primary UI camera stays off while
    /// the shop is enabled.
    /// </summary>
    private void OnEnable()
        {
        UIGlobal.instance.m_PrimaryUICamera.allowMultiTouch = false;
        m_EventBank = new ZEventBank
            (
            ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent),
            ZEventBank.Listener<ResetChefShopOutfitParticlesEvent>(OnResetChefShopOutfitParticlesEvent),
            ZEventBank.Listener<ShowCoinStoreEvent>(this.OnShowCoinStoreEvent),
            ZEventBank.Listener<HideCoinStoreEvent>(this.OnHideCoinStoreEvent)
            );

        if (m_Grid != null)
            {
            m_Grid.onReposition += OnCharacterSelectGridReposition;
            }
        // Cleared so that coroutines started after a re-enable are not cut short.
        m_Destroyed = false;
        }

    /// <summary>
    /// Mirrors OnEnable and turns multi-touch back on. Setting m_Destroyed ends the help wait loop
    /// in HackCenterNextFrame.
    /// </summary>
    private void OnDisable()
        {
        m_EventBank.RemoveAll();
        UIGlobal.instance.m_PrimaryUICamera.allowMultiTouch = true;
        ZEventSystem.RemoveListener<UIMessageEvent>(OnUIMessageEvent);
        ZEventSystem.RemoveListener<ResetChefShopOutfitParticlesEvent>(OnResetChefShopOutfitParticlesEvent);

        if (m_Grid != null)
            {
            m_Grid.onReposition -= OnCharacterSelectGridReposition;
            }
        m_Destroyed = true;

        if (m_CurPopupInstance != null)
            {
            destroyPopup(false); // false since we are disabling from animation callback
            }
        }

    #endregion

    /// <summary>
    /// Coin store visibility feeds the bank button state together with m_bGiftConfirmShowing.
    /// </summary>
    private void OnShowCoinStoreEvent(ShowCoinStoreEvent e)
        {
        m_bCoinStoreShowing = true;
        UpdateBankButtonEnabled();
        }
    private void OnHideCoinStoreEvent(HideCoinStoreEvent e)
        {
        m_bCoinStoreShowing = false;
        UpdateBankButtonEnabled();
        }
    /// <summary>
    /// The button is enabled only when both flags are false; if m_BankButton is unassigned nothing
    /// happens.
    /// </summary>
    private void UpdateBankButtonEnabled() {
        if (m_BankButton != null) {
            UIButton Button = m_BankButton.GetComponentInChildren<UIButton>();
            UIGlobal.setButtonEnabledSafe(Button, !m_bCoinStoreShowing && !m_bGiftConfirmShowing);
        }
    }

    /// <summary>
    /// Called by the grid after it repositions. The centre-most child's button carries its
    /// m_oOutfits index, so scrolling changes the selection, and SelectOutfit ignores a repeat of
    /// the current index.
    /// </summary>
    private void OnCharacterSelectGridReposition()
        {
        GameObject oCenterMostChild = m_Grid.GetCenterMostChild();
        if (oCenterMostChild != null)
            {
            var button = oCenterMostChild.GetComponentInChildren<UIButtonZ>();
            if (button != null)
                {
                SelectOutfit(button.m_IntData);
                }
            }
        }

    /// <summary>
    /// Plays the owned particles on the selected slot only and stops all others. Every slot needs
    /// an OwnedFX object with a ParticleSystem.
    /// </summary>
    private void OnResetChefShopOutfitParticlesEvent(ResetChefShopOutfitParticlesEvent e)
        {
        for (int i = 0; i < m_oOutfits.Count; ++i)
            {
            if (i == m_nCurrentSelectedOutfit)
                {
                m_oOutfits[i].OwnedFX.GetComponent<ParticleSystem>().Play();
                }
            else
                {
                m_oOutfits[i].OwnedFX.GetComponent<ParticleSystem>().Stop();
                }
            }
        }

    /// <summary>
    /// Opens the help popup filled with the selected outfit's hearts and daily bonus. showPopup
    /// returns null while another popup is open, so a second request does nothing.
    /// </summary>
    private void showHelp()
        {
        if (m_OutfitHelpPopupPrefab != null)
            {
            GameObject oPopup = showPopup(m_OutfitHelpPopupPrefab);
            if (oPopup != null)
                {
                ChefShopHelpPopup oHelpPopup = oPopup.GetComponent<ChefShopHelpPopup>();
                if (oHelpPopup != null)
                    {
                    ChefShopOutfit oOutfit = m_oOutfits[m_nCurrentSelectedOutfit].Outfit;
                    oHelpPopup.Setup(oOutfit.MaxHearts, oOutfit.DailyBonus);
                    }
                }
            }
        }

    /// <summary>
    /// Commands missing from the table are ignored. m_IntData carries the variation index for
    /// selectOutfitVariation.
    /// </summary>
    private void OnUIMessageEvent(UIMessageEvent e)
        {
        int nIntData = e.buttonZ.m_IntData;
        string cmd = e.buttonZ.m_ClickCommand;
        if (cmd != null)
            {

            // Filled only once; the capacity of 7 matches the seven commands.
            if (s_CommandIndices == null) {
                s_CommandIndices = new Dictionary<string, int>(7);
                s_CommandIndices.Add("equipcharacter", 0);
                s_CommandIndices.Add("confirmBuyCharacter", 1);
                s_CommandIndices.Add("EditUser", 2);
                s_CommandIndices.Add("selectOutfitVariation", 3);
                s_CommandIndices.Add("showHelp", 4);
                s_CommandIndices.Add("cancelChefShopHelp", 5);
                s_CommandIndices.Add("backbutton", 6);
            }
            int nCommandIndex;
            if (s_CommandIndices.TryGetValue(cmd, out nCommandIndex))
                {
                switch (nCommandIndex)
                    {
                    case 0: // equip outfit
                        {
                        EquipOutfit(m_oOutfits[m_nCurrentSelectedOutfit]);
                        }
                        break;

                    case 1: // buy outfit
                        {
                        // The slot is captured now, so scrolling while the purchase coroutine
                        // waits doesn't change which outfit is bought.
                        StartCoroutine(PurchaseOutfitCR(m_oOutfits[m_nCurrentSelectedOutfit]));
                        }
                        break;

                    case 2: // edit user
                        {
                        }
                        break;

                    case 3: // select outfit variation
                        {
                        // The setter shows that variation's model and re-equips it if this outfit
                        // is equipped; UpdateVariationButtons then moves the border and checkmark.
                        m_oOutfits[m_nCurrentSelectedOutfit].SelectedVariationIndex = nIntData;
                        UpdateVariationButtons();
                        }
                        break;

                    case 4: // showHelp
                        {
                        showHelp();
                        }
                        break;

                    case 5: // cancelChefShopHelp
                        {
                        destroyPopup();
                        }
                        break;

                    case 6: // cancel back to map
                        {
                        // Back first closes an open popup. The map state is requested only when no
                        // popup and no other modal dialog is showing.
                        if (m_CurPopupInstance != null)
                            {
                            destroyPopup();
                            }
                        else if (UIGlobal.instance.isModalDialogActive() == false)
                            {
                            ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.map, Game.eStates.map));
                            }
                        break;
                        }
                    }
                }
            }
        }

    /// <summary>
    /// Stops the old slot's owned particles and plays the new one's, then sets the buy/equip
    /// buttons, the discount price, the variation buttons and the info panels. Out-of-range indices
    /// and the index already selected are ignored, so repeated grid callbacks don't replay effects.
    /// </summary>
    private void SelectOutfit(int nIndex)
        {
        if (nIndex >= 0 && nIndex < m_oOutfits.Count)
            {
            if (m_nCurrentSelectedOutfit != nIndex)
                {
                // On the first selection the previous index is -1, so there is nothing to stop.
                if (m_nCurrentSelectedOutfit >= 0)
                    {
                    m_oOutfits[m_nCurrentSelectedOutfit].OwnedFX.GetComponent<ParticleSystem>().Stop();
                    }
                m_nCurrentSelectedOutfit = nIndex;

                m_oOutfits[m_nCurrentSelectedOutfit].OwnedFX.GetComponent<ParticleSystem>().Play();

                ChefShopOutfit oOutfit = m_oOutfits[m_nCurrentSelectedOutfit].Outfit;
                // The default outfit counts as owned without checking user data. Other outfits are
                // checked live, not through the cached Owned flag.
                bool bOwnsOutfit = oOutfit.Identifier == ChefShopManager.DEFAULT_OUTFIT_IDENTIFIER
                    || zFriendFlixUser.OwnsChefOutfit(zCurrentUser.instance, oOutfit.Identifier);

                m_EquipButton.SetActive(bOwnsOutfit);
                m_BuyButton.SetActive(!bOwnsOutfit);
                // The equip button's face matters only for owned outfits, because the buy button
                // replaces it otherwise.
                if (bOwnsOutfit)
                    {
                    m_EquipButtonCheck.SetActive(oOutfit.Equipped);
                    m_EquipButtonUse.SetActive(!oOutfit.Equipped);
                    }

                UILabel oLabel = null;
                if (m_OriginalPrice != null)
                    {
                    // Takes the first UILabel under m_OriginalPrice, inactive ones included; if
                    // none is found, no discount is shown.
                    UILabel[] oLabels = m_OriginalPrice.GetComponentsInChildren<UILabel>(true);
                    if (oLabels != null && oLabels.Length > 0)
                        {
                        oLabel = oLabels[0];
                        }
                    }
                // The original price shows only when a label exists, the outfit has a coin product
                // that reports a discount, and the user doesn't own it. The default outfit has no
                // product, so it never qualifies.
                bool bIsDiscounted = oLabel != null
                    && oOutfit.CoinPurchaseProduct != null
                    && oOutfit.CoinPurchaseProduct.IsDiscounted
                    && !zFriendFlixUser.OwnsChefOutfit(zCurrentUser.instance, oOutfit.Identifier);

                UIGlobal.setActiveSafe(m_OriginalPrice, bIsDiscounted);
                if (bIsDiscounted)
                    UIGlobal.setLabelTextSafe(oLabel, oOutfit.CoinPurchaseProduct.OriginalCost.ToString());

                UpdateVariationButtons();
                DisplayInfoForOutfit(oOutfit);
                }
            }
        }

    /// <summary>
    /// Needs a current selection. The buttons appear only for two or more variations, with colours
    /// from variations 0 and 1, and the border and checkmark mark the slot's
    /// SelectedVariationIndex.
    /// </summary>
    private void UpdateVariationButtons()
        {
        ChefShopOutfit oOutfit = m_oOutfits[m_nCurrentSelectedOutfit].Outfit;

        bool bShowButtons = oOutfit.Variations.Count > 1;
        m_VariationButton1.SetActive(bShowButtons);
        m_VariationButton2.SetActive(bShowButtons);

        if (bShowButtons)
            {
            // Each variation button is looked up by its children named "color" and "border".
            UIWidget oWidget1 = m_VariationButton1.transform.FindChild("color").gameObject.GetComponentInChildren<UIWidget>();
            UIWidget oWidget2 = m_VariationButton2.transform.FindChild("color").gameObject.GetComponentInChildren<UIWidget>();

            oWidget1.color = oOutfit.Variations[0].Color;
            oWidget2.color = oOutfit.Variations[1].Color;

            GameObject[] oVarButton = new GameObject[] { m_VariationButton1, m_VariationButton2 };
            int nSelectedVariationIndex = m_oOutfits[m_nCurrentSelectedOutfit].SelectedVariationIndex;

            for (int i = 0; i < oVarButton.Length; ++i)
                {
                oVarButton[i].transform.FindChild("border").gameObject.SetActive(i == nSelectedVariationIndex);
                }

            GameObject[] oVarCheckmark = new GameObject[] { m_VariationCheckmark1, m_VariationCheckmark2 };
            for (int i = 0; i < oVarCheckmark.Length; ++i)
                {
                UIGlobal.setActiveSafe(oVarCheckmark[i], i == nSelectedVariationIndex);
                }
            }
        }

    /// <summary>
    /// Turns on the check icon of every slot whose identifier matches the equipped outfit, and
    /// turns it off elsewhere.
    /// </summary>
    private void UpdateSlotIcons()
        {
        int nEquippedOutfitIdentifier = -1;
        int nEquippedVariationIndex = -1;
        zFriendFlixUser.GetEquippedOutfit(zCurrentUser.instance, out nEquippedOutfitIdentifier, out nEquippedVariationIndex);

        // -1 means no outfit is equipped, which is shown as the default outfit.
        if (nEquippedOutfitIdentifier == -1) // Set to default if user is equipping none.
            {
            nEquippedOutfitIdentifier = ChefShopManager.DEFAULT_OUTFIT_IDENTIFIER;
            }

        foreach (OutfitSlot oOutfitSlot in m_oOutfits)
            {
            oOutfitSlot.CheckIcon.SetActive(oOutfitSlot.Outfit.Identifier == nEquippedOutfitIdentifier);
            }
        }

    /// <summary>
    /// Toggles the lock icon and the extra bonus and heart widgets. Nothing changes while
    /// m_OutfitInfo is unassigned, though it serves only as the guard.
    /// </summary>
    private void SetOutfitInfoVisible(bool bVisible)
        {
        if (m_OutfitInfo != null)
            {
            m_OpenLockIcon.SetActive(bVisible);
            UIGlobal.setActiveSafe(m_OutfitDailyBonusAdditionalValueLabel, bVisible);
            UIGlobal.setActiveSafe(m_OutfitMaxHeartsIcon, bVisible);
            UIGlobal.setActiveSafe(m_OutfitMaxHeartsValueLabel, bVisible);
            }
        }

    /// <summary>
    /// The extra widgets show only when the cached Owned flag is false. Values get a "+" prefix, so
    /// a DailyBonus of 5 reads +5, and the price reads 0 for an outfit without a coin product. Ends
    /// by redrawing the heart total.
    /// </summary>
    private void DisplayInfoForOutfit(ChefShopOutfit oOutfit)
        {
        SetOutfitInfoVisible(!oOutfit.Owned);

        m_OutfitNameLabel.text = oOutfit.DisplayName;
        m_OutfitDailyBonusValueLabel.text = "+" + oOutfit.DailyBonus.ToString();
        m_OutfitDailyBonusAdditionalValueLabel.text = "+" + oOutfit.DailyBonus.ToString();
        m_OutfitMaxHeartsValueLabel.text = "+" + oOutfit.MaxHearts.ToString();
        m_PriceLabel.text = oOutfit.Cost.ToString();

        DisplayTotalHearts();
        }

    /// <summary>
    /// The daily coin total is the user's current bonus plus the selected outfit's bonus while it
    /// is unowned; for example, 10 with an unowned +5 outfit shows 15. The coin animation calls
    /// this at its end.
    /// </summary>
    private void DisplayTotalCoins()
        {
        int nTotalDailyBonus = zFriendFlixUser.GetDailyCoinBonus(zCurrentUser.instance);
        Vector3 oScale = new Vector3(0.805858f, 0.805858f, 0.805858f);

        ChefShopOutfit oOutfit = GetCurrentSelectedOutfit();
        if (oOutfit != null && !zFriendFlixUser.OwnsChefOutfit(zCurrentUser.instance, oOutfit.Identifier))
            {
            nTotalDailyBonus += oOutfit.DailyBonus;
            }

        m_TotalDailyBonusValueLabel.text = nTotalDailyBonus.ToString();
        m_TotalDailyBonusValueLabel.transform.localScale = oScale;
        }

    /// <summary>
    /// Equips the slot's outfit with its selected variation. If equipping fails, the check icons
    /// and the equip button stay as they were.
    /// </summary>
    private void EquipOutfit(OutfitSlot oOutfitSlot)
        {
        // Set user's current outfit
        bool bSuccess = zFriendFlixUser.EquipChefOutfit(zCurrentUser.instance, oOutfitSlot.Outfit.Identifier, oOutfitSlot.SelectedVariationIndex);

        // If equip came back successful, update check marks. The "equipped" logic takes variation for granted.
        if (bSuccess)
            {
            UpdateSlotIcons();
            m_EquipButtonCheck.SetActive(true);
            m_EquipButtonUse.SetActive(false);
            }
        }

    /// <summary>
    /// Needs an outfit with a coin product; the default outfit has none but is always owned, so its
    /// buy button is hidden. Everything after the awaited purchase depends on a Success result, and
    /// any other result leaves the UI unchanged.
    /// </summary>
    private IEnumerator PurchaseOutfitCR(OutfitSlot oOutfit)
        {
        CPurchaseResult oPurchaseResult = new CPurchaseResult();
        // The modifier checks ownership and funds, saves the prior owned-outfit data, adds the
        // outfit and deducts the coins; Revert can undo those steps.
        var oModifier = new CBuyChefShopOutfitWalletModifier(oOutfit.Outfit.Identifier, oOutfit.Outfit.CoinPurchaseProduct.Cost, oOutfit.Outfit.DailyBonus);
        yield return StartCoroutine(CoinPurchaseProducts.instance.tryPurchaseProductCR(oOutfit.Outfit.CoinPurchaseProduct.ID, oPurchaseResult, oModifier));

        if (oPurchaseResult.m_oPurchaseResult == CPurchaseResult.EResult.Success)
            {
            // Add it to the user's inventory.
            zFriendFlixUser.AddChefOutfit(zCurrentUser.instance, oOutfit.Outfit.Identifier, oOutfit.Outfit.DailyBonus);
            // Ownership is read again after the inventory update so the buttons match the stored
            // state.
            bool bOwnsOutfit = zFriendFlixUser.OwnsChefOutfit(zCurrentUser.instance, oOutfit.Outfit.Identifier);
            m_EquipButton.SetActive(bOwnsOutfit);
            m_BuyButton.SetActive(!bOwnsOutfit);

            // Event track the max life increase
            Game.Get.progressTracking.life.SetMaxed("PurchaseOutfit");

            // Save locally and remotely.
            zCurrentUser.instance.save(UserDataStore.LocalAndServer);

            // Update the outfit info.
            oOutfit.Outfit.Owned = true;

            // Show the unlock fx on this outfit
            oOutfit.UnlockFX.SetActive(true);
            oOutfit.OwnedFX.GetComponent<ParticleSystem>().Play();

            // Play the unwrap sound.
            zAudioController.Play("GameIntroPresent");

            // Run the heart coin effect.
            StartCoroutine(crHeartCoinBonusPresentation(oOutfit.Outfit.MaxHearts));

            // Update the slot icons
            UpdateSlotIcons();

            // Update the info area
            SetOutfitInfoVisible(false);

            // Random.Range on ints excludes the upper bound, so the version is 0, 1 or 2. It is
            // set on the chef of the slot's selected variation.
            oOutfit.chefBuilder.chef.ParamSet(Chef.eParams.Version, UnityEngine.Random.Range(0, 3));
            oOutfit.chefBuilder.chef.Play(Chef.eParams.Cheer);
            // The bought outfit is equipped at once, with the variation currently picked on its
            // slot.
            EquipOutfit(oOutfit);

            m_EquipButtonCheck.SetActive(true);
            m_EquipButtonUse.SetActive(false);

            // The original price is hidden because the outfit is now owned.
            UIGlobal.setActiveSafe(m_OriginalPrice, false);
            }
        }

    private ChefShopOutfit GetCurrentSelectedOutfit()
        {
        if (m_nCurrentSelectedOutfit >= 0 && m_nCurrentSelectedOutfit < m_oOutfits.Count)
            {
            return m_oOutfits[m_nCurrentSelectedOutfit].Outfit;
            }
        return null;
        }

    #region Heart Coin Animation :'(

    /// <summary>
    /// Flies one heart per gained heart from the outfit's heart label into the top slots below
    /// MaxLives, 0.5 s apart, then turns on each slot's fx_heart_unlock. With MaxLives 9 and 2
    /// gained it uses heart_slot_8 and heart_slot_9. A missing slot is skipped without waiting.
    /// </summary>
    private IEnumerator crDisplayGainedHeartEffects(int nGainedHearts)
        {
        if (m_TotalInfo == null)
            {
            yield break;
            }

        int nStart = zFriendFlixUser.MaxLives - nGainedHearts;
        int i = 0;
        while (i < nGainedHearts)
            {
            Transform oSlotTransform = m_TotalInfo.transform.FindChild("heart_slot_" + (nStart + i + 1));
            if (oSlotTransform != null)
                {
                GameObject animHeart = Prefabber.Build(m_AnimHeartPrefab, transform, true);
                ZEventSystem.Raise(new AnimateToTargetEvent(animHeart,
                    m_OutfitMaxHeartsValueLabel.transform,
                    oSlotTransform,
                    transform,
                    AnimateToTargetEvent.eAnimType.PuzzleToHUDAB,
                    true));

                yield return new WaitForSeconds(0.5f);

                Transform oHeartTransform = oSlotTransform.FindChild("fx_heart_unlock");
                if (oHeartTransform != null)
                    {
                    oHeartTransform.gameObject.SetActive(true);
                    }
                }
            i++;
            }
        yield break;
        }

    /// <summary>
    /// Flies one coin from the outfit's bonus label to the total bonus label, waits 0.5 s, plays
    /// the purchase particles if they are assigned, then updates the coin total.
    /// </summary>
    private IEnumerator crDisplayGainedCoinEffects()
        {
        GameObject animCoin = Prefabber.Build(m_AnimCoinPrefab, transform, true);
        ZEventSystem.Raise(new AnimateToTargetEvent(animCoin,
            m_OutfitDailyBonusValueLabel.transform,
            m_TotalDailyBonusValueLabel.transform,
            transform,
            AnimateToTargetEvent.eAnimType.PuzzleToHUDAB,
            true));

        yield return new WaitForSeconds(0.5f);
        if (m_OutfitPurchaseFX != null)
            {
            m_OutfitPurchaseFX.GetComponent<ParticleSystem>().Play();
            }
        DisplayTotalCoins();
        }

    /// <summary>
    /// Runs the heart and coin effects in sequence and redraws the heart total between them. With 2
    /// gained hearts that is 2 × 0.5 s, a 1 s pause and another 0.5 s, about 2.5 s in all.
    /// </summary>
    private IEnumerator crHeartCoinBonusPresentation(int nGainedHearts)
        {
        yield return StartCoroutine(crDisplayGainedHeartEffects(nGainedHearts));
        DisplayTotalHearts();
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(crDisplayGainedCoinEffects());
        yield break;
        }

    /// <summary>
    /// Shows at most 12 slots. A slot is visible if it is below base lives plus every shop outfit's
    /// hearts (capped at 12). It is filled if below MaxLives, and shows as added if it is between
    /// MaxLives and MaxLives plus the selected unowned outfit's hearts. The total's label reads MaxLives.
    /// </summary>
    private void DisplayTotalHearts()
        {
        if (m_TotalInfo == null)
            {
            return;
            }

        // Maximum number of heart slots
        int nMaxPossibleHearts = 12;

        // Find total bonus hearts
        int nTotalBonusHearts = zFriendFlixUser.BaseLives;
        foreach (OutfitSlot oOutfitSlot in m_oOutfits)
            {
            nTotalBonusHearts += oOutfitSlot.Outfit.MaxHearts;
            }
        // The cap keeps the visible range within the 12 slot objects.
        nTotalBonusHearts = System.Math.Min(nMaxPossibleHearts, nTotalBonusHearts);

        int nTotalMaxHearts = zFriendFlixUser.MaxLives;
        m_TotalMaxHeartsValueLabel.text = nTotalMaxHearts.ToString();
        int nCurrentBonusHearts = 0;

        ChefShopOutfit oOutfit = GetCurrentSelectedOutfit();
        if (oOutfit != null && !zFriendFlixUser.OwnsChefOutfit(zCurrentUser.instance, oOutfit.Identifier))
            {
            nCurrentBonusHearts = oOutfit.MaxHearts;
            }

        // Example: BaseLives 5 and outfit hearts summing 6 give 11 visible slots. With MaxLives 7
        // and a selected unowned +2 outfit, indices 0–6 are filled, 7–8 are marked as added and
        // 9–10 stay empty.
        int nTotalCurrentlyOwnedPlusSelected = nTotalMaxHearts + nCurrentBonusHearts;

        for (int i = 0; i < nMaxPossibleHearts; ++i)
            {
            Transform oSlotTransform = m_TotalInfo.transform.FindChild("heart_slot_" + (i + 1));

            if (oSlotTransform != null)
                {
                if (i < nTotalBonusHearts)
                    {
                    oSlotTransform.gameObject.SetActive(true);

                    Transform oHeartTransform = oSlotTransform.FindChild("heart");
                    Transform oHeartAddedTransform = oSlotTransform.FindChild("heart_added");

                    // Both the heart and heart_added children must exist before either is changed.
                    if (oHeartTransform != null && oHeartAddedTransform != null)
                        {
                        UIGlobal.setActiveSafe(oHeartTransform.gameObject, i < nTotalMaxHearts);
                        UIGlobal.setActiveSafe(oHeartAddedTransform.gameObject, i >= nTotalMaxHearts && i < nTotalCurrentlyOwnedPlusSelected);
                        }
                    }
                else
                    {
                    oSlotTransform.gameObject.SetActive(false);
                    }
                }
            }
        }

    #endregion

    #region Helpers/Utilities

    /// <summary>
    /// Opens prefab as a modal dialog, pushes it on the popup stack and returns it, or returns null
    /// while a popup is already open. It hides the help button, holds the outfit grid hidden, asks
    /// the coin store to close and blocks the back button for 0.3 s.
    /// </summary>
    private GameObject showPopup(GameObject prefab, bool bForceDelay = false)
        {
        if (m_CurPopupInstance == null)
            {
            if (m_HelpButton != null)
                {
                m_HelpButton.SetActive(false);
                }

            if (m_Grid != null)
                {
                ChefShopHideOutfitsHack oHack = m_Grid.GetComponent<ChefShopHideOutfitsHack>();
                if (oHack != null)
                    {
                    oHack.enable(false);
                    // The hold is set after disabling; delayEnableOutfits clears it before
                    // enabling again.
                    oHack.m_HackHoldEnable = true;
                    }
                }

            ZEventSystem.Raise(new RequestRemoveCoinStoreEvent());

            m_CurPopupInstance = UIGlobal.instance.showModalDialog(prefab);

            UIGlobal.instance.pushPopup(m_CurPopupInstance, bForceDelay);
            UIGlobal.instance.disableBackbutton(0.3f);

            return m_CurPopupInstance;
            }
        else
            {
            return null;
            }
        }

    /// <summary>
    /// After fDelay seconds it releases the hold set by showPopup and applies bEnable. Without a
    /// ChefShopHideOutfitsHack on the grid nothing happens.
    /// </summary>
    private IEnumerator delayEnableOutfits(float fDelay, bool bEnable)
        {
        yield return new WaitForSeconds(fDelay);
        ChefShopHideOutfitsHack oHack = m_Grid.GetComponent<ChefShopHideOutfitsHack>();
        if (oHack != null)
            {
            oHack.m_HackHoldEnable = false;
            oHack.enable(bEnable);
            }
        yield break;
        }

    /// <summary>
    /// Reactivates m_HelpButton after fDelay seconds, undoing the hiding done in showPopup.
    /// </summary>
    private IEnumerator delayEnableBankButton(float fDelay)
        {
        yield return new WaitForSeconds(fDelay);
        m_HelpButton.SetActive(true);
        yield break;
        }

    /// <summary>
    /// Closes the current popup and schedules the help button to return after 0.4 s. The outfits
    /// return after 0.4 s, or at once without animation. These coroutines start only while the shop
    /// is active in the hierarchy, since Unity can't start a coroutine on an inactive object.
    /// </summary>
    private void destroyPopup(bool bPlayAnim = true)
        {
        if (m_CurPopupInstance != null)
            {
            if (m_HelpButton != null)
                {
                if (gameObject.activeInHierarchy)
                    {
                    StartCoroutine(delayEnableBankButton(0.4f));
                    }
                }

            if (m_Grid != null)
                {
                if (gameObject.activeInHierarchy)
                    {
                    StartCoroutine(delayEnableOutfits(bPlayAnim ? 0.4f : 0.0f, true));
                    }
                }

            // Don't destroy popup if it's not at the top of the stack. Prevents reentrancy bug.
            if (m_CurPopupInstance != UIGlobal.instance.topPopup())
                {
                return;
                }

            UIGlobal.instance.removeModalDialog(m_CurPopupInstance);
            UIGlobal.instance.popPopup(bPlayAnim);

            // Without animation the instance is destroyed here; with animation it is only removed
            // and popped.
            if (!bPlayAnim)
                {
                m_CurPopupInstance.destroy();
                }

            m_CurPopupInstance = null;
            }
        }

    #endregion

    #endregion

    #region Types

    #region Helpers

    /// <summary>
    /// Snapshot of one outfit's catalog data for the shop. The public constructor copies a manager
    /// entry and reads ownership once, so Owned must be set after a purchase.
    /// </summary>
    private class ChefShopOutfit
        {
        public ChefShopOutfit(ChefShopManager.ChefOutfit oOutfit)
            {
            Identifier = oOutfit.m_Identifier;
            DisplayName = oOutfit.m_DisplayName;
            // If no product is returned, Cost reads 0, the discount check is skipped and a
            // purchase of this outfit can't be built.
            CoinPurchaseProduct = CoinPurchaseProducts.instance.getProduct(oOutfit.m_CoinProductIdentifier);
            DailyBonus = oOutfit.DailyBonus;
            MaxHearts = oOutfit.MaxHearts;
            Owned = zFriendFlixUser.OwnsChefOutfit(zCurrentUser.instance, Identifier);

            this.Variations = new List<Variation>();
            foreach (ChefShopManager.ChefOutfit.Variation oVariation in oOutfit.m_Variations)
                {
                this.Variations.Add(new Variation(oVariation));
                }
            }

        private ChefShopOutfit()
            {
            }

        /// <summary>
        /// Builds the built-in outfit: default identifier, localized name, no bonuses or product,
        /// always owned, and one variation without prefabs, so its variation buttons stay hidden.
        /// </summary>
        public static ChefShopOutfit CreateDefaultOutfit()
            {
            ChefShopOutfit oOutfit = new ChefShopOutfit();
            oOutfit.Identifier = ChefShopManager.DEFAULT_OUTFIT_IDENTIFIER;
            oOutfit.DisplayName = Localization.Get("#Outfit_Default");
            oOutfit.DailyBonus = 0;
            oOutfit.MaxHearts = 0;
            oOutfit.Owned = true;

            oOutfit.Variations = new List<Variation>();
            oOutfit.Variations.Add(new Variation());
            return oOutfit;
            }

        public int Identifier { get; private set; }
        public string DisplayName { get; private set; }
        public CoinPurchaseProduct CoinPurchaseProduct { get; private set; }
        public int DailyBonus { get; private set; }
        public int MaxHearts { get; private set; }
        public List<Variation> Variations { get; private set; }
        public bool Owned { get; set; }

        /// <summary>
        /// Read live on each access; an equipped identifier of -1 counts as the default outfit.
        /// </summary>
        public bool Equipped
            {
            get
                {
                int nEquippedOutfitIdentifier = -1;
                int nEquippedVariationIndex = -1;
                zFriendFlixUser.GetEquippedOutfit(zCurrentUser.instance, out nEquippedOutfitIdentifier, out nEquippedVariationIndex);
                if (nEquippedOutfitIdentifier == -1) // Set to default if user is equipping none.
                    {
                    nEquippedOutfitIdentifier = ChefShopManager.DEFAULT_OUTFIT_IDENTIFIER;
                    }
                return nEquippedOutfitIdentifier == Identifier;
                }
            }

        public int Cost
            {
            get
                {
                return CoinPurchaseProduct != null ? CoinPurchaseProduct.Cost : 0;
                }
            }

        /// <summary>
        /// Prefabs are loaded by resource name, and Resources.Load gives null for a name it can't
        /// find. The parameterless form leaves the prefabs null and Color at its default value.
        /// </summary>
        public class Variation
            {
            public Variation(ChefShopManager.ChefOutfit.Variation oVariation)
                {
                this.OutfitPrefab = (GameObject)Resources.Load(oVariation.m_ChefOutfitPrefabName);
                this.HatPrefab = (GameObject)Resources.Load(oVariation.m_HatPrefabName);
                this.Color = oVariation.m_Color;
                }

            public Variation()
                {
                this.OutfitPrefab = null;
                this.HatPrefab = null;
                }

            public GameObject OutfitPrefab { get; private set; }
            public GameObject HatPrefab { get; private set; }
            public Color Color { get; private set; }
            }
        }

    /// <summary>
    /// Pairs an outfit with its grid slot object. It finds the slot's check icon, its owned and
    /// unlock effects and up to two variation markers under pf_local_friend_avatar, and builds a
    /// chef model on each marker.
    /// </summary>
    private class OutfitSlot
        {
        private int m_SelectedVariationIndex;

        public OutfitSlot(ChefShopOutfit oOutfit, GameObject oSlotObject)
            {
            SlotObject = oSlotObject;
            Outfit = oOutfit;

            GameObject oFXParent = GetChildGameObject(oSlotObject, "pf_local_friend_avatar");

            CheckIcon = GetChildGameObject(oSlotObject, "check");
            OwnedFX = GetChildGameObject(oFXParent, "owned_fx");
            UnlockFX = GetChildGameObject(oFXParent, "unlock_fx");

            // Markers are position01 and position02. A marker gets a chef only if the outfit has a
            // variation for it, built from that variation's prefabs and ignoring the user's
            // equipped outfit.
            for (int i = 0; i < m_VariationMarkers.Length; ++i)
                {
                m_VariationMarkers[i] = GetChildGameObject(oFXParent, "position0" + (i + 1));
                if (m_VariationMarkers[i] != null && Outfit.Variations.Count > i)
                    {
                    ChefBuilder oChefBuilder = m_VariationMarkers[i].GetComponentInChildren<ChefBuilder>();
                    if (oChefBuilder != null)
                        {
                        oChefBuilder.m_ChefOverride = Outfit.Variations[i].OutfitPrefab;
                        oChefBuilder.m_HatOverride = Outfit.Variations[i].HatPrefab;
                        oChefBuilder.m_IgnoreEquippedOutfit = true;
                        oChefBuilder.BuildChef(true);
                        }
                    }
                }

            // Starts on the equipped variation when this is the equipped outfit, else on 0. The
            // setter runs here too, so for the equipped outfit it re-equips the same outfit and
            // variation.
            int nEquippedOutfitIdentifier = -1;
            int nEquippedVariationIndex = -1;
            zFriendFlixUser.GetEquippedOutfit(zCurrentUser.instance, out nEquippedOutfitIdentifier, out nEquippedVariationIndex);
            if (Outfit.Identifier == nEquippedOutfitIdentifier)
                {
                SelectedVariationIndex = nEquippedVariationIndex;
                }
            else
                {
                SelectedVariationIndex = 0;
                }
            }

        /// <summary>
        /// Field initializers run before the constructor body, so this array exists when the
        /// constructor fills it even though it is declared below.
        /// </summary>
        private GameObject[] m_VariationMarkers = new GameObject[2];

        public ChefShopOutfit Outfit { get; set; }
        public GameObject SlotObject { get; set; }
        public GameObject OwnedFX { get; set; }
        public GameObject UnlockFX { get; set; }
        public GameObject CheckIcon { get; set; }
        /// <summary>
        /// The builder under the marker of the selected variation; Cheer and Version are played on
        /// it after a purchase.
        /// </summary>
        public ChefBuilder chefBuilder { get { return m_VariationMarkers[SelectedVariationIndex].GetComponentInChildren<ChefBuilder>(); } }

        public int SelectedVariationIndex
            {
            get
                {
                return m_SelectedVariationIndex;
                }
            // Activates only the selected marker and refreshes its render queue, then, if this
            // outfit is the equipped one, equips the new variation right away.
            set
                {
                m_SelectedVariationIndex = value;

                for (int i = 0; i < m_VariationMarkers.Length; ++i)
                    {
                    if (m_VariationMarkers[i] != null)
                        {
                        m_VariationMarkers[i].SetActive(i == m_SelectedVariationIndex);
                        if (i == m_SelectedVariationIndex)
                            {
                            var rn = m_VariationMarkers[i].GetComponentInParent<RenderQueueOverride>();
                            if (rn != null)
                                {
                                rn.ForceUpdate();
                                }
                            }
                        }
                    }

                // After the variation has been selected, the model is re-equipped.
                if (IsEquipped())
                    {
                    zFriendFlixUser.EquipChefOutfit(zCurrentUser.instance, Outfit.Identifier, m_SelectedVariationIndex);
                    }
                }
            }

        private GameObject GetChildGameObject(GameObject oParent, string sChildName)
            {
            if (oParent != null && oParent.transform != null)
                {
                Transform oChildTransform = oParent.transform.FindChild(sChildName);
                if (oChildTransform != null)
                    {
                    return oChildTransform.gameObject;
                    }
                }
            return null;
            }

        /// <summary>
        /// Unlike Equipped, an equipped identifier of -1 is compared as is, not mapped to the
        /// default outfit.
        /// </summary>
        private bool IsEquipped()
            {
            int nEquippedOutfitIdentifier = -1;
            int nEquippedVariationIndex = -1;
            zFriendFlixUser.GetEquippedOutfit(zCurrentUser.instance, out nEquippedOutfitIdentifier, out nEquippedVariationIndex);

            return Outfit.Identifier == nEquippedOutfitIdentifier;
            }
        }

    #endregion

    /// <summary>
    /// Wallet step for a coin purchase: Modify checks and applies the purchase against the parse
    /// user data and the current user, and Revert undoes it. Result records why Modify did not
    /// succeed.
    /// </summary>
    public class CBuyChefShopOutfitWalletModifier : CParseWalletModifierSpend
        {
        public enum EResult
            {
            Success,
            Failed,
            AlreadyOwned,
            NotEnoughFunds
            }

        public EResult Result { get; private set; }

        /// <summary>
        /// The base receives nCost, and Modify compares the inherited m_nCoinsToRemove with the
        /// stored Coins value.
        /// </summary>
        public CBuyChefShopOutfitWalletModifier(int nIdentifier, int nCost, int nCoinBonus)
            : base(nCost)
            {
            Result = EResult.Failed;
            m_nOutfitIdentifier = nIdentifier;
            m_nCoinBonus = nCoinBonus;
            }

        /// <summary>
        /// Result is reset on each call. An owned outfit gives AlreadyOwned, a missing Coins value
        /// leaves Failed, and too few coins gives NotEnoughFunds. Otherwise the owned list and
        /// purchased values are saved for Revert, and coins are deducted only if adding the outfit
        /// succeeds. Returns true only for Success.
        /// </summary>
        public override bool Modify(ZParseUser oPUD)
            {
            Result = EResult.Failed;

            if (zFriendFlixUser.OwnsChefOutfit(zCurrentUser.instance, m_nOutfitIdentifier))
                {
                Result = EResult.AlreadyOwned;
                }
            else
                {
                int nPreviousCoins = 0;
                if (oPUD.TryGetInt("Coins", out nPreviousCoins))
                    {
                    if (nPreviousCoins >= m_nCoinsToRemove)
                        {
                        // A null list becomes an empty one, so Revert always has a list to write
                        // back.
                        m_oOldOwnedOutfits = zCurrentUser.instance.getListInt("OwnedOutfits", UserDataStore.LocalAndServer);
                        if (m_oOldOwnedOutfits == null)
                            {
                            m_oOldOwnedOutfits = new List<int>();
                            }

                        m_sOldeOwnedOutfitPurchasedValues = zCurrentUser.instance.getString("OwnedOutfitPurchasedValues", string.Empty, UserDataStore.LocalAndServer);

                        if (zFriendFlixUser.AddChefOutfit(zCurrentUser.instance, m_nOutfitIdentifier, m_nCoinBonus))
                            {
                            oPUD.Increment("Coins", -m_nCoinsToRemove);
                            // The bucket table is captured before SpendCoins changes it, so Revert
                            // can restore it.
                            m_sCachedCoinBucketTable = zCurrentUser.instance.GetCoinBucketsAsString();
                            m_nTotalPurchaseCents = zCurrentUser.instance.SpendCoins(m_nCoinsToRemove);
                            Result = EResult.Success;
                            }
                        }
                    else
                        {
                        Result = EResult.NotEnoughFunds;
                        m_bFailedBecauseOfInsufficientFunds = true;
                        }
                    }
                }
            return Result == EResult.Success;
            }

        /// <summary>
        /// Adds the cost back to Coins and writes back the saved owned list and purchased values.
        /// The coin buckets are restored only if a table was cached.
        /// </summary>
        public override void Revert(ZParseUser oPUD)
            {
            oPUD.Increment("Coins", m_nCoinsToRemove);
            zCurrentUser.instance.setListInt("OwnedOutfits", m_oOldOwnedOutfits, UserDataStore.LocalAndServer);
            zCurrentUser.instance.setString("OwnedOutfitPurchasedValues", m_sOldeOwnedOutfitPurchasedValues, UserDataStore.LocalAndServer);
            if (!string.IsNullOrEmpty(m_sCachedCoinBucketTable))
                {
                zCurrentUser.instance.SetCoinBucketsFromString(m_sCachedCoinBucketTable);
                }
            Result = EResult.Failed;
            }

        /// <summary>
        /// Ownership data saved by Modify for Revert; they stay unset if Modify stopped before the
        /// purchase branch.
        /// </summary>
        private int m_nOutfitIdentifier = -1;
        private int m_nCoinBonus;
        private List<int> m_oOldOwnedOutfits;
        private string m_sOldeOwnedOutfitPurchasedValues;
        }

    #endregion
    }
#endregion
