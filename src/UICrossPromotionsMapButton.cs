/*
 * Sets up the map-screen cross-promotion button when it wakes. If the service has an entry for
 * "map_screen", it raises ShowEvent, shows that entry's map image and records it as seen.
 * Otherwise it raises HideEvent and deactivates itself. The loaded texture is kept so OnDestroy
 * can pass it back for unloading.
 */
using UnityEngine;

public class UICrossPromotionsMapButton : MonoBehaviour {

    public UITexture m_Texture;

    Texture m_LoadedTexture = null;

    public class HideEvent : ZGameEvent
    {
    }


    public class ShowEvent : ZGameEvent
    {
    }

    public class ClickedEvent : ZGameEvent
    {
    }


    void Awake()
    {
        CrossPromotionApps.CCrossPromoEventInfo cpAppInfo = CrossPromotionApps.instance.GetCrossPromotionForEvent("map_screen");
        if (cpAppInfo != null)
        {
            ZEventSystem.Raise(new ShowEvent());
            m_LoadedTexture = CrossPromotionApps.instance.GetAppTexture(cpAppInfo.MapImage);
            m_Texture.mainTexture = m_LoadedTexture;

            cpAppInfo.SaveFirstTimeSeen();
        }
        else
        {
            ZEventSystem.Raise(new HideEvent());
            gameObject.SetActive(false);
        }

    }

    void OnDestroy()
    {
        // The instance is checked because it may already be null when this object is destroyed; if
        // no entry was found, m_LoadedTexture is still null here.
        if (CrossPromotionApps.instance != null)
            CrossPromotionApps.instance.UnloadAppTexture(m_LoadedTexture);
    }

    public void OnClicked()
    {
        ZEventSystem.Raise(new ClickedEvent());
    }
}
