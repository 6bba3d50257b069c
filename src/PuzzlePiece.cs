/*
 * Holds one board piece: its matching rules, its attached special-piece mod, its hint and die
 * animations, and its own motion toward its board spot. Setup registers the piece with the puzzle,
 * and Detach undoes that exactly once, whether it is reached through Die, RemoveFromBoard or
 * OnDestroy. SwapToCR and FallToSpot only set the IsAnimatingTo and IsMoving state and its
 * parameters. Update then advances one of three states per frame in priority order: a running die
 * timer, a timed glide, or an accelerating fall. Both kinds of motion aim at targetLocalPosition,
 * read fresh each frame, so reassigning the board spot mid-motion redirects the piece.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// A piece on the board. Its board spot says where it belongs; it moves there itself, falling
// after a fill or gliding through a swap, and says so through IsMoving and IsAnimatingTo.
public class PuzzlePiece : MonoBehaviour
{
	/// <summary>
	/// IsMatching checks these before it compares piece types: nonmatching on either side fails,
	/// multimatching on either side succeeds, and otherwise both must share a piece type other than
	/// none.
	/// </summary>
	public enum eMatchingTypes
	{
		nonmatching,	// never matches (blockers, droppers)
		matching,		// matches pieces of its own piece type
		multimatching,	// matches any matching piece
	}

	// Stored in sbytes by the board analyzer, so the values must stay below 128.
	public enum eMatchingPieceType : sbyte
	{
		none,
		p1,
		p2,
		p3,
		p4,
		p5,
		p6,
		p7,
		p8,
	}

	/// <summary>
	/// In the code here, Die treats silent the same as bPlayAnim false or a non-positive m_DieTime,
	/// destroying the object at once.
	/// </summary>
	public enum eDieModes
	{
		normal,		// plays its die clip
		silent,		// goes at once, without effects
		collect,	// flies off to the goal
	}

	/// <summary>
	/// PlayAnim sends effect to the effect layer and everything else to the basic layer;
	/// StopAllAnims with piece stops every layer except the effect one.
	/// </summary>
	public enum eAnimLayers
	{
		piece,
		effect,
		all,
	}

	/// <summary>
	/// GetAnimLayer converts this to eAnimLayer by integer value, so both enums must list their
	/// layers in the same order.
	/// </summary>
	public enum GemAnimLayer
	{
		Basic,
		Procedural,
		Effect,
	}

	public eMatchingTypes m_MatchingType = eMatchingTypes.matching;
	public eMatchingPieceType m_MatchingPieceType = eMatchingPieceType.none;
	public eDieModes m_DieMode = eDieModes.normal;
	public Color m_FXColor = Color.white;
	public bool m_Selectable = true;
	public bool m_Dropper;
	public bool m_DestroyOnAdjacent;
	public bool m_BlockReveal;
	public bool m_NoCombos;
	public int m_ExtraTime;
	public AnimationClip m_DieClip;
	public float m_DieTime = 0.15f;
	public AnimationClip m_HintClip;

	/// <summary>
	/// Indexed by layer value; each entry stays null until GetAnimLayer first creates it on a child
	/// object.
	/// </summary>
	Animation[] m_Layers = new Animation[3];
	/// <summary>
	/// The fields from here to m_bRaiseMotion are set by SwapToCR and read by Update while
	/// IsAnimatingTo is true.
	/// </summary>
	Vector3 m_vAnimFrom;
	Vector3 m_vAnimScale = Vector3.one;
	float m_fAnimTime;
	float m_fAnimDuration;
	float m_fAnimScaleDelta;
	int m_nAnimSpins;
	bool m_bRaiseMotion;
	/// <summary>
	/// Set to zero whenever a fall starts or lands, so each fall accelerates from rest.
	/// </summary>
	float m_fFallSpeed;
	/// <summary>
	/// Counts down in Update once the die clip starts; reaching zero destroys the object.
	/// </summary>
	float m_fDieTimer;
	/// <summary>
	/// Guid.Empty means no hold; any other value is the token from Puzzle.HoldFill that must be
	/// handed back to StopFillPause.
	/// </summary>
	Guid m_FillHold = Guid.Empty;
	/// <summary>
	/// Set only when Setup registers the piece and cleared in Detach, so UnregisterPiece runs at
	/// most once.
	/// </summary>
	bool m_bOnBoard;

	public CRPair coordinates { get; private set; }
	/// <summary>
	/// A null value leaves coordinates unchanged, so coordinates keeps the last spot the piece had.
	/// </summary>
	public BoardSpot boardSpot
	{
		get { return m_BoardSpot; }
		set
		{
			m_BoardSpot = value;
			if (value != null)
			{
				coordinates = value.coordinates;
			}
		}
	}
	BoardSpot m_BoardSpot;

	public GameObject prefab { get; set; }
	public BoardModsAndPiece bmp { get; private set; }
	public int presetScoreSetID { get; set; }
	public PuzzlePieceMod specialPieceLogicMod { get; private set; }
	public PuzzlePieceMod.eTypes specialPieceLogicType { get { return specialPieceLogicMod != null ? specialPieceLogicMod.m_Type : PuzzlePieceMod.eTypes.invalid; } }
	public PuzzleLevelData.AddonTracker addOn { get; set; }
	public bool merged { get; set; }
	public bool scoreCounted { get; set; }
	public int splashBonus { get; set; }
	public int extraTime { get { return m_ExtraTime; } }
	public bool isDying { get; private set; }
	public bool isMainHint { get; private set; }
	public bool isSubtleHint { get; private set; }

	// Set by a mystery box: what the piece becomes when it dies.
	public string replaceOnDie { get; set; }
	public PuzzlePiece replaceOnDiePrefab { get; set; }
	public eMatchingPieceType replaceOnDiePieceType { get; set; }
	public PuzzlePieceMod.eTypes replaceOnDiePieceMod { get; set; }

	public bool IsInBoardEffect { get; set; }
	public bool IsQueuedForHit { get; set; }
	public bool IsMoving { get; private set; }
	public bool IsAnimatingTo { get; private set; }
	public bool IsMatchingType { get { return m_MatchingType != eMatchingTypes.nonmatching; } }
	public bool IsDropper { get { return m_Dropper; } }
	public bool HasSPL { get { return specialPieceLogicMod != null; } }
	public bool IsSpecialPiece { get { return specialPieceLogicMod != null; } }
	public bool blockReveal { get { return m_BlockReveal; } }
	public bool isWalker { get { return GetComponent<PuzzlePieceWalker>() != null; } }
	public bool IsAvailable { get { return !isDying && !IsInBoardEffect && gameObject.activeInHierarchy; } }
	/// <summary>
	/// Besides being available, the piece must not be waiting for a hit and must sit on a spot that
	/// allows swaps.
	/// </summary>
	public bool IsSelectable { get { return m_Selectable && IsAvailable && !IsQueuedForHit && boardSpot != null && boardSpot.swappable; } }
	public bool IsMatchAllPiece { get { return specialPieceLogicType == PuzzlePieceMod.eTypes.ColorBomb; } }
	public bool IsNoCombosPiece { get { return m_NoCombos; } }
	public bool IsComboPiece
	{
		get
		{
			switch (specialPieceLogicType)
			{
			case PuzzlePieceMod.eTypes.RowClear:
			case PuzzlePieceMod.eTypes.ColumnClear:
			case PuzzlePieceMod.eTypes.Bomb:
			case PuzzlePieceMod.eTypes.GrowingGem:
			case PuzzlePieceMod.eTypes.TouchAIBomb:
			case PuzzlePieceMod.eTypes.ColorBomb:
				return true;
			}
			return false;
		}
	}
	public bool IsSpecialMergePiece { get { return IsComboPiece || IsMatchAllPiece; } }
	public bool IsTapToActivate
	{
		get
		{
			if (specialPieceLogicMod == null || Puzzle.get == null)
			{
				return false;
			}
			// The answer comes from the level's per-type special-piece settings; a type with no
			// settings is not tap-to-activate.
			PuzzleLevelGameRes.SpecialPieceSettings s = Puzzle.get.puzzleLevelGameRes.m_SpecialPieceInfo.GetSettings(specialPieceLogicType);
			return s != null && s.m_TapToActivate;
		}
	}

	// bStatic: a piece shown off the board (in a mystery box) that never registers with the board.
	public void Setup(BoardModsAndPiece bmpIn, bool bStatic, bool bFalling, bool bRaiseCreated)
	{
		// Resets the per-life flags; bFalling starts the piece in the fall state that Update
		// drives toward its spot.
		bmp = bmpIn;
		if (prefab == null && bmpIn != null && bmpIn.puzzlePiece != null)
		{
			prefab = bmpIn.puzzlePiece.gameObject;
		}
		isDying = false;
		IsQueuedForHit = false;
		scoreCounted = false;
		splashBonus = 0;
		m_fFallSpeed = 0f;
		IsMoving = bFalling;
		specialPieceLogicMod = GetComponentInChildren<PuzzlePieceMod>();
		if (!bStatic && Puzzle.get != null)
		{
			m_bOnBoard = true;
			Puzzle.get.RegisterPiece(this);
		}
		if (bRaiseCreated)
		{
			ZEventSystem.Raise(new PuzzlePieceCreated(this));
		}
	}

	/// <summary>
	/// Example: a matching p3 piece beside a multimatching piece returns true. Two matching pieces
	/// whose type is none return false. Moving or blocked pieces fail unless the caller allows
	/// them.
	/// </summary>
	public bool IsMatching(PuzzlePiece other, bool bAllowMoving, bool bAllowBlocked)
	{
		if (other == null || !IsAvailable || !other.IsAvailable)
		{
			return false;
		}
		if (!bAllowMoving && (IsMoving || IsAnimatingTo || other.IsMoving || other.IsAnimatingTo))
		{
			return false;
		}
		if (!bAllowBlocked && ((boardSpot != null && boardSpot.blocked) || (other.boardSpot != null && other.boardSpot.blocked)))
		{
			return false;
		}
		if (!IsMatchingType || !other.IsMatchingType)
		{
			return false;
		}
		if (m_MatchingType == eMatchingTypes.multimatching || other.m_MatchingType == eMatchingTypes.multimatching)
		{
			return true;
		}
		return m_MatchingPieceType != eMatchingPieceType.none && m_MatchingPieceType == other.m_MatchingPieceType;
	}

	public GameObject AttachSpecialPiece(GameObject spPrefab)
	{
		if (spPrefab == null)
		{
			return null;
		}
		if (specialPieceLogicMod != null)
		{
			// When the mod is on the piece's own object, only the component is destroyed;
			// otherwise its whole child object goes.
			Destroy(specialPieceLogicMod.gameObject == gameObject ? specialPieceLogicMod : specialPieceLogicMod.gameObject);
		}
		GameObject go = Instantiate(spPrefab, transform, false);
		go.name = spPrefab.name;
		go.transform.localPosition = Vector3.zero;
		specialPieceLogicMod = go.GetComponent<PuzzlePieceMod>();
		SpecialPiece sp = go.GetComponent<SpecialPiece>();
		if (sp != null)
		{
			sp.m_pp = this;
		}
		if (specialPieceLogicMod != null)
		{
			specialPieceLogicMod.Attach(this);
		}
		ZEventSystem.Raise(new PuzzlePieceUpdated(this));
		return go;
	}

	public PuzzlePieceBuildOnMerge GetBuildOnMerge()
	{
		return GetComponentInChildren<PuzzlePieceBuildOnMerge>();
	}

	public PuzzlePieceWalker GetWalker()
	{
		return GetComponent<PuzzlePieceWalker>();
	}

	// While held, the board makes no new fill.
	public void HoldFill(bool bHold)
	{
		Puzzle puzzle = Puzzle.get;
		if (puzzle == null)
		{
			return;
		}
		// Repeated holds keep the first token, and a release without a hold does nothing, so calls
		// need not be balanced.
		if (bHold && m_FillHold == Guid.Empty)
		{
			m_FillHold = puzzle.HoldFill();
		}
		else if (!bHold && m_FillHold != Guid.Empty)
		{
			puzzle.StopFillPause(m_FillHold);
			m_FillHold = Guid.Empty;
		}
	}

	public Animation GetAnimLayer(eAnimLayer eLayer)
	{
		int i = (int)eLayer;
		if (m_Layers[i] == null)
		{
			GameObject go = new GameObject(eLayer.ToString());
			go.transform.SetParent(transform, false);
			m_Layers[i] = go.AddComponent<Animation>();
		}
		return m_Layers[i];
	}

	public Animation GetAnimLayer(GemAnimLayer eLayer)
	{
		return GetAnimLayer((eAnimLayer)(int)eLayer);
	}

	public void PlayAnim(AnimationClip clip, bool bRestart, eAnimLayers eLayers, bool bLoop)
	{
		if (clip == null)
		{
			return;
		}
		Animation anim = GetAnimLayer(eLayers == eAnimLayers.effect ? eAnimLayer.eEffect_Animations : eAnimLayer.eBasic_Animations);
		if (anim.GetClip(clip.name) == null)
		{
			anim.AddClip(clip, clip.name);
		}
		// The wrap mode is updated even when the clip is not restarted.
		anim[clip.name].wrapMode = bLoop ? WrapMode.Loop : WrapMode.Once;
		// With bRestart false, a clip already playing keeps its place; SubtleHint relies on this
		// so it does not restart a running hint clip.
		if (bRestart || !anim.IsPlaying(clip.name))
		{
			anim.Play(clip.name);
		}
	}

	public void StopAllAnims(eAnimLayers eLayers)
	{
		for (int i = 0; i < m_Layers.Length; ++i)
		{
			if (m_Layers[i] == null)
			{
				continue;
			}
			bool bStop = eLayers == eAnimLayers.all
				|| (eLayers == eAnimLayers.piece && i != (int)eAnimLayer.eEffect_Animations)
				|| (eLayers == eAnimLayers.effect && i == (int)eAnimLayer.eEffect_Animations);
			if (bStop)
			{
				m_Layers[i].Stop();
			}
		}
	}

	// The hint that shows the move; crDir points to the piece it swaps with.
	public void MainHint(bool bOn, CRPair crDir)
	{
		isMainHint = bOn;
		if (bOn)
		{
			PlayAnim(m_HintClip, true, eAnimLayers.piece, true);
		}
		else if (m_HintClip != null)
		{
			GetAnimLayer(eAnimLayer.eBasic_Animations).Stop(m_HintClip.name);
		}
	}

	public void SubtleHint(bool bOn)
	{
		isSubtleHint = bOn;
		if (bOn)
		{
			PlayAnim(m_HintClip, false, eAnimLayers.piece, true);
		}
		else if (m_HintClip != null && !isMainHint)
		{
			GetAnimLayer(eAnimLayer.eBasic_Animations).Stop(m_HintClip.name);
		}
	}

	Vector3 targetLocalPosition
	{
		get
		{
			Vector3 v = boardSpot != null ? boardSpot.localPosition : transform.localPosition;
			// The spot gives x and y, and the puzzle's piece depth gives z; with no spot the piece
			// stays where it is.
			v.z = Puzzle.get != null ? Puzzle.get.GetPieceDepth() : v.z;
			return v;
		}
	}

	// Glides the piece to its board spot over fTime seconds, spinning nSpins times and swelling
	// by fScaleDelta half way. bSnap puts it there at once.
	public void SwapToCR(bool bSnap, float fTime, int nSpins, bool bFront, float fScaleDelta, bool bRaiseMotion = true)
	{
		// A zero or negative time snaps the piece into place, which also keeps Update from
		// dividing by a zero duration.
		if (bSnap || fTime <= 0f)
		{
			transform.localPosition = targetLocalPosition;
			IsAnimatingTo = false;
			return;
		}
		m_vAnimFrom = transform.localPosition;
		if (bFront)
		{
			// The glide starts 0.01 lower in z than the piece's usual depth and lerps back to that
			// depth.
			m_vAnimFrom.z -= 0.01f;
		}
		// The starting scale is stored so the swell can be undone exactly when the glide ends.
		m_vAnimScale = transform.localScale;
		m_fAnimTime = 0f;
		m_fAnimDuration = fTime;
		m_fAnimScaleDelta = fScaleDelta;
		m_nAnimSpins = nSpins;
		m_bRaiseMotion = bRaiseMotion;
		IsAnimatingTo = true;
		if (m_bRaiseMotion)
		{
			ZEventSystem.Raise(new PuzzlePieceMotionEvent(this, PuzzlePieceMotionEvent.types.startMoving));
		}
	}

	// Puts the piece on the spot at cr at once.
	public void SwapTo(CRPair cr)
	{
		BoardSpot bs = Puzzle.get.GetBoardSpot(cr);
		if (bs == null)
		{
			return;
		}
		// The old spot is cleared only if it still points to this piece, so a piece already placed
		// there is not removed.
		if (boardSpot != null && boardSpot != bs && boardSpot.puzzlePiece == this)
		{
			boardSpot.puzzlePiece = null;
		}
		bs.puzzlePiece = this;
		IsAnimatingTo = false;
		IsMoving = false;
		transform.localPosition = targetLocalPosition;
	}

	// Starts the fall to the piece's (new) board spot.
	public void FallToSpot()
	{
		// A call during a fall does nothing, so the current speed is not reset.
		if (!IsMoving)
		{
			m_fFallSpeed = 0f;
			IsMoving = true;
			ZEventSystem.Raise(new PuzzlePieceMotionEvent(this, PuzzlePieceMotionEvent.types.startMovingBS));
		}
	}

	public static void MultiSwapTo(PuzzlePiece pp1, PuzzlePiece pp2)
	{
		// Each piece goes to the other's coordinates, both read before any spot changes.
		MultiSwapTo(pp1, pp2.coordinates, pp2, pp1.coordinates);
	}

	// Moves pp1 onto the spot at cr1 and pp2 onto the spot at cr2, as one change.
	public static void MultiSwapTo(PuzzlePiece pp1, CRPair cr1, PuzzlePiece pp2, CRPair cr2)
	{
		Puzzle puzzle = Puzzle.get;
		BoardSpot bs1 = puzzle.GetBoardSpot(cr1);
		BoardSpot bs2 = puzzle.GetBoardSpot(cr2);
		bs1.puzzlePiece = pp1;
		bs2.puzzlePiece = pp2;
	}

	// Moves a piece out of the way to the first free safe spot, or lets it die when there is none.
	public static IEnumerator crDisplacePiece(PuzzlePiece pp, List<BoardSpot> safeSpots)
	{
		BoardSpot bsTo = null;
		if (safeSpots != null)
		{
			foreach (BoardSpot bs in safeSpots)
			{
				if (bs != null && bs.puzzlePiece == null && bs.canHoldPiece)
				{
					bsTo = bs;
					break;
				}
			}
		}
		if (bsTo == null)
		{
			pp.Die();
			yield break;
		}
		if (pp.boardSpot != null && pp.boardSpot.puzzlePiece == pp)
		{
			pp.boardSpot.puzzlePiece = null;
		}
		bsTo.puzzlePiece = pp;
		pp.SwapToCR(false, 0.25f, 0, true, 0f);
		while (pp != null && pp.IsAnimatingTo)
		{
			yield return null;
		}
	}

	public void Die()
	{
		Die(true);
	}

	// bPlayAnim false (or the silent die mode) removes the piece at once.
	public void Die(bool bPlayAnim)
	{
		// Further calls return here, so messages, events and replacement happen only once.
		if (isDying)
		{
			return;
		}
		isDying = true;
		SendMessage("PieceWillBeDestroyed", SendMessageOptions.DontRequireReceiver);
		// The spot is read before Detach empties it, so ReplaceOnDie receives the spot with this
		// piece already gone from it.
		BoardSpot bs = boardSpot;
		Detach(PuzzlePieceDestroyed.types.normal);

		if (bs != null && replaceOnDiePrefab != null && Puzzle.get != null)
		{
			Puzzle.get.ReplaceOnDie(bs, this);
		}

		if (!bPlayAnim || m_DieMode == eDieModes.silent || m_DieTime <= 0f)
		{
			Destroy(gameObject);
			return;
		}
		PlayAnim(m_DieClip, true, eAnimLayers.all, false);
		// The piece stays in the scene for m_DieTime seconds while the clip plays; Update counts
		// the timer down.
		m_fDieTimer = m_DieTime;
	}

	/// <summary>
	/// Unlike Die, this sends no PieceWillBeDestroyed message, plays no clip, skips replacement,
	/// and reports the caller's destroy type.
	/// </summary>
	public void RemoveFromBoard(PuzzlePieceDestroyed.types eType)
	{
		isDying = true;
		Detach(eType);
		Destroy(gameObject);
	}

	void Detach(PuzzlePieceDestroyed.types eType)
	{
		// A held fill is released first, so a dying piece never leaves the board waiting for a
		// fill.
		HoldFill(false);
		if (boardSpot != null && boardSpot.puzzlePiece == this)
		{
			boardSpot.puzzlePiece = null;
		}
		if (addOn != null)
		{
			addOn.InUse(false);
			addOn = null;
		}
		if (m_bOnBoard && Puzzle.get != null)
		{
			Puzzle.get.UnregisterPiece(this);
			m_bOnBoard = false;
		}
		ZEventSystem.Raise(new PuzzlePieceDestroyed(this, eType));
	}

	void OnDestroy()
	{
		// Catches a piece destroyed without Die or RemoveFromBoard. Both of those set isDying
		// first, so their Detach is not repeated here.
		if (!isDying && m_bOnBoard)
		{
			Detach(PuzzlePieceDestroyed.types.normal);
		}
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (isDying)
		{
			m_fDieTimer -= dt;
			if (m_fDieTimer <= 0f)
			{
				Destroy(gameObject);
			}
			return;
		}

		if (IsAnimatingTo)
		{
			m_fAnimTime += dt;
			// Example: a 0.25 s glide 0.1 s in gives t = 0.4.
			float t = Mathf.Clamp01(m_fAnimTime / m_fAnimDuration);
			Vector3 vTo = targetLocalPosition;
			transform.localPosition = Vector3.Lerp(m_vAnimFrom, vTo, t);
			// The swell peaks halfway: with fScaleDelta 0.2, the scale is 1.2 times the start at t
			// = 0.5 and back to 1 at the end.
			float fSwell = 1f + m_fAnimScaleDelta * Mathf.Sin(t * Mathf.PI);
			transform.localScale = m_vAnimScale * fSwell;
			if (m_nAnimSpins != 0)
			{
				// Example: two spins at t = 0.5 give 360 degrees.
				transform.localRotation = Quaternion.Euler(0f, 0f, 360f * m_nAnimSpins * t);
			}
			if (t >= 1f)
			{
				transform.localPosition = vTo;
				transform.localScale = m_vAnimScale;
				transform.localRotation = Quaternion.identity;
				IsAnimatingTo = false;
				if (m_bRaiseMotion)
				{
					ZEventSystem.Raise(new PuzzlePieceMotionEvent(this, PuzzlePieceMotionEvent.types.stopMoving));
				}
			}
			return;
		}

		if (IsMoving)
		{
			PuzzleLevelGameRes.FillSettings fs = Puzzle.get != null ? Puzzle.get.puzzleLevelGameRes.m_FillSettings : null;
			// Without fill settings the defaults apply. At 40 acceleration and 60 frames per
			// second, speed grows about 0.67 per frame and reaches the cap of 16 after 0.4 s.
			float fAcc = fs != null ? fs.m_FallAcceleration : 40f;
			float fMax = fs != null ? fs.m_FallMaxSpeed : 16f;
			m_fFallSpeed = Mathf.Min(fMax, m_fFallSpeed + fAcc * dt);
			Vector3 vTo = targetLocalPosition;
			Vector3 vFrom = transform.localPosition;
			Vector3 vDelta = vTo - vFrom;
			float fStep = m_fFallSpeed * dt;
			// When this frame's step would reach or pass the target, the piece lands on it exactly
			// instead of overshooting, and stackhit is raised.
			if (vDelta.magnitude <= fStep)
			{
				transform.localPosition = vTo;
				IsMoving = false;
				m_fFallSpeed = 0f;
				ZEventSystem.Raise(new PuzzlePieceMotionEvent(this, PuzzlePieceMotionEvent.types.stackhit));
			}
			else
			{
				transform.localPosition = vFrom + vDelta.normalized * fStep;
			}
		}
	}
}
