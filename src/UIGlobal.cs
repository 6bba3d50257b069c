using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI's root: the primary panel and camera, the modal dialogs and the popup stack above them,
/// the back key, input, the coin store, the queue of gifts to present, and the null-safe widget
/// helpers the screens use.
/// </summary>
public class UIGlobal : MonoBehaviour
{
	public enum RequiredPopupTypes
	{
		none
	}

	public const string BACKBUTTON_COMMAND = "backbutton";
	private const string KEPT_GIFTS_KEY = "QueuedGifts";

	// A popup to reopen when the map comes back (set before leaving for the login state).
	public static RequiredPopupTypes m_RequirePopupOnReturnToMap = RequiredPopupTypes.none;

	public static UIGlobal instance { get; private set; }

	public UIPanel m_PrimaryUIPanel;
	public UICamera m_PrimaryUICamera;
	// The device's back key; the player presses it with "click backbutton".
	public UIButtonZ m_BackKey;
	// Each dialog's panels go this much deeper than the one below it.
	public int m_DialogDepthStep = 10;
	public float m_ForcedPopupDelay = 0.5f;
	public GameObject m_CoinStorePrefab;
	public GameObject m_GiftPopupPrefab;
	public string m_GiftPopupPath = "UI/GiftCollect";
	public GameObject m_ReceiptValidationWarningPrefab;
	public GameObject m_BusyDialogPrefab;
	public float m_AnimateToTargetTime = 0.6f;

	private readonly List<GameObject> m_ModalDialogs = new List<GameObject>();
	private readonly List<GameObject> m_PopupStack = new List<GameObject>();
	private readonly Queue<GiftParameters> m_QueuedGifts = new Queue<GiftParameters>();
	private readonly List<GiftParameters> m_KeptGifts = new List<GiftParameters>();
	private GameObject m_GiftPopup;
	private GameObject m_CoinStore;
	private GameObject m_ReceiptValidationWarning;
	private GameObject m_BusyDialog;
	private bool m_bCoinStoreShowing;
	private bool m_bInputEnabled = true;
	private float m_fBackbuttonEnabledTime;
	private ZEventBank m_EventBank;

	public bool inWipe { get; set; }

	public bool IsCoinStoreShowing
	{
		get { return m_bCoinStoreShowing; }
	}

	public bool isInputEnabled
	{
		get { return m_bInputEnabled; }
	}

	public bool isBackbuttonEnabled
	{
		get { return m_bInputEnabled && Time.unscaledTime >= m_fBackbuttonEnabledTime; }
	}

	// Clicks reach buttons only while input is on (NGUI's camera takes no events otherwise).
	public static bool acceptsClicks
	{
		get { return instance == null || instance.m_bInputEnabled; }
	}

	void Awake()
	{
		instance = this;
		if (m_PrimaryUIPanel == null)
		{
			m_PrimaryUIPanel = GetComponentInChildren<UIPanel>(true);
		}
		if (m_PrimaryUIPanel == null)
		{
			m_PrimaryUIPanel = gameObject.AddComponent<UIPanel>();
		}
		if (m_PrimaryUICamera == null)
		{
			m_PrimaryUICamera = GetComponentInChildren<UICamera>(true);
		}
		if (m_PrimaryUICamera == null)
		{
			GameObject cam = new GameObject("UICamera");
			cam.transform.SetParent(transform, false);
			cam.AddComponent<Camera>().orthographic = true;
			m_PrimaryUICamera = cam.AddComponent<UICamera>();
		}
		if (m_GiftPopupPrefab == null && !string.IsNullOrEmpty(m_GiftPopupPath))
		{
			m_GiftPopupPrefab = Resources.Load(m_GiftPopupPath) as GameObject;
		}
		if (m_BackKey == null)
		{
			GameObject key = new GameObject("BackKey");
			key.transform.SetParent(transform, false);
			m_BackKey = key.AddComponent<UIButtonZ>();
			m_BackKey.m_ClickCommand = BACKBUTTON_COMMAND;
			m_BackKey.m_Owner = gameObject;
		}
		// The gifts not collected when the game last ended are offered again.
		ArrayList kept = ZMiniJSON.Decode(LocalSaveData.getString(KEPT_GIFTS_KEY, "[]"), ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
		foreach (ArrayList gift in kept ?? new ArrayList())
		{
			EnqueueGift(new GiftParameters((zFriendFlixUser.GiftTypes)Enum.Parse(typeof(zFriendFlixUser.GiftTypes), (string)gift[0]), zUser.getInt(gift[1]), (string)gift[2], (string)gift[3]));
		}
	}

	void OnEnable()
	{
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<ShowCoinStoreEvent>(OnShowCoinStoreEvent),
			ZEventBank.Listener<HideCoinStoreEvent>(OnHideCoinStoreEvent),
			ZEventBank.Listener<RequestRemoveCoinStoreEvent>(OnRequestRemoveCoinStoreEvent),
			ZEventBank.Listener<DismissScreenWipe>(OnDismissScreenWipe),
			ZEventBank.Listener<ShowBusyDialogEvent>(OnShowBusyDialogEvent),
			ZEventBank.Listener<AnimateToTargetEvent>(OnAnimateToTargetEvent)
			);
	}

	void OnDisable()
	{
		m_EventBank.RemoveAll();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		// A coin store closed by its own buttons is over once its dialog is gone.
		if (m_bCoinStoreShowing && m_CoinStorePrefab != null && m_CoinStore == null)
		{
			ZEventSystem.Raise(new HideCoinStoreEvent());
		}
		// The next queued gift comes up once the one before it is gone.
		if (m_GiftPopup == null && m_QueuedGifts.Count > 0 && m_GiftPopupPrefab != null)
		{
			ShowQueuedGifts();
		}
	}

	// ---- modal dialogs and the popup stack ----

	public GameObject showModalDialog(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		Prune(m_ModalDialogs);
		GameObject dialog = NGUITools.AddChild(m_PrimaryUIPanel.gameObject, prefab);
		if (dialog.GetComponent<UIDialog>() == null)
		{
			dialog.AddComponent<UIDialog>();
		}
		int depth = m_PrimaryUIPanel.depth + (m_ModalDialogs.Count + 1) * m_DialogDepthStep;
		foreach (UIPanel panel in dialog.GetComponentsInChildren<UIPanel>(true))
		{
			panel.depth += depth;
		}
		m_ModalDialogs.Add(dialog);
		return dialog;
	}

	public bool isModalDialogActive()
	{
		Prune(m_ModalDialogs);
		foreach (GameObject dialog in m_ModalDialogs)
		{
			UIDialog d = dialog.GetComponent<UIDialog>();
			if (d == null || !d.isClosing)
			{
				return true;
			}
		}
		return false;
	}

	// Takes the dialog off the modal list; it stays for popPopup (or the caller) to close unless bDestroy.
	public void removeModalDialog(GameObject dialog, bool bDestroy = false)
	{
		if (dialog == null)
		{
			return;
		}
		m_ModalDialogs.Remove(dialog);
		if (bDestroy)
		{
			m_PopupStack.Remove(dialog);
			Destroy(dialog);
		}
	}

	// bForceDelay holds input off while the popup opens.
	public void pushPopup(GameObject popup, bool bForceDelay)
	{
		if (popup == null)
		{
			return;
		}
		m_PopupStack.Remove(popup);
		m_PopupStack.Add(popup);
		UIDialog dialog = popup.GetComponent<UIDialog>();
		if (dialog != null)
		{
			dialog.Show();
		}
		if (bForceDelay)
		{
			StartCoroutine(crHoldInput(m_ForcedPopupDelay));
		}
	}

	IEnumerator crHoldInput(float fSeconds)
	{
		EnableInput(false);
		yield return new WaitForSeconds(fSeconds);
		EnableInput(true);
	}

	public GameObject topPopup()
	{
		Prune(m_PopupStack);
		for (int i = m_PopupStack.Count - 1; i >= 0; i--)
		{
			UIDialog dialog = m_PopupStack[i].GetComponent<UIDialog>();
			if (dialog == null || !dialog.isClosing)
			{
				return m_PopupStack[i];
			}
		}
		return null;
	}

	// With bPlayAnim the popup animates out and is destroyed; otherwise it is destroyed only with bDestroy.
	public void popPopup(bool bPlayAnim, bool bDestroy = false)
	{
		GameObject popup = topPopup();
		if (popup == null)
		{
			return;
		}
		m_PopupStack.Remove(popup);
		m_ModalDialogs.Remove(popup);
		if (bPlayAnim)
		{
			UIDialog dialog = popup.GetComponent<UIDialog>();
			if (dialog != null)
			{
				dialog.Close(true);
				return;
			}
			Destroy(popup);
		}
		else if (bDestroy)
		{
			Destroy(popup);
		}
	}

	public void destroyModalsAndPopups(bool bPlayAnim = true)
	{
		List<GameObject> all = new List<GameObject>(m_PopupStack);
		foreach (GameObject go in m_ModalDialogs)
		{
			if (!all.Contains(go))
			{
				all.Add(go);
			}
		}
		m_PopupStack.Clear();
		m_ModalDialogs.Clear();
		foreach (GameObject go in all)
		{
			if (go == null)
			{
				continue;
			}
			UIDialog dialog = go.GetComponent<UIDialog>();
			if (dialog != null)
			{
				dialog.Close(bPlayAnim);
			}
			else
			{
				Destroy(go);
			}
		}
		m_CoinStore = null;
		m_GiftPopup = null;
		m_ReceiptValidationWarning = null;
	}

	static void Prune(List<GameObject> list)
	{
		list.RemoveAll(go => go == null);
	}

	// ---- back key and input ----

	public void disableBackbutton(float fSeconds)
	{
		m_fBackbuttonEnabledTime = Mathf.Max(m_fBackbuttonEnabledTime, Time.unscaledTime + fSeconds);
	}

	// The device's back key: a screen state steps back first, then the top popup closes (through its own back
	// button when it has one), and with neither the screens hear "backbutton".
	public bool Backbutton()
	{
		if (!isBackbuttonEnabled)
		{
			return false;
		}
		if (Backstack.Backbutton())
		{
			return true;
		}
		GameObject top = topPopup();
		if (top != null)
		{
			foreach (UIButtonZ button in top.GetComponentsInChildren<UIButtonZ>(false))
			{
				if (button.m_ClickCommand == BACKBUTTON_COMMAND && button.isActiveAndEnabled)
				{
					button.simulateClick();
					return true;
				}
			}
			removeModalDialog(top);
			popPopup(true);
			ZEventSystem.Raise(new RequestShowForPopupDestroy());
			return true;
		}
		ZEventSystem.Raise(new UIMessageEvent(m_BackKey, null));
		return true;
	}

	public void EnableInput(bool bEnable)
	{
		m_bInputEnabled = bEnable;
		if (m_PrimaryUICamera != null)
		{
			m_PrimaryUICamera.enabled = bEnable;
		}
	}

	// ---- coin store, busy dialog, receipt warning ----

	void OnShowCoinStoreEvent(ShowCoinStoreEvent e)
	{
		if (m_bCoinStoreShowing)
		{
			return;
		}
		m_bCoinStoreShowing = true;
		if (m_CoinStorePrefab != null)
		{
			m_CoinStore = showModalDialog(m_CoinStorePrefab);
			pushPopup(m_CoinStore, false);
		}
	}

	void OnHideCoinStoreEvent(HideCoinStoreEvent e)
	{
		m_bCoinStoreShowing = false;
		CloseDialog(ref m_CoinStore);
	}

	void OnRequestRemoveCoinStoreEvent(RequestRemoveCoinStoreEvent e)
	{
		if (m_bCoinStoreShowing)
		{
			ZEventSystem.Raise(new HideCoinStoreEvent());
		}
	}

	void OnDismissScreenWipe(DismissScreenWipe e)
	{
		inWipe = false;
	}

	void OnShowBusyDialogEvent(ShowBusyDialogEvent e)
	{
		if (e.show)
		{
			if (m_BusyDialog == null && m_BusyDialogPrefab != null)
			{
				m_BusyDialog = showModalDialog(m_BusyDialogPrefab);
			}
			if (e.blockInput)
			{
				EnableInput(false);
			}
		}
		else
		{
			if (m_BusyDialog != null)
			{
				removeModalDialog(m_BusyDialog, true);
				m_BusyDialog = null;
			}
			if (e.blockInput)
			{
				EnableInput(true);
			}
		}
	}

	public void ShowReceiptValidationWarningdDialog()
	{
		if (m_ReceiptValidationWarning == null && m_ReceiptValidationWarningPrefab != null)
		{
			m_ReceiptValidationWarning = showModalDialog(m_ReceiptValidationWarningPrefab);
			pushPopup(m_ReceiptValidationWarning, false);
		}
	}

	public void CloseReceiptValidationWarningDialog()
	{
		CloseDialog(ref m_ReceiptValidationWarning);
	}

	void CloseDialog(ref GameObject dialog)
	{
		if (dialog == null)
		{
			dialog = null;
			return;
		}
		m_ModalDialogs.Remove(dialog);
		m_PopupStack.Remove(dialog);
		UIDialog d = dialog.GetComponent<UIDialog>();
		if (d != null)
		{
			d.Close(true);
		}
		else
		{
			Destroy(dialog);
		}
		dialog = null;
	}

	// ---- gifts ----

	// A gift stays in the saved data until it is collected (a map reward's gift, with m_OnAccepted,
	// is offered again by its reward until then).
	public void EnqueueGift(GiftParameters gift)
	{
		if (gift != null)
		{
			if (gift.m_OnAccepted == null)
			{
				m_KeptGifts.Add(gift);
				gift.m_OnAccepted = () =>
				{
					m_KeptGifts.Remove(gift);
					SaveKeptGifts();
				};
				SaveKeptGifts();
			}
			m_QueuedGifts.Enqueue(gift);
		}
	}

	void SaveKeptGifts()
	{
		ArrayList kept = new ArrayList();
		foreach (GiftParameters gift in m_KeptGifts)
		{
			kept.Add(new ArrayList { gift.m_GiftType.ToString(), gift.m_Quantity, gift.m_TitleKey, gift.m_LoggingDescription });
		}
		LocalSaveData.setString(KEPT_GIFTS_KEY, ZMiniJSON.Encode(kept, false));
		LocalSaveData.save();
	}

	// Presents the next queued gift; without a gift popup every queued gift is accepted at once.
	public void ShowQueuedGifts()
	{
		if (m_GiftPopupPrefab == null)
		{
			while (m_QueuedGifts.Count > 0)
			{
				m_QueuedGifts.Dequeue().Accept();
			}
			return;
		}
		if (m_GiftPopup != null || m_QueuedGifts.Count == 0)
		{
			return;
		}
		m_GiftPopup = showModalDialog(m_GiftPopupPrefab);
		pushPopup(m_GiftPopup, true);
		UIGiftPresent present = m_GiftPopup.GetComponentInChildren<UIGiftPresent>(true);
		if (present != null)
		{
			present.Setup(m_QueuedGifts.Dequeue());
		}
		else
		{
			m_QueuedGifts.Dequeue().Accept();
		}
	}

	// ---- props flying to the HUD ----

	void OnAnimateToTargetEvent(AnimateToTargetEvent e)
	{
		StartCoroutine(crAnimateToTarget(e));
	}

	// Flies the prop from 'from' to 'target' under 'panel', each point seen through the camera of its own layer.
	public IEnumerator crAnimateToTarget(AnimateToTargetEvent e)
	{
		GameObject prop = e.prop;
		if (prop == null)
		{
			yield break;
		}
		Transform t = prop.transform;
		if (e.panel != null && t.parent != e.panel)
		{
			t.SetParent(e.panel, true);
		}
		int layer = e.panel != null ? e.panel.gameObject.layer : prop.layer;
		Vector3 start = e.from != null ? ToLayer(e.from, layer) : t.position;
		float fTime = 0f;
		while (fTime < m_AnimateToTargetTime && prop != null)
		{
			Vector3 end = e.target != null ? ToLayer(e.target, layer) : start;
			float f = fTime / m_AnimateToTargetTime;
			// Eases in, so the prop speeds up toward the target.
			t.position = Vector3.Lerp(start, end, f * f);
			fTime += Time.deltaTime;
			yield return null;
		}
		if (prop != null && e.target != null)
		{
			t.position = ToLayer(e.target, layer);
		}
		ZEventSystem.Raise(new AnimateToTargetCompleteEvent(prop));
		if (e.destroyOnArrival && prop != null)
		{
			Destroy(prop);
		}
	}

	static Vector3 ToLayer(Transform point, int layer)
	{
		if (point.gameObject.layer == layer)
		{
			return point.position;
		}
		Camera from = NGUITools.FindCameraForLayer(point.gameObject.layer);
		Camera to = NGUITools.FindCameraForLayer(layer);
		if (from == null || to == null || from == to)
		{
			return point.position;
		}
		Vector3 screen = from.WorldToScreenPoint(point.position);
		return to.ScreenToWorldPoint(screen);
	}

	// ---- helpers ----

	public static string Localize(string key, params object[] args)
	{
		if (string.IsNullOrEmpty(key))
		{
			return key;
		}
		string text = Localization.Exists(key) ? Localization.Get(key) : key;
		if (args == null || args.Length == 0)
		{
			return text;
		}
		try
		{
			return string.Format(text, args);
		}
		catch (FormatException)
		{
			return text;
		}
	}

	public static void setActiveSafe(GameObject go, bool bActive)
	{
		if (go != null && go.activeSelf != bActive)
		{
			go.SetActive(bActive);
		}
	}

	public static void setActiveSafe(Component c, bool bActive)
	{
		if (c != null)
		{
			setActiveSafe(c.gameObject, bActive);
		}
	}

	public static void setLabelTextSafe(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}

	public static void setSpriteNameSafe(UISprite sprite, string spriteName)
	{
		if (sprite != null)
		{
			sprite.spriteName = spriteName;
		}
	}

	public static void setButtonEnabledSafe(UIButton button, bool bEnabled)
	{
		if (button != null)
		{
			button.isEnabled = bEnabled;
		}
	}
}
