// Unity engine stand-in: Application, a desktop player whose data folder the host sets.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string s_PersistentDataPath;

		// Set by the host before the game starts; tests point it at a fresh temporary folder.
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
				}
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(persistentDataPath, "cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// The folder the built program's data (Resources) sits in.
		public static string dataPath
		{
			get { return AppContext.BaseDirectory; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		// The stand-in has no network: the game's servers are in-process stand-ins, reached as on a LAN.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static bool quitRequested { get; private set; }

		public static void Quit()
		{
			quitRequested = true;
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return Environment.OSVersion.ToString(); }
		}

		public static string deviceModel
		{
			get { return "Desktop"; }
		}

		public static string deviceUniqueIdentifier
		{
			get { return "desktop-" + Environment.MachineName; }
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;

		public static int height { get; set; } = 960;
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			return Environment.StackTrace;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WP8Player = 20
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}
}
