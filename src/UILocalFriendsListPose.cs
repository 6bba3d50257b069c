/*
 * Places friend actors and the chef under fixed anchors for a photo pose and later puts them back.
 * SetPose stores each transform's original parent in a dictionary, moves the transform under its
 * anchor, resets its local transform and starts the pose animation. EndPose walks that dictionary
 * to restore each parent, then resets the builders to their idle animation state. EndPose relies
 * on the dictionary and builder references that SetPose stores, so SetPose must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class UILocalFriendsListPose : MonoBehaviour
{
	public Transform[] m_tFriends;
	public Transform m_tChef;

	private FriendBuilder[] m_FriendBuilders;
	private ChefBuilder m_ChefBuilder;
	private Dictionary<Transform, Transform> m_OldParentTransforms;

	public int m_Version = 1;
	
	public void SetPose( FriendBuilder[] friendBuilders, ChefBuilder chefBuilder )
	{
		m_FriendBuilders = friendBuilders;
		m_ChefBuilder = chefBuilder;

		m_OldParentTransforms = new Dictionary<Transform, Transform>();
		// Friend i goes to anchor m_tFriends[i], so that array needs at least one entry per
		// builder. The Counter parameter is 1-based: the first friend gets 1.
		for( int i = 0; i < m_FriendBuilders.Length; i++ )
		{
			Actor a = m_FriendBuilders[ i ].actor;
			Transform t = a.transform;
			m_OldParentTransforms.Add( t, t.parent );

			t.parent = m_tFriends[ i ];
			AIUtils.ResetLocal( t );

			a.ParamSet( Actor.eParams.Version, m_Version );
			a.ParamSet( Actor.eParams.Counter, i + 1 );
			a.Play( Actor.eParams.TriggerLocalPhotoPose );
		}

		Chef chefActor = m_ChefBuilder.chef;
		Transform chefTransform = chefActor.transform;
		m_OldParentTransforms.Add( chefTransform, chefTransform.parent );
		chefTransform.parent = m_tChef;
		AIUtils.ResetLocal( chefTransform );

		chefActor.ParamSet( Chef.eParams.Version, m_Version );
		chefActor.Play( Chef.eParams.TriggerLocalPhotoPose );
	}

	public void EndPose()
	{
		foreach( var kvp in m_OldParentTransforms )
		{
			kvp.Key.parent = kvp.Value;
			AIUtils.ResetLocal( kvp.Key );
		}
		// Clearing the dictionary means each SetPose builds a fresh parent map.
		m_OldParentTransforms = null;

		foreach (var item in m_FriendBuilders)
		{
			item.m_State = Actor.eParams.Idle;
			item.m_IntAnimatorParams.Clear();
			item.m_BoolAnimatorParams.Clear();
			item.m_FloatAnimatorParams.Clear();
			item.RestartAnim();
		}
		m_ChefBuilder.m_State = Chef.eParams.PhotoIdle;
		m_ChefBuilder.RestartAnim();
	}
}
