/*
 * Maps board entry names to resource paths through a static dictionary that is filled lazily on
 * first use. The dictionary is built from this resource's entries, and then from an asset bundle
 * copy whose entries overwrite matching names. A path that starts with '@' points into a bundle
 * and resolves to empty until that bundle is fetched.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardEntryLookup : SimpleRes<BoardEntryLookup>, CDNImportable 
{
	[System.Serializable]
	public class EntryNameAndPath
	{
		public string m_Name;
		public string m_Path;
	}
	
	public List<EntryNameAndPath> m_Entries;
	
	static Dictionary<string, string> m_Lookup = null;
	
	public static string GetResourcePath( string name )
	{
		if( m_Lookup == null )
		{
			LoadLookup();
		}

		if( m_Lookup.ContainsKey( name ) )
		{
			string path = m_Lookup[ name ];

			// we are missing a bundle, instead of returning the path to that bundle, return nothing
			if( !string.IsNullOrEmpty( path ) &&
			    path[ 0 ] == '@' &&
			    !ZAssetBundleSystem.IsFetched( path.Substring( 1 ) ) )
			{
				return string.Empty;
			}

			return path;
		}
		
		// Unknown names resolve to an empty string, not null.
		return string.Empty;
	}
	
	private static void LoadLookup()
	{
		LoadInstance( "BoardEntryLookup", true );
		
		// The dictionary must exist before the bundle copy's Import runs below, or Import would
		// call LoadLookup again.
		m_Lookup = new Dictionary<string, string>();
		
		foreach( EntryNameAndPath entry in instance.m_Entries )
		{
			// Add throws if two entries share a name.
			m_Lookup.Add( entry.m_Name, entry.m_Path );
		}
		
		// import any baked in bundle entries
		BoardEntryLookup bundleEntryLookup = Prefabber.Load<BoardEntryLookup>( "@" + Config.getValue<string>( "BoardEntryAssetBundle" , "boardentries" ) + "/BoardEntryLookup" );		
		if( bundleEntryLookup != null ) 
		{
			bundleEntryLookup.Import();
		}
	}

	public void Import()
	{
		if( m_Lookup == null )
		{
			LoadLookup();
		}
		
		// Reads this instance's own entries, not the base instance's, so a later import replaces
		// earlier paths for the same name.
		foreach( EntryNameAndPath entry in m_Entries )
		{
			if( m_Lookup.ContainsKey( entry.m_Name ) )
			{
				m_Lookup[ entry.m_Name ] = entry.m_Path;
			}
			else
			{
				m_Lookup.Add( entry.m_Name, entry.m_Path );
			}
		}
	}
}
