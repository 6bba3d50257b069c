/*
 * Manages one rectangular cake on the puzzle board whose cells are decorated layer by layer.
 * BuildAll picks a prefab by the cake's aspect ratio and calls Setup, which places and orients it
 * and applies any starting layers. Decorate starts a coroutine that raises one cell's level. When
 * every cell passes the current layer, the layer counter advances and either Finish runs or an
 * animator trigger plays the next layer, with Anim_Impact and Anim_NewLayerInPlace run while that
 * plays. m_bAnimatingToNextLayer blocks decoration during that window, and obstacles on the cake's
 * spots block layer completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cake : MonoBehaviour
{
	private CRPair m_crTopLeft;
	private CRPair m_crBottomRight;
	private int m_nWidth;
	private int m_nHeight;
	private bool m_bHorizontal;
	/// <summary>
	/// Set while a layer-complete animation runs. Until Anim_NewLayerInPlace or crDestroy clears
	/// it, Decorate ignores hits and IsSpotDecorated and IsBlocked both report true.
	/// </summary>
	private bool m_bAnimatingToNextLayer;
	private bool m_bFinished;

	public string m_animIntroTrigger;
	public string m_animLayerParam;
	public string m_animAddLayerTrigger;
	public List<DecorationLevel> m_decorationLevels;
	public PieceEffect m_DecorationCompleteEffect;

	[System.Serializable]
	public class DecorationRow
	{
		public List<GameObject> m_CellDecoration;			// "Frosting"
	}

	[System.Serializable]
	public class DecorationLevel
	{
		public GameObject m_Frosted;						// Frosting on edge
		public MeshRenderer m_CakeRenderer;
		public PieceEffect m_DecorateEffect;
		public PieceEffect m_LayerCompleteRiseEffect;
		public PieceEffect m_LayerCompleteImpactEffect;

		public List<DecorationRow> m_DecorationRows;
	}

	int numDecorationLevels { get { return m_decorationLevels.Count; } }

	public CRBlock m_pCRBLocation { get; private set; }

	/// <summary>
	/// One entry per cell, in the rotated local row-major order of CalcIndexLocal, counting the
	/// layers that cell has received. A cell is done for the current layer once its value is
	/// greater than m_nCurrDecorationLevel.
	/// </summary>
	int[] m_decorationLevel;
	/// <summary>
	/// Index of the layer being decorated; it equals numDecorationLevels once every layer is done.
	/// </summary>
	int m_nCurrDecorationLevel;

	public void Setup(PuzzleLevel.CakeData cakeData)
	{
		m_bFinished = false;
		m_crTopLeft = new CRPair(cakeData.m_TopLeft);
		m_crBottomRight = new CRPair(cakeData.m_BottomRight);
		// Corners are inclusive, so columns 3 to 5 give a width of 3.
		m_nWidth = (m_crBottomRight.col - m_crTopLeft.col) + 1;
		m_nHeight = (m_crBottomRight.row - m_crTopLeft.row) + 1;

		m_pCRBLocation = new CRBlock(new CRPair[] { m_crTopLeft, m_crBottomRight });

		Vector3 topLeft = Puzzle.get.GetBoardSpot(m_crTopLeft).localPosition;
		Vector3 bottomRight = Puzzle.get.GetBoardSpot(m_crBottomRight).localPosition;
		float z = transform.localPosition.z;
		// The midpoint of the two corner spots centres the cake over its area, while the prefab's
		// own z is kept.
		Vector3 pos = (topLeft + bottomRight) / 2;		// Center
		pos.z = z;
		transform.localPosition = pos;

		// A wider-than-tall cake is turned -90 degrees about Z, and WorldToLocal applies the
		// matching turn to board coordinates. The stored angles are what UnmuteRotation returns
		// to.
		m_bHorizontal = m_nWidth > m_nHeight;
		if(m_bHorizontal)
		{
			transform.localRotation = Quaternion.AngleAxis(-90f, new Vector3(0,0,1));
			m_LocalEulerAngles = transform.localEulerAngles;
		}

		// Holds the cell count, width times height, giving one level entry per cell.
		int numRows = m_nWidth * m_nHeight;
		m_decorationLevel = new int[numRows];

		m_nCurrDecorationLevel = cakeData.m_InitialDecorationLevel;

		// Pre-applies every layer below the starting one. Each decoration object of those layers
		// is shown, and every covered cell is set to the starting level, so those layers read as
		// finished.
		for (int i = 0; i < m_nCurrDecorationLevel; ++i)
		{
			DecorationLevel decorationLevel = m_decorationLevels[i];

			int numX = decorationLevel.m_DecorationRows.Count;
			for (int x = 0; x < numX; ++x)
			{
				int numY = decorationLevel.m_DecorationRows[x].m_CellDecoration.Count;
				for (int y = 0; y < numY; ++y)
				{
					// Row-major, using this row's own cell count as the stride: with 3 cells per
					// row, row 1 cell 2 gives 1*3+2 = 5.
					int index = (x*numY) + y;
					GameObject decoration = decorationLevel.m_DecorationRows[x].m_CellDecoration[y];
					decoration.SetActive(true);					// Turn on rose
					m_decorationLevel[index] = m_nCurrDecorationLevel;
				}
			}
		}

		ShowEdgeFrosting();

		Animator animControl = GetComponent<Animator>();
		animControl.SetInteger(m_animLayerParam, m_nCurrDecorationLevel);
		animControl.SetTrigger(m_animIntroTrigger);
	}

	public bool IsAnimating()
	{
		return m_bAnimatingToNextLayer;
	}

	/// <summary>
	/// Off-cake spots return false. Otherwise this reports true when the spot cannot take a
	/// decoration now: the cake is complete, a layer animation is running, the index is out of
	/// range, or the cell is already past the current layer.
	/// </summary>
	public bool IsSpotDecorated(CRPair crLoc)
	{
		if(!IsOnCake(crLoc))
			return false;

		if(m_nCurrDecorationLevel >= numDecorationLevels)
			return true;

		if(m_bAnimatingToNextLayer)
			return true;

		CRPair crLocal = WorldToLocal(crLoc);
		int index = CalcIndexLocal(crLocal);

		if(index < 0 || index >= m_decorationLevel.Length)
			return true;

		int nLevelDisiredBySpot = m_decorationLevel[index];
		if(nLevelDisiredBySpot > m_nCurrDecorationLevel)
			return true;

		return false;
	}

	/// <summary>
	/// The spot is ignored. This only re-checks completion, which can change without a new
	/// decoration because IsBlocked feeds into IsFullyDecorated.
	/// </summary>
	public void Expose(CRPair crLoc)
	{
		if(IsFullyDecorated() && !m_bFinished)
			Finish();
	}

	public void Decorate(CRPair crLoc)
	{
		if(m_nCurrDecorationLevel >= numDecorationLevels)
			return;
		if(m_bAnimatingToNextLayer)
			return;

		if(!IsOnCake(crLoc))
			return;

		CRPair crLocal = WorldToLocal(crLoc);
		int index = CalcIndexLocal(crLocal);

		if(index < 0 || index >= m_decorationLevel.Length)
			return;

		StartCoroutine(crDecorateCake(crLocal));
	}

	/// <summary>
	/// A cell only advances when it has not yet passed the current layer. Extra hits on a finished
	/// cell just re-run the completion check.
	/// </summary>
	IEnumerator crDecorateCake(CRPair crLocal)
	{
		int nIndex = CalcIndexLocal(crLocal);
		int nDecorationLevel = m_decorationLevel[nIndex];

		if(nDecorationLevel <= m_nCurrDecorationLevel)
		{
			DecorationLevel decorationLevel = m_decorationLevels[nDecorationLevel];

			GameObject goDecoration = decorationLevel.m_DecorationRows[crLocal.row].m_CellDecoration[crLocal.col];
			decorationLevel.m_DecorateEffect.PlayGameObjectEffect(goDecoration);

			nDecorationLevel += 1;
			m_decorationLevel[nIndex] = nDecorationLevel;

			if(goDecoration != null)
				goDecoration.SetActive(true);		// Turn on rose
		}

		// Every cell must be above the current layer and no spot may be blocked; with the current
		// layer 0, every cell must hold 1 or more.
		if(IsLevelFinished(m_nCurrDecorationLevel))
		{
			// Prepare to animate
			DecorationLevel decorationLevel = m_decorationLevels[m_nCurrDecorationLevel];

			// Advanced before the effects below, so ShowEdgeFrosting includes the finished layer
			// and the animator receives the new layer number. The local above still refers to the
			// completed layer.
			m_nCurrDecorationLevel += 1;

			if(IsFullyDecorated() && !m_bFinished)
			{
				// Set before the wait so that Expose or another decorate coroutine does not also
				// call Finish while pieces are still clearing.
				m_bFinished = true;

				// Wait for child pieces to be destroyed
				while(IsWaitingToDecorate())
					yield return null;

				ShowEdgeFrosting();			// Fill in the part after fading out

				Finish();
			}
			else
			{
				// Lets Anim_NewLayerInPlace award the cake score.
				allowScoring = true;
				m_bAnimatingToNextLayer = true;

				// Wait for child pieces to be destroyed
				while(IsWaitingToDecorate())
					yield return null;

				ShowEdgeFrosting();			// Fill in the part after fading out

				decorationLevel.m_LayerCompleteRiseEffect.PlayGameObjectEffect(gameObject);

				// Configure and raise trigger.
				Animator animControl = GetComponent<Animator>();
				animControl.SetInteger(m_animLayerParam, m_nCurrDecorationLevel);
				animControl.SetTrigger(m_animAddLayerTrigger);

			}
		}
	}

	/// <summary>
	/// Sets m_bFinished itself because Expose calls it directly.
	/// </summary>
	private void Finish()
	{
		m_bFinished = true;

		m_DecorationCompleteEffect.PlayGameObjectEffect(gameObject);

		Animator animControl = GetComponent<Animator>();
		animControl.SetTrigger("Finish");

		ZEventSystem.Raise(new CakeEvent(CakeEvent.eActions.finish));
	}

	/// <summary>
	/// Plays the impact effect of the layer just completed, one below the current index, so that
	/// index must be at least 1.
	/// </summary>
	public void Anim_Impact()
	{
		m_decorationLevels[m_nCurrDecorationLevel - 1].m_LayerCompleteImpactEffect.PlayGameObjectEffect(gameObject);
	}

	/// <summary>
	/// Becomes true the first time a layer completes without finishing the cake, and nothing here
	/// sets it back to false.
	/// </summary>
	private bool allowScoring = false;

	/// <summary>
	/// While m_bAnimatingToNextLayer is still set, IsBlocked makes IsFullyDecorated false, so the
	/// destroy branch runs only when that flag is clear. Otherwise the edge frosting is hidden and
	/// decoration is unblocked.
	/// </summary>
	public void Anim_NewLayerInPlace()
	{
		if (allowScoring)
		{

			int scoreUniqueID = Puzzle.get.m_ScoreHandler.getID();

			Puzzle.get.m_ScoreHandler.addScore(ScoreRes.Get.m_CakeCollect, scoreUniqueID);
			Puzzle.get.m_ScoreHandler.flushScore(scoreUniqueID, transform.position);
		}

		if (IsFullyDecorated())
		{
			StartCoroutine(crDestroy());
		}
		else
		{
			HideEdgeFrosting();
			m_bAnimatingToNextLayer = false;
		}
	}

	IEnumerator crDestroy()
	{
		zAudioController.Play("SpecialOrderCompleteCollect", 1f, 0f, 0f);

		yield return StartCoroutine(UIGlobal.instance.crAnimateToTarget(new AnimateToTargetEvent(gameObject, gameObject.transform, Environment.get.m_CounterProp, UIGlobal.instance.m_PrimaryUIPanel.transform, AnimateToTargetEvent.eAnimType.PuzzleToHUDAB)));

		m_bAnimatingToNextLayer = false;
		ZDestroy.Destroy(gameObject);

		ZEventSystem.Raise(new PuzzleViewEvent(PuzzleViewEvent.actions.process));
	}

	/// <summary>
	/// For each cell, counts the layers it still needs, then adds the block, jelly and case counts
	/// of each covered spot. With 2 layers, 4 cells at level 1 and no obstacles, the result is 4.
	/// </summary>
	public int hitsLeft
	{ 
		get 
		{
			if(IsFullyDecorated())
				return 0;

			int nHitsLeft = 0;

			for(int i = 0; i < m_decorationLevel.Length; ++i)
				nHitsLeft += numDecorationLevels - m_decorationLevel[i];

			foreach(CRPair crLoc in m_pCRBLocation.cre)
			{
				BoardSpot bs = Puzzle.get.GetBoardSpotFast(crLoc);
				nHitsLeft += bs.m_Block + bs.m_Jelly + bs.m_Case;
			}

			return nHitsLeft;
		}
	}

	bool IsFullyDecorated()
	{
		return IsLevelFinished(numDecorationLevels - 1);
	}

	bool IsLevelFinished(int nDecorationLevel)
	{
		if(IsBlocked())
			return false;

		for(int i = 0; i < m_decorationLevel.Length; ++i)
		{
			if(m_decorationLevel[i] <= nDecorationLevel)
				return false;
		}

		// Side effect: each successful check re-arms MuteRotation.
		m_AllowMute = true;
		return true;
	}

	/// <summary>
	/// Any blocked, jellied or encased spot in the rectangle, or a running layer animation, holds
	/// back layer completion.
	/// </summary>
	bool IsBlocked()
	{
		if(m_bAnimatingToNextLayer)
			return true;

		CRPair cr = new CRPair();

		for(cr.row = m_crTopLeft.row; cr.row <= m_crBottomRight.row; ++cr.row)
		{
			for(cr.col = m_crTopLeft.col; cr.col <= m_crBottomRight.col; ++cr.col)
			{
				BoardSpot bs = Puzzle.get.GetBoardSpotFast(cr);
				if(bs.blocked || bs.hasJelly || bs.encased)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The coroutine polls this every frame and shows the frosting only after no piece on the cake
	/// has blockReveal set.
	/// </summary>
	bool IsWaitingToDecorate()
	{
		CRPair cr = new CRPair();

		for(cr.row = m_crTopLeft.row; cr.row <= m_crBottomRight.row; ++cr.row)
		{
			for(cr.col = m_crTopLeft.col; cr.col <= m_crBottomRight.col; ++cr.col)
			{
				BoardSpot bs = Puzzle.get.GetBoardSpotFast(cr);
				if(bs.puzzlePiece != null && bs.puzzlePiece.blockReveal)
					return true;
			}
		}

		return false;
	}

	public bool IsOnCake(CRPair cr)
	{
		return (
			cr.col >= m_crTopLeft.col && cr.col <= m_crBottomRight.col &&
			cr.row >= m_crTopLeft.row && cr.row <= m_crBottomRight.row);
	}

	/// <summary>
	/// Shifts to cake-relative coordinates, then for a rotated cake row becomes col and col becomes
	/// (height-1) - row. For a cake 3 wide and 2 tall, (row 1, col 2) maps to (row 2, col 0).
	/// </summary>
	CRPair WorldToLocal(CRPair crWorld)
	{
		CRPair crLocal = crWorld - m_crTopLeft;

		// Rotate 90 degrees
		if(m_bHorizontal)
		{
			int nTemp = crLocal.row;
			crLocal.row = crLocal.col;
			crLocal.col = -nTemp;
			crLocal.col += m_nHeight-1;
		}


		return crLocal;
	}

	int CalcIndexWorld(CRPair crWorld)
	{
		CRPair crLocal = WorldToLocal(crWorld);
		return CalcIndexLocal(crLocal);
	}

	/// <summary>
	/// The stride is the rotated grid's column count: the height when rotated, the width otherwise.
	/// (row 2, col 0) with height 2 gives 4, inside the 6 cells.
	/// </summary>
	int CalcIndexLocal(CRPair crLocal)
	{
		int index = 0;			// Top-Left is always 0
		if(m_bHorizontal)
			index = crLocal.col + (crLocal.row * m_nHeight);
		else
			index = crLocal.col + (crLocal.row * m_nWidth);

		return index;
	}

	int CalcIndexLocal(int nCol, int nRow)
	{
		int index = 0;			// Top-Left is always 0
		if(m_bHorizontal)
			index = nCol + (nRow * m_nHeight);
		else
			index = nCol + (nRow * m_nWidth);

		return index;
	}

	/// <summary>
	/// Null or empty input returns an empty list; otherwise one Cake is built per entry under the
	/// puzzle transform.
	/// </summary>
	public static List<Cake> BuildAll(List<PuzzleLevel.CakeData> cakeDataList)
	{
		List<Cake> cakeList = new List<Cake>();

		if (cakeDataList == null || cakeDataList.Count == 0)
			return cakeList;

		// Get Cake Prefab based on Width:Height ratio
		ObjectiveDecorateRes dfh = ObjectiveResManager.instance.GetLoadedObjectiveRes(PuzzleLevel.CollectibleRequirement.CTypes.Decorate.ToString()) as ObjectiveDecorateRes;
		List<ObjectiveDecorateRes.CakeInfo> cakeInfoList = dfh.m_Cakes;		

		foreach(PuzzleLevel.CakeData cakeData in cakeDataList)
		{
			// Cake has Width and Height - use ratio to determine Prefab
			CRPair topLeft = new CRPair(cakeData.m_TopLeft);
			CRPair bottomRight = new CRPair(cakeData.m_BottomRight);

			int w = (bottomRight.col - topLeft.col) + 1;
			int h = (bottomRight.row - topLeft.row) + 1;

			int wBig = Mathf.Max(w, h);			// 2
			int wSmall = Mathf.Min(w, h);		// 1

			// Long side over short side, so 2x1 and 1x2 both give 2 and match either prefab
			// orientation.
			float ratio = (float)wBig / (float)wSmall;									// 2:1 => 2

			GameObject goCakePrefab = null;
			foreach(ObjectiveDecorateRes.CakeInfo cakeInfo in cakeInfoList)
			{
				int wBigS = Mathf.Max(cakeInfo.m_Width, cakeInfo.m_Height);				// 1:3 => 3
				int wSmallS = Mathf.Min(cakeInfo.m_Width, cakeInfo.m_Height);			// 1:2 => 2

				float ratioS = (float)wBigS / (float)wSmallS;			// 3

				// Check for matches 
				if(Mathf.Approximately(ratio, ratioS))
				{
					// The loop does not stop at a match, so among equal ratios the last entry's
					// first prefab wins.
					goCakePrefab = cakeInfo.m_CakeLevels[0];		// First one is the default arrangement
				}
			}

			GameObject goCake = Prefabber.Build(goCakePrefab,Puzzle.get.transform);
			Cake cake = goCake.GetComponent<Cake>();
			cake.Setup(cakeData);

			cakeList.Add(cake);
		}

		return cakeList;
	}

	/// <summary>
	/// Set by a successful IsLevelFinished and cleared by MuteRotation, so each completion allows
	/// one tween to zero rotation.
	/// </summary>
	bool m_AllowMute;
	public void MuteRotation()
	{
		if (m_AllowMute)
		{
			Hashtable param = iTween.Hash(
									"rotation", Vector3.zero,
									"time", 0.5f,
									"easeType", "easeInOutQuad"
								);
			iTween.RotateTo(gameObject, param);
			m_AllowMute = false;
		}
	}

	/// <summary>
	/// Recorded in Setup only for rotated cakes; it stays zero otherwise.
	/// </summary>
	Vector3 m_LocalEulerAngles;
	public void UnmuteRotation()
	{
		Hashtable param = iTween.Hash(
									"rotation", m_LocalEulerAngles,
									"time", 0.5f,
									"easeType", "easeInOutQuad"
								);
		iTween.RotateTo(gameObject, param);
	}


	/// <summary>
	/// Turns on the edge frosting of each layer below the current index, which are the layers
	/// already completed.
	/// </summary>
	void ShowEdgeFrosting()
	{
		for (int i = 0; i < m_nCurrDecorationLevel; ++i)
		{
			DecorationLevel level = m_decorationLevels[i];
			level.m_Frosted.SetActive(true);
		}
	}
	void HideEdgeFrosting()
	{
		foreach (DecorationLevel level in m_decorationLevels)
		{
			level.m_Frosted.SetActive(false);
		}
	}
}
