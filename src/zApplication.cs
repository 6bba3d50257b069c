using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The application object: it knows the build type and the player's language, and turns the
/// engine's application messages into game events (ApplicationLaunchedEvent on start,
/// ApplicationPauseEvent when going to or coming back from the background, ApplicationQuitEvent on
/// quit). Local save data is written on pause and quit, after the listeners have had their say.
/// </summary>
public class zApplication : MonoBehaviour
{
	public enum BuildType
	{
		dev,
		qa,
		live
	}

	/// <summary>
	/// Raised once the build type is known, at start.
	/// </summary>
	public class BuildTypeEvent : ZGameEvent
	{
		public BuildTypeEvent(BuildType eBuildType)
		{
			buildType = eBuildType;
		}

		public BuildType buildType { get; private set; }
	}

	public static zApplication instance { get; private set; }

	// This desktop player is neither short of memory nor slow.
	public static bool isLowMemoryDevice
	{
		get { return false; }
	}

	public static bool IsLowPerformance
	{
		get { return false; }
	}

	public BuildType m_BuildType = BuildType.dev;
	public string m_LanguageCode = "en";

	// Language codes the game has strings for, with the language names the string tables use.
	private Dictionary<string, string> m_Languages = new Dictionary<string, string>()
	{
		{ "en", "English" }
	};

	public BuildType buildType
	{
		get { return m_BuildType; }
	}

	/// <summary>
	/// The player's language code ("en"), null until the application object has woken.
	/// </summary>
	public string languageCode { get; private set; }

	public Dictionary<string, string> languages
	{
		get { return m_Languages; }
	}

	private void Awake()
	{
		instance = this;
		// A language the game has no strings for is played in English.
		languageCode = m_Languages.ContainsKey(m_LanguageCode ?? string.Empty) ? m_LanguageCode : "en";
	}

	private void Start()
	{
		ZEventSystem.Raise(new BuildTypeEvent(m_BuildType));
		ZEventSystem.Raise(new ApplicationLaunchedEvent());
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void OnApplicationPause(bool bPause)
	{
		ZEventSystem.Raise(new ApplicationPauseEvent(bPause));
		if (bPause)
		{
			LocalSaveData.save();
		}
	}

	private void OnApplicationQuit()
	{
		ZEventSystem.Raise(new ApplicationQuitEvent());
		LocalSaveData.save();
	}
}
