using UnityEngine;

/// <summary>
/// The HUD of a round: the anchors props fly to, the event counters, and the pause button, which opens the
/// pause screen ("pause"); its main page's "resume" closes it again, its quit confirm's "quit_confirmed" gives up the round,
/// its retry confirm's "retry_confirmed" gives it up and plays the level again; its sound page's "toggle_music" and
/// "toggle_sfx" turn the music and the sounds off and on.
/// </summary>
public class UIGameHUD : MonoBehaviour
{
	public static UIGameHUD get { get; private set; }

	public Transform m_AnchorPuzzleTop;
	public Transform m_CustomCollectionAnimTarget;
	public UILabel m_CustomCollectionCountLabel;
	public UILabel m_DailyChallengeCountLabel;
	public string m_PauseScreenPath = "UI/PauseScreen";

	private int m_nCustomCollectionCount;
	private GameObject m_PauseScreen;
	private ZEventBank m_EventBank;

	public int customCollectionCount
	{
		get { return m_nCustomCollectionCount; }
	}

	public bool isPaused
	{
		get { return m_PauseScreen != null; }
	}

	public GameObject pauseScreen
	{
		get { return m_PauseScreen; }
	}

	void Awake()
	{
		if (m_AnchorPuzzleTop == null)
		{
			m_AnchorPuzzleTop = transform;
		}
		if (m_CustomCollectionAnimTarget == null)
		{
			m_CustomCollectionAnimTarget = transform;
		}
	}

	void OnEnable()
	{
		get = this;
		m_EventBank = new ZEventBank(ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent));
	}

	void OnDisable()
	{
		if (get == this)
		{
			get = null;
		}
		m_EventBank.RemoveAll();
	}

	public void IncCustomCollectionCount(int nAmount)
	{
		m_nCustomCollectionCount += nAmount;
		UIGlobal.setLabelTextSafe(m_CustomCollectionCountLabel, m_nCustomCollectionCount.ToString());
	}

	void OnUIMessageEvent(UIMessageEvent e)
	{
		switch (e.buttonZ.m_ClickCommand)
		{
			case "pause":
				ShowPauseScreen();
				break;
			case "resume":
				HidePauseScreen();
				break;
			case "quit_confirmed":
				// Quitting gives up the round; the puzzle ends it as failed.
				HidePauseScreen();
				if (Puzzle.get != null)
				{
					Puzzle.get.QuitRound();
				}
				break;
			case "toggle_music":
				ZEventSystem.Raise(new ToggleMusicEvent());
				m_PauseScreen.GetComponentInChildren<UISoundSettings>().Refresh();
				break;
			case "toggle_sfx":
				ZEventSystem.Raise(new ToggleSfxEvent());
				m_PauseScreen.GetComponentInChildren<UISoundSettings>().Refresh();
				break;
			case "retry_confirmed":
				// A retry gives up the round as a quit does, and the puzzle starts it again.
				HidePauseScreen();
				if (Puzzle.get != null)
				{
					Puzzle.get.RetryRound();
				}
				break;
		}
	}

	public GameObject ShowPauseScreen()
	{
		if (m_PauseScreen != null || UIGlobal.instance == null || (Puzzle.get != null && !Puzzle.get.pauseMenuEnabled))
		{
			return m_PauseScreen;
		}
		GameObject prefab = Resources.Load(m_PauseScreenPath) as GameObject;
		m_PauseScreen = UIGlobal.instance.showModalDialog(prefab);
		if (m_PauseScreen != null)
		{
			UIGlobal.instance.pushPopup(m_PauseScreen, false);
			UIGlobal.instance.disableBackbutton(0.3f);
			PauseScreen_UIStates states = m_PauseScreen.GetComponentInChildren<PauseScreen_UIStates>(true);
			if (states != null)
			{
				SetupConfirm(states.FindState(PauseScreen.quitconfirm), false);
				SetupConfirm(states.FindState(PauseScreen.retryconfirm), true);
			}
			// The puzzle holds its board and clock while the screen is up.
			if (Puzzle.get != null)
			{
				Puzzle.get.SetPauseMenu(m_PauseScreen);
			}
		}
		return m_PauseScreen;
	}

	// The quit and retry pages share one confirm screen; each is told which it is.
	static void SetupConfirm(PauseScreen_UIState state, bool bIsRetry)
	{
		if (state == null)
		{
			return;
		}
		foreach (GameObject go in state.m_Objects)
		{
			UIQuitConfirmScreen confirm = go != null ? go.GetComponentInChildren<UIQuitConfirmScreen>(true) : null;
			if (confirm != null)
			{
				confirm.SetupQuitConfirm(bIsRetry);
			}
		}
	}

	public void HidePauseScreen()
	{
		if (m_PauseScreen == null)
		{
			return;
		}
		UIGlobal.instance.removeModalDialog(m_PauseScreen);
		if (UIGlobal.instance.topPopup() == m_PauseScreen)
		{
			UIGlobal.instance.popPopup(true);
		}
		else
		{
			Destroy(m_PauseScreen);
		}
		m_PauseScreen = null;
		if (Puzzle.get != null)
		{
			Puzzle.get.SetPauseMenu(null);
		}
	}
}
