/*
 * Queues analytics events as ready-built GET URLs to the Nanigans mobile endpoint and sends them
 * one at a time from a coroutine, retrying each until it succeeds. Nothing is sent until both
 * LocalLoad (client enabled in config) and a live build type have been seen, in either order;
 * whichever comes second calls Init. Init restores URLs saved earlier, starts the sender, and
 * starts a once-a-minute loop that sends a one-time install event and a daily visit event
 * directly. The Google Play advertising id is fetched before sending and again ten minutes after
 * each fetch or after a pause. Pausing or quitting moves the queue into LocalSaveData, and
 * resuming loads it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class zNanigansWebClient : MonoBehaviour
{
    public string m_ApplicationID;

    private ZEventBank m_EventBank;
    /// <summary>
    /// AddEvent refuses any event once 50 URLs are waiting, so events raised while offline beyond
    /// that are lost.
    /// </summary>
    private const int MAX_QUEUED_EVENTS = 50;
    private const string BASE_URL = "https://api.nanigans.com/mobile.php";
    private const string APP_LAUNCHED_EVENT_SENT_KEY = "zNanigans_AppLaunchedEventSentKey";

    private const string LAST_DAU_EVENT_SENT_KEY = "zNanigans_LastDAUEventSentSaveKey";

    private string m_sCustomerID;

    /// <summary>
    /// Each entry is a complete URL built when the event was queued, so it keeps the advertising id
    /// of that moment. Entries queued before the first fetch carry no nan_advert parameter.
    /// </summary>
    private List<string> m_PendingEvents = new List<string>();

    private bool m_bLocalLoaded = false;
    /// <summary>
    /// Init needs both this flag and m_bLocalLoaded.
    /// </summary>
    private bool m_bHasBuildType = false;

    /// <summary>
    /// Stays MinValue until LoadEvents reads a saved time, so with nothing saved the first DAU
    /// check sends at once.
    /// </summary>
    private DateTime m_LastDAUEventSent = DateTime.MinValue;

    private const string ADVERTISING_ID_KEY       = "nan_advert";
    private string m_AdvertisingID                = null;
    /// <summary>
    /// TriggerIDUpdate is scheduled this far ahead (600 seconds) after each successful fetch to
    /// force a refetch.
    /// </summary>
    private const int ADVERTISING_ID_REFRESH_SECONDS = 10 * 60;
    private bool m_bShouldObtainAdvertisingID     = true;  // Obtain once on first run

    public static zNanigansWebClient instance { get; private set; }

    private bool Initialized { get; set; }

    /// <summary>
    /// Init stops any earlier copy before starting a new one, so only one loop runs.
    /// </summary>
    private Coroutine CheckSendDAUEvent = null;

    /// <summary>
    /// Non-null while SendEventsCR runs. The coroutine clears it on each of its own exits, and
    /// StartSendEventsCR checks it to avoid starting a second sender.
    /// </summary>
    private Coroutine m_SendEventsCR = null;

    /// <summary>
    /// True only around the direct install and DAU sends. SendEventsCR waits while it is set.
    /// </summary>
    private bool m_bDAUEventIsSending = false;

    private string m_sCommonUrlPrefix = null;

    /// <summary>
    /// Does nothing before Init or after a failed id fetch resets Initialized. user_id is omitted
    /// while the customer id is null.
    /// </summary>
    public void LevelUp()
    {
        if (Initialized)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("type", "user");
            dict.Add("name", "levelup");
            if (m_sCustomerID != null)
            {
                dict.Add("user_id", m_sCustomerID);
            }
            AddEvent(dict);
        }
    }

    /// <summary>
    /// Same shape as LevelUp, with the name tutorial.
    /// </summary>
    public void Tutorial()
    {
        if (Initialized)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("type", "user");
            dict.Add("name", "tutorial");
            if (m_sCustomerID != null)
            {
                dict.Add("user_id", m_sCustomerID);
            }
            AddEvent(dict);
        }
    }

    /// <summary>
    /// The queue URL is built from ToString on each value, so fValue is written in the invariant
    /// culture's number format and a null sSku or sCurrency throws. A unique id is sent only when
    /// it is non-empty.
    /// </summary>
    public void Purchase(string sSku, int nQuantity, float fValue, string sUniqueID, string sCurrency)
    {
        if (Initialized)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("type", "purchase");
            dict.Add("name", "main");
            dict.Add("sku", sSku);
            dict.Add("qty", nQuantity);
            dict.Add("value", fValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("currency", sCurrency);
            if (m_sCustomerID != null)
            {
                dict.Add("user_id", m_sCustomerID);
            }
            if (!String.IsNullOrEmpty(sUniqueID))
            {
                dict.Add("unique", sUniqueID);
            }
            AddEvent(dict);
        }
    }

    /// <summary>
    /// Whichever instance wakes last becomes the static instance.
    /// </summary>
    private void Awake()
    {
        instance = this;
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<zApplication.BuildTypeEvent>(OnBuildTypeEvent),
            ZEventBank.Listener<ApplicationPauseEvent>(OnApplicationPauseEvent),
            ZEventBank.Listener<ApplicationQuitEvent>(OnApplicationQuitEvent)
        );

        GameConfig.ExecuteAfterLoad(LocalLoad);
    }

    private void OnDestroy()
    {
        m_EventBank.RemoveAll();
        m_EventBank = null;
    }

    /// <summary>
    /// Records that a build type arrived even if it is not live. Init runs here only if LocalLoad
    /// has already enabled the client.
    /// </summary>
    private void OnBuildTypeEvent(zApplication.BuildTypeEvent e)
    {
            m_bHasBuildType = true;

            if(m_bLocalLoaded && IsEnabledForBuildType(e.buildType))
            {
                Init();
            }
    }

    /// <summary>
    /// Pausing writes the queue to LocalSaveData and empties it in memory; resuming reads it back.
    /// </summary>
    private void OnApplicationPauseEvent(ApplicationPauseEvent e)
    {
        if (Initialized)
        {
            if (e.pause)
            {
                SaveEvents();

                // Update ID the first time that we resume after being paused
                m_bShouldObtainAdvertisingID = true;
            }
            else
            {
                LoadEvents();
            }
        }
    }

    private void OnApplicationQuitEvent(ApplicationQuitEvent e)
    {
        if (Initialized)
        {
            SaveEvents();
        }
    }

    /// <summary>
    /// The customer id is read once here, so later changes to Analytics.customerID are not seen. If
    /// EnableNanigansClient is false, m_bLocalLoaded stays false and Init can never run.
    /// </summary>
    private void LocalLoad()
    {
        m_sCustomerID = Analytics.customerID;
        if (Config.getValue<bool>("EnableNanigansClient", true))
        {
            m_bLocalLoaded = true;
            // Reads the application's build type directly, since OnBuildTypeEvent may already have
            // fired.
            if (m_bHasBuildType && IsEnabledForBuildType(zApplication.instance.buildType))
            {
                Init();
            }
        }
    }

    private bool IsEnabledForBuildType(zApplication.BuildType eType)
    {
        return eType == zApplication.BuildType.live;
    }

    /// <summary>
    /// Uses the existing sender if one is running. The minute loop is restarted so exactly one copy
    /// exists even if Init is reached again.
    /// </summary>
    private void Init()
    {
        Initialized = true;
        LoadEvents();

        if (null == m_SendEventsCR)
        {
            m_SendEventsCR = StartCoroutine(SendEventsCR());
        }

        if (null != CheckSendDAUEvent)
        {
            StopCoroutine(CheckSendDAUEvent);
            CheckSendDAUEvent = null;
        }

        CheckSendDAUEvent = StartCoroutine(crCheckSendDAUEvent());
    }

    private string CreateAppLaunchURL()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("type", "install");
        dict.Add("name", "main");

        return CreateURL(dict);
    }

    /// <summary>
    /// Built only when m_sCustomerID is non-null, so CreateURL's ToString never sees a null here.
    /// </summary>
    private string CreateDauURL()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("type", "visit");
        dict.Add("name", "dau");
        dict.Add("user_id", m_sCustomerID);

        return CreateURL(dict);
    }

    /// <summary>
    /// Cached on first use once the Facebook app id is set. Until then it is rebuilt on each call
    /// with the id empty.
    /// </summary>
    private string GetCommonUrlPrefix()
    {
        if (null == m_sCommonUrlPrefix)
        {
            if (null == ZFacebook.AppId)
            {
                return BASE_URL + "?fb_app_id=" + ZFacebook.AppId + "&app_id=" + m_ApplicationID;
            }
            m_sCommonUrlPrefix = BASE_URL + "?fb_app_id=" + ZFacebook.AppId + "&app_id=" + m_ApplicationID;
        }

        return m_sCommonUrlPrefix;
    }

    /// <summary>
    /// With advertising id abc and entries type=user, name=levelup, the result is the prefix
    /// followed by &amp;nan_advert=abc&amp;type=user&amp;name=levelup. Only the values are
    /// URL-escaped, and a null value throws on ToString.
    /// </summary>
    private string CreateURL(Dictionary<string, object> oDict)
    {
        // Notes
        // using "object" and ToString because Analytics is generic in  its calling, where objects can be stings, ints, etc..
        // Note that server-side prefers int values to strings for the "qty" parameter
        StringBuilder builder = new StringBuilder(GetCommonUrlPrefix());

        if (!string.IsNullOrEmpty(m_AdvertisingID))
        {
            builder.Append("&");
            builder.Append(ADVERTISING_ID_KEY);
            builder.Append("=");
            builder.Append(m_AdvertisingID);
        }

        foreach (var p in oDict)
        {
            builder.Append("&");
            builder.Append(p.Key);
            builder.Append("=");
            builder.Append(WWW.EscapeURL(p.Value.ToString()));
        }

        return builder.ToString();
    }

    private void TriggerIDUpdate()
    {
        m_bShouldObtainAdvertisingID = true;
    }

    /// <summary>
    /// The install and DAU URLs go straight to TrySendEvent rather than into m_PendingEvents, so
    /// they ignore the 50-entry cap.
    /// </summary>
    IEnumerator crCheckSendDAUEvent()
    {
        var oWaitPeriod = new WaitForSeconds(60.0f);

        while (true)
        {
            // Call this first to set m_bShouldObtainAdvertisingID
            if (m_bShouldObtainAdvertisingID || string.IsNullOrEmpty(m_AdvertisingID))
            {
                // Yielding a running Coroutine waits for it to finish, so the id it fetches is set
                // before the URLs below are built. When null is returned, this waits only one
                // frame.
                yield return StartSendEventsCR();
            }
            
            if (!LocalSaveData.getBool(APP_LAUNCHED_EVENT_SENT_KEY, false))
            {
                string sAppLaunchedURL = CreateAppLaunchURL();
                m_bDAUEventIsSending = true;
                // TrySendEvent returns only after a success, so the flag below is saved only after
                // the install event went through.
                yield return StartCoroutine(TrySendEvent(sAppLaunchedURL));
                m_bDAUEventIsSending = false;
                LocalSaveData.setBool(APP_LAUNCHED_EVENT_SENT_KEY, true);
                LocalSaveData.save();
            }

            // If the last send was at 09:00, the next DAU goes out on the first minute check after
            // 09:00 the following day. Nothing is sent while the customer id or network time is
            // unknown.
            if (m_sCustomerID != null && NetworkTime.now != null && NetworkTime.now > m_LastDAUEventSent.AddDays(1))
            {
                // Doing this immediately so it doesn't get double-run in case GetNetworkTime takes too long
                DateTime oSentTime = (DateTime)NetworkTime.now;
                string sDauURL = CreateDauURL();
                m_bDAUEventIsSending = true;
                yield return StartCoroutine(TrySendEvent(sDauURL));
                m_bDAUEventIsSending = false;
                // Update our time after the event has finished sending
                if (NetworkTime.now != null)
                {
                    oSentTime = (DateTime)NetworkTime.now;
                }
                // Storing the finish time means a long retry pushes the next DAU window later.
                m_LastDAUEventSent = oSentTime;
                LocalSaveData.setString(LAST_DAU_EVENT_SENT_KEY, NetworkTime.DateTimeToString(m_LastDAUEventSent));
                LocalSaveData.save();
            }
            yield return oWaitPeriod;
        }
    }

    /// <summary>
    /// Starts the sender only when the client is active, no sender is running, URLs are queued, and
    /// an id is held or due to be fetched. In every case it returns the current handle, which may
    /// be null.
    /// </summary>
    private Coroutine StartSendEventsCR()
    {
        // If we need to obtain our advertising Id before sending, do it first
        if (Initialized && null == m_SendEventsCR && m_PendingEvents.Count > 0)
        {
            // Send if we have the ID or we are not obtaining it
            if (m_bShouldObtainAdvertisingID || !string.IsNullOrEmpty(m_AdvertisingID))
            {
                m_SendEventsCR = StartCoroutine(SendEventsCR());
            }
        }
        return m_SendEventsCR;
    }

    /// <summary>
    /// Sends the head of the queue and removes it only after TrySendEvent succeeds, then ends once
    /// the queue is empty. Before each send it waits for a connection, a Facebook app id and any
    /// direct DAU send to finish.
    /// </summary>
    private IEnumerator SendEventsCR()
    {
        yield return null;

        var oNoConnectionWait = new WaitForSeconds(1.0f);

        while (true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return oNoConnectionWait;
            }
            else if (ZFacebook.AppId == null)
            {
                yield return null;
            }
            else if(m_bDAUEventIsSending)
            {
                // Don't want this request sooner after a dau event since one will happen soon after and one will
                //     appear redundant
                yield return oNoConnectionWait;
            }
            else
            {
                // Only obtain ID when we have an event to send
                if (m_bShouldObtainAdvertisingID || string.IsNullOrEmpty(m_AdvertisingID))
                {
                    m_bShouldObtainAdvertisingID = false; // this needs to take place *before* obtaining id, lest we get a race condition and unset this after the cal finishes
                    yield return StartCoroutine(ObtainAdvertisingID());

                    // If obtaining fails, do not retry but stop sending events
                    if (string.IsNullOrEmpty(m_AdvertisingID))
                    {
                        // From here LevelUp, Tutorial, Purchase, StartSendEventsCR and the pause
                        // and quit handlers do nothing. A null id from limited ad tracking or
                        // missing Play Services also ends here. Queued URLs stay in memory.
                        Initialized = false;
                        m_SendEventsCR = null; 
                        yield break; // Stop this coroutine.  
                    }
                    else
                    {
                        CancelInvoke("TriggerIDUpdate"); // not strictly required
                        // After 600 seconds TriggerIDUpdate sets the flag, so the next pass
                        // refetches the id.
                        Invoke("TriggerIDUpdate", ADVERTISING_ID_REFRESH_SECONDS);
                    }
                }

                string sURL = null;

                lock (this)
                {
                    if (m_PendingEvents.Count > 0)
                    {
                        // Only peeks at the head; the URL stays queued during the send, so a pause
                        // in the meantime saves it.
                        sURL = m_PendingEvents[0];
                    }
                    else if (m_PendingEvents.Count == 0)
                    {
                        m_SendEventsCR = null;
                        break;
                    }
                }

                if (null != sURL)
                {
                    yield return StartCoroutine(TrySendEvent(sURL));
                    // strange race: an event can come in and be added, return to this method but as m_PendingEvents[0]
                    // is still the old one

                    lock (this)
                    {
                        if (m_PendingEvents.Count > 0)
                        {
                            // Removes the first entry equal to sURL rather than index 0.
                            m_PendingEvents.Remove(sURL);
                        }

                        if (m_PendingEvents.Count == 0)
                        {
                            m_SendEventsCR = null;
                            break;
                        }
                    }
                }

                yield return null;
            }
        }

        yield break;
    }

    /// <summary>
    /// Never gives up. Waits are 10, 20, then 30 seconds after each later failure, and the
    /// connection is polled every second while offline.
    /// </summary>
    private IEnumerator TrySendEvent(string sURL)
    {
        var oNoConnectionWait = new WaitForSeconds(1.0f);

        int nAttemptCount = 0;
        int nRetryWait = 0; // Try to send as soon as possible

        while (true)
        {
            nAttemptCount++;

            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return oNoConnectionWait;
            }

            WWW oWWW = new WWW(sURL);
            yield return oWWW;
            // Only a null or empty WWW error counts as success; the response body is not read.
            if (string.IsNullOrEmpty(oWWW.error))
            {
                break;
            }
            else
            {
                nRetryWait += 10;
                if (nRetryWait > 30)
                {
                    nRetryWait = 30;
                }

                yield return new WaitForSeconds(nRetryWait);
            }
        }
    }

    /// <summary>
    /// Builds the URL now, not when it is sent. Returns false and drops the event when 50 are
    /// already queued.
    /// </summary>
    private bool AddEvent(Dictionary<string, object> oDict)
    {
        lock (this)
        {
            if (m_PendingEvents.Count < MAX_QUEUED_EVENTS)
            {
                string sURL = CreateURL(oDict);
                m_PendingEvents.Add(sURL);
                StartSendEventsCR();
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    private string GetEventNameKey(int i)
    {
        // D4 pads to four digits, so 7 gives zNanigansWebClientEvent0007.
        return "zNanigansWebClientEvent" + i.ToString("D4");
    }

    /// <summary>
    /// Reads the saved DAU time, then takes keys 0000, 0001 and so on, deleting each and appending
    /// it, until the first missing or empty key. An exception stops the read but keeps what was
    /// loaded, and the sender is started either way.
    /// </summary>
    private void LoadEvents()
    {
        lock (this)
        {
            try
            {
                m_LastDAUEventSent = NetworkTime.ParseDateTime(LocalSaveData.getString(LAST_DAU_EVENT_SENT_KEY, String.Empty), DateTime.MinValue);

                int i = 0;

                while (true)
                {
                    string sKey = GetEventNameKey(i);
                    string sEvent = null;

                    if (LocalSaveData.hasKey(sKey))
                    {
                        sEvent = LocalSaveData.getString(sKey, String.Empty);
                    }

                    if (String.IsNullOrEmpty(sEvent))
                    {
                        break;
                    }

                    LocalSaveData.deleteKey(sKey);

                    // Appends after anything already in memory, so events queued before the load
                    // are sent first.
                    m_PendingEvents.Add(sEvent);
                    i++;
                }
            }
            catch (Exception)
            {
                // Safely bail
            }

            StartSendEventsCR();
        }
    }

    /// <summary>
    /// Writes entries to keys 0000 onward in queue order, so LoadEvents restores the same order.
    /// Saves only if something was written, then empties the in-memory queue.
    /// </summary>
    private void SaveEvents()
    {
        lock (this)
        {
            for (int i = 0; i < m_PendingEvents.Count; i++)
            {
                string sKey = GetEventNameKey(i);
                string sEvent = m_PendingEvents[i];

                LocalSaveData.setString(sKey, sEvent);
            }

            if (m_PendingEvents.Count > 0)
            {
                LocalSaveData.save();
            }

            m_PendingEvents.Clear();
        }
    }

    /// <summary>
    /// Polls each frame for the asynchronous callback. A valid reply ends the fetch, keeping the id
    /// only when Play Services is available and ad tracking is not limited, and null otherwise. An
    /// invalid reply is retried after 30 seconds.
    /// </summary>
    private IEnumerator ObtainAdvertisingID()
    {
        var oNoConnectionWait = new WaitForSeconds(1.0f);

        while (true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return oNoConnectionWait;
            }
            else
            {
                bool bFinished = false;
                ZGooglePlayAdvertisingIdClient.Info oInfo = null;

                ZGooglePlayAdvertisingIdClient.GetAdvertisingId(delegate (ZGooglePlayAdvertisingIdClient.Info info)
                {
                    oInfo = info;
                    bFinished = true;
                });
                while (false == bFinished)
                {
                    yield return null;
                }

                if (oInfo.IsValid)
                {
                    if (oInfo.IsGooglePlayServicesAvailable)
                    {
                        if (oInfo.IsLimitAdTrackingEnabled)
                        {
                            m_AdvertisingID = null;
                        }
                        else
                        {
                            m_AdvertisingID = oInfo.AdvertisingId;
                        }
                    }
                    else
                    {
                        m_AdvertisingID = null;
                    }

                    yield break;
                }
                else
                {
                    yield return new WaitForSeconds(30); // Try again in 30 seconds
                }
            }
        }
    }

    /// <summary>
    /// Conditional removes every call to this method unless ZNANIGANS_WEB_CLIENT_DEBUG_ON is
    /// defined.
    /// </summary>
    [System.Diagnostics.Conditional("ZNANIGANS_WEB_CLIENT_DEBUG_ON")]
    private static void DebugLog(string sLog)
    {
    }
}
