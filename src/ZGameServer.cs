/*
 * Queues friend-related requests to a game server, runs them one at a time over HTTP and reports
 * outcomes to ZSplunk. Static factory methods fill a ZOperation subclass, enqueue it and return it
 * as a handle whose IsDone, Error and Result the caller watches. Process is registered with
 * ZProcessor in Awake; it starts the next queued operation when none is in flight and finishes the
 * active one once its request completes. All queue and request state is static, so every instance
 * shares one queue, and the latest Awake sets the server address.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

public class ZGameServer : MonoBehaviour
{
    // constants
    private const string SPLUNK_NAME = "GameServer";

    // exported vars
    public string m_DevServer;
    public string m_ProdServer;

    // member vars
    private static ZOperation ms_oActiveOperation;
    /// <summary>
    /// Operations wait here in call order. Only one leaves per request, so later ones wait until
    /// the active request finishes.
    /// </summary>
    private static Queue<ZOperation> ms_oPendingOperations = new Queue<ZOperation>();
    private static string ms_sServer;
    private static Stopwatch ms_oStopwatch = new Stopwatch();
    /// <summary>
    /// Non-null exactly while a request is in flight; Process uses it to choose between starting a
    /// request and finishing one.
    /// </summary>
    private static ZHTTPRequest.ZRequest ms_oHttpRequest;

    // interface
    public static bool SplunkEventReporting { get; set; }

    private void Awake()
    {
        // Selects the base URL that Post prefixes to every endpoint.
        if (zpackages.AppEnv == zpackages.EAppEnvironment.Prod)
        {
            ms_sServer = m_ProdServer;
        }
        else
        {
            ms_sServer = m_DevServer;
        }

        // With no address chosen, Process is never registered, so queued operations stay pending
        // with IsDone false.
        if (ms_sServer != null)
        {
            {
                ZProcessor.Register(Process);
            }
        }
    }

    /// <summary>
    /// The lists are kept by reference and serialized only when the operation starts, so changes
    /// the caller makes before then are sent.
    /// </summary>
    public static ZOperation GetFriendsHighScores(ArrayList oFriendPids, int nMaxHighScores, ArrayList oUserHighScores, string sChapterSet=null)
    {
        ZGetFriendsHighScores oOperation = new ZGetFriendsHighScores();
        oOperation.Targets = oFriendPids;
        oOperation.MaxHighScores = nMaxHighScores;
        oOperation.UserHighScores = oUserHighScores;
        oOperation.LevelCount = 5000;
        // A null or empty chapter set leaves chapter_set_key_suffix out of the request body.
        oOperation.ChapterSet = sChapterSet;
        
        ms_oPendingOperations.Enqueue(oOperation);
        
        return oOperation;
    }

    public static ZOperation GetFriendsLevelProgress(ArrayList oFriendPids, string sStuckDate, int nStuckLimit, string sChapterSet=null)
    {
        ZGetFriendsLevelProgress oOperation = new ZGetFriendsLevelProgress();
        oOperation.Targets = oFriendPids;
        oOperation.StuckDate = sStuckDate;
        oOperation.StuckLimit = nStuckLimit;
        oOperation.ChapterSet = sChapterSet;
        
        ms_oPendingOperations.Enqueue(oOperation);
        
        return oOperation;
    }
    
    public static ZOperation GetFriendsEventProgress(ArrayList oFriendPids, string sEventId)
    {
        ZGetFriendsEventProgress oOperation = new ZGetFriendsEventProgress();
        oOperation.Targets = oFriendPids;
        oOperation.EventId = sEventId;
        
        ms_oPendingOperations.Enqueue(oOperation);
        
        return oOperation;
    }

    public static ZOperation GetRandomFriendsWithHeads(ArrayList oFriendPids, int nLimit)
    {
        ZGetRandomFriendsWithHeads oOperation = new ZGetRandomFriendsWithHeads();
        oOperation.Targets = oFriendPids;
        oOperation.Limit = nLimit;
        
        ms_oPendingOperations.Enqueue(oOperation);
        
        return oOperation;
    }

    public static ZOperation GetFriendsLastCompletedLevel(ArrayList oFriendPids, int nLevel, int nLimit, string sChapterSet=null)
    {
        ZGetFriendsLastCompletedLevel oOperation = new ZGetFriendsLastCompletedLevel();
        oOperation.Targets = oFriendPids;
        oOperation.Level = nLevel;
        oOperation.Limit = nLimit;
        oOperation.ChapterSet = sChapterSet;
        
        ms_oPendingOperations.Enqueue(oOperation);
        
        return oOperation;
    }

    /// <summary>
    /// The request carries the pid, plus the Facebook user id if an access token exists when it is
    /// sent.
    /// </summary>
    public static ZOperation TrackUser()
    {
        ZTrackUser oOperation = new ZTrackUser();
        ms_oPendingOperations.Enqueue(oOperation);
        
        return oOperation;
    }

    /// <summary>
    /// Each call either starts one queued operation or, once the in-flight request reports IsDone,
    /// moves its outcome onto the active operation and clears the in-flight state. So at most one
    /// request runs at a time, and finishing one request and starting the next take two separate
    /// calls.
    /// </summary>
    private static void Process()
    {
        if (ms_oHttpRequest == null)
        {
            BatchPendingOperations();
        }
        else if (ms_oHttpRequest.IsDone)
        {
            ms_oStopwatch.Stop();
            
            Hashtable oData = new Hashtable();
            // The time includes building and sending the request, since the stopwatch starts
            // before Start is called.
            oData.Add("time", (int)ms_oStopwatch.ElapsedMilliseconds);
            oData.Add("status_code", ms_oHttpRequest.StatusCode.ToString());
            
            ZOperation oOp = ms_oActiveOperation;
            oOp.IsDone = true;
            
            if (ms_oHttpRequest.Error == null)
            {
                // A transport success with no body is still recorded as a failure.
                if (string.IsNullOrEmpty(ms_oHttpRequest.Result))
                {
                    oOp.Error = "empty response!";
                }
                else
                {			
                    // Numbers decode as doubles, so integer values in Result arrive as double.
                    oOp.Result = ZMiniJSON.Decode(ms_oHttpRequest.Result, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);
                
                    // Success events go out only when SplunkEventReporting is on; the errors below
                    // are reported regardless.
                    if (SplunkEventReporting)
                    {
                        oData.Add("function", oOp.Name);
                        oData.Add("size", ms_oHttpRequest.Result.Length);
                        
                        ZSplunk.Event(SPLUNK_NAME, "success", oData);
                    }
                }
            }
            else
            {
                oOp.Error = ms_oHttpRequest.Error;
            }
            
            // Covers both transport errors and the empty-response case set above.
            if (!string.IsNullOrEmpty(oOp.Error))
            {
                oData.Add("class", SPLUNK_NAME);
                
                ZSplunk.Error(oOp.Error, oData);
            }
            
            // Clearing both lets the next call start the following queued operation.
            ms_oHttpRequest = null;
            ms_oActiveOperation = null;
        }
    }

    /// <summary>
    /// Starts only the operation at the head of the queue. When offline, it fails every queued
    /// operation at once with "Offline!". When online but without a usable pid, it does nothing,
    /// and the queue waits for a later call.
    /// </summary>
    private static void BatchPendingOperations()
    {
        if (ms_oPendingOperations.Count > 0)
        {
            if (dravalinUtils.IsOnline)
            {
                string sPid = GetPid();
                // Checked before dequeuing, so a missing pid leaves the operation queued for a
                // later attempt.
                if (sPid != null)
                {
                    ms_oStopwatch.Reset();
                    ms_oStopwatch.Start();
                
                    ZOperation oOperation = ms_oPendingOperations.Dequeue();
                    
                    // Start builds the request body through Post, which calls this operation's
                    // Setup.
                    ZHTTPRequest.ZRequest oReq = oOperation.Start();
                    oReq.Timeout = 20f;
                    oReq.AddHeader("Content-Type", "application/json");
                
                    DRAVALINSession oSession = zdkinit.GetSession();
                    // Without a session, the request goes out with no Authorization header.
                    if (oSession != null)
                    {
                        oReq.AddHeader("Authorization", "token " + oSession.AuthToken);
                    }
                
                    oReq.Send();
                
                    // Stored after Send, so Process treats this request as in flight from its next
                    // call on.
                    ms_oHttpRequest = oReq;
                    ms_oActiveOperation = oOperation;
                }
            }
            else
            {
                // Marks each waiting operation done with an error; operations enqueued later are
                // attempted on a later call.
                foreach (ZOperation oOperation in ms_oPendingOperations)
                {
                    oOperation.IsDone = true;
                    oOperation.Error = "Offline!";
                }
                
                ms_oPendingOperations.Clear();
            }
        }
    }

	/// <summary>
	/// Returns the session's SnId when both an instance and a session exist; otherwise it returns
	/// 24.
	/// </summary>
	private static int GetSnid()
	{
		int nSnid = 24;
		if (zdkinit.instance != null && zdkinit.instance.Session != null)
		{
			nSnid = (int)zdkinit.instance.Session.SnId;
		}

		return nSnid;
	}

	private static string GetPid()
	{
		string sPid = zdkinit.GetPid();
		// Treats an empty value and the literal "not set" as no pid, returning null.
		if (!string.IsNullOrEmpty(sPid) && sPid != "not set")
		{
			return sPid;
		}
		else
		{
			return null;
		}
	}

    /// <summary>
    /// Base for queued requests. A subclass overrides Name for logging, Setup to add its fields,
    /// and Start to call Post with its endpoint. Process fills in IsDone, Error and Result.
    /// </summary>
    public abstract class ZOperation
    {
        // interface
        public bool IsDone { get; set; }
        public string Error { get; set; }
        public object Result { get; set; }
    
        /// <summary>
        /// Null unless overridden; Process adds it as the function field of success events.
        /// </summary>
        public virtual string Name { get { return null; } }
    
        public virtual void Setup(Hashtable oParams)
            { /* interface */ }
    
        /// <summary>
        /// Every subclass here overrides this to return the result of Post.
        /// </summary>
        public virtual ZHTTPRequest.ZRequest Start()
            { /* interface */ return null; }
    
        /// <summary>
        /// Builds a POST to the server address plus sEndpoint. Its body is UTF-8 JSON holding the
        /// pid and the fields Setup adds. Hashtable.Add throws on a repeated key, so Setup must not
        /// add "pid" again.
        /// </summary>
        protected ZHTTPRequest.ZRequest Post(string sEndpoint)
        {
            ZHTTPRequest.ZRequest oReq = new ZHTTPRequest.ZRequest();
            oReq.Method = "POST";
            // No separator is inserted, which is why every endpoint passed in starts with a slash.
            oReq.Url = ZGameServer.ms_sServer + sEndpoint;
        
            Hashtable oParams = new Hashtable();
        
            // Looked up again at build time; BatchPendingOperations has just confirmed it is
            // non-null.
            oParams.Add("pid", ZGameServer.GetPid());
            Setup(oParams);
        
            string sEncodedParams = ZMiniJSON.Encode(oParams, false);
            byte [] aEncodedParams = Encoding.UTF8.GetBytes(sEncodedParams);
        
            oReq.SetData(aEncodedParams);
        
            return oReq;
        }
    }

    private class ZGetFriendsHighScores : ZOperation
    {
        // interface
        public ArrayList Targets { get; set; }
        public int MaxHighScores { get; set; }
        public ArrayList UserHighScores { get; set; }
        public int LevelCount { get; set; }
        public string ChapterSet { get; set; }
        
        public override string Name { get { return "FriendsHighScores"; } }
        
        public override void Setup(Hashtable oParams)
        {
            oParams.Add("friend_pids", Targets);
            oParams.Add("max_high_scores", MaxHighScores);
            oParams.Add("user_high_scores", UserHighScores);
            oParams.Add("level_count", LevelCount);
            
            // Optional field, as in the other chapter-aware operations: it is omitted when no
            // chapter set was given.
            if (!string.IsNullOrEmpty(ChapterSet))
            {
                oParams.Add("chapter_set_key_suffix", ChapterSet);
            }
        }
        
        public override ZHTTPRequest.ZRequest Start()
        {
            ZHTTPRequest.ZRequest oRequest = Post("/FriendsHighScores");
            return oRequest;
        }
    }

    private class ZGetFriendsLevelProgress : ZOperation
    {
        // interface
        public ArrayList Targets { get; set; }
        public string StuckDate { get; set; }
        public int StuckLimit { get; set; }
        public string ChapterSet { get; set; }
        
        public override string Name { get { return "FriendsLevelProgress"; } }
        
        public override void Setup(Hashtable oParams)
        {
            oParams.Add("friend_pids", Targets);
            oParams.Add("stuck_date", StuckDate);
            oParams.Add("stuck_limit", StuckLimit);
            
            if (!string.IsNullOrEmpty(ChapterSet))
            {
                oParams.Add("chapter_set_key_suffix", ChapterSet);
            }
        }
        
        public override ZHTTPRequest.ZRequest Start()
        {
            ZHTTPRequest.ZRequest oRequest = Post("/FriendsLevelProgress");
            return oRequest;
        }
    }

    private class ZGetFriendsEventProgress : ZOperation
    {
        // interface
        public ArrayList Targets { get; set; }
        public string EventId { get; set; }
        
        public override string Name { get { return "FriendsEventProgress"; } }
        
        public override void Setup(Hashtable oParams)
        {
            oParams.Add("friend_pids", Targets);
            oParams.Add("event_id", EventId);
        }
        
        public override ZHTTPRequest.ZRequest Start()
        {
            ZHTTPRequest.ZRequest oRequest = Post("/FriendsEventProgress");
            return oRequest;
        }
    }

    private class ZGetRandomFriendsWithHeads : ZOperation
    {
        // interface
        public ArrayList Targets { get; set; }
        public int Limit { get; set; }
        
        public override string Name { get { return "RandomFriendsWithHeads"; } }
        
        public override void Setup(Hashtable oParams)
        {
            oParams.Add("friend_pids", Targets);
            oParams.Add("limit", Limit);
        }
        
        public override ZHTTPRequest.ZRequest Start()
        {
            ZHTTPRequest.ZRequest oRequest = Post("/RandomFriendsWithHeads");
            return oRequest;
        }
    }

    private class ZGetFriendsLastCompletedLevel : ZOperation
    {
        // interface
        public ArrayList Targets { get; set; }
        public int Level { get; set; }
        public int Limit { get; set; }
        public string ChapterSet { get; set; }
        
        public override string Name { get { return "FriendsLastCompletedLevel"; } }
        
        public override void Setup(Hashtable oParams)
        {
            oParams.Add("friend_pids", Targets);
            oParams.Add("level", Level);
            oParams.Add("limit", Limit);
            
            if (!string.IsNullOrEmpty(ChapterSet))
            {
                oParams.Add("chapter_set_key_suffix", ChapterSet);
            }
        }
        
        public override ZHTTPRequest.ZRequest Start()
        {
            ZHTTPRequest.ZRequest oRequest = Post("/FriendsLastCompletedLevel");
            return oRequest;
        }
    }

    private class ZTrackUser : ZOperation
    {
        // interface
        public override string Name { get { return "TrackUser"; } }
        
        public override void Setup(Hashtable oParams)
        {
            // Without a current Facebook token, the body carries only the pid.
            if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
            {
                oParams.Add("fbid", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
            }
        }
        
        public override ZHTTPRequest.ZRequest Start()
        {
            ZHTTPRequest.ZRequest oRequest = Post("/TrackUser");
            return oRequest;
        }
    }
}
