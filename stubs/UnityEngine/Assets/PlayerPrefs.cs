// Unity engine stand-in: PlayerPrefs, keys holding an int, a float or a string, kept in
// PlayerPrefs.json under Application.persistentDataPath: read on first use (again when that folder
// changes, as tests point it at fresh folders) and written on every change and on Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error)
		{
		}
	}

	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static readonly object s_Lock = new object();
		static readonly Dictionary<string, int> s_Ints = new Dictionary<string, int>();
		static readonly Dictionary<string, float> s_Floats = new Dictionary<string, float>();
		static readonly Dictionary<string, string> s_Strings = new Dictionary<string, string>();
		static string s_LoadedFolder;

		public static void SetInt(string key, int value)
		{
			lock (s_Lock)
			{
				Remove(Check(key));
				s_Ints[key] = value;
				Write();
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (s_Lock)
			{
				Ensure();
				int value;
				return key != null && s_Ints.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static void SetFloat(string key, float value)
		{
			lock (s_Lock)
			{
				Remove(Check(key));
				s_Floats[key] = value;
				Write();
			}
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			lock (s_Lock)
			{
				Ensure();
				float value;
				return key != null && s_Floats.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static void SetString(string key, string value)
		{
			lock (s_Lock)
			{
				Remove(Check(key));
				s_Strings[key] = value ?? "";
				Write();
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			lock (s_Lock)
			{
				Ensure();
				string value;
				return key != null && s_Strings.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock)
			{
				Ensure();
				return key != null && (s_Ints.ContainsKey(key) || s_Floats.ContainsKey(key) || s_Strings.ContainsKey(key));
			}
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				if (key != null && Remove(key))
				{
					Write();
				}
			}
		}

		public static void DeleteAll()
		{
			lock (s_Lock)
			{
				Ensure();
				s_Ints.Clear();
				s_Floats.Clear();
				s_Strings.Clear();
				Write();
			}
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				Ensure();
				Write();
			}
		}

		static string Check(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			return key;
		}

		static bool Remove(string key)
		{
			Ensure();
			bool removed = s_Ints.Remove(key);
			removed |= s_Floats.Remove(key);
			removed |= s_Strings.Remove(key);
			return removed;
		}

		static string FilePath(string folder)
		{
			return Path.Combine(folder, FileName);
		}

		// Reads the file of the current data folder when the values held came from another one (or none).
		static void Ensure()
		{
			string folder = Application.persistentDataPath;
			if (folder == s_LoadedFolder)
			{
				return;
			}
			s_LoadedFolder = folder;
			s_Ints.Clear();
			s_Floats.Clear();
			s_Strings.Clear();
			string file = FilePath(folder);
			if (!File.Exists(file))
			{
				return;
			}
			try
			{
				JsonObject root = JsonReader.Parse(File.ReadAllText(file)) as JsonObject;
				if (root == null)
				{
					throw new FormatException("not a JSON object");
				}
				foreach (KeyValuePair<string, object> pair in Section(root, "ints"))
				{
					s_Ints[pair.Key] = int.Parse(pair.Value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture);
				}
				foreach (KeyValuePair<string, object> pair in Section(root, "floats"))
				{
					s_Floats[pair.Key] = float.Parse(pair.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
				}
				foreach (KeyValuePair<string, object> pair in Section(root, "strings"))
				{
					s_Strings[pair.Key] = pair.Value == null ? "" : pair.Value.ToString();
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: can't read " + file + ": " + e.Message);
			}
		}

		static JsonObject Section(JsonObject root, string name)
		{
			return root[name] as JsonObject ?? new JsonObject();
		}

		/// <summary>
		/// Rewrites the whole file each time by writing a temporary file and then moving it over
		/// the old one. It runs after every Set, DeleteKey and DeleteAll, unlike Unity, which keeps
		/// changes in memory until Save or application quit.
		/// </summary>
		static void Write()
		{
			JsonWriter w = new JsonWriter(true);
			w.BeginObject();
			w.Key("ints");
			w.BeginObject();
			foreach (KeyValuePair<string, int> pair in s_Ints)
			{
				w.Key(pair.Key);
				w.Raw(pair.Value.ToString(CultureInfo.InvariantCulture));
			}
			w.EndObject();
			w.Key("floats");
			w.BeginObject();
			foreach (KeyValuePair<string, float> pair in s_Floats)
			{
				w.Key(pair.Key);
				w.String(pair.Value.ToString("R", CultureInfo.InvariantCulture));
			}
			w.EndObject();
			w.Key("strings");
			w.BeginObject();
			foreach (KeyValuePair<string, string> pair in s_Strings)
			{
				w.Key(pair.Key);
				w.String(pair.Value);
			}
			w.EndObject();
			w.EndObject();
			string file = FilePath(s_LoadedFolder ?? Application.persistentDataPath);
			string temp = file + ".tmp";
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(temp, w.ToString());
				File.Move(temp, file, true);
			}
			catch (IOException e)
			{
				throw new PlayerPrefsException("Could not store preference value: " + e.Message);
			}
		}
	}
}
