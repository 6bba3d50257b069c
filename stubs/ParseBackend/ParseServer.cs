// Stands in for the game's Parse back end (a re-hosted Parse server with the game's cloud code):
// users with sign-up, login and session tokens, Facebook logins (a user linked to a Facebook id
// through its authData, checked against the Facebook stand-in, is found by it), the user's fields (coins among them, changed with
// Increment, saved data as the "UserData" field), cloud functions (the friends' mailboxes for app
// requests and gifts, push requests), class queries and analytics events. It answers the REST calls
// the game makes through WWW to its base URL, in process, and keeps its state in a file under
// Application.persistentDataPath, so what one run saves the next run reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using FacebookBackend;
using UnityEngine;
using Wellezo.Core.JsonUtil;

namespace ParseBackend
{
	public class ParseResponse
	{
		public ParseResponse(int status, object body)
		{
			m_Status = status;
			m_Text = Json.Serialize(body);
		}

		public readonly int m_Status;
		public readonly string m_Text;
	}

	public class ParseServer
	{
		const string StateFileName = "parse.json";

		static ParseServer ms_Current;
		static string ms_BaseUrl;
		static bool ms_bHandlerInstalled;

		readonly string m_StatePath;
		Dictionary<string, object> m_State;

		public ParseServer(string folder)
		{
			Directory.CreateDirectory(folder);
			m_StatePath = Path.Combine(folder, StateFileName);
			m_State = File.Exists(m_StatePath) ? Json.Deserialize(File.ReadAllText(m_StatePath)) as Dictionary<string, object> : null;
			if (m_State == null)
			{
				m_State = new Dictionary<string, object>();
			}
		}

		public static ParseServer current
		{
			get { return ms_Current; }
		}

		// Answers the WWW requests under sBaseUrl from the state kept under the persistent data path
		// (a new path, as a test sets, gets its own state).
		public static ParseServer Install(string sBaseUrl)
		{
			string folder = Path.Combine(Application.persistentDataPath, "ParseBackend");
			if (ms_Current == null || ms_Current.m_StatePath != Path.Combine(folder, StateFileName))
			{
				ms_Current = new ParseServer(folder);
			}
			ms_BaseUrl = sBaseUrl;
			if (!ms_bHandlerInstalled)
			{
				ms_bHandlerInstalled = true;
				Func<WWW, bool> previous = WWW.handler;
				WWW.handler = delegate (WWW www)
				{
					if (ms_Current != null && !string.IsNullOrEmpty(ms_BaseUrl) && www.url.StartsWith(ms_BaseUrl, StringComparison.Ordinal))
					{
						ms_Current.Answer(www, www.url.Substring(ms_BaseUrl.Length));
						return true;
					}
					return previous != null && previous(www);
				};
			}
			return ms_Current;
		}

		void Answer(WWW www, string sPathAndQuery)
		{
			string method;
			// Application id and REST key headers are never read here, so a request without them
			// is still answered; a real Parse server refuses such requests as unauthorized.
			if (!www.requestHeaders.TryGetValue("X-HTTP-Method", out method))
			{
				method = www.postData == null ? "GET" : "POST";
			}
			string token;
			www.requestHeaders.TryGetValue("X-Parse-Session-Token", out token);

			string path = sPathAndQuery;
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			int q = path.IndexOf('?');
			if (q >= 0)
			{
				foreach (string pair in path.Substring(q + 1).Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
					{
						parameters[Uri.UnescapeDataString(pair.Substring(0, eq).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
					}
				}
				path = path.Substring(0, q);
			}
			if (www.postData != null)
			{
				Dictionary<string, object> body = Json.Deserialize(Encoding.UTF8.GetString(www.postData)) as Dictionary<string, object>;
				if (body == null)
				{
					Reply(www, new ParseResponse(400, Error(107, "invalid JSON")));
					return;
				}
				foreach (KeyValuePair<string, object> kv in body)
				{
					parameters[kv.Key] = kv.Value;
				}
			}
			Reply(www, Handle(method, path, parameters, token));
		}

		static void Reply(WWW www, ParseResponse response)
		{
			byte[] body = Encoding.UTF8.GetBytes(response.m_Text);
			www.Respond(body, response.m_Status >= 200 && response.m_Status < 300 ? null : response.m_Status + " " + (response.m_Status == 404 ? "Not Found" : "Bad Request"));
		}

		static Dictionary<string, object> Error(int code, string message)
		{
			return new Dictionary<string, object> { { "code", code }, { "error", message } };
		}

		public ParseResponse Handle(string method, string path, Dictionary<string, object> parameters, string sessionToken)
		{
			string[] parts = path.Trim('/').Split('/');
			ParseResponse response;
			if (parts.Length == 1 && parts[0] == "users" && method == "POST")
			{
				response = SignUp(parameters);
			}
			else if (parts.Length == 1 && parts[0] == "login" && method == "GET")
			{
				response = LogIn(parameters);
			}
			else if (parts.Length == 2 && parts[0] == "users" && parts[1] == "me" && method == "GET")
			{
				Dictionary<string, object> user = UserForToken(sessionToken);
				response = user == null ? new ParseResponse(400, Error(209, "invalid session token")) : new ParseResponse(200, PublicFields(user, true));
			}
			else if (parts.Length == 2 && parts[0] == "users" && method == "PUT")
			{
				response = UpdateUser(parts[1], parameters, sessionToken);
			}
			else if (parts.Length == 2 && parts[0] == "functions" && method == "POST")
			{
				response = CallFunction(parts[1], parameters, UserForToken(sessionToken));
			}
			else if (parts.Length == 2 && parts[0] == "classes" && method == "POST")
			{
				response = CreateObject(parts[1], parameters);
			}
			else if (parts.Length == 2 && parts[0] == "classes" && method == "GET")
			{
				response = Query(parts[1], parameters);
			}
			else if (parts.Length == 2 && parts[0] == "events" && method == "POST")
			{
				parameters["event"] = parts[1];
				parameters["at"] = Now();
				List("events").Add(parameters);
				response = new ParseResponse(200, new Dictionary<string, object>());
			}
			else
			{
				// Only the routes above are served in this stub, so calls a real Parse server
				// answers (logout, fetching one object by id, batch, deleting or updating class
				// objects) get 404 with code 119 here.
				return new ParseResponse(404, Error(119, "no such endpoint: " + method + " " + path));
			}
			if (response.m_Status < 300)
			{
				Save();
			}
			return response;
		}

		#region Users

		ParseResponse SignUp(Dictionary<string, object> parameters)
		{
			// A sign-up with a Facebook login logs in the user linked to that Facebook id, or makes
			// one with a name and password of its own.
			if (parameters.ContainsKey("authData"))
			{
				string facebookId = FacebookIdOf(parameters["authData"]);
				if (facebookId == null)
				{
					return new ParseResponse(400, Error(251, "invalid Facebook session"));
				}
				Dictionary<string, object> linked = UserWithFacebookId(facebookId);
				if (linked != null)
				{
					return new ParseResponse(200, PublicFields(linked, true));
				}
				parameters["username"] = Guid.NewGuid().ToString("N");
				parameters["password"] = Guid.NewGuid().ToString("N");
			}
			string username = parameters.GetValueOrDefault("username") as string;
			string password = parameters.GetValueOrDefault("password") as string;
			if (string.IsNullOrEmpty(username))
			{
				return new ParseResponse(400, Error(200, "username is required"));
			}
			if (string.IsNullOrEmpty(password))
			{
				return new ParseResponse(400, Error(201, "password is required"));
			}
			if (FindUser(username) != null)
			{
				return new ParseResponse(400, Error(202, "username " + username + " already taken"));
			}
			Dictionary<string, object> user = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> kv in parameters)
			{
				if (kv.Key != "password")
				{
					user[kv.Key] = kv.Value;
				}
			}
			user["objectId"] = NewId();
			user["_password"] = Hash(password);
			user["_sessionToken"] = "r:" + Guid.NewGuid().ToString("N");
			user["createdAt"] = Now();
			user["updatedAt"] = user["createdAt"];
			// The game's cloud code starts every wallet empty.
			user["Coins"] = 0L;
			List("users").Add(user);
			return new ParseResponse(201, PublicFields(user, true));
		}

		ParseResponse LogIn(Dictionary<string, object> parameters)
		{
			Dictionary<string, object> user = FindUser(parameters.GetValueOrDefault("username") as string);
			string password = parameters.GetValueOrDefault("password") as string;
			if (user == null || password == null || (string)user["_password"] != Hash(password))
			{
				return new ParseResponse(404, Error(101, "Invalid username/password."));
			}
			// The stored session token is returned unchanged on every login in this stub; a real
			// Parse server with revocable sessions makes a new session for each login.
			return new ParseResponse(200, PublicFields(user, true));
		}

		ParseResponse UpdateUser(string objectId, Dictionary<string, object> parameters, string sessionToken)
		{
			Dictionary<string, object> user = UserForToken(sessionToken);
			if (user == null || (string)user["objectId"] != objectId)
			{
				return new ParseResponse(400, Error(206, "cannot modify user " + objectId));
			}
			if (parameters.ContainsKey("authData"))
			{
				string facebookId = FacebookIdOf(parameters["authData"]);
				if (facebookId == null)
				{
					return new ParseResponse(400, Error(251, "invalid Facebook session"));
				}
				Dictionary<string, object> linked = UserWithFacebookId(facebookId);
				if (linked != null && linked != user)
				{
					return new ParseResponse(400, Error(208, "this Facebook account is already linked to another user"));
				}
			}
			Dictionary<string, object> reply = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> kv in parameters)
			{
				// Changes to "username" are dropped without an error in this stub, unlike a real
				// Parse server, which lets a signed-in user change their own username.
				if (kv.Key == "objectId" || kv.Key == "username" || kv.Key.StartsWith("_", StringComparison.Ordinal) || kv.Key == "createdAt" || kv.Key == "updatedAt")
				{
					continue;
				}
				Dictionary<string, object> op = kv.Value as Dictionary<string, object>;
				string opName = op != null ? op.GetValueOrDefault("__op") as string : null;
				if (opName == "Increment")
				{
					object current = user.GetValueOrDefault(kv.Key);
					if (current != null && !(current is long || current is double))
					{
						return new ParseResponse(400, Error(111, "cannot increment " + kv.Key));
					}
					object amount = op.GetValueOrDefault("amount");
					if (!(amount is long || amount is double))
					{
						return new ParseResponse(400, Error(111, "Increment needs a number"));
					}
					object sum;
					if (current is double || amount is double)
					{
						sum = Convert.ToDouble(current ?? 0L, CultureInfo.InvariantCulture) + Convert.ToDouble(amount, CultureInfo.InvariantCulture);
					}
					else
					{
						sum = Convert.ToInt64(current ?? 0L, CultureInfo.InvariantCulture) + (long)amount;
					}
					user[kv.Key] = sum;
					reply[kv.Key] = sum;
				}
				else if (opName == "Delete")
				{
					user.Remove(kv.Key);
				}
				else
				{
					user[kv.Key] = kv.Value;
				}
			}
			user["updatedAt"] = Now();
			reply["updatedAt"] = user["updatedAt"];
			return new ParseResponse(200, reply);
		}

		Dictionary<string, object> FindUser(string username)
		{
			foreach (object o in List("users"))
			{
				Dictionary<string, object> user = (Dictionary<string, object>)o;
				if ((string)user["username"] == username)
				{
					return user;
				}
			}
			return null;
		}

		// The Facebook part of authData, null when it has none.
		static Dictionary<string, object> FacebookAuth(object authData)
		{
			Dictionary<string, object> all = authData as Dictionary<string, object>;
			return all != null ? all.GetValueOrDefault("facebook") as Dictionary<string, object> : null;
		}

		// The Facebook id of authData, if Facebook answers its access token with that id.
		static string FacebookIdOf(object authData)
		{
			Dictionary<string, object> facebook = FacebookAuth(authData);
			string id = facebook != null ? facebook.GetValueOrDefault("id") as string : null;
			return id != null && FacebookServer.instance.UserOfToken(facebook.GetValueOrDefault("access_token") as string) == id ? id : null;
		}

		Dictionary<string, object> UserWithFacebookId(string facebookId)
		{
			foreach (object o in List("users"))
			{
				Dictionary<string, object> user = (Dictionary<string, object>)o;
				Dictionary<string, object> facebook = FacebookAuth(user.GetValueOrDefault("authData"));
				if (facebook != null && (facebook.GetValueOrDefault("id") as string) == facebookId)
				{
					return user;
				}
			}
			return null;
		}

				Dictionary<string, object> UserForToken(string sessionToken)
		{
			if (string.IsNullOrEmpty(sessionToken))
			{
				return null;
			}
			foreach (object o in List("users"))
			{
				Dictionary<string, object> user = (Dictionary<string, object>)o;
				if ((string)user["_sessionToken"] == sessionToken)
				{
					return user;
				}
			}
			return null;
		}

		static Dictionary<string, object> PublicFields(Dictionary<string, object> user, bool withToken)
		{
			Dictionary<string, object> fields = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> kv in user)
			{
				if (!kv.Key.StartsWith("_", StringComparison.Ordinal))
				{
					fields[kv.Key] = kv.Value;
				}
			}
			if (withToken)
			{
				fields["sessionToken"] = user["_sessionToken"];
			}
			return fields;
		}

		#endregion

		#region Cloud code

		ParseResponse CallFunction(string name, Dictionary<string, object> parameters, Dictionary<string, object> user)
		{
			if (user == null)
			{
				return new ParseResponse(400, Error(209, "invalid session token"));
			}
			switch (name)
			{
				case "addAppRequestToMessages":
				{
					List<object> ids = parameters.GetValueOrDefault("FacebookIDs") as List<object>;
					Dictionary<string, object> request = parameters.GetValueOrDefault("AppRequest") as Dictionary<string, object>;
					if (ids == null || request == null)
					{
						return new ParseResponse(400, Error(141, "FacebookIDs and AppRequest are required"));
					}
					int sent = 0;
					foreach (object id in ids)
					{
						if (id is string && ((string)id).Length > 0)
						{
							Mailbox((string)id).Add(Json.Serialize(request));
							sent++;
						}
					}
					return new ParseResponse(200, new Dictionary<string, object> { { "result", sent } });
				}
				case "fetchMessages":
				{
					// Messages are delivered once: fetching empties the mailbox.
					string id = parameters.GetValueOrDefault("FacebookID") as string;
					StringBuilder messages = new StringBuilder();
					if (!string.IsNullOrEmpty(id))
					{
						List<object> box = Mailbox(id);
						foreach (object message in box)
						{
							messages.Append((string)message).Append(',');
						}
						box.Clear();
					}
					return new ParseResponse(200, new Dictionary<string, object> { { "result", messages.ToString() } });
				}
				case "sendPushForGift":
				{
					parameters["from"] = user["objectId"];
					parameters["at"] = Now();
					List("pushes").Add(parameters);
					List<object> ids = parameters.GetValueOrDefault("FacebookIDs") as List<object>;
					return new ParseResponse(200, new Dictionary<string, object> { { "result", ids != null ? ids.Count : 0 } });
				}
				default:
					return new ParseResponse(400, Error(141, "Invalid function: \"" + name + "\""));
			}
		}

		List<object> Mailbox(string facebookId)
		{
			Dictionary<string, object> boxes = Table("mailboxes");
			List<object> box = boxes.GetValueOrDefault(facebookId) as List<object>;
			if (box == null)
			{
				box = new List<object>();
				boxes[facebookId] = box;
			}
			return box;
		}

		#endregion

		#region Classes

		ParseResponse CreateObject(string className, Dictionary<string, object> parameters)
		{
			Dictionary<string, object> obj = new Dictionary<string, object>(parameters);
			obj["objectId"] = NewId();
			obj["createdAt"] = Now();
			obj["updatedAt"] = obj["createdAt"];
			Rows(className).Add(obj);
			return new ParseResponse(201, new Dictionary<string, object> { { "objectId", obj["objectId"] }, { "createdAt", obj["createdAt"] } });
		}

		ParseResponse Query(string className, Dictionary<string, object> parameters)
		{
			Dictionary<string, object> where = parameters.ContainsKey("where") ? Json.Deserialize(Convert.ToString(parameters["where"], CultureInfo.InvariantCulture)) as Dictionary<string, object> : null;
			List<Dictionary<string, object>> results = new List<Dictionary<string, object>>();
			foreach (object o in Rows(className))
			{
				Dictionary<string, object> row = (Dictionary<string, object>)o;
				if (Matches(row, where))
				{
					results.Add(row);
				}
			}
			string order = parameters.GetValueOrDefault("order") as string;
			if (!string.IsNullOrEmpty(order))
			{
				bool descending = order.StartsWith("-", StringComparison.Ordinal);
				string column = order.TrimStart('-');
				results.Sort((a, b) => (descending ? -1 : 1) * Compare(a.GetValueOrDefault(column), b.GetValueOrDefault(column)));
			}
			// In this stub a query has no default limit and "skip", "keys" and "count" are
			// ignored, so every match comes back; a real Parse server returns 100 results unless
			// asked for a different limit, and honours skip and count.
			int limit;
			if (parameters.ContainsKey("limit") && int.TryParse(Convert.ToString(parameters["limit"], CultureInfo.InvariantCulture), out limit) && limit > 0 && results.Count > limit)
			{
				results.RemoveRange(limit, results.Count - limit);
			}
			return new ParseResponse(200, new Dictionary<string, object> { { "results", results } });
		}

		static bool Matches(Dictionary<string, object> row, Dictionary<string, object> where)
		{
			if (where == null)
			{
				return true;
			}
			foreach (KeyValuePair<string, object> clause in where)
			{
				object value = row.GetValueOrDefault(clause.Key);
				Dictionary<string, object> ops = clause.Value as Dictionary<string, object>;
				if (ops == null)
				{
					if (Compare(value, clause.Value) != 0)
					{
						return false;
					}
					continue;
				}
				foreach (KeyValuePair<string, object> op in ops)
				{
					object operand = op.Value;
					Dictionary<string, object> date = operand as Dictionary<string, object>;
					if (date != null && (date.GetValueOrDefault("__type") as string) == "Date")
					{
						operand = date["iso"];
					}
					bool ok;
					switch (op.Key)
					{
						case "$gt": ok = value != null && Compare(value, operand) > 0; break;
						case "$exists": ok = (value != null) == (operand is bool && (bool)operand); break;
						// Only "$gt" and "$exists" are understood in this stub, and any other
						// operator makes the row fail to match; a real Parse server also supports
						// "$lt", "$gte", "$lte", "$ne", "$in" and others.
						default: ok = false; break;
					}
					if (!ok)
					{
						return false;
					}
				}
			}
			return true;
		}

		static int Compare(object a, object b)
		{
			if (a == null || b == null)
			{
				return a == null ? (b == null ? 0 : -1) : 1;
			}
			if ((a is long || a is double) && (b is long || b is double))
			{
				return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
			}
			return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
		}

		List<object> Rows(string className)
		{
			Dictionary<string, object> classes = Table("classes");
			List<object> rows = classes.GetValueOrDefault(className) as List<object>;
			if (rows == null)
			{
				rows = new List<object>();
				classes[className] = rows;
			}
			return rows;
		}

		#endregion

		#region State

		// What the stand-in has recorded under a list's name ("users", "pushes", "events").
		public List<object> List(string name)
		{
			List<object> list = m_State.GetValueOrDefault(name) as List<object>;
			if (list == null)
			{
				list = new List<object>();
				m_State[name] = list;
			}
			return list;
		}

		Dictionary<string, object> Table(string name)
		{
			Dictionary<string, object> table = m_State.GetValueOrDefault(name) as Dictionary<string, object>;
			if (table == null)
			{
				table = new Dictionary<string, object>();
				m_State[name] = table;
			}
			return table;
		}

		void Save()
		{
			string temp = m_StatePath + ".tmp";
			File.WriteAllText(temp, Json.Serialize(m_State));
			File.Copy(temp, m_StatePath, true);
			File.Delete(temp);
		}

		static string NewId()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 10);
		}

		static string Now()
		{
			return DateTime.UtcNow.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fff'Z'", CultureInfo.InvariantCulture);
		}

		static string Hash(string password)
		{
			using (SHA256 sha = SHA256.Create())
			{
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
			}
		}

		#endregion
	}
}
