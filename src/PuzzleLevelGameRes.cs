/*
 * Groups settings into nested serializable classes whose defaults come from field initializers,
 * gathered in the public fields at the end. Most groups are plain data, but a few compute from
 * their values: the splash bonus for a cascade, the cascade limit for an assistance level,
 * special-piece lookups by mod type or match shape, and the collectible cheer test.
 * PuzzleLevel.CustomConfig can carry its own SplashBonusConfig and CascadeLimit in place of these.
 * CascadeLimit keeps state between calls, so its Evaluate must run before its Reached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// The game-wide puzzle settings: timings, effects, special pieces, the piece sets every level can
// name and the add-on mods sets can draw.
public class PuzzleLevelGameRes : ScriptableObject
{
	// Pieces broken in the n-th cascade of a move get a splash bonus that multiplies their score.
	[Serializable]
	public class SplashBonusConfig
	{
		public int m_FirstCascade = 2;
		public int m_BonusPerCascade = 1;
		public int m_MaxBonus = 4;

		/// <summary>
		/// With the defaults (first 2, 1 per cascade, max 4), cascade 1 gives 0, cascade 2 gives 1,
		/// cascade 3 gives 2, and cascade 7 gives min(4, 6) = 4.
		/// </summary>
		public int CalcBonus(int nCascade)
		{
			if (nCascade < m_FirstCascade)
			{
				return 0;
			}
			return Mathf.Min(m_MaxBonus, (nCascade - m_FirstCascade + 1) * m_BonusPerCascade);
		}
	}

	[Serializable]
	public class SplashBonusSettings
	{
		public SplashBonusConfig m_Config = new SplashBonusConfig();
	}

	// Past the limit, fills stop handing out pieces that match on landing, so cascades end.
	[Serializable]
	public class CascadeLimit
	{
		public int m_Limit = 8;
		public int m_PerAssistanceLevel = 1;

		/// <summary>
		/// Holds whatever the last Evaluate computed, and stays 0 until Evaluate is first called.
		/// </summary>
		public int limit { get; private set; }

		/// <summary>
		/// Returns how many cascades remain before the limit, which is negative once it is passed.
		/// A negative assistance level counts as 0. With the defaults and assistance level 2, the
		/// limit is 8 + 1 * 2 = 10, so cascade 7 returns 3.
		/// </summary>
		public int Evaluate(int nCascade, int nAssistanceLevel)
		{
			limit = m_Limit + m_PerAssistanceLevel * Mathf.Max(0, nAssistanceLevel);
			return limit - nCascade;
		}

		/// <summary>
		/// Compares against the limit stored by the last Evaluate call; before any call that limit
		/// is 0, so every non-negative cascade counts as reached.
		/// </summary>
		public bool Reached(int nCascade)
		{
			return nCascade >= limit;
		}
	}

	[Serializable]
	public class CascadeSettings
	{
		public CascadeLimit m_DefaultLimit = new CascadeLimit();
		public int m_PostRoundUseAllPiecesCascadeLimit = 3;
	}

	[Serializable]
	public class PowerupConfig
	{
		public int m_ExtraMoves = 5;
		public float m_PresentationTime = 1f;
	}

	[Serializable]
	public class PowerupSettings
	{
		public PowerupConfig m_Config = new PowerupConfig();
	}

	[Serializable]
	public class SwapSettings
	{
		public PieceEffect m_TouchHoldEffect = new PieceEffect();
		public PieceEffect m_TouchEffect = new PieceEffect();
		public PieceEffect m_SwapEffect = new PieceEffect();
		public float m_SwapTime = 0.2f;
		public float m_SwapScale = 0.1f;
		public int m_SwapSpins = 0;
		public bool m_NoMovesForTap;
	}

	[Serializable]
	public class SpecialPieceSettings
	{
		public PuzzlePieceMod.eTypes m_Type;
		// The object attached to a piece to make it this special: it holds the PuzzlePieceMod and
		// the SpecialPiece.
		public GameObject m_Prefab;
		public bool m_TapToActivate;
	}

	// The special piece a match shape makes.
	[Serializable]
	public class MatchCreates
	{
		public MatchThree.EMatchType m_Match;
		public PuzzlePieceMod.eTypes m_Creates;
	}

	[Serializable]
	public class FatRowAndColumnClearInfo
	{
		public PieceEffect m_RowClearEffect = new PieceEffect();
		public PieceEffect m_ColumnClearEffect = new PieceEffect();
		public PieceEffect m_ActivateEffect = new PieceEffect();
	}

	[Serializable]
	public class MysteryBoxInfo
	{
		public float m_BoxOpenTime = 0.5f;
		public float m_SpinSoundDelay;
		public string m_SpinLoopSound;
		public string m_SpinLoopTailSound;
	}

	[Serializable]
	public class SpecialPieceInfo
	{
		public List<SpecialPieceSettings> m_Settings = new List<SpecialPieceSettings>();
		public List<MatchCreates> m_MatchCreates = new List<MatchCreates>();
		public AnimationClip m_hideAnimClip;
		public FatRowAndColumnClearInfo m_FatRowAndColumnClear = new FatRowAndColumnClearInfo();
		public MysteryBoxInfo m_MysteryBox = new MysteryBoxInfo();

		public SpecialPieceSettings GetSettings(PuzzlePieceMod.eTypes eType)
		{
			// Returns the first entry for the type, or null when the list has none.
			return m_Settings.Find(s => s.m_Type == eType);
		}

		public PuzzlePieceMod.eTypes GetCreates(MatchThree.EMatchType eMatch)
		{
			MatchCreates mc = m_MatchCreates.Find(m => m.m_Match == eMatch);
			return mc != null ? mc.m_Creates : PuzzlePieceMod.eTypes.invalid;
		}
	}

	[Serializable]
	public class FillSettings
	{
		public float m_PreFillDelay = 0.05f;
		public int m_MaxConcurrentBlockBreaks = 16;
		public float m_FallAcceleration = 40f;
		public float m_FallMaxSpeed = 16f;
	}

	[Serializable]
	public class AttaboySettings
	{
		public int m_CascadeCount = 3;
		public int m_MaxPerGame = 3;
		public int m_CollectiblesForCheer = 3;

		public bool EnoughCollectiblesForCheer(PuzzleLevel.CollectibleRequirement.CTypes eType, int nCount)
		{
			// A level with no collectible never cheers; with the default of 3, the third
			// collectible is the first that qualifies.
			return eType != PuzzleLevel.CollectibleRequirement.CTypes.None && nCount >= m_CollectiblesForCheer;
		}
	}

	public SplashBonusSettings m_SplashBonusSettings = new SplashBonusSettings();
	public CascadeSettings m_CascadeSettings = new CascadeSettings();
	public PowerupSettings m_PowerupSettings = new PowerupSettings();
	public SwapSettings m_SwapSettings = new SwapSettings();
	public SpecialPieceInfo m_SpecialPieceInfo = new SpecialPieceInfo();
	public FillSettings m_FillSettings = new FillSettings();
	public AttaboySettings m_AttaboySettings = new AttaboySettings();
	public PuzzlePieceSet[] m_Sets = new PuzzlePieceSet[0];
	// One mod prefab per PuzzlePieceSet.WeightedPieceMod.eMod, in that order.
	public PuzzlePieceMod[] m_PieceAddOns = new PuzzlePieceMod[0];
}
