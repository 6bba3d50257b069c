/*
 * Holds serializable settings for puzzle sharing: the names of the popups and prefab it uses and
 * lifeline title entries, each a required count with its title, colour and texture. It also
 * defines game events that hand an AppRequest to listeners so a puzzle or its popup can be
 * launched.
 */
using UnityEngine;

public class PuzzleSharingRequest : CustomAppRequest
{
    public PuzzleSharingRequest() : base()
    { }
};

[System.Serializable]
public class PuzzleSharingConfig
{
    public string requestHelpPopup;
    public string requestReceivedPopup;
    public string helpReceivedPopup;
    public string statusPopup;
    public string postGameSuccessPrefab;
    public string askFriendsPopup;
};

[System.Serializable]
public class LifelineTitle
{
    public int m_Required;
    public string m_Title;
    public Color m_Color;
    public string m_Texture;
};

// ------------------------------------------------
// Game events

public class PuzzleSharingLaunchPuzzlePopupEvent : ZGameEvent
{
    /// <summary>
    /// Assigned only by the constructor, so listeners receive the request the event was raised
    /// with.
    /// </summary>
    public AppRequest appRequest { get; private set; }

    public PuzzleSharingLaunchPuzzlePopupEvent(AppRequest request) : base()
    {
        appRequest = request;
    }
}

public class PuzzleSharingLaunchPuzzleEvent : ZGameEvent
{
    public AppRequest appRequest { get; private set; }

    public PuzzleSharingLaunchPuzzleEvent(AppRequest request) : base()
    {
        appRequest = request;
    }
}

/// <summary>
/// Carries no data; raising it is the whole signal.
/// </summary>
public class PuzzleSharingHelpedFriendEvent : ZGameEvent
{

}
