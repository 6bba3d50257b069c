/*
 * Keeps a set of time-limited rewards built from a JSON array in the game config. The array is
 * cached in local save data so the last known list is rebuilt once player prefs finish loading. On
 * each GameConfigUpdatedEvent the config value is compared with the current string; when it
 * differs, it is cached and parsed again. Every rebuild cleans up the existing events before
 * MicroEvent.Create builds new ones by type key. Each event applies its effect at once, through a
 * coroutine when its start date arrives, or through puzzle event listeners, and can record its
 * identifier in a comma-separated redeemed list. All coroutines run on the static Get instance, so
 * an enabled MicroEvents must exist before events are built.
 */
using PreviewLabs;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MicroEvents : MonoBehaviour
{
	/// <summary>
	/// Create rejects any entry whose SystemVersion is below this, including entries with no
	/// SystemVersion, which read as 0.0.
	/// </summary>
	private const double MICRO_EVENT_SYSTEM_VERSION = 1.0;
	private const string REDEEMED_MICRO_EVENTS_KEY = "RedeemedMicroEvents";
	private const string CACHED_MICRO_EVENTS_KEY = "CachedMicroEvents";
	private const string MICRO_EVENTS_CONFIG_KEY = "MicroEventsConfig";

	ZEventBank m_EventBank;

	public static MicroEvents Get;

	string m_ConfigString;
	List<MicroEvent> m_AvailableEvents = new List<MicroEvent>();

	/// <summary>
	/// Adds to oUserData the union of the local and server redeemed lists, joined by commas in set
	/// order, so "a,b" and "b,c" become the three identifiers a, b and c. An empty source string
	/// splits into one empty identifier, which joins the set too. Dictionary.Add throws if
	/// oUserData already holds the key.
	/// </summary>
	public static void MergeRedeemedEvents(ZUserData oLocalData, ZUserData oServerData, Dictionary<string, object> oUserData)
	{
		HashSet<string> redeemedEvents = new HashSet<string>();
		string[] localEvents = oLocalData.getString(REDEEMED_MICRO_EVENTS_KEY, string.Empty).Split(',');
		string[] serverEvents = oServerData.getString(REDEEMED_MICRO_EVENTS_KEY, string.Empty).Split(',');
		redeemedEvents.UnionWith(localEvents);
		redeemedEvents.UnionWith(serverEvents);

		string mergedEvents = string.Empty;
		foreach(string identifier in redeemedEvents)
		{
			mergedEvents += (mergedEvents.Length > 0 ? "," : string.Empty) + identifier;
		}
		oUserData.Add(REDEEMED_MICRO_EVENTS_KEY, mergedEvents);
	}

	void OnEnable()
	{
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<GameConfigUpdatedEvent>(OnGameConfigUpdatedEvent));
		// Get is the instance every MicroEvent uses to start and stop its coroutines.
		Get = this;
	}

	void OnDisable()
	{
		if(m_EventBank != null)
		{
			m_EventBank.RemoveAll();
		}
		Get = null;
	}

	void Start()
	{
		// Defers reading the cache until PreviewLabs.PlayerPrefs reports that it has loaded.
		PreviewLabs.PlayerPrefs.ExecuteAfterLoad(LoadCache);
	}

	void LoadCache()
	{
		m_ConfigString = LocalSaveData.getString(CACHED_MICRO_EVENTS_KEY, string.Empty);
		RefreshMicroEvents();
	}

	void OnGameConfigUpdatedEvent(GameConfigUpdatedEvent e)
	{
		string configString = Config.getValue<string>(MICRO_EVENTS_CONFIG_KEY, string.Empty);
		// Only a changed string triggers a rebuild, so an unchanged config leaves running
		// coroutines, listeners and applied bonuses untouched.
		if(m_ConfigString != configString)
		{
			m_ConfigString = configString;
			LocalSaveData.setString(CACHED_MICRO_EVENTS_KEY, m_ConfigString);
			RefreshMicroEvents();
		}
	}

	void RefreshMicroEvents()
	{
		// Cleanup stops each old event's coroutines and reverts any modifier it applied before the
		// list is replaced.
		foreach(MicroEvent microEvent in m_AvailableEvents)
		{
			microEvent.Cleanup();
		}
		m_AvailableEvents.Clear();

		// An empty or non-array string decodes to something other than an ArrayList, which leaves
		// the list empty.
		ArrayList eventsList = ZMiniJSON.Decode(m_ConfigString, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
		if(eventsList != null)
		{
			for(int i = 0; i < eventsList.Count; i++)
			{
				Hashtable table = (Hashtable)eventsList[i];
				MicroEvent newEvent = MicroEvent.Create(table);
				if(newEvent != null)
				{
					m_AvailableEvents.Add(newEvent);
				}
			}
		}
	}

	/// <summary>
	/// Base for every event type: parses the shared identifier, date window and minimum level, and
	/// provides timing, redemption and cleanup helpers.
	/// </summary>
	abstract class MicroEvent
	{
		/// <summary>
		/// Returns null for an old SystemVersion, an unknown type or a failed parse. Either
		/// spelling of each type key selects the same subclass, and a null type matches no case.
		/// </summary>
		public static MicroEvent Create(Hashtable table)
		{
			double systemVersion = table.ExtractValue("SystemVersion", 0.0);
			if(systemVersion < MICRO_EVENT_SYSTEM_VERSION)
				return null;

			string type = null;
			// The current "Type" key is read first, and the older "type" key is used only when
			// that yields nothing.
			JSONHelper.TryGetString(table, TYPE_KEY, ref type);
			if(string.IsNullOrEmpty(type))
			{
				JSONHelper.TryGetString(table, TYPE_KEY_DEPRECATED, ref type);
			}

			MicroEvent newEvent = null;
			switch(type)
			{
				case UnlimitedLivesEvent.TYPE_KEY:
				case UnlimitedLivesEvent.TYPE_KEY_DEPRECATED:
					newEvent = new UnlimitedLivesEvent(table);
					break;
				case AdditionalMovesEvent.TYPE_KEY:
				case AdditionalMovesEvent.TYPE_KEY_DEPRECATED:
					newEvent = new AdditionalMovesEvent(table);
					break;
				case ReducedLivesTimerEvent.TYPE_KEY:
				case ReducedLivesTimerEvent.TYPE_KEY_DEPRECATED:
					newEvent = new ReducedLivesTimerEvent(table);
					break;
				case BonusGoldEvent.TYPE_KEY:
				case BonusGoldEvent.TYPE_KEY_DEPRECATED:
					newEvent = new BonusGoldEvent(table);
					break;
				case PregamePowerupEvent.TYPE_KEY:
				case PregamePowerupEvent.TYPE_KEY_DEPRECATED:
					newEvent = new PregamePowerupEvent(table);
					break;
			}

			if(newEvent == null || newEvent.ParseFailed)
			{
				// A rejected event still gets Cleanup, so any coroutine or listener its
				// constructor started is released.
				if(newEvent != null)
					newEvent.Cleanup();
				return null;
			}

			return newEvent;
		}

		private const string IDENTIFIER_KEY_DEPRECATED = "identifier";
		private const string START_DATE_KEY_DEPRECATED = "start_date";
		private const string END_DATE_KEY_DEPRECATED = "end_date";
		private const string TYPE_KEY_DEPRECATED = "type";
		private const string TYPE_KEY = "Type";

		public DateTime m_StartDate;
		/// <summary>
		/// With no EndDate configured this keeps DateTime.MinValue, so IsAvailable returns false
		/// for that event and crWaitTillEnded completes on its first step.
		/// </summary>
		public DateTime m_EndDate;
		public string m_Identifier;
		/// <summary>
		/// Stays 0 when MinLevel is absent.
		/// </summary>
		public int m_MinLevel;

		/// <summary>
		/// Every coroutine started on Get is recorded here so Cleanup can stop it.
		/// </summary>
		protected List<Coroutine> m_CoroutinesToCleanup = new List<Coroutine>();

		protected MicroEvent(Hashtable table)
		{
			string startDateStr = null;
			string endDateStr = null;

			// Each required field tries the current key and then the older one, and |= keeps
			// ParseFailed true once any step fails.
			ParseFailed |= !(JSONHelper.TryGetString(table, "UniqueID", ref m_Identifier) || JSONHelper.TryGetString(table, IDENTIFIER_KEY_DEPRECATED, ref m_Identifier));
			ParseFailed |= !(JSONHelper.TryGetString(table, "StartDate", ref startDateStr) || JSONHelper.TryGetString(table, START_DATE_KEY_DEPRECATED, ref startDateStr));
			// A missing start string stays null, and TryParse fails on it.
			ParseFailed |= !DateTime.TryParse(startDateStr, out m_StartDate);

			// The end date is optional; only a value that is present but unparseable fails the
			// parse.
			JSONHelper.TryGetString(table, "EndDate", ref endDateStr);
			if(string.IsNullOrEmpty(endDateStr))
				JSONHelper.TryGetString(table, END_DATE_KEY_DEPRECATED, ref endDateStr);
			if(!string.IsNullOrEmpty(endDateStr))
				ParseFailed |= !DateTime.TryParse(endDateStr, out m_EndDate);

			JSONHelper.TryGetInt(table, "MinLevel", ref m_MinLevel);
		}

		protected bool ParseFailed
		{
			get; set;
		}

		protected void CallbackWhenAvailable(Action callback)
		{
			// MicroEvent is not a MonoBehaviour, so its coroutines are hosted on the MicroEvents
			// instance.
			m_CoroutinesToCleanup.Add(Get.StartCoroutine(crWaitTillAvailable(callback)));
		}

		protected void CallbackWhenEnded(Action callback)
		{
			m_CoroutinesToCleanup.Add(Get.StartCoroutine(crWaitTillEnded(callback)));
		}

		/// <summary>
		/// Polls once per frame until the start date, then calls back only if the event is still
		/// available, so a passed end date or an unmet level skips the callback.
		/// </summary>
		IEnumerator crWaitTillAvailable(Action callback)
		{
			while(DateTime.Now < m_StartDate)
				yield return null;

			if(IsAvailable())
				callback();
		}

		IEnumerator crWaitTillEnded(Action callback)
		{
			while(DateTime.Now < m_EndDate)
				yield return null;

			callback();
		}

		/// <summary>
		/// Available from m_StartDate through m_EndDate, both inclusive, for users at or above
		/// m_MinLevel.
		/// </summary>
		public virtual bool IsAvailable()
		{
			if(DateTime.Now < m_StartDate)
				return false;
			if(DateTime.Now > m_EndDate)
				return false;

			if(LiveOpsCommon.IsUserAtMinLevel(m_MinLevel) == false)
				return false;

			return true;
		}

		/// <summary>
		/// Matches the identifier exactly against each comma-separated entry of the redeemed string
		/// in the LocalAndServer store.
		/// </summary>
		protected bool AlreadyRedeemed()
		{
			string redeemedEvents = zCurrentUser.instance.getString(REDEEMED_MICRO_EVENTS_KEY, string.Empty, UserDataStore.LocalAndServer);
			string[] splitEvents = redeemedEvents.Split(',');
			for(int i = 0; i < splitEvents.Length; i++)
			{
				if(m_Identifier == splitEvents[i])
					return true;
			}

			return false;
		}

		protected void Redeem()
		{
			if(!AlreadyRedeemed())
			{
				string redeemedEvents = zCurrentUser.instance.getString(REDEEMED_MICRO_EVENTS_KEY, string.Empty, UserDataStore.LocalAndServer);
				// The comma is added only after the first entry, so "" becomes "id1" and "id1"
				// becomes "id1,id2".
				redeemedEvents += (redeemedEvents.Length > 0 ? "," : string.Empty) + m_Identifier;
				zCurrentUser.instance.setString(REDEEMED_MICRO_EVENTS_KEY, redeemedEvents, UserDataStore.LocalAndServer);
			}
		}

		/// <summary>
		/// Stops the recorded coroutines, then lets the subclass undo its effect through
		/// CleanupInternal.
		/// </summary>
		public void Cleanup()
		{
			foreach(Coroutine crWaiting in m_CoroutinesToCleanup)
			{
				if(crWaiting != null)
					Get.StopCoroutine(crWaiting);
			}
			CleanupInternal();
		}

		protected virtual void CleanupInternal()
		{}
	}

	/// <summary>
	/// Grants unlimited lives once per identifier: either until the event ends, or for a fixed
	/// Duration.
	/// </summary>
	class UnlimitedLivesEvent : MicroEvent
	{
		public const string TYPE_KEY_DEPRECATED = "unlimited_lives";
		const string ACTIVE_WHILE_EVENT_IS_KEY_DEPRECATED = "active_while_event_is";
		const string DURATION_KEY_DEPRECATED = "duration";
		public const string TYPE_KEY = "UnlimitedLives";
		const string ACTIVE_WHILE_EVENT_IS_KEY = "ActiveWhileEventIs";
		const string DURATION_KEY = "Duration";

		bool m_ActiveWhileEventIs;
		int m_Duration;

		public UnlimitedLivesEvent(Hashtable table) :
			base(table)
		{
			ParseFailed |= !(JSONHelper.TryGetBool(table, ACTIVE_WHILE_EVENT_IS_KEY, ref m_ActiveWhileEventIs) || JSONHelper.TryGetBool(table, ACTIVE_WHILE_EVENT_IS_KEY_DEPRECATED, ref m_ActiveWhileEventIs));
			// Duration is required only when the gift is not tied to the event's end.
			if(m_ActiveWhileEventIs == false)
				ParseFailed |= !(JSONHelper.TryGetInt(table, DURATION_KEY, ref m_Duration) || JSONHelper.TryGetInt(table, DURATION_KEY_DEPRECATED, ref m_Duration));

			if(ParseFailed)
				return;

			// A redeemed event grants nothing, and one whose window has already passed is never
			// scheduled.
			if(AlreadyRedeemed() == false)
			{
				if(IsAvailable())
				{
					Give();
				}
				else if(DateTime.Now < m_StartDate)
				{
					CallbackWhenAvailable(Give);
				}
			}
		}

		void Give()
		{
			if(m_ActiveWhileEventIs)
			{
				// Converts the time left until the end date to whole seconds, so an end two hours
				// away gives 7200.
				int durationSeconds = (int) (m_EndDate - DateTime.Now).TotalSeconds;
				zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.UnlimitedHeartSeconds, durationSeconds, 
					acceptDialog: false, completeLoggingDescription: "Unlimited Lives Micro Event");
			}
			else
			{
				zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.UnlimitedHeart, m_Duration,
					acceptDialog: false, completeLoggingDescription: "Unlimited Lives Micro Event");
			}
			Redeem();
		}
	}

	/// <summary>
	/// Shortens the standard life refill time by Amount minutes while the event runs. The modifier
	/// is applied in every session, but an already-running refill timer is moved forward only once
	/// per identifier.
	/// </summary>
	class ReducedLivesTimerEvent : MicroEvent
	{
		public const string TYPE_KEY_DEPRECATED = "reduced_lives_timer";
		public const string AMOUNT_KEY_DEPRECATED = "amount";
		public const string TYPE_KEY = "ReducedLivesTimer";
		public const string AMOUNT_KEY = "Amount";

		int m_Modifier;
		bool m_Given;
		Coroutine m_Waiting;

		public ReducedLivesTimerEvent(Hashtable table) :
			base(table)
		{
			ParseFailed |= !(JSONHelper.TryGetInt(table, AMOUNT_KEY, ref m_Modifier) || JSONHelper.TryGetInt(table, AMOUNT_KEY_DEPRECATED, ref m_Modifier));

			if(ParseFailed)
				return;

			if(IsAvailable())
			{
				Give();
			}
			else if(DateTime.Now < m_StartDate)
			{
				CallbackWhenAvailable(Give);
			}
		}

		void Give()
		{
			m_CoroutinesToCleanup.Add(Get.StartCoroutine(crWaitForProgressTracking()));
		}

		IEnumerator crWaitForProgressTracking()
		{
			// Waits each frame until the game's progress tracking exists before touching lives.
			while(Game.Get.progressTracking == null)
				yield return null;

			ProgressTracking.Life life = Game.Get.progressTracking.GetLife(ProgressTracking.LifeType.LifeType_Standard);
			life.addLifeTimeModifier -= m_Modifier;
			// m_Given records that the modifier is applied, so CleanupInternal reverts it exactly
			// once.
			m_Given = true;
			// Reverts the modifier when the end date arrives, even if the event is never rebuilt.
			CallbackWhenEnded(CleanupInternal);

			if(AlreadyRedeemed() == false)
			{
				DateTime lifeRefreshDate;
				if(life.hasTimerStarted(out lifeRefreshDate))
				{
					// TimeSpan(0, m_Modifier, 0) is m_Modifier minutes, so an Amount of 5 moves a
					// running refill five minutes earlier.
					lifeRefreshDate -= new TimeSpan(0, m_Modifier, 0);
					LocalSaveData.setDate(life.GetLifeRefreshDateSaveKey(), lifeRefreshDate, FBUtil.GetDateFormat());
				}

				Redeem();
			}
		}

		/// <summary>
		/// Reached both from the end-date coroutine and from Cleanup; the m_Given check keeps a
		/// second call from adding the modifier back twice.
		/// </summary>
		protected override void CleanupInternal()
		{
			if(m_Given)
			{
				ProgressTracking.Life life = Game.Get.progressTracking.GetLife(ProgressTracking.LifeType.LifeType_Standard);
				life.addLifeTimeModifier += m_Modifier;
				m_Given = false;
			}
		}
	}

	/// <summary>
	/// Adds Amount moves at every puzzle's intro board setup while the event is available; it never
	/// records a redemption.
	/// </summary>
	class AdditionalMovesEvent : MicroEvent
	{
		public const string TYPE_KEY_DEPRECATED = "additional_moves";
		const string AMOUNT_KEY_DEPRECATED = "amount";
		public const string TYPE_KEY = "AdditionalMoves";
		const string AMOUNT_KEY = "Amount";

		int m_Amount;

		ZEventBank m_EventBank;

		public AdditionalMovesEvent(Hashtable table) :
			base(table)
		{
			ParseFailed |= !(JSONHelper.TryGetInt(table, AMOUNT_KEY, ref m_Amount) || JSONHelper.TryGetInt(table, AMOUNT_KEY_DEPRECATED, ref m_Amount));

			if(ParseFailed)
				return;

			m_EventBank = new ZEventBank(
				ZEventBank.Listener<PuzzlePresentationEvent>(OnPuzzlePresentationEvent));
		}

		protected override void CleanupInternal()
		{
			// The bank is null when parsing failed, because the constructor returned before
			// creating it.
			if(m_EventBank != null)
			{
				m_EventBank.RemoveAll();
			}
		}

		void OnPuzzlePresentationEvent(PuzzlePresentationEvent e)
		{
			if(IsAvailable())
			{
				if(e.type == PuzzlePresentationEvent.types.IntroBoardSetup)
					Puzzle.get.movesEvent.AddMoves(m_Amount);
			}
		}
	}

	/// <summary>
	/// Grants Amount of a named pregame powerup for each puzzle played while the event is
	/// available. An unrecognised powerup name fails the parse.
	/// </summary>
	class PregamePowerupEvent : MicroEvent
	{
		public const string TYPE_KEY_DEPRECATED = "pregame_powerup";
		const string POWERUP_KEY_DEPRECATED = "powerup";
		const string AMOUNT_KEY_DEPRECATED = "amount";
		public const string TYPE_KEY = "PregamePowerup";
		const string POWERUP_KEY = "Powerup";
		const string AMOUNT_KEY = "Amount";

		int m_Amount;
		zFriendFlixUser.GiftTypes m_Type;

		ZEventBank m_EventBank;

		public PregamePowerupEvent(Hashtable table) :
			base(table)
		{
			ParseFailed |= !(JSONHelper.TryGetInt(table, AMOUNT_KEY, ref m_Amount) || JSONHelper.TryGetInt(table, AMOUNT_KEY_DEPRECATED, ref m_Amount));

			string powerupString = string.Empty;
			ParseFailed |= !(JSONHelper.TryGetString(table, POWERUP_KEY, ref powerupString) || JSONHelper.TryGetString(table, POWERUP_KEY_DEPRECATED, ref powerupString));
			m_Type = zFriendFlixUser.instance.getGiftType(powerupString);
			ParseFailed |= m_Type == zFriendFlixUser.GiftTypes.invalid;

			if(ParseFailed)
				return;

			m_EventBank = new ZEventBank(
				ZEventBank.Listener<PuzzlePresentationEvent>(OnPuzzlePresentationEvent));
		}

		protected override void CleanupInternal()
		{
			if(m_EventBank != null)
			{
				m_EventBank.RemoveAll();
			}
		}

		void OnPuzzlePresentationEvent(PuzzlePresentationEvent e)
		{
			if(IsAvailable())
			{
				// When the pregame UI finishes, the gift is added and enabled. When the powerup
				// pregame step finishes, the same amount is removed from the enabled count and the
				// powerup is disabled.
				if(e.type == PuzzlePresentationEvent.types.PregameUIFinished || e.type == PuzzlePresentationEvent.types.PowerupPregameFinish)
				{
					PowerupInventoryEvent.Inventory inv = Game.Get.powerupInventory.getInv(m_Type);
					// An inventory lookup that returns null is skipped without effect.
					if(inv != null)
					{
						if(e.type == PuzzlePresentationEvent.types.PregameUIFinished)
						{
							inv.gifted(m_Amount, m_Identifier);
							inv.ForceOrAddEnabled(m_Amount);
						}
						else
						if(e.type == PuzzlePresentationEvent.types.PowerupPregameFinish)
						{
							inv.ForceOrAddEnabled(-m_Amount);
							inv.ForceDisabled();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Raises the promotion bonus of listed IAP products during the event window and removes it
	/// when the window ends or the event is cleaned up.
	/// </summary>
	class BonusGoldEvent : MicroEvent
	{
		public const string TYPE_KEY_DEPRECATED = "bonus_gold";
		const string LIST_KEY_DEPRECATED = "products";
		const string IAP_KEY_DEPRECATED = "identifier";
		const string AMOUNT_KEY_DEPRECATED = "amount";
		public const string TYPE_KEY = "BonusGold";
		const string LIST_KEY = "Products";
		const string IAP_KEY = "Identifier";
		const string AMOUNT_KEY = "Amount";

		class Bonus
		{
			public string m_Identifier;
			public int m_Amount;
			public IAPManager.zIAPProduct m_Product;

			public Bonus(string identifier, int amount, IAPManager.zIAPProduct product)
			{
				m_Identifier = identifier;
				m_Amount = amount;
				m_Product = product;
			}
		}

		List<Bonus> m_Bonuses = new List<Bonus>();
		bool m_Given;

		public BonusGoldEvent(Hashtable table) :
			base(table)
		{
			ArrayList productsList = null;
			// Products is required. Each entry must be an object with an identifier, an amount and
			// a product known to IAPManager, and one bad entry rejects the whole event.
			ParseFailed |= !(JSONHelper.TryGetArray(table, LIST_KEY, ref productsList) || JSONHelper.TryGetArray(table, LIST_KEY_DEPRECATED, ref productsList));

			if(ParseFailed == false)
			{
				foreach(object entry in productsList)
				{
					Hashtable productKeyValues = entry as Hashtable;
					if(productKeyValues != null)
					{
						string identifier = string.Empty;
						int amount = 0;

						ParseFailed |= !(JSONHelper.TryGetString(productKeyValues, IAP_KEY, ref identifier) || JSONHelper.TryGetString(productKeyValues, IAP_KEY_DEPRECATED, ref identifier));
						ParseFailed |= !(JSONHelper.TryGetInt(productKeyValues, AMOUNT_KEY, ref amount) || JSONHelper.TryGetInt(productKeyValues, AMOUNT_KEY_DEPRECATED, ref amount));

						IAPManager.zIAPProduct product = IAPManager.instance.getIAPProduct(identifier);
						ParseFailed |= product == null;

						if(ParseFailed == false)
						{
							m_Bonuses.Add(new Bonus(identifier, amount, product));
						}
					}
					else
					{
						ParseFailed = true;
					}
				}
			}

			if(ParseFailed)
				return;

			if(IsAvailable())
			{
				Give();
			}
			else if(DateTime.Now < m_StartDate)
			{
				CallbackWhenAvailable(Give);
			}
		}

		void Give()
		{
			// For example, a bonus of 100 on a product at 0 raises it to 100 until the end date,
			// then returns it to 0.
			m_Given = true;
			foreach(Bonus bonus in m_Bonuses)
			{
				bonus.m_Product.promotionBonusAmount += bonus.m_Amount;
			}
			CallbackWhenEnded(CleanupInternal);
		}

		protected override void CleanupInternal()
		{
			// m_Given keeps the subtraction from happening twice when both the end-date coroutine
			// and Cleanup run.
			if(m_Given)
			{
				foreach(Bonus bonus in m_Bonuses)
				{
					bonus.m_Product.promotionBonusAmount -= bonus.m_Amount;
				}
				m_Given = false;
			}
		}
	}
}
