/*
 * Draws an outline around a set of board spots by building one runtime Mesh from four template
 * meshes: horizontal edge, vertical edge, outside corner and inside corner. Awake reads the
 * templates' vertex, triangle and UV arrays and creates the output mesh. A Setup overload then
 * stores the Puzzle, scales the transform, rebuilds the mesh from a match block, a spot set or the
 * first nMax spots of a list, and applies tint and animator flags. For each spot, an eight-bit
 * mask of missing neighbours is tested at each of four cell corners, and each matching template is
 * mirrored, offset and appended to shared buffers. The mesh is released in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using MatchThree;

public class PuzzleMatchBorder : MonoBehaviour
{
	/// <summary>
	/// Template meshes set from outside; Awake lists them in EMeshType order, so a null one leaves
	/// that mesh type with no definition.
	/// </summary>
	public Mesh	m_HorizontalEdgeMesh;
	public Mesh m_VerticalEdgeMesh;
	public Mesh m_InsideCornerMesh;
	public Mesh	m_OutsideCornerMesh;

	// Bitmasks order (from LSB to MSB) for volume describing 2D mesh needed
	// for corner. I.e.:
	//
	//     +---+---+
	//     |t 0|tr0| Let b = 0, we have these bitmasks:
	//     +----c2-+ 
	//     |tl0|r 1|     t  = 0b00000001
	//     +---+---+     tr = 0b00000010
	//     |bl0|br0|     r  = 0b00000100
	//     +---+---+     br = 0b00001000
	//                   b  = 0b00010000
	//       c1          bl = 0b00100000
	//                   l  = 0b01000000
	//                   tl = 0b10000000

	// In order of above diagram, from LSB to MSB left to right, top to bottom.

	[System.Flags]
	private enum EBits
	{
		/// <summary>
		/// A set bit means that neighbour is off the board or not in the outlined set;
		/// BuildFromSpots sets bit n for the n-th entry of CRPair.m_Relatives.
		/// </summary>
		T  = (1 << 0),
		TR = (1 << 1),
		R  = (1 << 2),
		BR = (1 << 3),
		B  = (1 << 4),
		BL = (1 << 5),
		L  = (1 << 6),
		TL = (1 << 7),

		/// <summary>
		/// Outer corner: both sides and the diagonal of that corner are outside, so a lone spot
		/// yields all four outer corners.
		/// </summary>
		TopRightOuterCorner    = T  | TR | R,
		BottomRightOuterCorner = R  | BR | B,
		BottomLeftOuterCorner  = B  | BL | L,
		TopLeftOuterCorner     = TL | T  | L,
		
		/// <summary>
		/// Straight: one side and the diagonal are outside while the other side is inside.
		/// </summary>
		TopStraight   = T  | TR,
		RightStraight = TR | R,
		BottomStraight   = B | BL,
		LeftStraight  = BL | L,
		
		/// <summary>
		/// Inner corner: both sides are inside and only the diagonal between them is outside.
		/// </summary>
		TopRightInnerCorner    = TR,
		BottomRightInnerCorner = BR,
		BottomLeftInnerCorner  = BL,
		TopLeftInnerCorner     = TL,

		TopRightMask	= T  | TR | R,
		BottomRightMask	= R  | BR | B,
		BottomLeftMask	= B  | BL | L,
		TopLeftMask		= TL | T  | L,
	};

	/// <summary>
	/// Values index m_pTypeMeshes and m_pTypeMeshDefs, so their order must match the list built in
	/// Awake.
	/// </summary>
	private enum EMeshType
	{
		horizontal_edge,
		vertical_edge,
		outside_corner,
		inside_corner,
	};

	private MeshFilter m_pBorder;

	private List<Mesh> m_pTypeMeshes;
	private List<MeshDef> m_pTypeMeshDefs;

	private Puzzle m_pPuzzle;
	private Mesh m_mesh;

	/// <summary>
	/// Reused buffers, cleared at the start of every build so rebuilding does not allocate new
	/// lists.
	/// </summary>
	private List<Vector3>	m_pVerts;
	private List<Vector2>	m_pUVs;
	private List<int>		m_pTris;

	private List<BoardSpot> m_pBoardSpotList;

	private class MeshDef
	{
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;
	}

	/// <summary>
	/// One candidate template: m_nFlags must equal the masked neighbour bits exactly, a scale of -1
	/// mirrors the template on that axis, and the translation is in units of m_PieceSpacing.
	/// </summary>
	private struct SBorderPiece
	{
		public int m_nFlags;
		public EMeshType m_eMeshType;

		public float m_fTranslateX;
		public float m_fTranslateY;
		public float m_fScaleX;
		public float m_fScaleY;
		public float m_fRotate;

		public SBorderPiece(int nFlags, EMeshType eMeshType, float fTX, float fTY, float fSX, float fSY, float fRot)
		{
			m_nFlags = nFlags;
			m_eMeshType = eMeshType;
			m_fTranslateX = fTX;
			m_fTranslateY = fTY;
			m_fScaleX = fSX;
			m_fScaleY = fSY;
			m_fRotate = fRot;
		}
	}

	/// <summary>
	/// A corner's three-bit mask and its candidates, tried in order; the first exact match is
	/// drawn, and if none matches nothing is drawn at that corner.
	/// </summary>
	private struct SBorderCornerTest
	{
		public int m_nMask;
		public SBorderPiece[] m_pPotentialPieces;

		public SBorderCornerTest(int nMask, SBorderPiece[] pPotentialPieces)
		{
			m_nMask = nMask;
			m_pPotentialPieces = pPotentialPieces;
		}
	}

	/// <summary>
	/// Only the top-right and bottom-left tests carry straight pieces, so a bottom-right or
	/// top-left corner whose bits form a straight pattern adds nothing.
	/// </summary>
	SBorderCornerTest[] m_pCornerTests = new SBorderCornerTest[]
	{
		new SBorderCornerTest(
			(int)EBits.TopRightOuterCorner,
			new SBorderPiece[] {
				new SBorderPiece(
					(int)EBits.TopRightOuterCorner,
					EMeshType.outside_corner,
					1, -1, // translate
					-1, 1, // scale (flip horizontal/vertical)
					0
				),	
				new SBorderPiece(
					(int)EBits.TopStraight,
					EMeshType.horizontal_edge,
					  1, -1, // translate
					  1,  1, // scale
					0
				),		
				new SBorderPiece(
					(int)EBits.RightStraight,
					EMeshType.vertical_edge,
					1, -1, // translate
					-1, 1, // scale (flip horizontal/vertical)
					0
				),
				new SBorderPiece(
					(int)EBits.TopRightInnerCorner,
					EMeshType.inside_corner,
					1, -1, // translate
					-1, 1, // scale (flip horizontal/vertical)
					0
				), 
			}), 

		new SBorderCornerTest(
			(int)EBits.BottomRightOuterCorner,
			new SBorderPiece[] {
			 	new SBorderPiece(	
					(int)EBits.BottomRightOuterCorner,
					EMeshType.outside_corner,
					 1,  1,
					-1, -1,
					0
				),
				new SBorderPiece(
					(int)EBits.BottomRightInnerCorner,
					EMeshType.inside_corner,
					 1,  1,
					-1, -1,
					0
				)
			}
		),

		new SBorderCornerTest(
			(int)EBits.BottomLeftOuterCorner,
			new SBorderPiece[] {
				new SBorderPiece(
					(int)EBits.BottomLeftOuterCorner,
					EMeshType.outside_corner,
					-1, 1,
					 1, -1,
					0
				),
				new SBorderPiece(
					(int)EBits.BottomStraight,
					EMeshType.horizontal_edge,
					-1, 1,
					 1, -1,
					0
				),
				new SBorderPiece(
					(int)EBits.LeftStraight,
					EMeshType.vertical_edge,
					-1,  1,
					 1,  1,
					0
				),
				new SBorderPiece(
					(int)EBits.BottomLeftInnerCorner,
					EMeshType.inside_corner,
					-1, 1,
					 1, -1,
					0
				)
			}
		),

		new SBorderCornerTest(
			(int)EBits.TopLeftOuterCorner,
			new SBorderPiece[] {
				new SBorderPiece(
					(int)EBits.TopLeftOuterCorner, 
					EMeshType.outside_corner, 
					-1, -1,
					 1,  1,
					0
				),
				new SBorderPiece(
					(int)EBits.TopLeftInnerCorner ,
					EMeshType.inside_corner,
					-1, -1,
					 1,  1,
					0
				)
			}
		)				
	};

	public void Awake()
	{
		m_pVerts    = new List<Vector3>(4096);
		m_pUVs      = new List<Vector2>(4096);
		m_pTris     = new List<int>(6144);

		m_pBorder   = GetComponent<MeshFilter>();

		// Order must follow EMeshType, since BuildFromSpots indexes the definitions by
		// (int)m_eMeshType.
		m_pTypeMeshes = new List<Mesh>()
		{
			m_HorizontalEdgeMesh, 
			m_VerticalEdgeMesh, 
			m_OutsideCornerMesh, 
			m_InsideCornerMesh
		};

		m_mesh = new Mesh();
		m_mesh.name = "PuzzleMatchBorder " + name;

		// The arrays are read once here so every build reuses them; the null placeholder keeps
		// indices aligned with EMeshType.
		m_pTypeMeshDefs = new List<MeshDef>();
		foreach (var mesh in m_pTypeMeshes)
		{
			if (mesh == null)
			{
				m_pTypeMeshDefs.Add(null);
				continue;
			}

			MeshDef def = new MeshDef();
			def.vertices  = mesh.vertices;
			def.triangles = mesh.triangles;
			def.uv        = mesh.uv;
			m_pTypeMeshDefs.Add(def);
		}

		m_pBoardSpotList = new List<BoardSpot>(32);
	}

	/// <summary>
	/// Each overload stores the Puzzle first because SetupTransform and the build read its spacing
	/// and offset.
	/// </summary>
	public void Setup(Puzzle pPuzzle, CBoardAnalyzer.CMatchBlock pBlock, Color color, bool fade, bool pulse)
	{
		m_pPuzzle = pPuzzle;

		SetupTransform(m_pBorder);
		BuildFromMatch(pBlock);
		SetupColor(color,fade,pulse);
	}
	
	public void Setup(Puzzle pPuzzle, HashSet<BoardSpot> pSpots, Color color, bool fade, bool pulse)
	{
		m_pPuzzle = pPuzzle;

		SetupTransform(m_pBorder);
		BuildFromSpots(pSpots);	
		SetupColor(color,fade,pulse);
	}
	
	public void Setup(Puzzle pPuzzle, List<BoardSpot> pSpots, int nMax, Color color, bool fade, bool pulse)
	{
		m_pPuzzle = pPuzzle;
		
		SetupTransform(m_pBorder);

		// Takes at most the first nMax spots; an nMax of zero or less builds an empty mesh.
		m_pBoardSpotList.Clear();
		for (int i=0; i<pSpots.Count && i<nMax; i++)
		{
			m_pBoardSpotList.Add(pSpots[i]);
		}

		BuildFromSpots(m_pBoardSpotList);
		SetupColor(color,fade,pulse);
	}
	
	private void SetupColor(Color color, bool fade, bool pulse)
	{
		//apply color
		Renderer r = GetComponent<Renderer>();
		r.material.SetColor("_TintColor", color);
		
		//init fade
		GetComponent<Animator>().SetBool("pulse", pulse);
		// With fade the Animator drives the effect; without it, _Intensity is set to full
		// directly.
		if (fade)
		{
			GetComponent<Animator>().SetBool("fade", true);
		} else {
			gameObject.GetComponent<Renderer>().material.SetFloat("_Intensity", 1.0f);
		}
	}
	
	public void Destroy()
	{
		GetComponent<Animator>().SetBool("fade", false);
		ZDestroy.Destroy(gameObject,0,true);
	}

	private void OnDestroy()
	{
		DestroyMeshes();
	}

	private void DestroyMeshes()
	{
		if (m_pBorder != null)
		{
			m_pBorder.sharedMesh = null;
		}

		if (m_mesh != null)
		{
			// With an argument this resolves to UnityEngine.Object.Destroy, not this class's
			// parameterless Destroy; sharedMesh is detached first so the filter holds no reference
			// to the destroyed mesh.
			Destroy(m_mesh);
			m_mesh = null;
		}
	}

	private void BuildFromMatch(CBoardAnalyzer.CMatchBlock pBlock)
	{
		HashSet<BoardSpot> pSpots = pBlock.ToHashSet(m_pPuzzle);
		BuildFromSpots(pSpots);
	}

	private void BuildFromSpots(HashSet<BoardSpot> pSpots)
	{
		m_pBoardSpotList.Clear();

		foreach (var spot in pSpots)
		{
			m_pBoardSpotList.Add(spot);
		}

		BuildFromSpots(m_pBoardSpotList);
	}

	private void BuildFromSpots(List<BoardSpot> pSpots)
	{
		List<Vector3> verts = m_pVerts;
		List<Vector2> uvs   = m_pUVs;
		List<int>     tris  = m_pTris;

		verts.Clear();
		uvs.Clear();
		tris.Clear();

		Mesh mesh = m_mesh;
		// Triangles are emptied before vertices so no index exceeds the vertex count while the
		// mesh shrinks.
		mesh.SetTriangles(tris, 0);
		mesh.SetUVs(0, uvs);
		mesh.SetVertices(verts);

		foreach (var spot in pSpots)
		{
			// E.g. the middle spot of a one-row horizontal match gets T, TR, TL, B, BR and BL, but
			// not L or R.
			int nNeighborBits = 0;
			
			int nBit = 1;
			foreach (CRPair neighborCoordinates in CRPair.m_Relatives)
			{
				BoardSpot neighbor = m_pPuzzle.GetBoardSpot(spot.coordinates + neighborCoordinates);
				if (neighbor == null || !pSpots.Contains(neighbor))
				{
					nNeighborBits |= nBit;
				}

				nBit <<= 1;
			}
		
			foreach (var cornerTest in m_pCornerTests)
			{
				// Keeps only this corner's bits; in the example above the top-right test gets T|TR
				// and draws a horizontal edge, while the bottom-right test gets B|BR and draws
				// nothing.
				int nTestFlags = nNeighborBits & cornerTest.m_nMask;
				foreach (var piece in cornerTest.m_pPotentialPieces)
				{
					if (piece.m_nFlags == nTestFlags)
					{
						MeshDef def = m_pTypeMeshDefs[(int)piece.m_eMeshType];
						Vector3 vPosition = CalcPos(spot.coordinates);
					
						uvs.AddRange(def.uv);

						// Template triangle indices start at zero, so they are shifted by the
						// vertex count taken before this piece's vertices are appended.
						int nOffset = verts.Count;
						foreach (var i in def.triangles)
						{
							tris.Add(i+nOffset);
						}

						foreach (var v in def.vertices)
						{
							Vector3 vNew = v;
							vNew.x = vNew.x * piece.m_fScaleX;
							vNew.y = vNew.y * piece.m_fScaleY;

							// E.g. a top-right piece with translate (1,-1) moves each vertex by
							// (-m_PieceSpacing.x, +m_PieceSpacing.y) from the spot position.
							vNew.x = vNew.x + -piece.m_fTranslateX * m_pPuzzle.m_PieceSpacing.x;
							vNew.y = vNew.y + -piece.m_fTranslateY * m_pPuzzle.m_PieceSpacing.y;
							verts.Add(vPosition + vNew);
						}

						// Stops after the first match so one corner adds at most one template.
						break;
					}
				}
			}
		}
		
		MakeMesh(m_mesh, verts, tris, uvs);
		m_pBorder.sharedMesh = m_mesh;
	}

	private void SetupTransform(MeshFilter mf)
	{
		// Without a filter the transform is left unchanged.
		if (mf == null)
		{
			return;
		}

		Transform xform = mf.transform;
		xform.localPosition = Vector3.zero;
		// The transform scales the whole built mesh by m_PieceSpacing.
		xform.localScale = m_pPuzzle.m_PieceSpacing;
	}


	private void MakeMesh(Mesh m, List<Vector3> verts, List<int> tris, List<Vector2> uvs, List<Vector2> uvs2 = null)
	{
		// Vertices are set before triangles so the new indices are valid when assigned.
		m.SetVertices(verts);
		m.SetTriangles(tris, 0);
		m.SetUVs(0, uvs);
		if(uvs2 != null)
		{
			m.SetUVs(1, uvs2);
		}

		m.RecalculateNormals();
		m.Optimize();
		// Passing false keeps the mesh data readable on the CPU after upload.
		m.UploadMeshData(false);
	}

	private Vector3 CalcPos(CRPair cr)
	{
		// Columns and rows are negated, so column 2, row 1 maps to (-2,-1,0) before vOffset is
		// added.
		return new Vector3(-cr.col,-cr.row,0) + m_pPuzzle.vOffset;
	}
}
