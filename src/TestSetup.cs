using UnityEngine;

/// <summary>
/// Settings for testing the game, set on the TestSetup object in the first scene. When no such
/// object exists, get makes one with the defaults, which change nothing.
/// </summary>
public class TestSetup : MonoBehaviour
{
	private static TestSetup ms_Instance = null;

	// JSON that replaces SpecialConfig.SpecialConfigStr when set.
	public string m_SpecialConfiguration = string.Empty;
	// Skips converting cutscene progress saved before chapter data existed.
	public bool m_DisableChaptersBeforeData = false;
	// Places every cutscene group at its default chapter.
	public bool m_CutscenesAlwaysInDefaultPositions = false;

	public static TestSetup get
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = FindObjectOfType<TestSetup>();
			}
			if (ms_Instance == null)
			{
				GameObject go = new GameObject("TestSetup");
				DontDestroyOnLoad(go);
				ms_Instance = go.AddComponent<TestSetup>();
			}
			return ms_Instance;
		}
	}

	private void Awake()
	{
		if (ms_Instance == null)
		{
			ms_Instance = this;
		}
	}

	private void OnDestroy()
	{
		if (ms_Instance == this)
		{
			ms_Instance = null;
		}
	}
}
