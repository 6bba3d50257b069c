// Stands in for Facebook itself: the login dialog the SDK opens and the Graph API the game reads
// (the player, the player's friends, app requests sent between them). It keeps its users,
// friendships, tokens, requests and photo posts in memory and in a file under Application.persistentDataPath,
// so a later run finds them again. Asked to log in, it logs in this device's user, made on first
// use; a new device user is made friends with the users the FacebookFriends resource names (a
// JSON list of names, or of objects with a name: people who play the game too; the friends-server
// stand-in holds the high scores an object gives, by chapter set; the app requests an object lists,
// each a message and its data, are sent from that friend to the new user).
// Nothing leaves the process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace FacebookBackend
{
	public class FacebookServer
	{
		static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(60);
		const long FirstUserId = 1000000001;

		static FacebookServer ms_Instance;

		readonly string m_Folder;
		readonly string m_StatePath;

		long m_NextUserId = FirstUserId;
		long m_NextRequestId = 1;
		string m_DeviceUserId;
		string m_DeviceToken;
		Hashtable m_Users = new Hashtable();
		Hashtable m_Friends = new Hashtable();
		Hashtable m_Tokens = new Hashtable();
		ArrayList m_Requests = new ArrayList();
		ArrayList m_Posts = new ArrayList();

		// The server of this device's data folder (a new folder, as a test makes, gets its own).
		public static FacebookServer instance
		{
			get
			{
				string sFolder = Path.Combine(Application.persistentDataPath, "Facebook");
				if (ms_Instance == null || ms_Instance.m_Folder != sFolder)
				{
					ms_Instance = new FacebookServer(sFolder);
				}
				return ms_Instance;
			}
		}

		public FacebookServer(string sFolder)
		{
			m_Folder = sFolder;
			m_StatePath = Path.Combine(sFolder, "state.json");
			Load();
		}

		// This device's Facebook user, made (with the friends the resource lists) on first use.
		public string deviceUserId
		{
			get
			{
				if (string.IsNullOrEmpty(m_DeviceUserId))
				{
					m_DeviceUserId = AddUser("Player", "Player");
					TextAsset oFriends = Resources.Load<TextAsset>("FacebookFriends");
					ArrayList oNames = oFriends != null ? ZMiniJSON.Decode(oFriends.text, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList : null;
					if (oNames != null)
					{
						foreach (object oName in oNames)
						{
							string sName = oName is Hashtable ? ((Hashtable)oName)["name"] as string : oName as string;
							if (!string.IsNullOrEmpty(sName))
							{
								string sFriend = AddUser(sName, sName.Split(' ')[0]);
								MakeFriends(m_DeviceUserId, sFriend);
								SendFriendsRequests(sFriend, oName as Hashtable);
							}
						}
					}
					Save();
				}
				return m_DeviceUserId;
			}
		}

		// The requests a friend's entry of the resource lists, sent from the friend to the device's user.
		void SendFriendsRequests(string sFriend, Hashtable oEntry)
		{
			ArrayList oRequests = oEntry != null ? oEntry["requests"] as ArrayList : null;
			foreach (Hashtable oRequest in oRequests ?? new ArrayList())
			{
				AddRequest(sFriend, m_DeviceUserId, (m_NextRequestId++).ToString(), null, oRequest["message"] as string, ZMiniJSON.Encode(oRequest["data"]), null, null);
			}
		}

		// Another person picks up this device: later logins log that user in.
		public void SwitchDeviceUser(string sUserId)
		{
			if (!m_Users.ContainsKey(sUserId))
			{
				throw new ArgumentException("No Facebook user " + sUserId);
			}
			LogOut();
			m_DeviceUserId = sUserId;
			Save();
		}

		public string AddUser(string sName, string sFirstName)
		{
			string sId = (m_NextUserId++).ToString();
			Hashtable oUser = new Hashtable();
			oUser["id"] = sId;
			oUser["name"] = sName;
			oUser["first_name"] = sFirstName;
			m_Users[sId] = oUser;
			m_Friends[sId] = new ArrayList();
			Save();
			return sId;
		}

		public void MakeFriends(string sUserA, string sUserB)
		{
			ArrayList oA = FriendIds(sUserA);
			ArrayList oB = FriendIds(sUserB);
			if (sUserA == sUserB || oA == null || oB == null || oA.Contains(sUserB))
			{
				return;
			}
			oA.Add(sUserB);
			oB.Add(sUserA);
			Save();
		}

		// The login dialog: the device's user logs in and the app gets a token for it.
		public string LogIn(string sAppId, IEnumerable<string> oPermissions, out DateTime oExpires)
		{
			string sUserId = deviceUserId;
			string sToken = NewToken();
			oExpires = DateTime.UtcNow + TokenLifetime;
			Hashtable oToken = new Hashtable();
			oToken["user"] = sUserId;
			oToken["app"] = sAppId;
			oToken["expires"] = oExpires.ToString("o");
			oToken["permissions"] = oPermissions != null ? new ArrayList(new List<string>(oPermissions)) : new ArrayList();
			m_Tokens[sToken] = oToken;
			m_DeviceToken = sToken;
			Save();
			return sToken;
		}

		public void LogOut()
		{
			if (m_DeviceToken != null)
			{
				m_Tokens.Remove(m_DeviceToken);
				m_DeviceToken = null;
				Save();
			}
		}

		// The login the SDK keeps on the device between runs, if it is still valid.
		public bool TryGetDeviceLogin(out string sToken, out string sUserId, out DateTime oExpires)
		{
			sToken = m_DeviceToken;
			sUserId = sToken != null ? UserOfToken(sToken) : null;
			oExpires = sUserId != null ? DateTime.Parse((string)((Hashtable)m_Tokens[sToken])["expires"], null, System.Globalization.DateTimeStyles.RoundtripKind) : DateTime.MinValue;
			return sUserId != null;
		}

		// The user a token belongs to, or null for an unknown or expired token.
		public string UserOfToken(string sToken)
		{
			Hashtable oToken = sToken != null ? m_Tokens[sToken] as Hashtable : null;
			if (oToken == null)
			{
				return null;
			}
			DateTime oExpires = DateTime.Parse((string)oToken["expires"], null, System.Globalization.DateTimeStyles.RoundtripKind);
			return oExpires > DateTime.UtcNow ? (string)oToken["user"] : null;
		}

		// Graph: a user's public fields.
		public Hashtable GetUser(string sToken, string sUserId)
		{
			if (UserOfToken(sToken) == null)
			{
				return null;
			}
			Hashtable oUser = m_Users[sUserId] as Hashtable;
			return oUser != null ? new Hashtable(oUser) : null;
		}

		// Graph: /me/friends, the token's user's friends.
		public ArrayList GetFriends(string sToken)
		{
			string sUserId = UserOfToken(sToken);
			if (sUserId == null)
			{
				return null;
			}
			ArrayList oFriends = new ArrayList();
			foreach (string sFriend in FriendIds(sUserId))
			{
				oFriends.Add(new Hashtable((Hashtable)m_Users[sFriend]));
			}
			return oFriends;
		}

		// Graph: sends an app request from the token's user to each of the users given; only
		// friends can be sent one. Gives the request id and the users it reached, or null.
		public string SendRequest(string sToken, IEnumerable<string> oTo, string sTitle, string sMessage, string sData, string sObjectId, string sActionType, List<string> oReached)
		{
			string sUserId = UserOfToken(sToken);
			if (sUserId == null)
			{
				return null;
			}
			ArrayList oFriends = FriendIds(sUserId);
			string sRequestId = (m_NextRequestId++).ToString();
			foreach (string sTo in oTo)
			{
				if (!oFriends.Contains(sTo))
				{
					continue;
				}
				AddRequest(sUserId, sTo, sRequestId, sTitle, sMessage, sData, sObjectId, sActionType);
				oReached.Add(sTo);
			}
			Save();
			return oReached.Count > 0 ? sRequestId : null;
		}

		void AddRequest(string sFromId, string sTo, string sRequestId, string sTitle, string sMessage, string sData, string sObjectId, string sActionType)
		{
			Hashtable oRequest = new Hashtable();
			oRequest["id"] = sRequestId + "_" + sTo;
			oRequest["request"] = sRequestId;
			oRequest["to"] = sTo;
			Hashtable oFrom = new Hashtable();
			oFrom["id"] = sFromId;
			oFrom["name"] = ((Hashtable)m_Users[sFromId])["name"];
			oRequest["from"] = oFrom;
			oRequest["title"] = sTitle;
			oRequest["message"] = sMessage;
			oRequest["data"] = sData;
			oRequest["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss") + "+00:00";
			if (!string.IsNullOrEmpty(sObjectId))
			{
				Hashtable oObject = new Hashtable();
				oObject["id"] = sObjectId;
				oRequest["object"] = oObject;
			}
			if (!string.IsNullOrEmpty(sActionType))
			{
				oRequest["action_type"] = sActionType;
			}
			m_Requests.Add(oRequest);
		}

		// Graph: /me/apprequests, the requests waiting for the token's user, oldest first.
		public ArrayList GetRequests(string sToken)
		{
			string sUserId = UserOfToken(sToken);
			return sUserId != null ? RequestsTo(sUserId) : null;
		}

		// The requests waiting for a user (a friend's side: what the player sent them), oldest first.
		public ArrayList RequestsTo(string sUserId)
		{
			ArrayList oRequests = new ArrayList();
			foreach (Hashtable oRequest in m_Requests)
			{
				if ((string)oRequest["to"] == sUserId)
				{
					Hashtable oCopy = new Hashtable(oRequest);
					oCopy.Remove("to");
					oCopy.Remove("request");
					oRequests.Add(oCopy);
				}
			}
			return oRequests;
		}

		// Graph: deletes one of the token's user's requests.
		public bool DeleteRequest(string sToken, string sRequestId)
		{
			string sUserId = UserOfToken(sToken);
			for (int i = 0; sUserId != null && i < m_Requests.Count; i++)
			{
				Hashtable oRequest = (Hashtable)m_Requests[i];
				if ((string)oRequest["id"] == sRequestId && (string)oRequest["to"] == sUserId)
				{
					m_Requests.RemoveAt(i);
					Save();
					return true;
				}
			}
			return false;
		}

		// Graph: a photo with its message posted to the token's user's photos (the picture is kept
		// by its size). Gives the post id, or null for a bad token.
		public string PostPhoto(string sToken, string sMessage, int nWidth, int nHeight)
		{
			string sUserId = UserOfToken(sToken);
			if (sUserId == null)
			{
				return null;
			}
			Hashtable oPost = new Hashtable();
			oPost["id"] = sUserId + "_" + (m_Posts.Count + 1);
			oPost["from"] = sUserId;
			oPost["message"] = sMessage;
			oPost["width"] = nWidth;
			oPost["height"] = nHeight;
			oPost["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss") + "+00:00";
			m_Posts.Add(oPost);
			Save();
			return (string)oPost["id"];
		}

		// The ids of a user's friends (none for an unknown user).
		public List<string> FriendsOf(string sUserId)
		{
			ArrayList oIds = FriendIds(sUserId);
			return oIds != null ? new List<string>((string[])oIds.ToArray(typeof(string))) : new List<string>();
		}

		public string NameOf(string sUserId)
		{
			Hashtable oUser = m_Users[sUserId] as Hashtable;
			return oUser != null ? oUser["name"] as string : null;
		}

		ArrayList FriendIds(string sUserId)
		{
			return sUserId != null ? m_Friends[sUserId] as ArrayList : null;
		}

		static string NewToken()
		{
			byte[] aBytes = new byte[24];
			System.Security.Cryptography.RandomNumberGenerator.Fill(aBytes);
			return "EAA" + Convert.ToBase64String(aBytes).Replace('+', 'x').Replace('/', 'y').TrimEnd('=');
		}

		void Load()
		{
			if (!File.Exists(m_StatePath))
			{
				return;
			}
			Hashtable oState = ZMiniJSON.Decode(File.ReadAllText(m_StatePath, Encoding.UTF8), ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as Hashtable;
			if (oState == null)
			{
				return;
			}
			m_NextUserId = Convert.ToInt64(oState["nextUser"]);
			m_NextRequestId = Convert.ToInt64(oState["nextRequest"]);
			m_DeviceUserId = oState["deviceUser"] as string;
			m_DeviceToken = oState["deviceToken"] as string;
			m_Users = (Hashtable)oState["users"];
			m_Friends = (Hashtable)oState["friends"];
			m_Tokens = (Hashtable)oState["tokens"];
			m_Requests = (ArrayList)oState["requests"];
			m_Posts = oState["posts"] as ArrayList ?? new ArrayList();
		}

		void Save()
		{
			Hashtable oState = new Hashtable();
			oState["nextUser"] = m_NextUserId;
			oState["nextRequest"] = m_NextRequestId;
			oState["deviceUser"] = m_DeviceUserId;
			oState["deviceToken"] = m_DeviceToken;
			oState["users"] = m_Users;
			oState["friends"] = m_Friends;
			oState["tokens"] = m_Tokens;
			oState["requests"] = m_Requests;
			oState["posts"] = m_Posts;
			Directory.CreateDirectory(m_Folder);
			File.WriteAllText(m_StatePath, ZMiniJSON.Encode(oState), Encoding.UTF8);
		}
	}
}
