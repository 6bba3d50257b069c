/*
 * Runs a mystery-box piece that spins through candidate pieces and settles on the one the box
 * piece turns into when it dies. crStartSpinning waits the box-open time, starts the spinning cube
 * and its loop sound, and builds one piece per attach point from the overridden or level contents,
 * putting the random pick at m_ChosenAttachPointIndex. crActivate copies that piece into the box's
 * replace-on-die fields, waits for the board to settle and the animator's Done event, then
 * re-enables hidden objects. Done tears down the cycled pieces, spin audio and overrides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SPMysteryBox : SpecialPiece
{
	/// <summary>
	/// crActivate reads m_piecesToCycle at this index, which lines up with the attach point of the
	/// same index only when every earlier attach point produced a piece.
	/// </summary>
	public int m_ChosenAttachPointIndex = 2;
	
	public GameObject					m_spinningCube;
	public Animator						m_spinningCubeAnimator;
	public List<Transform>				m_pieceAttachPoints;
	
	private List<GameObject> m_Disabled = new List<GameObject>(8);
	
	private List<PuzzlePiece>			m_piecesToCycle;
	private bool 						m_spinningStopped;
	private bool 						m_introFinished;
	private string						m_replaceOnDiePieceID;
	
	private zAudioController.zAudioItem m_spinAudio;
	private PuzzleLevel.MysteryBoxContents m_overrideMysteryBoxContents;
	private PuzzlePiece.eMatchingPieceType m_overridePieceType;

	public void OverrideContents(PuzzlePiece.eMatchingPieceType pieceType, PuzzleLevel.MysteryBoxContents contents)
	{
		m_overrideMysteryBoxContents = contents;
		m_overridePieceType = pieceType;
	}

	protected override void Awake()
	{
		// Both flags start true so a crActivate that arrives with no pending spin starts the spin
		// itself.
		m_spinningStopped = true;
		m_introFinished = true;
		m_piecesToCycle = new List<PuzzlePiece>(8); // 8 is plenty
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		// Disabling tears down the cycled pieces and audio and marks the intro finished, so a
		// later crActivate does not wait on it.
		Done();
		m_introFinished = true;
	}

	public override void Done()
	{
		foreach(PuzzlePiece pp in m_piecesToCycle)
		{
			if (pp != null)
			{
				ZDestroy.Destroy(pp.gameObject,0,true);
			}
		}
		
		m_piecesToCycle.Clear();
		m_Disabled.Clear();
		
		if (m_spinAudio != null)
		{
			// This should only happen if something calls REFRESH
			// the level midswap or something weird happens while the piece
			// is spinning such as the piece explodes
			
			m_spinAudio.Stop(0, false);
			m_spinAudio = null;
		}

		m_overrideMysteryBoxContents = null;
		m_overridePieceType = PuzzlePiece.eMatchingPieceType.none;
	}

	private static List<int> ms_tempItemIndex = new List<int>(8);

	private void BuildAndAttachReplacePieces(int nPiecesToCycle, string sMysteryBoxID, List<PuzzlePiece> pieces)
	{
		PuzzleLevel.MysteryBoxContents theContents = null;

		if (m_overrideMysteryBoxContents != null)
		{
			theContents = m_overrideMysteryBoxContents;
		}
		else if (Puzzle.get.puzzleLevelData.puzzleLevel.m_MysteryBoxData != null)
		{
			theContents = Puzzle.get.puzzleLevelData.puzzleLevel.m_MysteryBoxData.GetContents(sMysteryBoxID);
		}

		if (theContents == null)
		{
			// Fail silent
			return;
		}
		
		// Example with four options and the pick at index 1: the other indices are shuffled, say
		// to [3,0,2], and then 1 is appended, giving [3,0,2,1].
		int nRandomItemIndex = theContents.GetRandomItemIndex();
		PuzzleLevel.MysteryBoxItem randomItem = theContents.m_ItemOptions[nRandomItemIndex];
		
		ms_tempItemIndex.Clear();
		
		// populate the array with all the items we aren't choosing
		for(int nTempItemIndex=0; nTempItemIndex<theContents.m_ItemOptions.Count; nTempItemIndex++)
		{
			if (theContents.m_ItemOptions[nTempItemIndex] != randomItem)
			{
				ms_tempItemIndex.Add(nTempItemIndex);
			}
		}
		
		// shuffle all the rest of the items we aren't choosing
		AIUtils.Shuffle<int>(ms_tempItemIndex);
		
		m_replaceOnDiePieceID = randomItem.m_PieceSetID;
		
		ms_tempItemIndex.Add(nRandomItemIndex);
		
		// Other attach points take ms_tempItemIndex[ii % Count]; because that list ends with the
		// chosen index, the chosen item can also show elsewhere when there are more attach points
		// than other options.
		for (int ii = 0; ii < nPiecesToCycle; ++ii)
		{
			PuzzleLevel.MysteryBoxItem itemToUse = null;

			if (ii == m_ChosenAttachPointIndex)
			{
				itemToUse = randomItem;
			}
			else
			{
				// we always have at least one other option, so mod in the size of our options
				int randomItemIndex = ms_tempItemIndex[ii % ms_tempItemIndex.Count];
				itemToUse = theContents.m_ItemOptions[randomItemIndex];
			}
			
			PuzzlePiece pp = BuildAndAttachPiece(m_pieceAttachPoints[ii], itemToUse);

			if (pp != null)
			{
				pieces.Add(pp);
			}
		}
	}
	
	private PuzzlePiece BuildAndAttachPiece(Transform attachPoint, PuzzleLevel.MysteryBoxItem item)
	{
		PuzzlePiece pp = null;

		// An item with no piece set ID is built from its prefab type, using a builder's basic
		// piece prefab if the prefab has one; an item with an ID draws the next weighted piece
		// from that set.
		if (string.IsNullOrEmpty(item.m_PieceSetID))
		{
			GameObject ppbPrefab = Game.Get.levelSetPrefabs.getPrefab(item.m_PrefabType, false);
			
			PuzzlePieceBuilder ppb = ppbPrefab.GetComponent<PuzzlePieceBuilder>();
			
			if (ppb != null)
			{
				ppbPrefab = ppb.m_BasicPiecePrefab;
			}

			PuzzlePiece.eMatchingPieceType pieceTypeToUse;
			
			// These mod types get no matching type; any other mod uses the override type, which
			// stays none unless OverrideContents set it.
			switch(item.m_ModType)
			{
				case PuzzlePieceMod.eTypes.MysteryBox:
				case PuzzlePieceMod.eTypes.FallingBlocker:
				case PuzzlePieceMod.eTypes.Sheep:
				case PuzzlePieceMod.eTypes.ColorBomb:
					pieceTypeToUse = PuzzlePiece.eMatchingPieceType.none;
					break;
				default:
					pieceTypeToUse = m_overridePieceType;
					break;
			}

			GameObject go = PuzzlePieceBuilder.MakePiece(
				ppbPrefab
				, pieceTypeToUse
				, item.m_ModType
				, attachPoint
				, true);
			
			if (go != null)
			{
				pp = go.GetComponent<PuzzlePiece>();
								
				pp.Setup(new BoardModsAndPiece(new PuzzlePieceSet.WeightedPiece(ppbPrefab.GetComponent<PuzzlePiece>())),
					true, false, false);
			}
		}
		else
		{
			PieceSetData data = Puzzle.get.puzzleLevelData.GetPieceSetData(item.m_PieceSetID);
			
			if (data == null)
			{
				return null;
			}

			PuzzlePieceSet.WeightedPiece pieceToUse = data.nextWP;
			
			pp = Puzzle.get.MakePiece(new BoardModsAndPiece(pieceToUse, data), true);
		}
		
		if (pp == null)
		{
			return null;
		}
		
		pp.transform.parent = attachPoint;
		pp.transform.localPosition = Vector3.zero;
		pp.transform.localRotation = Quaternion.identity;
		pp.transform.localScale = Vector3.one;
		pp.gameObject.SetActive(true);
		
		SpecialPiece sp = pp.GetComponentInChildren<SpecialPiece>();

		if (sp != null)
		{
			for(int i=0;i<sp.m_DisableInMysteryBox.Count;++i)
			{
				if (sp.m_DisableInMysteryBox[i].activeSelf)
				{
					m_Disabled.Add(sp.m_DisableInMysteryBox[i]);
					sp.m_DisableInMysteryBox[i].SetActive(false);
				}
			}
		}
		
		return pp;
	}

	public override IEnumerator crPending()
	{
		StartCoroutine(crStartSpinning());

		yield break;
	}
	
	private IEnumerator crStartSpinning()
	{
		// This flag is set again only after the pieces are built, so crActivate waits until
		// m_piecesToCycle is filled.
		m_introFinished = false;

		StartCoroutine(base.crPending());

		ReplacePieceMesh replaceMesh = m_pp.GetComponent<ReplacePieceMesh>();

		if (replaceMesh != null)
		{
			replaceMesh.ReplaceSprite(null);
		}
		
		float fBoxOpenTime = Puzzle.get.puzzleLevelGameRes.m_SpecialPieceInfo.m_MysteryBox.m_BoxOpenTime;

		yield return new WaitForSeconds(fBoxOpenTime);
		
		m_spinningStopped = false;
		
		if (m_spinningCube != null)
		{
			m_spinningCube.SetActive(true);
			m_spinningCubeAnimator.SetTrigger("start");
			
			float fDelay = Puzzle.get.puzzleLevelGameRes.m_SpecialPieceInfo.m_MysteryBox.m_SpinSoundDelay;
			string sSpinLoop = Puzzle.get.puzzleLevelGameRes.m_SpecialPieceInfo.m_MysteryBox.m_SpinLoopSound;

			if (!string.IsNullOrEmpty(sSpinLoop))
			{
				m_spinAudio = zAudioController.Play(sSpinLoop, 1.0f, fDelay, 0f);
			}
		}
		
		BuildAndAttachReplacePieces(m_pieceAttachPoints.Count, m_pp.replaceOnDie, m_piecesToCycle);
		
		m_introFinished = true;
	}

	public override IEnumerator crActivate()
	{
		// With no spin running, the spin is started and awaited here; otherwise this loop waits
		// for the running intro to finish building pieces.
		if (m_spinningStopped && m_introFinished)
		{
			yield return StartCoroutine(crStartSpinning());
		}
		else
		{
			while (!m_introFinished)
			{
				yield return null;
			}
		}
		
		StartCoroutine(base.crActivate());
		
		// The chosen piece's prefab, matching type and special logic type, together with the
		// chosen item's piece set ID, become what the box piece turns into.
		PuzzlePiece ppNew = m_piecesToCycle[m_ChosenAttachPointIndex];
		
		m_pp.replaceOnDiePrefab = ppNew.prefab.GetComponent<PuzzlePiece>();
		m_pp.replaceOnDiePieceType = ppNew.m_MatchingPieceType;
		m_pp.replaceOnDiePieceMod = ppNew.specialPieceLogicType;
		m_pp.replaceOnDie = m_replaceOnDiePieceID;
		
		// The end trigger fires only once nothing on the board is moving, and the next loop then
		// waits for the animator's Done event.
		while(Puzzle.get.anyMoving)
		{
			yield return null;
		}

		if (m_spinningCubeAnimator != null)
		{
			m_spinningCubeAnimator.SetTrigger("end");
		}
		
		while (!m_spinningStopped)
		{
			yield return null;
		}
		
		foreach(GameObject go in m_Disabled)
		{
			go.SetActive(true);
		}

		if (m_spinningCube != null)
		{
			m_spinningCube.SetActive(false);
		}
	}
	
	/// <summary>
	/// The Done event ends the spin wait in crActivate; StartTail fades the loop out over 0.35
	/// seconds and plays the tail sound if one is set.
	/// </summary>
	private void OnAnimatorEvent(string sEvent)
	{
		if (sEvent == "Done")
		{
			m_spinningStopped = true;
		}
		else if (sEvent == "StartTail")
		{
			if (m_spinAudio != null)
			{
				m_spinAudio.Stop(0.35f, false);
				m_spinAudio = null;
			}

			string sTail = Puzzle.get.puzzleLevelGameRes.m_SpecialPieceInfo.m_MysteryBox.m_SpinLoopTailSound;

			if (!string.IsNullOrEmpty(sTail))
			{
				zAudioController.Play(sTail, 1.0f, 0, 0);
			}
		}
	}
}
