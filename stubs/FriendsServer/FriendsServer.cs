// Stands in for the game's friends server, the one ZGameServer posts to (ZGameServer's URL setting
// names this stand-in's address, Url, which no network resolves). It answers through the engine's
// WWW hook: a request needs the player's back-end token (checked with the company back-end
// stand-in) and a pid; it answers friends' high scores, level progress, event progress, random
// friends with heads, friends past a level, and records TrackUser calls, all from the state it
// keeps: the high scores each player posts with FriendsHighScores, the Facebook id each player
// tracks, and the event progress recorded for each player; the device's Facebook friends that the
// FacebookFriends resource gives scores to are players too. State lives in memory and in a file
// under the back end's folder. Nothing leaves the process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using WellezoBackend;

namespace FriendsServerBackend
{
	public class FriendsServer
	{
		public const string Url = "http://friends-server.invalid";

		static FriendsServer ms_Installed;
		static Func<WWW, bool> ms_PreviousHandler;

		readonly BackendServer m_Backend;
		readonly string m_StatePath;
		readonly System.Random m_Random = new System.Random();
		bool m_bSeeded;
		Hashtable m_Players = new Hashtable();

		public FriendsServer(BackendServer oBackend, string sFolder)
		{
			m_Backend = oBackend;
			Directory.CreateDirectory(sFolder);
			m_StatePath = Path.Combine(sFolder, "friends.json");
			if (File.Exists(m_StatePath))
			{
				m_Players = ZMiniJSON.Decode(File.ReadAllText(m_StatePath, Encoding.UTF8), ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as Hashtable ?? new Hashtable();
			}
		}

		// Answers the requests to Url from now on; other requests go to the handler set before.
		public static void Install(FriendsServer oServer)
		{
			if (ms_Installed == null)
			{
				ms_PreviousHandler = WWW.handler;
				WWW.handler = HandleWWW;
			}
			ms_Installed = oServer;
		}

		static bool HandleWWW(WWW oRequest)
		{
			if (ms_Installed != null && oRequest.url != null && oRequest.url.StartsWith(Url + "/"))
			{
				string sToken;
				oRequest.requestHeaders.TryGetValue("Authorization", out sToken);
				string sBody = oRequest.postData != null ? Encoding.UTF8.GetString(oRequest.postData) : null;
				string sError;
				string sAnswer = ms_Installed.Handle(oRequest.url.Substring(Url.Length), sBody, sToken, out sError);
				oRequest.Respond(sAnswer != null ? Encoding.UTF8.GetBytes(sAnswer) : null, sError);
				return true;
			}
			return ms_PreviousHandler != null && ms_PreviousHandler(oRequest);
		}

		// The event progress of a player as the back end holds it: the level reached in an event.
		public void RecordEventProgress(string sPid, string sEventId, int nLevel)
		{
			Hashtable oEvents = (Hashtable)Player(sPid)["events"];
			oEvents[sEventId] = nLevel;
			Save();
		}

		// One request: the endpoint, the JSON body and the Authorization header; gives the answer
		// text, or null with an HTTP error as WWW reports one.
		public string Handle(string sEndpoint, string sBody, string sAuthorization, out string sError)
		{
			sError = null;
			string sToken = sAuthorization != null && sAuthorization.StartsWith("token ") ? sAuthorization.Substring(6) : null;
			if (sToken == null || m_Backend.Handle("GET", "identities/get", null, sToken).m_Status != 200)
			{
				sError = "401 Unauthorized";
				return null;
			}
			Hashtable oParams = sBody != null ? ZMiniJSON.Decode(sBody, ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as Hashtable : null;
			string sPid = oParams != null ? oParams["pid"] as string : null;
			if (string.IsNullOrEmpty(sPid))
			{
				sError = "400 Bad Request";
				return null;
			}
			SeedFacebookFriends();
			ArrayList oFriends = oParams["friend_pids"] as ArrayList ?? new ArrayList();
			string sSet = oParams["chapter_set_key_suffix"] as string ?? string.Empty;
			Hashtable oAnswer;
			switch (sEndpoint)
			{
				case "/FriendsHighScores":
					oAnswer = HighScores(sPid, oFriends, sSet, oParams);
					break;
				case "/FriendsLevelProgress":
					oAnswer = LevelProgress(oFriends, sSet, oParams);
					break;
				case "/FriendsEventProgress":
					oAnswer = EventProgress(oFriends, oParams["event_id"] as string);
					break;
				case "/RandomFriendsWithHeads":
					oAnswer = RandomFriends(oFriends, ToInt(oParams["limit"]));
					break;
				case "/FriendsLastCompletedLevel":
					oAnswer = PastLevel(oFriends, sSet, ToInt(oParams["level"]), ToInt(oParams["limit"]));
					break;
				case "/TrackUser":
					Hashtable oPlayer = Player(sPid);
					if (oParams["fbid"] is string)
					{
						oPlayer["fbid"] = oParams["fbid"];
					}
					oPlayer["seen"] = DateTime.UtcNow.ToString("o");
					oAnswer = new Hashtable();
					oAnswer["ok"] = true;
					break;
				default:
					sError = "404 Not Found";
					return null;
			}
			Save();
			return ZMiniJSON.Encode(oAnswer);
		}

		// The device's Facebook friends who play too (the FacebookFriends resource gives their high
		// scores) are players here once: each under the zid the back end maps its Facebook id to,
		// which is its pid, with its Facebook id tracked.
		void SeedFacebookFriends()
		{
			if (m_bSeeded)
			{
				return;
			}
			m_bSeeded = true;
			TextAsset oResource = Resources.Load<TextAsset>("FacebookFriends");
			ArrayList oEntries = oResource != null ? ZMiniJSON.Decode(oResource.text, ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as ArrayList : null;
			FacebookBackend.FacebookServer oFacebook = FacebookBackend.FacebookServer.instance;
			foreach (string sFriend in oFacebook.FriendsOf(oFacebook.deviceUserId))
			{
				Hashtable oEntry = oEntries != null ? oEntries.ToArray().FirstOrDefault(e => e is Hashtable && (string)((Hashtable)e)["name"] == oFacebook.NameOf(sFriend)) as Hashtable : null;
				BackendResponse oMapped = m_Backend.Handle("POST", "zids/map", "{\"fromNetwork\":1,\"uids\":[\"" + sFriend + "\"]}", null);
				Hashtable oZids = oMapped.m_Status == 200 ? ZMiniJSON.Decode(oMapped.m_Text, ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as Hashtable : null;
				string sPid = oZids != null && oZids[sFriend] is Hashtable ? ((Hashtable)oZids[sFriend])["18"] as string : null;
				if (oEntry == null || !(oEntry["scores"] is Hashtable) || sPid == null || Player(sPid).ContainsKey("fbid"))
				{
					continue;
				}
				Player(sPid)["fbid"] = sFriend;
				Player(sPid)["scores"] = oEntry["scores"];
			}
		}

		// Stores the player's scores (one a level, 0 for a level not won), then gives, for each
		// level a friend has a score on, the best friends' scores, highest first.
		Hashtable HighScores(string sPid, ArrayList oFriends, string sSet, Hashtable oParams)
		{
			ArrayList oPosted = oParams["user_high_scores"] as ArrayList;
			if (oPosted != null)
			{
				int nLevelCount = oParams.ContainsKey("level_count") ? ToInt(oParams["level_count"]) : oPosted.Count;
				Hashtable oSets = (Hashtable)Player(sPid)["scores"];
				ArrayList oOld = oSets[sSet] as ArrayList ?? new ArrayList();
				ArrayList oScores = new ArrayList();
				for (int i = 0; i < Math.Min(Math.Max(oPosted.Count, oOld.Count), nLevelCount); i++)
				{
					int nNew = i < oPosted.Count ? ToInt(oPosted[i]) : 0;
					int nOld = i < oOld.Count ? ToInt(oOld[i]) : 0;
					oScores.Add(Math.Max(nNew, nOld));
				}
				oSets[sSet] = oScores;
				if (!Player(sPid).ContainsKey("changed") || !SameScores(oOld, oScores))
				{
					Player(sPid)["changed"] = DateTime.UtcNow.ToString("o");
				}
			}

			int nMax = Math.Max(1, ToInt(oParams["max_high_scores"]));
			SortedDictionary<int, List<Hashtable>> oLevels = new SortedDictionary<int, List<Hashtable>>();
			foreach (string sFriend in Known(oFriends))
			{
				ArrayList oScores = ((Hashtable)Player(sFriend)["scores"])[sSet] as ArrayList;
				for (int i = 0; oScores != null && i < oScores.Count; i++)
				{
					int nScore = ToInt(oScores[i]);
					if (nScore <= 0)
					{
						continue;
					}
					if (!oLevels.ContainsKey(i))
					{
						oLevels[i] = new List<Hashtable>();
					}
					Hashtable oEntry = Friend(sFriend);
					oEntry["Score"] = nScore;
					oLevels[i].Add(oEntry);
				}
			}
			ArrayList oLevelList = new ArrayList();
			foreach (KeyValuePair<int, List<Hashtable>> oLevel in oLevels)
			{
				oLevel.Value.Sort((a, b) => ToInt(b["Score"]).CompareTo(ToInt(a["Score"])));
				Hashtable oEntry = new Hashtable();
				oEntry["Level"] = oLevel.Key;
				oEntry["Scores"] = new ArrayList(oLevel.Value.GetRange(0, Math.Min(nMax, oLevel.Value.Count)));
				oLevelList.Add(oEntry);
			}
			Hashtable oAnswer = new Hashtable();
			oAnswer["HighScores"] = oLevelList;
			return oAnswer;
		}

		// Each friend's furthest level won; a friend whose progress has not moved since the stuck
		// date is stuck (at most stuck_limit of them, those stuck longest).
		Hashtable LevelProgress(ArrayList oFriends, string sSet, Hashtable oParams)
		{
			DateTime oStuckDate;
			bool bHasStuckDate = DateTime.TryParse(oParams["stuck_date"] as string, null, System.Globalization.DateTimeStyles.RoundtripKind, out oStuckDate);
			int nStuckLimit = ToInt(oParams["stuck_limit"]);
			List<Hashtable> oList = new List<Hashtable>();
			List<Hashtable> oStuck = new List<Hashtable>();
			foreach (string sFriend in Known(oFriends))
			{
				Hashtable oEntry = Friend(sFriend);
				oEntry["Level"] = LastCompleted(sFriend, sSet);
				oEntry["Stuck"] = false;
				DateTime oChanged;
				if (bHasStuckDate && Player(sFriend).ContainsKey("changed") && DateTime.TryParse((string)Player(sFriend)["changed"], null, System.Globalization.DateTimeStyles.RoundtripKind, out oChanged) && oChanged < oStuckDate)
				{
					oEntry["changed"] = oChanged;
					oStuck.Add(oEntry);
				}
				oList.Add(oEntry);
			}
			oStuck.Sort((a, b) => ((DateTime)a["changed"]).CompareTo((DateTime)b["changed"]));
			for (int i = 0; i < oStuck.Count; i++)
			{
				oStuck[i]["Stuck"] = i < nStuckLimit;
				oStuck[i].Remove("changed");
			}
			Hashtable oAnswer = new Hashtable();
			oAnswer["FriendLevelProgress"] = new ArrayList(oList);
			return oAnswer;
		}

		// One entry a level some friend has reached in the event, naming the first of them, and
		// whether more than one is there.
		Hashtable EventProgress(ArrayList oFriends, string sEventId)
		{
			SortedDictionary<int, Hashtable> oLevels = new SortedDictionary<int, Hashtable>();
			foreach (string sFriend in Known(oFriends))
			{
				Hashtable oEvents = (Hashtable)Player(sFriend)["events"];
				if (sEventId == null || !oEvents.ContainsKey(sEventId))
				{
					continue;
				}
				int nLevel = ToInt(oEvents[sEventId]);
				Hashtable oEntry;
				if (oLevels.TryGetValue(nLevel, out oEntry))
				{
					oEntry["Multiple"] = true;
					continue;
				}
				oEntry = new Hashtable();
				oEntry["Level"] = nLevel;
				oEntry["FacebookId"] = Player(sFriend)["fbid"] as string ?? string.Empty;
				oEntry["Multiple"] = false;
				oLevels[nLevel] = oEntry;
			}
			Hashtable oAnswer = new Hashtable();
			oAnswer["FriendLevelProgress"] = new ArrayList(new List<Hashtable>(oLevels.Values));
			return oAnswer;
		}

		// Friends whose Facebook id (and so their Facebook picture, the head) the server knows.
		Hashtable RandomFriends(ArrayList oFriends, int nLimit)
		{
			List<Hashtable> oWithHeads = new List<Hashtable>();
			foreach (string sFriend in Known(oFriends))
			{
				if (Player(sFriend)["fbid"] is string)
				{
					oWithHeads.Add(Friend(sFriend));
				}
			}
			for (int i = oWithHeads.Count - 1; i > 0; i--)
			{
				int j = m_Random.Next(i + 1);
				Hashtable oSwap = oWithHeads[i];
				oWithHeads[i] = oWithHeads[j];
				oWithHeads[j] = oSwap;
			}
			Hashtable oAnswer = new Hashtable();
			oAnswer["Friends"] = new ArrayList(oWithHeads.GetRange(0, Math.Min(Math.Max(0, nLimit), oWithHeads.Count)));
			return oAnswer;
		}

		// Friends whose last completed level is the level given or beyond, nearest first.
		Hashtable PastLevel(ArrayList oFriends, string sSet, int nLevel, int nLimit)
		{
			List<Hashtable> oPast = new List<Hashtable>();
			foreach (string sFriend in Known(oFriends))
			{
				int nLast = LastCompleted(sFriend, sSet);
				if (nLast >= nLevel)
				{
					Hashtable oEntry = Friend(sFriend);
					oEntry["Level"] = nLast;
					oPast.Add(oEntry);
				}
			}
			oPast.Sort((a, b) => ToInt(a["Level"]).CompareTo(ToInt(b["Level"])));
			Hashtable oAnswer = new Hashtable();
			oAnswer["Friends"] = new ArrayList(oPast.GetRange(0, Math.Min(Math.Max(0, nLimit), oPast.Count)));
			return oAnswer;
		}

		// The index of the furthest level with a score, -1 for none.
		int LastCompleted(string sPid, string sSet)
		{
			ArrayList oScores = ((Hashtable)Player(sPid)["scores"])[sSet] as ArrayList;
			int nLast = -1;
			for (int i = 0; oScores != null && i < oScores.Count; i++)
			{
				if (ToInt(oScores[i]) > 0)
				{
					nLast = i;
				}
			}
			return nLast;
		}

		IEnumerable<string> Known(ArrayList oPids)
		{
			foreach (object oPid in oPids)
			{
				string sPid = oPid as string;
				if (sPid != null && m_Players.ContainsKey(sPid))
				{
					yield return sPid;
				}
			}
		}

		Hashtable Friend(string sPid)
		{
			Hashtable oEntry = new Hashtable();
			oEntry["Pid"] = sPid;
			oEntry["FacebookId"] = Player(sPid)["fbid"] as string ?? string.Empty;
			return oEntry;
		}

		Hashtable Player(string sPid)
		{
			Hashtable oPlayer = m_Players[sPid] as Hashtable;
			if (oPlayer == null)
			{
				oPlayer = new Hashtable();
				oPlayer["scores"] = new Hashtable();
				oPlayer["events"] = new Hashtable();
				m_Players[sPid] = oPlayer;
			}
			return oPlayer;
		}

		static bool SameScores(ArrayList oA, ArrayList oB)
		{
			if (oA.Count != oB.Count)
			{
				return false;
			}
			for (int i = 0; i < oA.Count; i++)
			{
				if (ToInt(oA[i]) != ToInt(oB[i]))
				{
					return false;
				}
			}
			return true;
		}

		static int ToInt(object oValue)
		{
			return oValue == null ? 0 : Convert.ToInt32(oValue);
		}

		void Save()
		{
			File.WriteAllText(m_StatePath, ZMiniJSON.Encode(m_Players), Encoding.UTF8);
		}
	}
}
