/*
 * Adds entry create and destroy effects and four prefab getters; each getter passes a fixed key to
 * GetBasePrefab and returns its result unchanged.
 */
using UnityEngine;

public class ObjectiveBuildPathRes : ObjectiveBaseRes
{
	public PieceEffect m_CreateEntryEffect;
	public PieceEffect m_DestroyEntryEffect;
	
	public GameObject GetPathFollowerPrefab()
	{
		return GetBasePrefab( "Follower" );
	}
	
	public GameObject GetPathEntrancePrefab()
	{
		return GetBasePrefab( "Entrance");
	}
	
	public GameObject GetPathExitPrefab()
	{
		return GetBasePrefab( "Exit");
	}
	
	public GameObject GetHighlightBorderPrefab()
	{
		return GetBasePrefab( "HighlightBorder");
	}
}
