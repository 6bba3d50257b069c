/*
 * Loads and caches objective resource objects by an ID string, looked up from an inspector-filled
 * list of ID-to-resource-path entries. Start copies that list into a dictionary. Either the
 * coroutine path (crLoadRequiredObjectiveRes, keyed by a puzzle level's collectible type name) or
 * the blocking LoadObjectiveRes loads the asset, instantiates a copy, calls Setup on it and caches
 * it under its ID. Later calls reuse the cached copy. The pool-setup methods act on every cached
 * copy, and UnloadAll destroys them all and empties the cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//------------------------------------------------------------------------------
public class ObjectiveResManager : MonoBehaviour
{
	[System.Serializable]
	public class Info
	{
		public string m_ID;
		[Resource( typeof( ObjectiveBaseRes ) )]
		public string m_Resource;
	}

	/// <summary>
	/// Inspector list; with duplicate IDs the entry listed last wins, since Start overwrites by
	/// key.
	/// </summary>
	public List< Info > m_ObjectiveInfoList;

	/// <summary>
	/// Filled in Start, so lookups made before Start find nothing and both loaders then return
	/// without loading.
	/// </summary>
	private Dictionary< string, Info > m_pObjectiveInfoDictionary = new Dictionary< string, Info >();

	/// <summary>
	/// Holds instantiated copies, not the loaded source assets; entries stay until UnloadAll.
	/// </summary>
	private Dictionary< string, ObjectiveBaseRes > m_pLoadedObjectiveResDictionary = new Dictionary< string, ObjectiveBaseRes >();

	//------------------------------------------------------------------------------
	void Awake()
	{
		// Singleton access; the most recently awakened instance is the one returned.
		instance = this;
	}

	//------------------------------------------------------------------------------
	public static ObjectiveResManager instance
	{
		get; private set;
	}

	//------------------------------------------------------------------------------
	void Start()
	{
		foreach ( Info info in m_ObjectiveInfoList )
		{
			string sID = info.m_ID;
			m_pObjectiveInfoDictionary[ sID ] = info;
		}
	}

	//------------------------------------------------------------------------------
	private Info GetObjectiveResInfo( string sID )
	{
		Info pInfo = null;
		m_pObjectiveInfoDictionary.TryGetValue( sID, out pInfo );
		if( pInfo == null )
		{
			return null;
		}
		
		return pInfo;
	}

	//------------------------------------------------------------------------------
	public IEnumerator crLoadRequiredObjectiveRes( PuzzleLevel pPuzzleLevel )
	{
		PuzzleLevel.CollectibleRequirement pCollectibleReq = pPuzzleLevel.m_CollectibleInfo;
		// The enum value's name is the lookup key, so m_ID entries must match those names exactly.
		string sID = pCollectibleReq.m_Type.ToString();

		if( m_pLoadedObjectiveResDictionary.ContainsKey( sID ) )
		{
			// Already loaded.
			yield break;
		}
		
		Info pInfo = GetObjectiveResInfo( sID );
		if( pInfo == null )
		{
			// No data.
			yield break;
		}

		// Yielding on the nested coroutine makes the caller's yield finish only once the copy is
		// cached.
		yield return StartCoroutine( crLoadObjectiveRes( sID, pInfo ) );
	}

	//------------------------------------------------------------------------------
	private IEnumerator crLoadObjectiveRes( string sID, Info pInfo )
	{
		ResourceRequest oRequest = AIUtils.LoadResAsync< GenericObjectBaseRes >( pInfo.m_Resource, 100 );
		yield return oRequest;

		GenericObjectBaseRes pLoadedResource = oRequest.asset as GenericObjectBaseRes;
		// Instantiating gives this manager its own copy, so Setup and pool changes act on that
		// copy and UnloadAll can destroy it.
		ObjectiveBaseRes pInstantiatedResource = (ObjectiveBaseRes)Instantiate( pLoadedResource );

		pInstantiatedResource.Setup();

		m_pLoadedObjectiveResDictionary[ sID ] = pInstantiatedResource;
	}

	//------------------------------------------------------------------------------
	public void SetPoolBoardSize( int nBoardSize )
	{
		// Only copies already loaded get this board size; copies loaded afterwards are not updated
		// by this call.
		foreach ( ObjectiveBaseRes pObjectiveBaseRes in m_pLoadedObjectiveResDictionary.Values )
		{
			pObjectiveBaseRes.SetupObjectPoolsBoardSize( nBoardSize );
		}
	}
	
	//------------------------------------------------------------------------------
	public void LoadObjectiveRes( string sID )
	{
		if( m_pLoadedObjectiveResDictionary.ContainsKey( sID ) )
		{
			return;
		}
		
		Info pInfo = GetObjectiveResInfo( sID );
		if( pInfo == null )
		{
			return;
		}
		
		// Same steps as crLoadObjectiveRes, but the load completes within this call.
		GenericObjectBaseRes pLoadedResource = AIUtils.LoadRes< GenericObjectBaseRes >( pInfo.m_Resource );
		ObjectiveBaseRes pInstantiatedResource = (ObjectiveBaseRes)Instantiate( pLoadedResource );

		pInstantiatedResource.Setup();

		m_pLoadedObjectiveResDictionary[ sID ] = pInstantiatedResource;
	}

	//------------------------------------------------------------------------------
	public void UnloadAll()
	{
		foreach( KeyValuePair< string, ObjectiveBaseRes > kItem in m_pLoadedObjectiveResDictionary )
		{
			// Destroys each instantiated copy held here.
			Destroy( kItem.Value );
		}
		
		m_pLoadedObjectiveResDictionary.Clear();
	}
	
	//------------------------------------------------------------------------------
	public ObjectiveBaseRes GetLoadedObjectiveRes( string sID )
	{
		ObjectiveBaseRes pRes = null;
		// Gives null when the ID was never loaded, or when UnloadAll has run since it was loaded.
		m_pLoadedObjectiveResDictionary.TryGetValue( sID, out pRes );
		
		return pRes;
	}

	//------------------------------------------------------------------------------
	public void TrySetupObjectPoolsForAllLoaded()
	{
		foreach( KeyValuePair< string, ObjectiveBaseRes > kItem in m_pLoadedObjectiveResDictionary )
		{
			kItem.Value.TrySetupObjectPools();
		}
	}
}
