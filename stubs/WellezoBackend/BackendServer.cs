// Stands in for the company's back-end server, the one the SDK's services talk to: device
// accounts and tokens (auth), linked accounts (identities), per-game player ids (playerId), zids
// for social-network users (zids), blob storage with compare-and-swap, and the track and log
// intake. It answers each request from the state it keeps in memory and in a file under
// Application.persistentDataPath, so a later run finds the accounts and blobs again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;

namespace WellezoBackend
{
	public class BackendResponse
	{
		public BackendResponse(int status, string text)
		{
			m_Status = status;
			m_Text = text;
		}

		public readonly int m_Status;
		public readonly string m_Text;
	}

	public class BackendServer
	{
		const long FirstZid = 100000001;
		const int MinPasswordLength = 7;
		const string ZidNamespace = "18";
		static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(1);

		class Account
		{
			public int m_Snid;
			public string m_UserId;
			public string m_PasswordHash;
		}

		class TokenInfo
		{
			public string m_Zid;
			public string m_AppId;
			public long m_Expires;
		}

		class Blob
		{
			public string m_Cas;
			public string m_Value;
			public List<object> m_Entries;
			public long m_Expires;
		}

		readonly object m_Lock = new object();
		readonly string m_StatePath;
		readonly BackendRecorder m_Recorder;

		long m_NextZid = FirstZid;
		long m_NextCas = 1;
		Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
		Dictionary<string, string> m_NetworkZids = new Dictionary<string, string>();
		Dictionary<string, TokenInfo> m_Tokens = new Dictionary<string, TokenInfo>();
		Dictionary<string, string> m_PlayerIds = new Dictionary<string, string>();
		Dictionary<string, List<string>> m_Links = new Dictionary<string, List<string>>();
		Dictionary<string, Blob> m_Blobs = new Dictionary<string, Blob>();

		// Keeps its files in a folder of the persistent data path.
		public BackendServer() : this(Path.Combine(Application.persistentDataPath, "WellezoBackend"))
		{
		}

		public BackendServer(string folder)
		{
			Directory.CreateDirectory(folder);
			m_StatePath = Path.Combine(folder, "state.json");
			m_Recorder = new BackendRecorder(Path.Combine(folder, "track.jsonl"));
			Load();
		}

		public BackendRecorder recorder
		{
			get { return m_Recorder; }
		}

		// One request: the resource path (with any query), the JSON body or null, and the token
		// of the session it is made for, or null.
		public BackendResponse Handle(string method, string resource, string body, string token)
		{
			lock (m_Lock)
			{
				string path = resource.TrimStart('/');
				string query = string.Empty;
				int mark = path.IndexOf('?');
				if (mark >= 0)
				{
					query = path.Substring(mark + 1);
					path = path.Substring(0, mark);
				}

				Dictionary<string, object> json = body != null ? Json.Deserialize(body) as Dictionary<string, object> : null;
				if (body != null && json == null)
				{
					return Error(400, "invalid.request", "Body is not a JSON object");
				}
				if (json == null)
				{
					json = new Dictionary<string, object>();
				}

				try
				{
					BackendResponse response = Route(method.ToUpperInvariant(), path, query, json, FindToken(token));
					if (method.ToUpperInvariant() != "GET")
					{
						Save();
					}
					return response;
				}
				catch (InvalidCastException e)
				{
					return Error(400, "invalid.request", e.Message);
				}
				catch (KeyNotFoundException e)
				{
					return Error(400, "invalid.request", e.Message);
				}
			}
		}

		BackendResponse Route(string method, string path, string query, Dictionary<string, object> json, TokenInfo caller)
		{
			string[] parts = path.Split('/');
			switch (path)
			{
				case "auth/registerDevice":
					return RegisterDevice(json);
				case "auth/issueToken":
					return IssueToken(json);
				case "zids/map":
					return MapZids(json);
			}

			if (parts[0] == "track" && parts.Length == 5 && parts[2] == "app")
			{
				m_Recorder.Record("track", parts[4], parts[3], caller != null ? caller.m_Zid : null, json);
				return Ok(new Dictionary<string, object>());
			}
			if (parts[0] == "log" && parts.Length == 5 && parts[2] == "app")
			{
				foreach (object entry in json.GetListOrThrow<object>("data"))
				{
					Dictionary<string, object> fields = entry as Dictionary<string, object>;
					m_Recorder.Record("log", fields != null ? fields.GetString("level") : null, parts[3], caller != null ? caller.m_Zid : null, fields);
				}
				return Ok(new Dictionary<string, object>());
			}

			if (parts[0] == "identities" || parts[0] == "playerId" || parts[0] == "storage")
			{
				if (caller == null)
				{
					return Error(401, "invalid.token", "Token is not valid");
				}
				switch (path)
				{
					case "identities/associate":
						return Associate(json, caller);
					case "identities/disassociate":
						Unlink(caller.m_Zid, json.GetStringOrThrow("zid"));
						return Ok(new Dictionary<string, object>());
					case "identities/get":
						return GetIdentities(caller);
					case "identities/login":
						return LoginIdentities(json, caller);
					case "playerId/get":
						return GetPlayerIds(json);
					case "playerId/getNetworkIds":
						return GetNetworkIds(json, caller);
					case "playerId/assign":
						return AssignPlayerId(json, caller);
					case "playerId/remove":
						return RemovePlayerId(json, caller);
				}
				if (parts[0] == "storage" && parts.Length >= 6 && parts[1] == "v1" && parts[2] == "app")
				{
					return Storage(method, parts, query == "cas-only=1", json, caller);
				}
			}

			return Error(404, "not.found", "No such resource");
		}

		// auth

		BackendResponse RegisterDevice(Dictionary<string, object> json)
		{
			int snid = json.GetIntOrThrow("snid");
			string password = json.GetStringOrThrow("password");
			if (password.Length < MinPasswordLength)
			{
				return Error(400, "auth.invalidPassword", "The password must be at least " + MinPasswordLength + " characters");
			}

			string userId = NewSecret();
			string zid = NewAccount(snid, userId);
			m_Accounts[zid].m_PasswordHash = Hash(password);

			Dictionary<string, object> reply = new Dictionary<string, object> { { "zid", zid }, { "userId", userId } };
			string appId = json.GetString("appId");
			if (appId != null)
			{
				TokenInfo info = NewToken(zid, appId, reply);
				string pid;
				if (m_PlayerIds.TryGetValue(PlayerKey(appId, zid), out pid))
				{
					reply["playerId"] = pid;
				}
			}
			return Ok(reply);
		}

		BackendResponse IssueToken(Dictionary<string, object> json)
		{
			string zid = json.GetStringOrThrow("zid");
			Account account;
			if (!m_Accounts.TryGetValue(zid, out account) || account.m_PasswordHash == null
				|| account.m_UserId != json.GetStringOrThrow("userId") || account.m_PasswordHash != Hash(json.GetStringOrThrow("password")))
			{
				return Error(401, "auth.invalidPassword", "Invalid userId or password");
			}

			Dictionary<string, object> reply = new Dictionary<string, object>();
			NewToken(zid, json.GetStringOrThrow("appId"), reply);
			return Ok(reply);
		}

		// zids: a network user met for the first time gets a new zid.

		BackendResponse MapZids(Dictionary<string, object> json)
		{
			int snid = json.GetIntOrThrow("fromNetwork");
			List<object> uids = json.GetListOrThrow<object>("uids");
			Dictionary<string, object> reply = new Dictionary<string, object>();
			foreach (object uid in uids)
			{
				string snuid = uid as string;
				if (string.IsNullOrEmpty(snuid))
				{
					return Error(400, "plugin.argumentException", "Invalid input for mapping");
				}

				string zid;
				if (!m_NetworkZids.TryGetValue(NetworkKey(snid, snuid), out zid))
				{
					zid = NewAccount(snid, snuid);
				}
				reply[snuid] = new Dictionary<string, object> { { ZidNamespace, zid } };
			}
			return Ok(reply);
		}

		// identities: links between the caller's account and the accounts of its other logins.

		BackendResponse Associate(Dictionary<string, object> json, TokenInfo caller)
		{
			string zid;
			BackendResponse error = ValidateSessionToken(json.GetDictionaryOrDefault("token"), out zid);
			if (error != null)
			{
				return error;
			}
			Link(caller.m_Zid, zid);
			return Ok(new Dictionary<string, object>());
		}

		// A device session is a token this server issued for the zid and the app. A Facebook
		// session cannot be checked with Facebook from here: its access token must be there and
		// its user must be the one the zid was issued for.
		BackendResponse ValidateSessionToken(Dictionary<string, object> token, out string zid)
		{
			zid = token != null ? token.GetString("userId") : null;
			Account account;
			if (zid == null || !m_Accounts.TryGetValue(zid, out account))
			{
				return Error(400, "invalid.token", "Token is not valid");
			}

			object session;
			token.TryGetValue("session", out session);
			Dictionary<string, object> facebookSession = session as Dictionary<string, object>;
			if (facebookSession != null)
			{
				if (string.IsNullOrEmpty(facebookSession.GetString("access_token")))
				{
					return Error(400, "invalid.token", "Token is not valid");
				}
				string mapped;
				if (!m_NetworkZids.TryGetValue(NetworkKey((int)Snid.Facebook, facebookSession.GetString("user_id") ?? string.Empty), out mapped) || mapped != zid)
				{
					return Error(400, "invalid.token", "Token was not issued for the user");
				}
				return null;
			}

			string tokenString = session as string;
			if (tokenString == null)
			{
				return Error(400, "invalid.token", "Failed To Validate Session; Error: Invalid session format");
			}
			TokenInfo info = FindToken(tokenString);
			if (info == null)
			{
				return Error(400, "invalid.token", "Token is not valid");
			}
			if (info.m_Zid != zid)
			{
				return Error(400, "invalid.token", "Token was not issued for the user");
			}
			if (info.m_AppId != token.GetString("appId"))
			{
				return Error(400, "invalid.token", "Token was not issued for this app");
			}
			return null;
		}

		BackendResponse GetIdentities(TokenInfo caller)
		{
			Dictionary<string, object> linked = new Dictionary<string, object>();
			foreach (string other in LinksOf(caller.m_Zid))
			{
				linked[other] = (long)m_Accounts[other].m_Snid;
			}
			return Ok(new Dictionary<string, object>
			{
				{ "mappings", new Dictionary<string, object> { { caller.m_Zid, linked } } }
			});
		}

		BackendResponse LoginIdentities(Dictionary<string, object> json, TokenInfo caller)
		{
			foreach (object item in json.GetListOrThrow<object>("secondaryTokens"))
			{
				string zid;
				BackendResponse error = ValidateSessionToken(item as Dictionary<string, object>, out zid);
				if (error != null)
				{
					return error;
				}
				Link(caller.m_Zid, zid);
			}

			Dictionary<string, object> pids = new Dictionary<string, object>();
			List<string> zids = new List<string>(LinksOf(caller.m_Zid));
			zids.Insert(0, caller.m_Zid);
			foreach (string zid in zids)
			{
				string pid;
				if (m_PlayerIds.TryGetValue(PlayerKey(caller.m_AppId, zid), out pid))
				{
					pids[zid] = new Dictionary<string, object> { { "snId", (long)m_Accounts[zid].m_Snid }, { "playerId", pid } };
				}
			}
			string callerPid;
			m_PlayerIds.TryGetValue(PlayerKey(caller.m_AppId, caller.m_Zid), out callerPid);
			return Ok(new Dictionary<string, object>
			{
				{ "playerId", callerPid ?? string.Empty },
				{ "playerIds", new Dictionary<string, object> { { caller.m_AppId, pids } } }
			});
		}

		// playerId: each zid has at most one player id in each game.

		BackendResponse GetPlayerIds(Dictionary<string, object> json)
		{
			List<object> appIds = json.GetListOrThrow<object>("appIds");
			List<object> list = new List<object>();
			foreach (object item in json.GetListOrThrow<object>("networkIds"))
			{
				string zid = item as string;
				Dictionary<string, object> byApp = new Dictionary<string, object>();
				foreach (object app in appIds)
				{
					Dictionary<string, object> forApp = new Dictionary<string, object>();
					string pid;
					Account account;
					if (zid != null && m_PlayerIds.TryGetValue(PlayerKey((string)app, zid), out pid) && m_Accounts.TryGetValue(zid, out account))
					{
						forApp[zid] = new Dictionary<string, object> { { "snId", (long)account.m_Snid }, { "playerId", pid } };
					}
					byApp[(string)app] = forApp;
				}
				list.Add(new Dictionary<string, object> { { "networkId", zid }, { "playerIds", byApp } });
			}
			return Ok(new Dictionary<string, object> { { "list", list } });
		}

		BackendResponse GetNetworkIds(Dictionary<string, object> json, TokenInfo caller)
		{
			List<object> list = new List<object>();
			foreach (object item in json.GetListOrThrow<object>("playerId"))
			{
				string pid = item as string;
				List<object> networkIds = new List<object>();
				string prefix = caller.m_AppId + "/";
				foreach (KeyValuePair<string, string> entry in m_PlayerIds)
				{
					if (entry.Value == pid && entry.Key.StartsWith(prefix))
					{
						string zid = entry.Key.Substring(prefix.Length);
						networkIds.Add(new Dictionary<string, object> { { "zid", zid }, { "snId", (long)m_Accounts[zid].m_Snid } });
					}
				}
				list.Add(new Dictionary<string, object> { { "playerId", pid }, { "networkIds", networkIds } });
			}
			return Ok(new Dictionary<string, object> { { "list", list } });
		}

		// A zid may take its own id as player id, keep the one it has, or take the player id of an
		// account it is linked to.
		BackendResponse AssignPlayerId(Dictionary<string, object> json, TokenInfo caller)
		{
			string appId = json.GetStringOrThrow("appId");
			string pid = json.GetStringOrThrow("playerId");
			string zid = caller.m_Zid;

			bool related = pid == zid;
			string current;
			if (m_PlayerIds.TryGetValue(PlayerKey(appId, zid), out current) && current == pid)
			{
				related = true;
			}
			foreach (string other in LinksOf(zid))
			{
				string otherPid;
				if (other == pid || (m_PlayerIds.TryGetValue(PlayerKey(appId, other), out otherPid) && otherPid == pid))
				{
					related = true;
				}
			}
			if (!related)
			{
				return Error(400, "assign.unrelated", "player-id is not related to the network-id.");
			}

			m_PlayerIds[PlayerKey(appId, zid)] = pid;
			return Ok(new Dictionary<string, object>
			{
				{ "list", new Dictionary<string, object> { { "playerId", pid }, { "networkId", new Dictionary<string, object> { { "zid", zid } } } } }
			});
		}

		BackendResponse RemovePlayerId(Dictionary<string, object> json, TokenInfo caller)
		{
			string zid = json.GetStringOrThrow("networkId");
			if (zid != caller.m_Zid && !LinksOf(caller.m_Zid).Contains(zid))
			{
				return Error(403, "unauthorized.user", "The current user is not authorized to remove this player-id");
			}
			m_PlayerIds.Remove(PlayerKey(json.GetStringOrThrow("appId"), zid));
			return Ok(new Dictionary<string, object>());
		}

		// storage: storage/v1/app/{appId}/{blob|appendBlob|privateBlob}/{name}/user/{pid} for one
		// blob, .../{blobs|appendBlobs}/users/get and .../{blob|appendBlob}/{name}/users/get for
		// several. Each blob's outcome is reported under data[name][pid].

		BackendResponse Storage(string method, string[] parts, bool casOnly, Dictionary<string, object> json, TokenInfo caller)
		{
			string appId = parts[3];
			string kind = parts[4];
			Dictionary<string, object> payload = json.GetDictionaryOrDefault("payload");

			if (parts.Length == 8 && parts[6] == "user" && (kind == "blob" || kind == "appendBlob" || kind == "privateBlob"))
			{
				string name = parts[5];
				string pid = parts[7];
				bool owner = pid == PlayerIdOf(appId, caller.m_Zid);
				if (!owner && (method != "GET" || kind == "privateBlob"))
				{
					return Error(403, "unauthorized.user", "The current user is not authorized to use this blob");
				}
				Dictionary<string, object> result = SingleBlob(method, BlobKey(appId, kind, name, pid), kind == "appendBlob", casOnly, payload);
				int status = result.GetString("status_code") == "0.0" ? (result.GetDictionaryOrDefault("error_data").GetString("reason") == NoData ? 404 : 409) : 200;
				return Reply(status, Nest(name, pid, result));
			}

			if (method == "POST" && parts.Length == 7 && parts[5] == "users" && parts[6] == "get" && (kind == "blobs" || kind == "appendBlobs"))
			{
				List<object> ids = payload.GetListOrThrow<object>("ids");
				List<object> names = payload.GetListOrThrow<object>("blob-names");
				string blobKind = kind == "blobs" ? "blob" : "appendBlob";
				Dictionary<string, object> data = new Dictionary<string, object>();
				for (int i = 0; i < ids.Count && i < names.Count; i++)
				{
					AddTo(data, (string)names[i], (string)ids[i], SingleBlob("GET", BlobKey(appId, blobKind, (string)names[i], (string)ids[i]), blobKind == "appendBlob", casOnly, null));
				}
				return Ok(new Dictionary<string, object> { { "data", data } });
			}

			if (method == "POST" && parts.Length == 8 && parts[6] == "users" && parts[7] == "get" && (kind == "blob" || kind == "appendBlob"))
			{
				string name = parts[5];
				Dictionary<string, object> data = new Dictionary<string, object>();
				foreach (object id in payload.GetListOrThrow<object>("ids"))
				{
					AddTo(data, name, (string)id, SingleBlob("GET", BlobKey(appId, kind, name, (string)id), kind == "appendBlob", casOnly, null));
				}
				return Ok(new Dictionary<string, object> { { "data", data } });
			}

			return Error(404, "not.found", "No such resource");
		}

		const string NoData = "No data.";

		// Every write that names a cas first compares it with the blob's and removes the old
		// version, then writes; that compare step reports a mismatch under "deleteWithCas",
		// whichever call asked for it.
		Dictionary<string, object> SingleBlob(string method, string key, bool append, bool casOnly, Dictionary<string, object> payload)
		{
			payload = payload ?? new Dictionary<string, object>();
			Blob blob;
			if (m_Blobs.TryGetValue(key, out blob) && blob.m_Expires != 0 && blob.m_Expires <= TimeUtil.CurrentTimestamp())
			{
				m_Blobs.Remove(key);
				blob = null;
			}

			string cas = payload.GetString("cas");
			long ttl = payload.GetLong("ttl", 0);
			switch (method)
			{
				case "GET":
					if (blob == null)
					{
						return Failed("reason", NoData);
					}
					Dictionary<string, object> data = new Dictionary<string, object> { { "cas", blob.m_Cas } };
					if (!casOnly)
					{
						data["blob"] = append ? Json.Serialize(blob.m_Entries) : blob.m_Value;
					}
					return Succeeded(data);

				case "POST":
					if (blob != null)
					{
						return Failed("reason", "Post save.Cannot create.Data present.");
					}
					blob = Write(key, null, payload.GetString("value"), append, ttl);
					return Succeeded(new Dictionary<string, object> { { "cas", blob.m_Cas } });

				case "PUT":
					if (!string.IsNullOrEmpty(cas))
					{
						if (blob == null)
						{
							return Failed("reason", NoData);
						}
						if (blob.m_Cas != cas)
						{
							return Failed("deleteWithCas", "Incorrect CAS");
						}
					}
					blob = Write(key, blob, payload.GetString("value"), append, ttl);
					Dictionary<string, object> saved = Succeeded(new Dictionary<string, object> { { "cas", blob.m_Cas } });
					if (append)
					{
						saved["appendBlobSize"] = (long)blob.m_Entries.Count;
					}
					return saved;

				case "DELETE":
					if (blob == null)
					{
						return Failed("reason", NoData);
					}
					if (!string.IsNullOrEmpty(cas) && blob.m_Cas != cas)
					{
						return Failed("deleteWithCas", "Incorrect CAS");
					}
					m_Blobs.Remove(key);
					return Succeeded(new Dictionary<string, object>());
			}
			return Failed("reason", "Unsupported method.");
		}

		// A regular blob is replaced; an append blob gets the value as one more entry.
		Blob Write(string key, Blob blob, string value, bool append, long ttl)
		{
			if (blob == null)
			{
				blob = new Blob { m_Entries = new List<object>() };
				m_Blobs[key] = blob;
			}
			if (append)
			{
				blob.m_Entries.Add(value);
			}
			else
			{
				blob.m_Value = value;
			}
			blob.m_Cas = (m_NextCas++).ToString(CultureInfo.InvariantCulture);
			blob.m_Expires = ttl > 0 ? TimeUtil.CurrentTimestamp() + ttl : 0;
			return blob;
		}

		static Dictionary<string, object> Succeeded(Dictionary<string, object> data)
		{
			return new Dictionary<string, object> { { "status_code", "1.0" }, { "data", data } };
		}

		static Dictionary<string, object> Failed(string errorKey, string error)
		{
			return new Dictionary<string, object>
			{
				{ "status_code", "0.0" },
				{ "error_data", new Dictionary<string, object> { { errorKey, error } } }
			};
		}

		static Dictionary<string, object> Nest(string name, string pid, Dictionary<string, object> result)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			AddTo(data, name, pid, result);
			return new Dictionary<string, object> { { "data", data } };
		}

		static void AddTo(Dictionary<string, object> data, string name, string pid, Dictionary<string, object> result)
		{
			object byUser;
			if (!data.TryGetValue(name, out byUser))
			{
				byUser = new Dictionary<string, object>();
				data[name] = byUser;
			}
			((Dictionary<string, object>)byUser)[pid] = result;
		}

		// accounts and tokens

		string NewAccount(int snid, string userId)
		{
			string zid = (m_NextZid++).ToString(CultureInfo.InvariantCulture);
			m_Accounts[zid] = new Account { m_Snid = snid, m_UserId = userId };
			m_NetworkZids[NetworkKey(snid, userId)] = zid;
			return zid;
		}

		TokenInfo NewToken(string zid, string appId, Dictionary<string, object> reply)
		{
			string token = NewSecret();
			TokenInfo info = new TokenInfo
			{
				m_Zid = zid,
				m_AppId = appId,
				m_Expires = TimeUtil.DateTimeToTimestamp(DateTime.UtcNow + TokenLifetime)
			};
			m_Tokens[token] = info;
			reply["token"] = token;
			reply["expires"] = info.m_Expires;
			return info;
		}

		TokenInfo FindToken(string token)
		{
			TokenInfo info;
			if (token == null || !m_Tokens.TryGetValue(token, out info))
			{
				return null;
			}
			if (info.m_Expires <= TimeUtil.CurrentTimestamp())
			{
				m_Tokens.Remove(token);
				return null;
			}
			return info;
		}

		// A zid without a player id in the game is known there by its own id.
		string PlayerIdOf(string appId, string zid)
		{
			string pid;
			return m_PlayerIds.TryGetValue(PlayerKey(appId, zid), out pid) ? pid : zid;
		}

		List<string> LinksOf(string zid)
		{
			List<string> links;
			return m_Links.TryGetValue(zid, out links) ? links : new List<string>();
		}

		void Link(string a, string b)
		{
			if (a == b)
			{
				return;
			}
			AddLink(a, b);
			AddLink(b, a);
		}

		void AddLink(string from, string to)
		{
			List<string> links;
			if (!m_Links.TryGetValue(from, out links))
			{
				links = new List<string>();
				m_Links[from] = links;
			}
			if (!links.Contains(to))
			{
				links.Add(to);
			}
		}

		void Unlink(string a, string b)
		{
			LinksOf(a).Remove(b);
			LinksOf(b).Remove(a);
		}

		static string NetworkKey(int snid, string snuid)
		{
			return snid.ToString(CultureInfo.InvariantCulture) + ":" + snuid;
		}

		static string PlayerKey(string appId, string zid)
		{
			return appId + "/" + zid;
		}

		static string BlobKey(string appId, string kind, string name, string pid)
		{
			return appId + "/" + kind + "/" + name + "/" + pid;
		}

		static string NewSecret()
		{
			byte[] bytes = new byte[16];
			RandomNumberGenerator.Fill(bytes);
			return Convert.ToHexString(bytes).ToLowerInvariant();
		}

		static string Hash(string password)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))).ToLowerInvariant();
		}

		static BackendResponse Ok(Dictionary<string, object> reply)
		{
			return Reply(200, reply);
		}

		static BackendResponse Reply(int status, Dictionary<string, object> reply)
		{
			return new BackendResponse(status, Json.Serialize(reply));
		}

		static BackendResponse Error(int status, string category, string message)
		{
			return Reply(status, new Dictionary<string, object>
			{
				{ "error", new Dictionary<string, object> { { "category", category }, { "message", message } } }
			});
		}

		// persistence

		void Save()
		{
			Dictionary<string, object> accounts = new Dictionary<string, object>();
			foreach (KeyValuePair<string, Account> entry in m_Accounts)
			{
				accounts[entry.Key] = new Dictionary<string, object>
				{
					{ "snid", (long)entry.Value.m_Snid }, { "userId", entry.Value.m_UserId }, { "password", entry.Value.m_PasswordHash }
				};
			}
			Dictionary<string, object> tokens = new Dictionary<string, object>();
			foreach (KeyValuePair<string, TokenInfo> entry in m_Tokens)
			{
				tokens[entry.Key] = new Dictionary<string, object>
				{
					{ "zid", entry.Value.m_Zid }, { "appId", entry.Value.m_AppId }, { "expires", entry.Value.m_Expires }
				};
			}
			Dictionary<string, object> blobs = new Dictionary<string, object>();
			foreach (KeyValuePair<string, Blob> entry in m_Blobs)
			{
				blobs[entry.Key] = new Dictionary<string, object>
				{
					{ "cas", entry.Value.m_Cas }, { "value", entry.Value.m_Value }, { "entries", entry.Value.m_Entries }, { "expires", entry.Value.m_Expires }
				};
			}
			Dictionary<string, object> links = new Dictionary<string, object>();
			foreach (KeyValuePair<string, List<string>> entry in m_Links)
			{
				links[entry.Key] = entry.Value;
			}

			Dictionary<string, object> state = new Dictionary<string, object>
			{
				{ "nextZid", m_NextZid },
				{ "nextCas", m_NextCas },
				{ "accounts", accounts },
				{ "networkZids", ToObjects(m_NetworkZids) },
				{ "tokens", tokens },
				{ "playerIds", ToObjects(m_PlayerIds) },
				{ "links", links },
				{ "blobs", blobs }
			};
			File.WriteAllText(m_StatePath, Json.Serialize(state));
		}

		void Load()
		{
			Dictionary<string, object> state = File.Exists(m_StatePath) ? Json.Deserialize(File.ReadAllText(m_StatePath)) as Dictionary<string, object> : null;
			if (state == null)
			{
				return;
			}

			m_NextZid = state.GetLong("nextZid", FirstZid);
			m_NextCas = state.GetLong("nextCas", 1);
			foreach (KeyValuePair<string, object> entry in state.GetDictionaryOrDefault("accounts"))
			{
				Dictionary<string, object> account = (Dictionary<string, object>)entry.Value;
				m_Accounts[entry.Key] = new Account { m_Snid = (int)account.GetLong("snid", 0), m_UserId = account.GetString("userId"), m_PasswordHash = account.GetString("password") };
			}
			m_NetworkZids = ToStrings(state.GetDictionaryOrDefault("networkZids"));
			foreach (KeyValuePair<string, object> entry in state.GetDictionaryOrDefault("tokens"))
			{
				Dictionary<string, object> token = (Dictionary<string, object>)entry.Value;
				m_Tokens[entry.Key] = new TokenInfo { m_Zid = token.GetString("zid"), m_AppId = token.GetString("appId"), m_Expires = token.GetLong("expires", 0) };
			}
			m_PlayerIds = ToStrings(state.GetDictionaryOrDefault("playerIds"));
			foreach (KeyValuePair<string, object> entry in state.GetDictionaryOrDefault("links"))
			{
				m_Links[entry.Key] = ((List<object>)entry.Value).ConvertAll(item => (string)item);
			}
			foreach (KeyValuePair<string, object> entry in state.GetDictionaryOrDefault("blobs"))
			{
				Dictionary<string, object> blob = (Dictionary<string, object>)entry.Value;
				object entries;
				blob.TryGetValue("entries", out entries);
				m_Blobs[entry.Key] = new Blob
				{
					m_Cas = blob.GetString("cas"),
					m_Value = blob.GetString("value"),
					m_Entries = entries as List<object> ?? new List<object>(),
					m_Expires = blob.GetLong("expires", 0)
				};
			}
		}

		static Dictionary<string, object> ToObjects(Dictionary<string, string> values)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (KeyValuePair<string, string> entry in values)
			{
				result[entry.Key] = entry.Value;
			}
			return result;
		}

		static Dictionary<string, string> ToStrings(Dictionary<string, object> values)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (KeyValuePair<string, object> entry in values)
			{
				result[entry.Key] = entry.Value as string;
			}
			return result;
		}
	}
}
