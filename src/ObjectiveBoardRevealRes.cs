using UnityEngine;
using System.Collections.Generic;

// objective res for Board_Reveal game objective
public class ObjectiveBoardRevealRes : ObjectiveBaseRes
{
	[System.Serializable]
	public class RevealInfo
	{
		public BoardReveal.Type m_Type;
        public GameObject m_Prefab = null;
		public bool m_RotateAllowed = false;
		public int m_Width = 1;
		public int m_Height = 1;
	}

    public List<RevealInfo> m_RevealInfoList;

	protected override void SetupInternal()
	{
		base.SetupInternal();

		// avoid a bunch of null checks from find around all the Find functions
		// by building a dictionary of proper prefabs
		m_pRevealInfoDictionary = new Dictionary<BoardReveal.Type, RevealInfo>();
		
		// A duplicate m_Type in the list makes Dictionary.Add throw, aborting setup.
		for( int i=0; i<m_RevealInfoList.Count; ++i )
		{
			RevealInfo info = m_RevealInfoList[i];
			BoardReveal.Type revealType = info.m_Type;
			m_pRevealInfoDictionary.Add(revealType, info);
		}
	}

    /// <summary>
    /// Stays null until SetupInternal runs, so GetRevealInfo before setup throws.
    /// </summary>
    private Dictionary<BoardReveal.Type, RevealInfo> m_pRevealInfoDictionary = null;

	// NOTE: always returns a valide info (if prefab available), or NULL (no prefab found).
	// NOTE: Does NOT try for a default prefab.  If passed in type is NOT valid, will fail.
	public RevealInfo GetRevealInfo( BoardReveal.Type eType )
	{
		// dictionary lookup
		RevealInfo pInfo = null;
		// A type missing from the list leaves pInfo null rather than throwing.
		m_pRevealInfoDictionary.TryGetValue( eType, out pInfo );
		return pInfo;
	}
}
