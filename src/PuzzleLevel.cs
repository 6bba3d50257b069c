using UnityEngine;
using System;
using System.Collections.Generic;

// One puzzle level, an asset (Resources/Levels/...json, "type": "PuzzleLevel"). m_Map holds one
// string per board row, top row first; each row lists one piece set id per column, separated by
// spaces (or , . :). The ids are looked up in m_Sets, then the level set's and the game's sets.
public class PuzzleLevel : ScriptableObject
{
	[Serializable]
	public class MatchBuilder
	{
		// Contiguous from 0: PuzzleLevelData indexes its builder list by the value.
		public enum eTypes
		{
			fill,
			fillNoSpecials,
			shuffle,
			initial,
		}

		public eTypes m_Type;
		// When set, pieces built this way avoid making matches where the set allows it.
		public bool m_AvoidMatches = true;
		// When set, pieces built this way take no add-on (special or blocker) mods.
		public bool m_NoAddOns = false;
	}

	[Serializable]
	public class CollectibleRequirement
	{
		[Serializable]
		public class SubRequirement
		{
			// The set id (or "col:row" spawn spots for droppers) this part of the goal collects.
			public List<string> m_ValidSpawns = new List<string>();
			public int m_Count;
			// The customer who orders it, for order levels.
			public CharacterType m_Character;
			public CustomerTypes m_OtherCustomerType;
		}

		public enum CTypes
		{
			None,
			Egg,
			Decorate,
			BoardReveal,
			BuildPath,
			CustomerOrder,
			Ice,
			Climber,
			Walker,
			Pie,
			Boss,
			BoardExpansion,
		}

		public CTypes m_Type = CTypes.None;
		public List<SubRequirement> m_Requirements = new List<SubRequirement>();

		// The number of customers an order level serves in all.
		public int combinedCustomers
		{
			get
			{
				if (m_Type != CTypes.CustomerOrder)
				{
					return 0;
				}
				return m_Requirements.Count;
			}
		}
	}

	[Serializable]
	public class CakeData
	{
		public string m_TopLeft;
		public string m_BottomRight;
		public int m_InitialDecorationLevel;
	}

	[Serializable]
	public class MysteryBoxItem
	{
		public string m_PieceSetID;
		public CommonLevelSetRes.ePrefabTypes m_PrefabType;
		public PuzzlePieceMod.eTypes m_ModType;
		public float m_Weight = 1f;
	}

	[Serializable]
	public class MysteryBoxContents
	{
		public string m_ID;
		public List<MysteryBoxItem> m_ItemOptions = new List<MysteryBoxItem>();

		public int GetRandomItemIndex()
		{
			float fTotal = 0f;
			foreach (MysteryBoxItem item in m_ItemOptions)
			{
				fTotal += Mathf.Max(0f, item.m_Weight);
			}
			float fRoll = UnityEngine.Random.Range(0f, fTotal);
			for (int i = 0; i < m_ItemOptions.Count; ++i)
			{
				fRoll -= Mathf.Max(0f, m_ItemOptions[i].m_Weight);
				if (fRoll < 0f)
				{
					return i;
				}
			}
			return m_ItemOptions.Count - 1;
		}
	}

	[Serializable]
	public class MysteryBoxData
	{
		public List<MysteryBoxContents> m_MysteryBoxContents = new List<MysteryBoxContents>();

		Dictionary<string, MysteryBoxContents> m_ByID;

		public void Build()
		{
			m_ByID = new Dictionary<string, MysteryBoxContents>();
			foreach (MysteryBoxContents mbc in m_MysteryBoxContents)
			{
				m_ByID[mbc.m_ID ?? string.Empty] = mbc;
			}
		}

		// An unknown or empty id gives the first contents listed.
		public MysteryBoxContents GetContents(string sID)
		{
			if (m_ByID == null)
			{
				Build();
			}
			MysteryBoxContents mbc;
			if (sID != null && m_ByID.TryGetValue(sID, out mbc))
			{
				return mbc;
			}
			return m_MysteryBoxContents.Count > 0 ? m_MysteryBoxContents[0] : null;
		}
	}

	[Serializable]
	public class WeightedPieceModLimited : PuzzlePieceSet.WeightedPieceMod
	{
		public int m_MaxOnBoard;
		public int m_MaxForPuzzle;
	}

	[Serializable]
	public class ClimberIntroSpot
	{
		public string m_Coords;
		public int m_RopeLength;
	}

	[Serializable]
	public class ClimberIntroData
	{
		public List<ClimberIntroSpot> m_IntroSpots = new List<ClimberIntroSpot>();
	}

	[Serializable]
	public class ClimberData
	{
		public string m_Bottom;
		public CharacterType m_Character;
	}

	// A block of ice over the cells from m_TopLeft to m_BottomRight that takes m_Hits to break.
	[Serializable]
	public class IceBlockData
	{
		public string m_TopLeft;
		public string m_BottomRight;
		public int m_Hits = 1;
	}

	// A pie over the cells from m_TopLeft to m_BottomRight, with m_Slices slices to fill.
	[Serializable]
	public class PieData
	{
		public string m_TopLeft;
		public string m_BottomRight;
		public int m_Slices = 1;
	}

	// A path follower starting at m_Start that walks to the exit at m_Exit.
	[Serializable]
	public class PathFollowerData
	{
		public string m_Start;
		public string m_Exit;
		public CharacterType m_Character;
	}

	// A switch that expands the board: hitting the piece at m_Coords opens expansion m_Index.
	[Serializable]
	public class SwitchControl
	{
		public string m_Coords;
		public int m_Index;
		public string m_RevealTopLeft;
		public string m_RevealBottomRight;
	}

	[Serializable]
	public class BossData
	{
		public bool m_UseBossOnThisLevel;
		public int m_Hits;
		public int m_MovesBetweenAttacks = 3;
	}

	[Serializable]
	public class CustomConfig
	{
		public bool m_OverrideSplashBonus;
		public PuzzleLevelGameRes.SplashBonusConfig m_SplashBonus = new PuzzleLevelGameRes.SplashBonusConfig();
		public bool m_OverrideCascadeLimit;
		public PuzzleLevelGameRes.CascadeLimit m_CascadeLimit = new PuzzleLevelGameRes.CascadeLimit();
	}

	[Serializable]
	public class NotificationGroup
	{
		public string m_GroupType;
		public string m_HeartsRefilledMessage;
		public string m_LapsedMessage;
	}

	// Layout and play
	public string[] m_Map = new string[0];
	public string m_NoShuffle = string.Empty;
	public string m_PregamePowerupSpots = string.Empty;
	public string m_Tags = string.Empty;
	public bool m_DisableMatchFour;
	public bool m_DisableColorRandomization;
	public bool m_Timed;
	public int m_TimeLimit;
	public int m_Moves = 20;
	public bool m_Hard;
	public bool m_Explosive;
	public string m_AssistanceStyle = "Default";

	// Objective. With no collectible (CTypes.None) the goal is the level's score goal.
	public CollectibleRequirement m_CollectibleInfo = new CollectibleRequirement();
	public int m_CollectibleAddInterval;
	public int m_CollectibleMaxPerType = 1;
	public List<int> m_StarScores = new List<int>();
	public string m_DisplayName = string.Empty;
	public string m_Objective = string.Empty;
	public string m_ForceHint = string.Empty;

	// Board content
	public PuzzlePieceSet[] m_Sets = new PuzzlePieceSet[0];
	public List<WeightedPieceModLimited> m_PieceAddOns = new List<WeightedPieceModLimited>();
	public List<MatchBuilder> m_MatchBuilders = new List<MatchBuilder>();
	public List<FillerData> m_Fills = new List<FillerData>();
	public List<PuzzleFTUESteps> m_FTUESteps = new List<PuzzleFTUESteps>();
	public List<Transport> m_Transports = new List<Transport>();
	public List<IceBlockData> m_IceBlocks = new List<IceBlockData>();

	// Obstacles and actors
	public List<ClimberData> m_Climbers = new List<ClimberData>();
	public ClimberIntroData m_ClimberIntroData = new ClimberIntroData();
	public List<PathFollowerData> m_PathFollowerData = new List<PathFollowerData>();
	public List<CakeData> m_Cakes = new List<CakeData>();
	public List<PieData> m_Pies = new List<PieData>();
	public WalkerData m_WalkerData;
	public List<SwitchControl> m_SwitchControls = new List<SwitchControl>();
	public BossData m_BossData = new BossData();
	public MysteryBoxData m_MysteryBoxData;
	public CustomConfig m_CustomConfig = new CustomConfig();
	public List<NotificationGroup> m_AsCurrentNotificationGroupList = new List<NotificationGroup>();

	public int rows { get { return m_Map.Length; } }
	public bool isTimed { get { return m_Timed; } }
}
