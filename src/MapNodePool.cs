/*
 * Keeps one MapNode.Pool per prefab, each built on first request and created under the shared node
 * holder, then hands out nodes moved under the caller's parent with their local transform reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapNodePool
{   
	public Dictionary<GameObject, MapNode.Pool> pools;

	public MapNodePool( Transform nodeHolder )
	{
		m_NodeHolder = nodeHolder;
		pools = new Dictionary<GameObject, MapNode.Pool>();
	}

	public void BuildPoolForPrefab( GameObject prefab )
	{
		// A prefab that already has a pool keeps it.
		if( !pools.ContainsKey( prefab ) )
		{
			MapNode.Pool pool = new MapNode.Pool( prefab, m_NodeHolder, 0 );
			pools.Add( prefab, pool );
		}
	}

	public MapNode GetNode( GameObject prefab, Transform tParent )
	{
		// Builds the pool on demand, so callers need not call BuildPoolForPrefab first.
		BuildPoolForPrefab( prefab );

		MapNode node = (MapNode)pools[ prefab ].Get();
		node.transform.parent = tParent;
		AIUtils.ResetLocal( node.transform );

		return node;
	}

	private Transform m_NodeHolder;
}
