/*
 * Maps a piece's matching type, mod type, replacement type and special collectible case to an
 * icon, colour and animate-to-target prefab. GetIcon scans the serialized m_OrderIcons list for
 * the entry whose four keys all equal the given ones.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////	
//	ObjectiveCustomerOrderRes
//
//	Provide per-design resources for CustomerOrder objective.
//	
/////////////////////////////////////////////////////////////////////
public class ObjectiveCustomerOrderRes : ObjectiveBaseRes
{
	[System.Serializable]
	public class IconInfo
	{
		public GameObject m_Icon;
		public Color m_Color;
        public GameObject m_AnimateToTargetPrefab;
	}

	[System.Serializable]
	public class IconLookup
	{
		public PuzzlePiece.eMatchingPieceType m_MatchingType;
		public PuzzlePieceMod.eTypes m_ModType;
		public PuzzlePieceMod.eTypes m_ReplaceType;
		public Collectible.SpecialCaseCollectible m_OtherCollectibleTypes;
		public IconInfo m_Icon;
	}
	
	public List<IconLookup> m_OrderIcons;
	
	/// <summary>
	/// The scan is linear and returns the first full match, so when two entries share all four keys
	/// the earlier one wins.
	/// </summary>
	public IconInfo GetIcon( PuzzlePiece.eMatchingPieceType matchingtype, PuzzlePieceMod.eTypes modtype, PuzzlePieceMod.eTypes replacetype, Collectible.SpecialCaseCollectible specialcase )
	{
		foreach( IconLookup icon in m_OrderIcons )
		{
			// Every key must match exactly, with no wildcard value, so an entry differing in any
			// one field is skipped.
			if ( matchingtype != icon.m_MatchingType )
				continue;
			if ( modtype != icon.m_ModType )
				continue;				
			if ( replacetype != icon.m_ReplaceType )
				continue;
			if ( specialcase != icon.m_OtherCollectibleTypes )
				continue;
			
			return icon.m_Icon;
		}
		
		// An empty list or no full match gives null, which callers must handle.
		return null;
	}
}
