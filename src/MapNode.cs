/*
 * Drives one pooled map button for a puzzle level. Set stores a MapNodeContext, asks it for the
 * lock state, collectible type and stars, and then records index, viral-gate flag and name. It
 * calls Lock, which sets colliders and labels and has SetupCharacteristics merge the inspector
 * infos into one material, colour, icon and set of enabled objects. While enabled, the node
 * listens for events and uses the stored context to rerun Set, the friend icon or the viral-gate
 * locks. Pool builds instances deactivated at prefab scale. deactivate parks a node off-screen and
 * returns it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIFacebookFriend))]
public class MapNode : ZPooledGameObject
{
	/// <summary>
	/// One lock slot on a viral gate node; UpdateViralGateLocks toggles its root, lock, check and
	/// reminder objects.
	/// </summary>
	[System.Serializable]
	public class ViralGateLock
	{
		public GameObject m_GameObject;
		public GameObject m_LockIcon;
		public GameObject m_CheckIcon;
		public GameObject m_Reminder;
	}

	//Enum of node characteristics
	//Should match NodeCharacteristicInfos - defined in inspector
	public enum NodeCharacteristic
	{
		/// <summary>
		/// Numeric order matters: SetupCharacteristics sorts the list and Combine keeps the first
		/// material, colour and icon it meets, so a lower value wins, e.g. viral_gate's material
		/// beats none's.
		/// </summary>
		viral_gate = 0,
		reward_unlock = 1,
		character_unlock = 2,
		cutscene = 3,
		hard = 4,
		explosive = 5,

		/// <summary>
		/// Set adds none to every node first, so its info supplies defaults for anything the other
		/// characteristics leave unset.
		/// </summary>
		none = 6,
	};

	[System.Serializable]
	public class NodeCharacteristicInfo
	{
		public NodeCharacteristic m_Characteristic;
		/// <summary>
		/// Read as a bool through GameConfig.TryGetValue; a true value keeps the characteristic off
		/// the node.
		/// </summary>
		public string 			  m_Config;		// If non empty, use this config to check for enable/disable

		public bool 			  m_HasMaterial 	= false;
		public Material 		  m_Material 		= null;
		public Material 		  m_LockedMaterial 		= null;

		public bool 			  m_HasNumberColor 	= false;
		public Color 			  m_NumberColor;

		public bool 			  m_HasIcon 		= false;
		public GameObject 		  m_Icon 			= null;

		public List<GameObject>	  m_Enable			= new List<GameObject>();
		
		/// <summary>
		/// First-come merge: each slot is filled from with only while still unset, but Enable lists
		/// always accumulate, duplicates included.
		/// </summary>
		public void Combine( NodeCharacteristicInfo with )
		{
			if ( !m_HasMaterial && with.m_HasMaterial )
			{
				m_HasMaterial = true;
				m_Material = with.m_Material;
				m_LockedMaterial = with.m_LockedMaterial;
			}
			if ( !m_HasNumberColor && with.m_HasNumberColor )
			{
				m_HasNumberColor = true;
				m_NumberColor = with.m_NumberColor;
			}
			if ( !m_HasIcon && with.m_HasIcon )
			{
				m_HasIcon = true;
				m_Icon = with.m_Icon;
			}

			m_Enable.AddRange( with.m_Enable );
		}
	}

	public interface MapNodeContext 
	{
		bool MapNodeProgressCallback( 
			int 						nLevel, 
			out PuzzleLevel.CollectibleRequirement.CTypes 	type,
			out bool 					bLocked, 
			out int 					nStars
		);

		bool MapNodeFriendProgressCallback( 
			int 						nLevelIndex, 
			out zUser 					friend, 
			out bool 					bMultiple 
		);
		
		bool MapNodeHasCharacteristic( int nLevelIndex, NodeCharacteristic characteristic );
	}

	public class Pool : ZPool
	{
		public Pool( GameObject prefab, Transform tParent, int PrebuildOverride=0 ) 
		: base(prefab, tParent, PrebuildOverride, false){}		

		/// <summary>
		/// Each new instance is deactivated at once (parked and made available) and given the
		/// prefab's local scale.
		/// </summary>
		protected override void build( ZPooledGameObject zp )
		{
			zp.deactivate();
			//Keep scale of prefab
			if ( m_prefab != null )
				zp.transform.localScale = m_prefab.transform.localScale;
		}
	}

	public enum eState
	{
		locked,
        unlocked,
        fx
	};

	/// <summary>
	/// Zero-based; the label shows nLevel+1.
	/// </summary>
	public int levelIndex
	{
		get; private set;
	}
	
	private List<NodeCharacteristic> m_Characteristics = new List<NodeCharacteristic>();

	public GameObject[]					m_Stars;
	public UILabel						m_MainTextMesh;
	public UIButtonZ 					m_ButtonZ;
    public MeshRenderer[]               m_ApplyNodeMaterialTo;

    public Transform					m_IconParent;
	public Transform					m_UnlockEffectParent;
	public GameObject					m_UnlockEffect;
    public Animation 					m_UnlockAnimation;

    public List<ViralGateLock>			m_ViralGateLocks;

	public NodeCharacteristicInfo[] 	m_NodeCharacteristicInfo;

	public PuzzleLevel.CollectibleRequirement.CTypes type { get; set; }

	public bool isViralGate { get; private set; }

	/// <summary>
	/// True while this node counts itself in Map.m_NumMapNodeFacebookiconsBuilt, so
	/// setupFriendProgress decrements the shared counter once before rebuilding.
	/// </summary>
	private bool m_ShowingFriendProgress			= false;
	/// <summary>
	/// Stored by Set and cleared in OnDisable; the event handlers reuse it, so Set must have run
	/// before an active node receives events.
	/// </summary>
	private MapNodeContext 	m_Context 				= null;
	private string 			m_NameOverride 			= null;

	public UICustomCollectionMapNodeCollectibleInfo	m_CollectibleInfo 		= null;
	public Transform								m_RaceTreasureMarker 	= null;

	[HideInInspector] public GameObject				cachedTreasureObject 	= null;

	private ZEventBank 		m_EventBank 		= null;

	void OnEnable()
	{
		// Listeners are rebuilt on every enable and removed in OnDisable.
		m_EventBank = new ZEventBank( 
			ZEventBank.Listener < UnlockLevelsEvent >( 	OnUnlockLevelsEvent 	),
			ZEventBank.Listener < ProgressUpdatedEvent >( OnProgressUpdatedEvent ),
			ZEventBank.Listener < LogoutEvent >( 		OnLogoutEvent 			),			// On Logout, must clear Friend indicator
			ZEventBank.Listener < SyncResultEvent >( 	OnSyncResultEvent 		),
			ZEventBank.Listener < QuestCompletedEvent >(OnQuestCompletedEvent 	)
		);
	}

	void OnDisable()
	{
		// OnDisable also drops the context and hides every object SetupCharacteristics switched
		// on, so a reused node starts clean.
		m_EventBank.RemoveAll();

		m_Context = null;
		
		foreach ( GameObject go in m_Enabled )
		{
			UIGlobal.setActiveSafe( go, false );
		}
		m_Enabled.Clear();
	}
	
	private void OnUnlockLevelsEvent( UnlockLevelsEvent e )
	{
		// deactivate only clears this flag and parks the node, so parked nodes can still hear
		// events and must ignore them.
		if ( !pooledObjectActive )
			return;

		// Rebuilds from stored values; false leaves the friend icon as it is.
		Set( m_Context, levelIndex, isViralGate, false, m_NameOverride );
	}
	
	private void OnLogoutEvent( LogoutEvent e )
	{
		if ( !pooledObjectActive )
			return;

		setupFriendProgress();
	}
	
	private void OnProgressUpdatedEvent( ProgressUpdatedEvent e )
	{
		if ( !pooledObjectActive )
			return;

		Set( m_Context, levelIndex, isViralGate, false, m_NameOverride );
	}

	private void OnSyncResultEvent( SyncResultEvent e )
	{
		if ( !pooledObjectActive )
			return;

		setupFriendProgress();
	}

	private void OnQuestCompletedEvent( QuestCompletedEvent e )
	{
		if ( !pooledObjectActive )
			return;

		UpdateViralGateLocks();
	}
	
	private void setupFriendProgress()
	{
		UIFacebookFriend fbIcon = gameObject.GetComponent< UIFacebookFriend >();
		if ( fbIcon != null )
		{
			if ( m_ShowingFriendProgress )
			{
				// Undo this node's share of the global icon count before clearing.
				Map.m_NumMapNodeFacebookiconsBuilt--;
				m_ShowingFriendProgress = false;
			}
			fbIcon.Clear();
			// Do not show for first level.
			if (levelIndex > 0)
			{
				bool bMultiple = false;
				zUser friend = null;
				bool didFinish = false;
				
				// didFinish is kept to decide later whether a chapter-end or gate node shows the
				// friend.
				didFinish = m_Context.MapNodeFriendProgressCallback(levelIndex, out friend, out bMultiple);
		
				// Show finished content of last level on the last node
				if ( levelIndex >= (Game.Get.puzzleLevelGame.levelCount - 1) )	//minus one because we want this to show on the second to last node
				{
					bool bFinishedFinalContent = false;
					// On the final nodes, the friend who finished all content is merged in: if the
					// callback gave nobody, that friend and its multiple flag are used; if both
					// exist, the stacked border is shown.
					zUser friendFinished = zFriendFlixFriendDataManager.instance.findFriendFinishedContent(ref bFinishedFinalContent);
					
					if (friend == null)
					{
						friend = friendFinished;
						bMultiple = bFinishedFinalContent;
					}
					else if (friendFinished != null)
					{
						bMultiple = true;
					}
				}
				
				if (friend != null)
				{
					LevelInfo levelInfo = LevelInfo.GetLevelInfo( levelIndex );
					
					bool canShow = true;
					
					// if this is the last level of the chapter, and there is a quest segment, only show this friend image on
					// the quest segment
					if( (levelInfo.isLastLevelOfChapter 
						 && levelInfo.hasQuests)
						|| isViralGate
						)
					{
						// A gate shows the friend only when the callback returned true, a quest
						// chapter's last level only when it returned false, so the same friend
						// lands on one of the two.
						canShow = ( isViralGate ) ? didFinish : !didFinish;
					}
					
					// Caps icons over all nodes: at a count of 100 the test still passes and the
					// count becomes 101, after which no more are built.
					if( canShow && Map.m_NumMapNodeFacebookiconsBuilt <= 100 )
					{
						fbIcon.Setup( friend, zUser.data.FacebookIcon.ToString(), null, false);
						
						if ( fbIcon.icon != null )
						{
							fbIcon.icon.adjustForMap();
							fbIcon.icon.showBoarderStack(bMultiple);
						}
						m_ShowingFriendProgress = true;
						Map.m_NumMapNodeFacebookiconsBuilt++;
					}
				}
			}
		}
	}
	
	// bLocked is sensitive to Facebook
	public void Set( MapNodeContext context, int nLevel, bool viralGate, bool bBuildFriendProgress, string sName )
	{
		m_Context = context;

		PuzzleLevel.CollectibleRequirement.CTypes type;
		bool bLocked;
		int nStars;
		// The return value is ignored; only the out values are used.
		m_Context.MapNodeProgressCallback( nLevel, out type, out bLocked, out nStars );

		// Set characteristics
		{
			m_Characteristics.Clear();

			m_Characteristics.Add( NodeCharacteristic.none );

			if ( viralGate )
			{
				m_Characteristics.Add( NodeCharacteristic.viral_gate );
			}
		}
		
		// Rebuilding the list here discards characteristics added by earlier Lock calls.
		Set( nLevel, type, viralGate, bBuildFriendProgress, bLocked, nStars, sName );
	}

	public void Set( int nLevel, PuzzleLevel.CollectibleRequirement.CTypes type, bool viralGate, bool bBuildFriendProgress, bool bLocked, int nStars, string sName )
	{
		levelIndex = nLevel;
		isViralGate = viralGate;
		m_NameOverride = sName;
		this.type = type;
		
		m_ButtonZ.m_IntData = nLevel;
		// The click command and m_IntData tell the handler which kind of node and which level was
		// pressed.
		m_ButtonZ.m_ClickCommand = isViralGate ? "map viral gate" : "map point";
		
		// Lock, or unlock.
		Lock( bLocked, false );

		foreach( GameObject star in m_Stars )
		{
			// Every star is hidden first, and then only the one matching the count is shown.
			star.SetActive( false );
		}

		if ( !isViralGate )
		{
			// Uses the override name if given, otherwise the 1-based number, e.g. index 4 gives
			// "5".
			this.name = ( !string.IsNullOrEmpty( sName ) ) ? sName : ( nLevel+1 ).ToString();
			m_MainTextMesh.text = this.name;
			
			if ( nStars > 0 )
			{
				// One object per count: 3 stars activates m_Stars[2], so nStars must not exceed
				// m_Stars.Length.
				m_Stars[nStars-1].SetActive( true );
			}
		}
		else
		{
			// Gates have no number label.
			m_MainTextMesh.gameObject.SetActive( false );
		}

		// fb friend progress 		
		if ( bBuildFriendProgress )
		{
			setupFriendProgress();
		}			
		
		// Check if we can show the Viral Gates
		UpdateViralGateLocks();
	}

	private void UpdateViralGateLocks()
    {
		if ( !isViralGate )
		{
			// Reset
			foreach ( ViralGateLock vgl in m_ViralGateLocks )
			{
				// Non-gate nodes hide every lock slot.
				vgl.m_GameObject.SetActive( false );
			}
		}
		else
		{
			// Live game - use progress tracking
			if ( Game.Get != null && Game.Get.progressTracking != null )
			{
				bool canShowGates = false;
			
				ProgressTracking.Level maxLevel = Game.Get.progressTracking.maxLevel;
				if ( maxLevel != null )
				{
					// Quest slots appear only when this gate is the furthest level reached, that
					// level has quests and its main part is passed.
					if ( 	maxLevel.levelInfo.hasQuests
						&& 	maxLevel.mainPassed
						&& 	maxLevel.levelInfo.levelIndex == levelIndex )
					{
						canShowGates = true;
					}
				}

				// Can't use Progress Tracking because its not saved between levels
				if ( !canShowGates )
				{
					foreach ( ViralGateLock vgl in m_ViralGateLocks )
					{
						// True once the player is past this gate, so every slot shows a check
						// instead of a lock.
						bool fullyUnlocked = maxLevel != null && levelIndex < maxLevel.levelInfo.levelIndex;
						
						UIGlobal.setActiveSafe( vgl.m_GameObject, 	true );
						UIGlobal.setActiveSafe( vgl.m_Reminder, 	false );
						UIGlobal.setActiveSafe( vgl.m_CheckIcon, 	fullyUnlocked );
						UIGlobal.setActiveSafe( vgl.m_LockIcon, 	!fullyUnlocked );
					}
				}
				else
				{
					// Viral Quest locks, opened in order
					bool bLetUserDoQuests = Config.getValue< bool >( "GateAllowQuest", true );
					bool bFirstLockToUnlock = false;
					
					// Find number of quests finished and time
					int nNumQuestsFinished = zCurrentUser.instance.getInt("NumQuestsCompleted", 0, UserDataStore.LocalAndServer);
					System.DateTime timer = zFriendFlixUser.getQuestNextTime( zCurrentUser.instance );
						
					// let's show it if we are ready
					if ( bLetUserDoQuests )
					{
						// The next slot is ready when no quest is done yet, the quest timer has
						// passed, or the debug flag is set.
						if ( nNumQuestsFinished == 0 || System.DateTime.Now.CompareTo( timer ) > 0 || DebugMenu.GetBool( "ViralGate/IgnoreQuestTimer", false ) )
						{
							bFirstLockToUnlock = true;
						}
					}
						
					// Quests...
					for ( int q = 0; q < m_ViralGateLocks.Count; ++q )
					{
						// Trace with three slots and one quest done while ready: slot 0 shows the
						// check, slot 1 the reminder, slot 2 the lock icon; if not ready, slot 1
						// shows the lock icon too.
						bool locked = nNumQuestsFinished > q;
						bool open 	= !locked && !(bFirstLockToUnlock && nNumQuestsFinished >= q);
						
						UIGlobal.setActiveSafe( m_ViralGateLocks[q].m_GameObject, 	true );
						UIGlobal.setActiveSafe( m_ViralGateLocks[q].m_CheckIcon, 	locked );
						UIGlobal.setActiveSafe( m_ViralGateLocks[q].m_LockIcon, 	open );
						UIGlobal.setActiveSafe( m_ViralGateLocks[q].m_Reminder, 	!open && !locked );
					}
				}
			}
		}
	}

	IEnumerator crDelayedUnlockAudio()
	{
        // Lets the jump sound follow the unlock effect rather than start with it.
        yield return new WaitForSeconds( 0.95f );

		zAudioController.Play( "3StarJump" );
	}

    public void UnlockFX()
    {
		
		Prefabber.Build( m_UnlockEffect, m_UnlockEffectParent, true );

		StartCoroutine( crDelayedUnlockAudio() );
    }

	public void Lock( bool bLocked, bool bDoAnimatedUnlock )
	{
		if ( isViralGate )
		{
			// Check overall live status
			if ( !bLocked )
			{
				// A gate reported unlocked stays locked until progress tracking says its main part
				// passed; with no entry the flag is kept.
				ProgressTracking.Level progressLevel = Game.Get.progressTracking.GetLevel( levelIndex );
				if ( progressLevel != null )
				{									
					bLocked = !progressLevel.mainPassed;
				}
			}

			if ( m_ButtonZ != null )
			{
				// its a previous one in the path don't let them press it
				bool canDisable = (bLocked || Game.Get.progressTracking.maxLevel.levelInfo.levelIndex > levelIndex);
				m_ButtonZ.GetComponent<Collider>().enabled = !canDisable;
			}
		}
		else
		{
			// Locked text is in the node itself.
			m_ButtonZ.GetComponent<Collider>().enabled = !bLocked;
			m_MainTextMesh.gameObject.SetActive( !bLocked );
		}
		
		// This also records m_CurrentState for GetState.
		SetupCharacteristics( bLocked );

		if ( !bLocked )
		{
			if ( bDoAnimatedUnlock )
			{
				if ( m_UnlockAnimation != null )
				{
					// Plays only when unlocking with animation, as SetState(unlocked) asks.
					m_UnlockAnimation.Play( "level_node_unlock" );
				}
            }
        }

		// MAP COLLECTIBLE INFO
		if ( m_CollectibleInfo != null )
		{
			// Gates pass -1 in place of a level index.
			m_CollectibleInfo.Setup( ( isViralGate ) ? -1 : levelIndex );
		}
    }

	public eState GetState()
	{
		return m_CurrentState;
	}

	public void SetState( eState state )
	{
		// fx only spawns the effect and leaves the recorded state unchanged.
		switch ( state )
		{
			case eState.locked:
				Lock( true, false );
				break;
			case eState.unlocked:
				Lock( false, true );
				break;
			case eState.fx:
				UnlockFX();
				break;
		}
	}

	public NodeCharacteristicInfo GetNodeCharacteristicInfo( NodeCharacteristic nc )
	{
		// Linear search that returns the first matching info, or null if none matches.
		foreach ( NodeCharacteristicInfo nci in m_NodeCharacteristicInfo )
		{
			if ( nci.m_Characteristic == nc ) 
			{
				return nci;
			}
		}

		return null;
	}

	private void SetupCharacteristics( bool locked )
	{
		// If it's normal, check for calculated characteristics
		if ( !isViralGate )
		{
			// Sometimes a calculated node will say it doesn't have a characteristic (i.e. unlock reward)
			// but because the reward can't be unlocked because it doesn't have enough stars, then the 
			// reward has to be shown as inactive, even though it will be unlocked in the future.
			// We try to catch that here and activate it in this exceptional case.
			foreach ( NodeCharacteristic nc in System.Enum.GetValues( typeof( NodeCharacteristic ) ) )
			{
				// Characteristics already present, such as none and viral_gate, are skipped, so
				// repeated Lock calls add no duplicates.
				if ( !m_Characteristics.Contains( nc ) )
				{
					if ( m_Context.MapNodeHasCharacteristic( levelIndex, nc ) )
					{
						// Config Check
						bool disable = false;
						NodeCharacteristicInfo nci = GetNodeCharacteristicInfo( nc );
						if ( nci != null && !string.IsNullOrEmpty( nci.m_Config ) )
						{
							GameConfig.TryGetValue( nci.m_Config, out disable );
						}
						
						if ( !disable )
						{
							m_Characteristics.Add( nc );
						}
					}
				}
			}
		}

		// Make sure we always have a defined sort.
		m_Characteristics.Sort();

		NodeCharacteristicInfo combined = new NodeCharacteristicInfo();
		
		// Combine into one info object.
		foreach ( NodeCharacteristic type in m_Characteristics )
		{
			combined.Combine( GetNodeCharacteristicInfo( type ) );
		}

		// Apply materials
		foreach ( MeshRenderer renderer in m_ApplyNodeMaterialTo )
		{
			// Locked nodes take the locked material of the winning info.
			renderer.sharedMaterial = ( !locked ) ? combined.m_Material : combined.m_LockedMaterial;
		}

		// set state
		m_CurrentState = ( locked ) ? eState.locked : eState.unlocked;
		
		// Apply Color
		m_MainTextMesh.effectColor = combined.m_NumberColor;
		
		// The previous icon is destroyed on every call before a new one is built.
		ZDestroy.Destroy( m_IconInstance, 0.0f );
		m_IconInstance = null;

		// Icon
		if ( combined.m_Icon != null )
		{
			m_IconInstance = Prefabber.Build( combined.m_Icon, m_IconParent.transform, true );
		}
		
		// Enable/disable certain game objects.
		foreach ( GameObject go in combined.m_Enable )
		{
			UIGlobal.setActiveSafe( go, true );
		
			// Recorded so OnDisable can switch these objects off again.
			m_Enabled.Add( go );
		}
	}

	private List<GameObject> 	m_Enabled 			= new List<GameObject>();
	private eState 				m_CurrentState 		= eState.unlocked;
	private GameObject 			m_IconInstance 		= null;
	
	
	public override void deactivate()
	{
		// Parks the node off-screen under the pool parent, then marks it available and inactive.
		transform.position = new Vector3( -100,0,0 );
		transform.parent = pool.m_tParent;

		pool.AddAvailable( this );

		pooledObjectActive = false;
	}

	public override void activate()
	{
		pooledObjectActive = true;
	}
}
