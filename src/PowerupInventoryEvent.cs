using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's powerups: one Inventory per powerup gift type (definitions in
/// Resources/Powerups/PowerupInventory), the count owned kept as user data locally and on the
/// server, and how many are switched on for the coming round. The inventory is raised as an event
/// whenever a count changes, so the powerup buttons can follow it.
/// </summary>
public class PowerupInventoryEvent : ZGameEvent
{
	[System.Serializable]
	public class Powerup
	{
		public zFriendFlixUser.GiftTypes m_Type;
		public string m_PresSelectFTUEText;
	}

	public class Inventory
	{
		PowerupInventoryEvent m_Owner;
		Powerup m_Powerup;
		int m_nEnabled;
		bool m_bForcedDisabled;

		public Inventory(PowerupInventoryEvent oOwner, Powerup oPowerup)
		{
			m_Owner = oOwner;
			m_Powerup = oPowerup;
		}

		public Powerup getPowerup
		{
			get { return m_Powerup; }
		}

		string SaveKey
		{
			get { return "Powerup_" + m_Powerup.m_Type; }
		}

		public int count
		{
			get { return zCurrentUser.instance.getInt(SaveKey, 0, UserDataStore.LocalAndServer); }
		}

		/// <summary>
		/// How many are switched on for the coming round, beyond what the player picks.
		/// </summary>
		public int enabledCount
		{
			get { return m_nEnabled; }
		}

		public bool forcedDisabled
		{
			get { return m_bForcedDisabled; }
		}

		public void gifted(int nQuantity, string sSource)
		{
			zCurrentUser.instance.setInt(SaveKey, Mathf.Max(0, count + nQuantity), UserDataStore.LocalAndServer);
			zCurrentUser.instance.save(UserDataStore.LocalAndServer);
			Debug.Log("Powerup " + m_Powerup.m_Type + " +" + nQuantity + " (" + sSource + "): " + count);
			m_Owner.Changed(this);
		}

		/// <summary>
		/// Adds to the switched-on count (a negative amount takes back), never below zero.
		/// </summary>
		public void ForceOrAddEnabled(int nQuantity)
		{
			m_nEnabled = Mathf.Max(0, m_nEnabled + nQuantity);
			m_bForcedDisabled = false;
			m_Owner.Changed(this);
		}

		public void ForceDisabled()
		{
			m_nEnabled = 0;
			m_bForcedDisabled = true;
			m_Owner.Changed(this);
		}
	}

	public class Settings : ScriptableObject
	{
		public List<Powerup> m_Powerups = new List<Powerup>();
	}

	const string RESOURCE_PATH = "Powerups/PowerupInventory";

	static PowerupInventoryEvent ms_Instance;

	Dictionary<zFriendFlixUser.GiftTypes, Inventory> m_Inventories = new Dictionary<zFriendFlixUser.GiftTypes, Inventory>();

	public PowerupInventoryEvent()
	{
		Settings oSettings = Resources.Load(RESOURCE_PATH) as Settings;
		if (oSettings != null)
		{
			foreach (Powerup oPowerup in oSettings.m_Powerups)
			{
				m_Inventories[oPowerup.m_Type] = new Inventory(this, oPowerup);
			}
		}
	}

	/// <summary>
	/// The player's inventory (Game.powerupInventory).
	/// </summary>
	public static PowerupInventoryEvent instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = new PowerupInventoryEvent();
			}
			return ms_Instance;
		}
	}

	/// <summary>
	/// The inventory that changed last, for listeners.
	/// </summary>
	public Inventory changed { get; private set; }

	/// <summary>
	/// Null for a gift type that is no powerup; bReportMissing logs that case.
	/// </summary>
	public Inventory getInv(zFriendFlixUser.GiftTypes eType, bool bReportMissing = true)
	{
		Inventory oInventory;
		if (!m_Inventories.TryGetValue(eType, out oInventory) && bReportMissing)
		{
			Debug.Log("No powerup inventory for " + eType);
		}
		return oInventory;
	}

	void Changed(Inventory oInventory)
	{
		changed = oInventory;
		ZEventSystem.Raise(this);
	}
}
