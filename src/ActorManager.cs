using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ActorManager keeps track of the game actors, sets up queued customers and ambient customers,
/// and plays their reactions
/// </summary>
public class ActorManager : MonoBehaviour
{
	public int m_MatchReactionMinCount = 6;					//How many match pieces do you need to match to have a reaction
	public int m_MatchReactionPiecesTilReplay = 50;			//How many pieces until another reaction can go down
	public float m_DropperReactionPercentage = 0.5f;		//How frequent do  we play a reaction for a dropper reaction
	public float m_LockReactionPercentage = 0.5f;			//How frequent do we play a reaction for a lock reaction
	public int m_DestructionCountForReaction = 7;			//How many pieces can remain before we play a reaction
	public float m_AmbientReappearPercentage = 0.25f;		//Chance that an ambient customer reappears after leaving
	public Vector3 m_AmbientReappearOffset =				//Offset for coming back from wherever the ambient is when it reappears
		new Vector3(-3.0f, -5.0f, 0.0f);
	public float m_RareEventPercentage = 0.5f;				//Percentage chance that the rare event fires when it's eligible
	public int m_RareEventPieceCountBeforeCheck = 30;		//Required pieces to have been destroyed before the rare event can go
	public int m_MovesTilImpatient = 5;						//How many move until the customer gets impatient if they don't have a path together
	public float m_AmbientToGoPercentage = 0.25f;			//How often do the ambient customers pick up food, rather than sit down and eat
	public List<string> m_ReactionStrings =					//What reaction texts can show
		new List<string>();
	public Vector3 m_ZbackOffset =							//Z error fix offset
		new Vector3(0.0f, 0.0f, 0.25f);

	public List<GameObject> m_ReactionPrefabs;				//What prefabs can spawn when a reaction shows
	public List<GameObject> m_RoundOverPrefabs;				//What prefabs can spawn when the round reaches the end
	public GameObject pfHamburglar;							//Hamburglar's prefab
	public GameObject m_UICustomerOrder;					//Customer Order UI prefab
	public GameObject pfDoggyBag;							//Doggy bag prefab
	public GameObject m_ReactionBanner;						//Text for the reaction gui to display

	private GameObject m_pCurrentReaction;					//Current top reaction used so we don't repeat
	private float m_fCurrentReactionTime;					//Time since the last reaction
	private int m_nCurrentReactionBannerRefCount;			//The reaction refcount for text being spawned
	private int m_NumAttaboysPlayedThisGame = 0;			//The count for the current number of attaboys played this game

	//MULTIPLE CUSTOMER INFO
	[System.Serializable]									//Setting this to serialize makes it show up in the inspector
	public class CustomerTimingInfo
	{
		public float m_AfterCustomerLeavesWaitAreaDelay = 1.0f;
		public float m_BubbleDisappearAfterOrderDelay = 2.0f;
		public float m_NextCustomerWalksToCounterDelay = 3.0f;
		public float m_SkipToCounterOffset = 2.0f;
		public float m_BubbleScale = 1.0f;
		public Vector3 m_BubbleOffset = Vector3.zero;
	}
	[System.Serializable]
	public class CustomerTimingInfoOverride : CustomerTimingInfo
	{
		public bool m_OverrideAfterCustomerLeavesWaitAreaDelay;
		public bool m_OverrideBubbleDisappearAfterOrderDelay;
		public bool m_OverrideNextCustomerWalksToCounterDelay;
		public bool m_OverrideSkipToCounterOffset;
		public bool m_OverrideBubbleScale;
		public bool m_OverrideBubbleOffset;

		//Returns this object with a set of CustomerTimingInfo values
		public CustomerTimingInfoOverride Make(CustomerTimingInfo info)
		{
			if(!m_OverrideAfterCustomerLeavesWaitAreaDelay)
			{
				m_AfterCustomerLeavesWaitAreaDelay = info.m_AfterCustomerLeavesWaitAreaDelay;
			}
			if(!m_OverrideBubbleDisappearAfterOrderDelay)
			{
				m_BubbleDisappearAfterOrderDelay = info.m_BubbleDisappearAfterOrderDelay;
			}
			if(!m_OverrideNextCustomerWalksToCounterDelay)
			{
				m_NextCustomerWalksToCounterDelay = info.m_NextCustomerWalksToCounterDelay;
			}
			if(!m_OverrideSkipToCounterOffset)
			{
				m_SkipToCounterOffset = info.m_SkipToCounterOffset;
			}
			if(!m_OverrideBubbleScale)
			{
				m_BubbleScale = info.m_BubbleScale;
			}
			if(!m_OverrideBubbleOffset)
			{
				m_BubbleOffset = info.m_BubbleOffset;
			}
			return this;
		}
	}
	public CustomerTimingInfo m_CustomerTimingInfo;			//Setable in inspector for default timing values on the order bubble

	private int queueAssignNumber;		//The number of customers that have entered and had an amount assigned to
	private int setupQueueNumber;		//The setup queue number, including characters with custom idles
	private int middleQueueNumber;		//The middle of the queue, as in customers that are in front of the first, but not yet at the front
	private int frontQueueNumber;		//The front of the queue, and the last to leave

	ZEventBank m_EventBank = null;		//Event listeners
	GameObject m_CurrentRoundOverObject = null; //The round ending text object

	List<Actor> m_ReactionActors = new List<Actor>(); // Actors participating in reactions

	//Ambient customers
	enum AmbientActorType { None, Eater, ToGo };		//The type of ambient customer
	AmbientActorType m_AmbientActorType = AmbientActorType.None; //The current type of ambient customer
	bool m_bAmbientRoundOver = false;					//Is the ambient round over
	Actor m_ActorAtCounter = null;						//The actor object that is at the counter

	/// <summary>
	/// Components added to customers are kept here so OnDisable can destroy any that are still
	/// alive when this manager is disabled.
	/// </summary>
	HashSet<MonoBehaviour> m_ResponsibleForDestroying = new HashSet<MonoBehaviour>(); //Set of objects created by customer actor, to be destroyed when the customer disappears

	//Actor currently ordering
	Actor m_ActorOrdering = null;

	//FTUE
	List<FTUEFocusable.FTUEDimType> m_UndimmedTypes = null;

	//IMPATIENT
	bool m_bImpatient = false;
	int m_CollectiblesCollectedAtEndOfMove = 0;

	//ATTABOY
	bool m_CheerPlayed = false;

	//Tutorial customer being sent
	bool m_CustomerBeintSent = false;

	//RARE EVENTS
	static bool m_bRareEventTriggeredThisSession = false;
	bool m_bRareEventAttempted = false;
	bool m_bRareEventInProgress = false;

	/// <summary>
	/// Called when this mono behaviour is enabled. Not the same as on destroy as this could be enabled and disabled multiple times
	/// </summary>
	private void OnEnable()
	{
		//Event listeners
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<AnimatorEvent>(OnAnimatorEvent),
			ZEventBank.Listener<PuzzlePresentationEvent>(OnPuzzlePresentationEvent),
			ZEventBank.Listener<SelectionListEvent>(OnSelectionListEvent),
			ZEventBank.Listener<CollectibleUpdateEvent>(OnCollectibleUpdateEvent),
			ZEventBank.Listener<DestroyBlockEvent>(OnDestroyBlockEvent),
			ZEventBank.Listener<PuzzleRoundOverEvent>(OnPuzzleRoundOverEvent),
			ZEventBank.Listener<RareAmbientRequestEvent>(OnRareAmbientRequestEvent),
			ZEventBank.Listener<CounterPropUpdateEvent>(OnCounterPropUpdateEvent),
			ZEventBank.Listener<FTUEDimEvent>(OnFTUEDimEvent),
			ZEventBank.Listener<FTUEDimEnd>(OnFTUEDimEnd),
			ZEventBank.Listener<PuzzleMoveCompleteEvent>(OnPuzzleMoveCompleteEvent)
		);
	}

	/// <summary>
	/// Called when this mono behaviour is disabled. Not the same as on destroy as this could be enabled and disabled multiple times
	/// </summary>
	private void OnDisable()
	{
		// Listeners are removed here, and OnEnable creates a new bank, so enable and disable can
		// repeat without adding duplicate handlers.
		m_EventBank.RemoveAll();

		foreach (MonoBehaviour monoBehaviour in m_ResponsibleForDestroying)
		{
			Destroy(monoBehaviour);
		}
	}

	/// <summary>
	/// An event for puzzle presentation
	/// </summary>
	/// <param name="e">Puzzle presentation event</param>
	private void OnPuzzlePresentationEvent(PuzzlePresentationEvent e)
	{
		switch(e.type)
		{
			//Intro has been completed, reset anything
			case PuzzlePresentationEvent.types.IntroComplete:
				m_NumAttaboysPlayedThisGame = 0;	//Reset attaboy count
				break;

			//Handle ambience after intro ftue
			case PuzzlePresentationEvent.types.IntroFTUEComplete:
				//Only start ambient if the customer orders are not going to be handled in a certain manner
				bool currentPuzzleUsesCustomerOrder = 
					Puzzle.get.puzzleLevelData.collectibleType == PuzzleLevel.CollectibleRequirement.CTypes.CustomerOrder || Puzzle.get.puzzleLevelData.collectibleType == PuzzleLevel.CollectibleRequirement.CTypes.BuildPath;
				bool bossPuzzle = Puzzle.get.puzzleLevelData.puzzleLevel.m_BossData != null && Puzzle.get.puzzleLevelData.puzzleLevel.m_BossData.m_UseBossOnThisLevel;
				
				//Start customer
				if(!currentPuzzleUsesCustomerOrder && !bossPuzzle)
				{
					StartCoroutine(crAmbientCustomers());
				}
				break;

			//Result screen has spawned
			case PuzzlePresentationEvent.types.MovesLeftRewardSpawnComplete:
				//Create round over happening
				if(m_RoundOverPrefabs != null && m_RoundOverPrefabs.Count > 0)
				{
					//Create prefab
					GameObject roundOverPrefab = m_RoundOverPrefabs[UnityEngine.Random.Range(0, m_RoundOverPrefabs.Count)];
					m_CurrentRoundOverObject = Prefabber.Build(roundOverPrefab, Puzzle.get.tPuzzleViewParent, true, false);
					m_CurrentRoundOverObject.transform.position = UIGameHUD.get.m_AnchorPuzzleTop.position;
				}
				break;

			//Last call happens, start ambient end
			case PuzzlePresentationEvent.types.RoundOverLastCall:
				m_bAmbientRoundOver = true;
				break;

			//Goal complete starts ambient end
			case PuzzlePresentationEvent.types.RoundOverGoalAchieved:
				// Goal achieved ends ambient spawning the same way as last call.
				goto case PuzzlePresentationEvent.types.RoundOverLastCall;

			//FTUE Dialogs
			case PuzzlePresentationEvent.types.FTUEDialogOn:
				if(m_ActorOrdering != null && !m_ActorOrdering.isInFtueState)
				{
					m_ActorOrdering.Play(Actor.eParams.Impatient);
					// Moving the ordering actor one unit on local Z while a FTUE dialog is up;
					// FTUEDialogOff and the end of crCustomer undo this move using the
					// isInFtueState flag, so the offset is never applied twice.
					m_ActorOrdering.transform.localPosition += new Vector3(0, 0, 1);
					m_ActorOrdering.isInFtueState = true;
				}
				break;

			case PuzzlePresentationEvent.types.FTUEDialogOff:
				if(m_ActorOrdering != null && m_ActorOrdering.isInFtueState)
				{
					m_ActorOrdering.transform.localPosition -= new Vector3(0, 0, 1);
					m_ActorOrdering.isInFtueState = false;
				}
				break;
		}
	}

	/// <summary>
	/// An event for round end
	/// </summary>
	/// <param name="e">Puzzle round event over event</param>
	void OnPuzzleRoundOverEvent(ZGameEvent e)
	{
		// The OtherCustomerTypes resource cache is cleared when the round ends.
		SimpleRes<OtherCustomerTypes>.ClearCache(true);
		m_bAmbientRoundOver = true;

		//Kill the round over object
		if(m_CurrentRoundOverObject != null)
		{
			ZDestroy.Destroy(m_CurrentRoundOverObject, 0f, true);
			m_CurrentRoundOverObject = null;
		}
	}

	/// <summary>
	/// Is there a reaction toast in progress.
	/// Returns true if m_pCurrentReaction exists and either the first reaction time has not yet elapsed
	/// or the reaction banner has not yet been called with RefCount == 0
	/// </summary>
	public bool IsReactionToastInProgress()
	{		
		if(m_pCurrentReaction == null)
		{
			return false;
		}

		// During the first second after an attaboy is built, a toast counts as in progress even
		// before any banner exists.
		if(m_fCurrentReactionTime < 1.0f)
		{
			return true;
		}

		return m_nCurrentReactionBannerRefCount > 0;
	}

	/// <summary>
	/// A new match just occurred, so attempt to add a reaction if one is needed
	/// </summary>
	void TryTriggerReactionText()
	{
		// Only one banner at a time: a new one is built only when the ref count is zero.
		if(m_nCurrentReactionBannerRefCount == 0)
		{
			//Choose reaction text
			int nRandomReaction = UnityEngine.Random.Range(0, m_ReactionStrings.Count);
			string VoiceOver = m_ReactionStrings[nRandomReaction];
		
			//Popup reaction text
			UIPrefabber.Build(m_ReactionBanner, Localization.Get(VoiceOver));
			m_nCurrentReactionBannerRefCount += 1;

			//Raise event to start an animation
			ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.AttaboyReactionTextCreated, true));
		}
	}

	/// <summary>
	/// Decrements the m_nCurrentReactionBannerRefCount
	/// </summary>
	void DecrementReactionBannerRefCount()
	{
		// Clamped at zero so an extra finished event cannot push the count negative and block
		// future banners.
		m_nCurrentReactionBannerRefCount = Math.Max(0, m_nCurrentReactionBannerRefCount - 1);
	}

	/// <summary>
	/// Animator event, based on the string case handle the respective action
	/// </summary>
	/// <param name="e">Animator event</param>
	void OnAnimatorEvent(AnimatorEvent e)
	{
		switch(e.animatorEvent)
		{
			//Start the customer order at the point of being able to see it
			case "Order":
				break;

			//What happens after the animation to leave finishes
			case "Kill":
				ZDestroy.Destroy(e.gameObject, 0f, true);
				break;

			//Ambient customer finished animation, destroy or reappear
			case "AmbientFinished":
				// Ambient customers reappear with m_AmbientReappearPercentage probability;
				// otherwise they are destroyed.
				if(UnityEngine.Random.Range(0f, 1f) < m_AmbientReappearPercentage)
				{
					DoAmbientReappearance(e.gameObject);
				}
				else
				{
					ZDestroy.Destroy(e.gameObject, 0f, true);
				}
				break;

			//Hamburglar finished his scene
			case "HamburglarFinished":
				// Clearing this flag lets the ambient loop spawn customers again.
				m_bRareEventInProgress = false;

				//Hamburglar reappears as ambient
				DoAmbientReappearance(e.gameObject);
				break;

			//Host actor uses Z back
			case "Zback":
				e.gameObject.transform.Translate(m_ZbackOffset, Space.Self);
				break;

			//Try show a toast at this animator event
			case "ReactionText":
				TryTriggerReactionText();
				break;

			//Reaction text toast has finished
			case "PuzzleToastFinished":
				DecrementReactionBannerRefCount();
				break;
		}
	}

	/// <summary>
	/// Removes dead actors and returns the list of actors currently participating in reactions.
	/// </summary>
	List<Actor> GetReactionActors()
	{
		// Stepping i back after RemoveAt keeps the next element from being skipped. Destroyed
		// Unity objects compare equal to null.
		for(int i=0; i < m_ReactionActors.Count; ++i)
		{
			if(m_ReactionActors[i] == null)
			{
				m_ReactionActors.RemoveAt(i);
				i--;
			}
		}
		return m_ReactionActors;
	}

	/// <summary>
	/// crBuildActor: builds the customer's body, either from a special character, another customer type
	///		or a pooled body, and sets up its animator controller
	/// </summary>
	public IEnumerator crBuildActor(System.Action<Actor> actorCallback, Collectible.sub s = null)
	{
		// Build and setup the characters body.
		Actor actor = null;										// Body prefab.
		bool setController = false;
		if (s != null && s.subRequirement.m_Character != CharacterType.None && CharacterRes.Get.IsAvailable(s.subRequirement.m_Character))
		{
			actor = Game.Get.bodyPool.GetBody(Environment.get.m_CustomerAnchor, s.subRequirement.m_Character, HeadUse.customerOrder);
			actor.headBase.ShowCutsceneCharacterHat(s.subRequirement.m_Character);
			CharacterRes.Character c = CharacterRes.Get.GetCharacter(s.subRequirement.m_Character);
			if(c != null)
			{
				if(!string.IsNullOrEmpty(c.m_CustomerAnimationController))
				{
					RuntimeAnimatorController controller = null;
					AsyncLoadable load = AIUtils.LoadResAsync(c.m_CustomerAnimationController, 100);

					// Move far away before loading the animator controller.
					actor.transform.localPosition += new Vector3(100, 0, 0);
					yield return StartCoroutine(load.Wait());

					// Move back into position after loading.
					actor.transform.localPosition -= new Vector3(100, 0, 0);
					controller = load.m_Asset as RuntimeAnimatorController;
					if (controller != null)
					{
						FriendBuilder.SetupControllerForActor(actor, controller, true);
						setController = true;
						actor.Attach(c.m_CustomerAttachments);
					}
				}
			}
		}
		else if (s != null && s.subRequirement.m_OtherCustomerType != CustomerTypes.Default)
		{
			OtherCustomerTypes.Info info = OtherCustomerTypes.GetInfo(s.subRequirement.m_OtherCustomerType);
			GameObject customerInstance = Prefabber.Build(info.m_Prefab, Environment.get.m_CustomerAnchor, true, false);
			actor = customerInstance.GetComponent<Actor>();
			actor.customerType = info.m_Type;
			setController = true;
		}
		else
		{
			actor = (Game.Get.bodyPool.GetBody(Environment.get.m_CustomerAnchor, HeadUse.customerOrder));
			FriendBuilder.MatchHatWithBody(actor);
		}

		m_ReactionActors.Add(actor);

		//Setup the animator controller
		if(!setController)
		{
			// Bodies without a custom controller get the default one, starting from WalkToCounter.
			FriendBuilder.SetupControllerForActor(actor, Actor.eParams.WalkToCounter);
		}
		RandomizeCustomerVariantParameters(actor);

		ZEventSystem.Raise(new CustomerEnterEvent());
		actorCallback(actor);
	}

	private static void RandomizeCustomerVariantParameters(Actor actor)
	{
		Animator animator = actor.GetAnimator();
		
		// IdleVarCount and CheerVarCount come from the controller; Random.Range with integers
		// excludes the top, so the results fall in 0 to count-1 and are 0 when the count is 0.
		int idleVarCount = animator.GetInteger("IdleVarCount");
		animator.SetInteger("IdleVar", UnityEngine.Random.Range(0, idleVarCount));
		
		int cheerVarCount = animator.GetInteger("CheerVarCount");
		animator.SetInteger("CheerVar", UnityEngine.Random.Range(0, cheerVarCount));
	}

	/// <summary>
	/// crAmbientCustomers: Create the ambient customers that eat from the table whenever there is no customer order
	/// </summary>
	IEnumerator crAmbientCustomers()
	{
		yield return new WaitForSeconds(1f);
		int nExit = -1;
		m_ActorAtCounter = null;
		Puzzle puzzle = Puzzle.get;

		while(true)
		{
			// The loop polls once a second. Exiting early when the puzzle or its move data is gone
			// stops the coroutine.
			yield return new WaitForSeconds(1f);
			if(puzzle == null)
			{
				yield break;
			}
			
			PuzzleMovesEvent me = puzzle.movesEvent;
			if(me == null)
			{
				yield break;
			}
			int nPieces = me.piecesRemoved;

			// A new ambient customer appears only once the counter is free.
			if(!actorAtCounterValid())	//Don't spawn a new one if one is still at the counter
			{
				//Wait to make sure that there is no overlap
				yield return new WaitForSeconds(4.0f);

				//Ambient round over
				if(m_bAmbientRoundOver)
				{
					yield break;
				}

				// FTUE, a rare event and a tutorial send all skip this spawn and check again on
				// the next pass.
				if(puzzle.activeFTUE)
				{
					continue;
				}

				//Try rare event
				TryRareEvent(me.piecesRemoved);

				//Rare event prevents ambient switch
				if(m_bRareEventInProgress)
				{
					continue;
				}
				if(m_CustomerBeintSent)
				{
					continue;
				}

				//Do rest as a callback since we need to wait for the body to load before assigning m_ActorAtCounter
				yield return StartCoroutine(crBuildActor(delegate(Actor a) { m_ActorAtCounter = a; }));

				//Pick up to go if no dishes are on the counter
				if(m_AmbientToGoPercentage > UnityEngine.Random.Range(0f, 1f) && CounterProps.get.Count == 0)
				{
					MakeDoggyBag();

					m_AmbientActorType = AmbientActorType.ToGo;
					m_ActorAtCounter.Play(Actor.eParams.AmbientToGoPickup);
				}
				else //If they choose to eat at the table
				{
					//Set up the eating customer state animation
					m_AmbientActorType = AmbientActorType.Eater;
					m_ActorAtCounter.Play(Actor.eParams.WalkToCounter2);
					if(CounterProps.get.Count > 0)
					{
						m_ActorAtCounter.Play(Actor.eParams.Eat);
					}
				}

				//Wait a bit
				yield return new WaitForSeconds(3f);
				// An eater leaves after 6 to 19 more pieces. Example: 40 pieces removed and a roll
				// of 10 give an exit at 50. nExit is -1 until the first spawn.
				nExit = nPieces + UnityEngine.Random.Range(6, 20);
			}

			//Check if the counter item count changed
			if(actorAtCounterValid())
			{
				if(m_AmbientActorType == AmbientActorType.Eater && CounterProps.get.Count > 0)
				{
					m_ActorAtCounter.Play(Actor.eParams.Eat);
				}
				// To-go customers never reach the piece exit; they leave only at round over or
				// through their own animation.
				if((m_AmbientActorType == AmbientActorType.Eater && nPieces >= nExit) || m_bAmbientRoundOver)
				{
					//Play leaving animation
					yield return new WaitForSeconds(1f);
					if(actorAtCounterValid())
					{
						m_ActorAtCounter.Play(Actor.eParams.Happy);
						m_ActorAtCounter.Play(Actor.eParams.Exit);
						m_ActorAtCounter.ParamSet(Actor.eParams.Eat, false);
						m_ActorAtCounter = null;
					}
				}
			}
		}
	}

	private bool actorAtCounterValid()
	{
		if(m_ActorAtCounter != null)
		{
			// An inactive actor clears the reference, so later checks treat the counter as free.
			if(m_ActorAtCounter.isActive)
			{
				return true;
			}
			else
			{
				m_ActorAtCounter = null;
			}
		}
		return false;
	}

	/// <summary>
	/// An event for selection lists being pressed
	/// </summary>
	/// <param name="e">Selection List Event</param>
	void OnSelectionListEvent(SelectionListEvent e)
	{
		switch(e.action)
		{
			//Pressed an item
			case SelectionListEvent.eActions.activation:
				if(actorAtCounterValid())
				{
					//Play cheer
					m_ActorAtCounter.Play(Actor.eParams.Cheer);
				}
				break;
		}
	}

	/// <summary>
	/// An event for FTUE dims
	/// </summary>
	/// <param name="e">FTUE Dim Event</param>
	void OnFTUEDimEvent(FTUEDimEvent e)
	{
		m_UndimmedTypes = e.m_UndimmedTypes;
	}

	/// <summary>
	/// An event for FTUE dim completion
	/// </summary>
	/// <param name="e">The Fturedim end event</param>
	void OnFTUEDimEnd(FTUEDimEnd e)
	{
		m_UndimmedTypes = null;
	}

	/// <summary>
	/// crCustomer: routine manages the life of a customer,
	///		* when queued, we see if there's already a customer in the queue and make them wait a little before
	///			walking to the counter and the sequence starts
	///		* when we get there, we wait for other customers to leave, then play out the order sequence
	///		* when the order is down to 0, we play the success animation and then walk off
	/// </summary>
	/// <param name="c">Collectible</param>
	IEnumerator crCustomer(Collectible c)
	{
		// Post-increment hands out tickets 0, 1, 2 and so on; the FTUE dim types further down rely
		// on the first two tickets being 0 and 1.
		int queueNumber = queueAssignNumber++;								//Get the queue number for this function, saving us from having to pass the number around
		// Only a customer whose ticket already equals the front counter skips the wait walk, so
		// the first customer of an empty queue goes straight to the counter.
		bool skippedWait = queueNumber == frontQueueNumber;					//Skip the 'wait' animation if the customer in the front
		List<Collectible.sub> subs = c.nextSubs;							//Get the next set of requirements

		//Build Actor or Load Character with special models
		Actor actor = null;
		// The body may load an animator controller asynchronously, so actor is only assigned when
		// the callback runs at the end of crBuildActor.
		yield return StartCoroutine(crBuildActor(delegate(Actor a) { actor = a; }, subs[0]));

		//Wait for other customers to finish their preperation before building the order UI
		while(queueNumber != setupQueueNumber)
		{
			yield return null;
		}
		setupQueueNumber++;

		//Setup timing values
		CustomerTimingInfo timinginfo = m_CustomerTimingInfo;
		if(subs[0].subRequirement.m_Character != CharacterType.None)
		{
			CharacterRes.Character character = CharacterRes.Get.GetCharacter(subs[0].subRequirement.m_Character);
			if(character != null)
			{
				// Make writes the default values into the character's own override object and
				// returns that same object, so the shared override instance is updated in place on
				// every call.
				timinginfo = character.m_CustomerTimingOverrides.Make(m_CustomerTimingInfo);
			}
		}
		// This check runs after the character check, so when a sub sets both a character and
		// another customer type, the other type's timing wins.
		if(subs[0].subRequirement.m_OtherCustomerType != CustomerTypes.Default)
		{
			OtherCustomerTypes.Info info = OtherCustomerTypes.GetInfo(subs[0].subRequirement.m_OtherCustomerType);
			if(info != null)
			{
				timinginfo = info.m_TimingOverrides.Make(m_CustomerTimingInfo);
			}
		}

		//Attach order UI
		GameObject co = actor.Attach(m_UICustomerOrder, Body.Attachment.joints.neck_joint);
		UICustomerOrder customerOrder = co.GetComponent<UICustomerOrder>();
		customerOrder.Setup(c, subs, c.newFirstCustomer, actor);
		// Only the first customer built after newFirstCustomer is set receives true.
		c.newFirstCustomer = false;

		//FTUE dimming
		List<FTUEFocusable.FTUEDimType> types = new List<FTUEFocusable.FTUEDimType>(2)
		{
			FTUEFocusable.FTUEDimType.Customer
		};
		if(queueNumber == 0)
		{
			types.Add(FTUEFocusable.FTUEDimType.FirstCustomer);
		}
		else if(queueNumber == 1)
		{
			types.Add(FTUEFocusable.FTUEDimType.SecondCustomer);
		}

		FTUEFocusableRenderer ftueFocus = actor.gameObject.AddComponent<FTUEFocusableRenderer>();
		FTUEFocusableMove moveFtueFocus = actor.gameObject.AddComponent<FTUEFocusableMove>();
		FTUEFocusableNGUI coFtueFocus = customerOrder.m_PanelForOrderAmount.gameObject.AddComponent<FTUEFocusableNGUI>();

		ftueFocus.m_Types = types;
		moveFtueFocus.m_Types = types;
		coFtueFocus.m_Types = types;

		m_ResponsibleForDestroying.Add(ftueFocus);
		m_ResponsibleForDestroying.Add(moveFtueFocus);
		m_ResponsibleForDestroying.Add(coFtueFocus);

		// A dim that started before this customer existed is replayed to its new focusables, so
		// late arrivals match the current FTUE state.
		if(m_UndimmedTypes != null)
		{
			FTUEDimEvent resend = new FTUEDimEvent(m_UndimmedTypes, false);
			ftueFocus.OnFTUEDimEvent(resend);
			coFtueFocus.OnFTUEDimEvent(resend);
			moveFtueFocus.OnFTUEDimEvent(resend);
		}

		//Follow head
		actor.PopProp();
		actor.Attach(co.transform, Body.Attachment.joints.torso_joint);
		co.transform.localRotation = Quaternion.identity;
		co.transform.localScale *= timinginfo.m_BubbleScale;
		customerOrder.SetOffset(timinginfo.m_BubbleOffset);
		UIOrderTorsoFollow followScript = co.AddComponent<UIOrderTorsoFollow>();
		followScript.Setup(actor.GetAnchor(Body.Attachment.joints.neck_joint));

		//Wait for other customers to leave their 'wait' animation before walking, respecting order that they appeared in
		while(middleQueueNumber != queueNumber)
		{
			yield return null;
		}

		//Make actor walk over
		if(!skippedWait)
		{
			actor.Play(Actor.eParams.WalkToWait);
		}

		//Wait until current orders are done
		while(c.nextSubs == subs)
		{
			yield return null;
		}

		//Record current time
		float fStartTime = Time.time;

		//Wait until this customer is at the front of the queue
		while(queueNumber != frontQueueNumber)
		{
			yield return null;
		}
		MakeDoggyBag();	//Make the doggy Bag

		// Removing the actor here only drops this list's reference to it.
		m_ReactionActors.Remove(actor); // Doesn't actually prevent them from possibly reacting, it just prevents this reference from stopping them.

		//Make the actor walk to place the order
		m_ActorOrdering = actor;
		actor.Play(Actor.eParams.WalkToCounter);

		//Wait for a set amount of time and also check current time since the actor might of gotten there quicker and we don't want him to wait too long
		yield return new WaitForSeconds((skippedWait ? timinginfo.m_SkipToCounterOffset : 0.0f) + timinginfo.m_AfterCustomerLeavesWaitAreaDelay - (Time.time - fStartTime));

		// Raising the middle counter releases the next ticket to play its walk-to-wait.
		middleQueueNumber++;
		// The loop also ends when activeSubs is replaced or emptied, which means the order was
		// filled.
		while(c.activeSubs == subs && c.activeSubs.Count > 0)
		{
			// m_bImpatient is one shared flag; the first ordering customer to see it clears it, so
			// a single flag produces a single impatient play.
			if(m_bImpatient)
			{
				m_bImpatient = false;
				actor.Play(Actor.eParams.Impatient);
			}
			yield return null;
		}

		//Remove being in FTUE if still in Ftue
		if(actor.isInFtueState)
		{
			actor.transform.localPosition -= new Vector3(0, 0, 1);
			actor.isInFtueState = false;
		}

		//Order success animation, raise an event that the customer was served
		ZEventSystem.Raise(new CustomerServedEvent());
		actor.Play(Actor.eParams.Happy);
		actor.Play(Actor.eParams.Exit);

		//Wait for delay then remove the order UI & Customer's FTUE stuff
		yield return new WaitForSeconds(timinginfo.m_BubbleDisappearAfterOrderDelay);
		// co is checked because the attached order UI can be destroyed along with the actor while
		// this routine waits.
		if(co != null)
		{
			StartCoroutine(customerOrder.DestroyWhenAble());
			// Take the focusable out of the set before destroying it, so OnDisable does not
			// destroy it a second time.
			m_ResponsibleForDestroying.Remove(coFtueFocus);
			Destroy(coFtueFocus);
			ZDestroy.Destroy(co.gameObject, 0f, true);
		}

		//Wait until the next customer can walk over
		yield return new WaitForSeconds(Mathf.Max(timinginfo.m_NextCustomerWalksToCounterDelay - timinginfo.m_BubbleDisappearAfterOrderDelay, 0.0f));
		// Advancing the front counter lets the next ticket walk to the counter.
		frontQueueNumber++;

		//Wait for delay, this allows for there to be no collider errors
		yield return new WaitForSeconds(2.0f);

		//Destroy the actor
		m_ResponsibleForDestroying.Remove(ftueFocus);
		m_ResponsibleForDestroying.Remove(moveFtueFocus);
		Destroy(ftueFocus);
		Destroy(moveFtueFocus);
		// Only actors built from OtherCustomerTypes prefabs are destroyed here; pooled or
		// character bodies are left alone.
		if(actor.customerType != CustomerTypes.Default)
		{
			ZDestroy.Destroy(actor.gameObject, 0f, true);
		}
	}

	/// <summary>
	/// An event for collection updates
	/// </summary>
	/// <param name="e">Collectible update event</param>
	void OnCollectibleUpdateEvent(CollectibleUpdateEvent e)
	{
		if(e.collectible.isCustomer)
		{
			switch(e.action)
			{
				case CollectibleUpdateEvent.eAction.queued:
					StartCoroutine(crCustomer(e.collectible));
					break;

				case CollectibleUpdateEvent.eAction.moveNoProgress:
					// Impatience is flagged once the collectible has gone m_MovesTilImpatient
					// moves with no progress.
					if(e.collectible.movesActive >= m_MovesTilImpatient)
					{
						m_bImpatient = true;
					}
					break;
			}
		}

		//If the player matched enough ingredients for a cheer
		int collectiblesCollected = e.collectible.collected - m_CollectiblesCollectedAtEndOfMove;
		if(Puzzle.get.puzzleLevelGameRes.m_AttaboySettings.EnoughCollectiblesForCheer(e.collectible.requirement.m_Type, collectiblesCollected))
		{
			PlayCheer();
		}
	}

	private void OnPuzzleMoveCompleteEvent(PuzzleMoveCompleteEvent e)
	{
		m_CheerPlayed = false;
		m_CollectiblesCollectedAtEndOfMove = Puzzle.get.puzzleLevelData.collectibleManager.collectible.collected;
	}

	private void PlayCheer()
	{
		// Cheer plays at most once per move; OnPuzzleMoveCompleteEvent resets the flag.
		if(!m_CheerPlayed)
		{
			m_CheerPlayed = true;
			foreach(Actor actor in GetReactionActors())
			{
				actor.ParamSetTrigger(Actor.eParams.ReactionCheer);
			}
			ZEventSystem.Raise(new ChefRequestAnimEvent(Chef.eParams.ReactionCheer, null));
			ObjectiveCharacter.get.DoCheer();
		}
	}

	/// <summary>
	/// An event for destroying block pieces
	/// </summary>
	/// <param name="e">Destroy block event</param>
	void OnDestroyBlockEvent(DestroyBlockEvent e)
	{
		//Cascade is enough to trigger a reaction
		if(e.cascadeCount >= Puzzle.get.puzzleLevelGameRes.m_AttaboySettings.m_CascadeCount)
		{
			PlayAttaboy();
		}
	}

	/// <summary>
	/// An event for counter prop updates
	/// </summary>
	/// <param name="e">Counter prop update event</param>
	void OnCounterPropUpdateEvent(CounterPropUpdateEvent e)
	{
		//If the ambient customer is at the counter, update his eating count
		if(actorAtCounterValid())
		{
			m_ActorAtCounter.ParamSet(Actor.eParams.EatCount, e.itemCount);

			if(e.itemCount > 0)
			{
				m_ActorAtCounter.Play(Actor.eParams.Eat);
			}
			else
			{
				m_ActorAtCounter.ParamSet(Actor.eParams.Eat, false);
			}
		}
	}
	
	/// <summary>
	/// Sends a customer actor over to the queue for tutorial purposes
	/// </summary>
	/// <param name="customer">Customer</param>
	public void SendCustomer(GameObject customer)
	{
		// Tutorial sends are ignored on customer-order levels, where crCustomer runs the queue
		// instead.
		if(Game.Get.GetActiveCollectibleType() != PuzzleLevel.CollectibleRequirement.CTypes.CustomerOrder)
		{
			StartCoroutine(crSendCustomer(customer));
		}
	}

	/// <summary>
	/// Sends a customer actor over to the queue for tutorial purposes
	/// </summary>
	/// <param name="customer">Gameobject of customer</param>
	IEnumerator crSendCustomer(GameObject customer)
	{
		customer.transform.parent = Environment.get.m_CustomerAnchor;

		//Setup the Body and Actor
		BodyBase oBodyBase = customer.GetComponent<BodyBase>();
		oBodyBase.Anchor(Environment.get.m_CustomerAnchor);
		Actor actor = oBodyBase.GetComponent<Actor>();
		FriendBuilder.SetupControllerForActor(actor, Actor.eParams.WalkToCounter);
		
		//Wait until counter is empty
		while(m_CustomerBeintSent || actorAtCounterValid())
		{
			yield return null;
		}

		m_CustomerBeintSent = true;
		ZEventSystem.Raise(new CustomerEnterEvent());

		//Make this customer a doggy bag
		MakeDoggyBag();

		//Follow the calculated path controller
		actor.Play(Actor.eParams.PathFollowCustomer);

		//Wait till they leave
		yield return new WaitForSeconds(3.5f);

		// The flag is released after 3.5 s so ambient spawning can resume while this customer is
		// still walking off. The object is destroyed 4 s later.
		m_CustomerBeintSent = false;

		yield return new WaitForSeconds(4);
		ZDestroy.Destroy(customer, 0f, true);
	}

	/// <summary>
	/// Plays the attaboy reaction if all the requirements are met
	/// </summary>
	void PlayAttaboy()
	{
		//Limited positive reactions per round, and none in timed rounds.
		if(m_NumAttaboysPlayedThisGame >= Puzzle.get.puzzleLevelGameRes.m_AttaboySettings.m_MaxPerGame)
		{
			return;
		}
		
		Puzzle puzzle = Puzzle.get;

		// Attaboys are skipped in timed rounds, with one move or less left, or while a previous
		// reaction object still exists.
		if(puzzle != null && !puzzle.puzzleLevelData.isTimed && puzzle.movesEvent != null && puzzle.movesEvent.movesLeft > 1 && 
			m_ReactionPrefabs != null && m_ReactionPrefabs.Count > 0 && m_pCurrentReaction == null)
		{
			//Pick attaboy
			int randomboy = UnityEngine.Random.Range(0, m_ReactionPrefabs.Count);
			if(m_ReactionPrefabs[randomboy] != null)
			{
				m_pCurrentReaction = Prefabber.Build(m_ReactionPrefabs[randomboy], null, false, false);

				//Increment count
				m_NumAttaboysPlayedThisGame++;
				m_fCurrentReactionTime = 0;
			}
		}
	}

	/// <summary>
	/// Does the ambient reappearance after coming in and leaving
	/// </summary>
	void DoAmbientReappearance(GameObject ambientObject)
	{
		Actor oActor = ambientObject.GetComponent<Actor>();
		ambientObject.transform.Translate(m_AmbientReappearOffset);
		oActor.Play(Actor.eParams.AmbientReappear);
	}

	/// <summary>
	/// An event for special ambients
	/// </summary>
	/// <param name="e">Special ambient event event</param>
	void OnRareAmbientRequestEvent(RareAmbientRequestEvent e)
	{
		switch(e.state)
		{
			//Pop in hamburglar and have him play his snatch animation
			case RareAmbientRequestEvent.eStates.Hamburglar:
				Prefabber.Build(pfHamburglar, Environment.get.m_CustomerAnchor, true, false);
				break;
		}
	}

	/// <summary>
	/// Testing if the current piece count meets the requirements for the rare event
	/// </summary>
	/// <param name="piecesRemoved">Pieces removed</param>
	void TryRareEvent(int piecesRemoved)
	{
		//Check to see if the prerequisites for triggering hamburglar are valid
		if(!m_bRareEventTriggeredThisSession
			&& !m_bRareEventAttempted 
			&& piecesRemoved > m_RareEventPieceCountBeforeCheck)
		{
			m_bRareEventAttempted = true;

			if(UnityEngine.Random.Range(0f, 1f) < m_RareEventPercentage)
			{
				m_bRareEventTriggeredThisSession = true;
				// In-progress blocks ambient spawns until the HamburglarFinished animator event
				// clears it.
				m_bRareEventInProgress = true;
				ZEventSystem.Raise(new RareAmbientRequestEvent(RareAmbientRequestEvent.eStates.Hamburglar));
			}
		}
	}

	/// <summary>
	/// Makes the doggy bag prop appear on the players side so they can actually throw food
	/// </summary>
	void MakeDoggyBag()
	{
		ZEventSystem.Raise(new ChefRequestAnimEvent(Chef.eParams.PlaceDoggyBag, pfDoggyBag));
	}
}
