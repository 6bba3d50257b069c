/*
 * Holds the data for one share request, filled in by the constructor. ShareMessageEvent carries
 * the recipients, text, screenshot and attachment options, callbacks and tags as public fields.
 * SocialShareText groups three strings and offers two ways to update them: Copy overwrites all of
 * them, and Override changes only the fields whose new value exists as a localization key.
 * SharePhotoTag pairs a Facebook id with x and y coordinates, taking the id either directly or
 * from a zUser.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShareMessageEvent : ZGameEvent
{
	public enum MsgType { email, sms, facebook, choose, cancel }
	public MsgType	 m_eType;
	public string[]	 m_To;
	public string	 m_Subject;
	public string	 m_Msg;
	public bool		 m_TakeScreenshot;
	public string    m_AnalyticsShareLocation;
    public string    m_Filename;
    public byte[]    m_Attachment;
    public PhotoUtils.CustomScreenShotInfo m_CustomScreenShotInfo;
    public PhotoUtils.TakeScreenshotFinishedCallback m_ScreenshotFinishedCallback;
    public SocialShareText        m_ShareText;
    public bool                   m_ShowConfirmation;
    public UIShare.ShareType      m_ShareType;
    public string                 m_ShareName;
    public List<SharePhotoTag>    m_FacebookTags;

	public zSocial.OnMsgDone	m_Callback;

	/// <summary>
	/// Every parameter is stored as given with no checks. Arrays, lists and callbacks are kept by
	/// reference, so later changes the caller makes to sTo, attachment or oFacebookTags show up in
	/// this event. shareName defaults to the literal "Unkown" as it stands.
	/// </summary>
	public ShareMessageEvent(string sShareLocation, MsgType eType, string[] sTo, string sSubject, string sMsg, SocialShareText shareText, zSocial.OnMsgDone callback, bool bTakeScreenshot = false, string sFilename = "", byte[] attachment = null, PhotoUtils.CustomScreenShotInfo pCustomScreenshotInfo = null, PhotoUtils.TakeScreenshotFinishedCallback pScreenshotFinishedCallback = null, bool showConfirmation = true, UIShare.ShareType shareType = UIShare.ShareType.Unknown, string shareName = "Unkown", List<SharePhotoTag> oFacebookTags = null)
	{
		m_eType					= eType;
		m_To					= sTo;
		m_Subject				= sSubject;
		m_Msg					= sMsg;
		m_Callback				= callback;
		m_TakeScreenshot		= bTakeScreenshot;
		m_AnalyticsShareLocation= sShareLocation;
        m_Filename              = sFilename;
        m_Attachment            = attachment;
        m_CustomScreenShotInfo  = pCustomScreenshotInfo;
        m_ScreenshotFinishedCallback = pScreenshotFinishedCallback;
        m_ShowConfirmation      = showConfirmation;
        m_ShareType             = shareType;
        m_ShareName             = shareName;
        m_ShareText             = shareText;
        m_FacebookTags          = oFacebookTags;
	}

    /// <summary>
    /// Replaces the whole m_ShareText reference. SocialShareText.Override, by contrast, merges
    /// field by field.
    /// </summary>
    public void OverrideShareStrings(SocialShareText shareText)
    {
        m_ShareText = shareText;
    }
}

[Serializable]
public class SocialShareText
{
    public string shareName;
    public string shareDescription;
    public string shareCaption;

    public SocialShareText()
    {
    }

    /// <summary>
    /// Copies all three strings, including null or empty ones. A null newStrings throws
    /// NullReferenceException.
    /// </summary>
    public void Copy(SocialShareText newStrings)
    {
        this.shareName = newStrings.shareName;
        this.shareDescription = newStrings.shareDescription;
        this.shareCaption = newStrings.shareCaption;
    }

    /// <summary>
    /// A null newText leaves everything as it is. Each field is taken only if Localization.Exists
    /// accepts the new value as a key. For example, if only the new shareName is a known key,
    /// shareName changes and the description and caption keep their current values.
    /// </summary>
    public void Override(SocialShareText newText)
    {
        if (newText == null)
        {
            return;
        }

        if (Localization.Exists(newText.shareName))
        {
            shareName = newText.shareName;
        }

        if (Localization.Exists(newText.shareDescription))
        {
            shareDescription = newText.shareDescription;
        }

        if (Localization.Exists(newText.shareCaption))
        {
            shareCaption = newText.shareCaption;
        }
    }
}

public class SharePhotoTag
{
    public SharePhotoTag(string sFacebookID, float x, float y)
    {
        FacebookID = sFacebookID;
        X = x;
        Y = y;
    }

    /// <summary>
    /// Reads the user's FacebookId with string.Empty as the default. A null oUser throws before the
    /// main constructor runs.
    /// </summary>
    public SharePhotoTag(zUser oUser, float x, float y) : this(oUser.getString(zUser.data.FacebookId, string.Empty, UserDataStore.LocalAndServer), x, y)
    {
    }

    /// <summary>
    /// The setters are private, so a tag cannot change after it is built.
    /// </summary>
    public string FacebookID { get; private set; }
    public float X { get; private set; }
    public float Y { get; private set; }
}
