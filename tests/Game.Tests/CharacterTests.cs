using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Characters: the chef's requested animations, the head pool, the cutscene's end and a customer's visit.
	// They run once the core (ZEventSystem, AIUtils, Prefabber), user (zUser and kin) and game areas are in.
	[Collection("Engine")]
	public class CharacterTests
	{
		public CharacterTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "chars-tests", Guid.NewGuid().ToString("N"));
		}

		static List<T> Record<T>() where T : ZGameEvent
		{
			List<T> seen = new List<T>();
			ZEventSystem.AddListener<T>(e => seen.Add(e));
			return seen;
		}

		[Fact]
		public void ChefPlaysTheRequestedAnimationAndItsPropGoesOnTheCounter()
		{
			CounterProps counter = new GameObject("Counter").AddComponent<CounterProps>();
			List<CounterPropUpdateEvent> updates = Record<CounterPropUpdateEvent>();
			Chef chef = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Characters/pf_chef")).GetComponent<Chef>();
			EngineLoop.Step();

			ZEventSystem.Raise(new ChefRequestAnimEvent(Chef.eParams.PlaceDoggyBag, Resources.Load<GameObject>("Characters/Props/pf_doggy_bag")));
			EngineLoop.Step();

			Animator animator = chef.GetAnimator();
			Assert.True(animator.GetBool("PlaceDoggyBag"));
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("PlaceDoggyBag"));
			Assert.Equal(1, counter.Count);
			Assert.Equal(1, updates[updates.Count - 1].itemCount);

			// A switched-off chef no longer answers.
			chef.enabled = false;
			ZEventSystem.Raise(new ChefRequestAnimEvent(Chef.eParams.Cheer, null));
			Assert.False(animator.GetBool("Cheer"));
		}

		[Fact]
		public void HeadPoolHandsOutAHeadAndTakesItBackForTheNextRequest()
		{
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Characters/ChefGuestHeads"));
			Transform parent = new GameObject("BodiesAndHeads").transform;
			HeadPool pool = new HeadPool(Resources.Load<GameObject>("Characters/Heads/pf_head_base"), parent);
			Actor body = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("CharBodies/pf_body_customer_m")).GetComponent<Actor>();

			HeadBase head = pool.GetHead(eGender.male, null, HeadUse.defaultUse, true);
			Assert.NotEqual(eGender.female, head.m_Type);
			body.AttachHead(head, true);
			Assert.Same(body.GetAnchor(Body.Attachment.joints.neck_joint), head.transform.parent);
			Assert.Equal(1, pool.inuse);

			body.RemoveHead();
			Assert.Null(body.headBase);
			Assert.False(head.gameObject.activeSelf);
			Assert.Same(parent, head.transform.parent);
			Assert.Equal(0, pool.inuse);

			// The same prefab asked for again comes back as the same head.
			HeadBase again = null;
			for (int i = 0; i < 20 && again != head; i++)
			{
				again = pool.GetHead(eGender.male, null, HeadUse.defaultUse, true);
				if (again != head)
				{
					pool.ReturnHead(again);
				}
			}
			Assert.Same(head, again);
			Assert.True(head.gameObject.activeSelf);
		}

		[Fact]
		public void ReturningAHeadTwiceKeepsOneCopyInThePool()
		{
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Characters/ChefGuestHeads"));
			HeadPool pool = new HeadPool(Resources.Load<GameObject>("Characters/Heads/pf_head_base"), new GameObject("Heads").transform);
			HeadBase head = pool.GetHead(eGender.female, null, HeadUse.defaultUse, true);
			pool.ReturnHead(head);
			pool.ReturnHead(head);

			HeadBase first = pool.GetHead(eGender.female, null, HeadUse.defaultUse, true);
			HeadBase second = pool.GetHead(eGender.female, null, HeadUse.defaultUse, true);
			Assert.NotSame(first, second);
		}

		[Fact]
		public void ActorPopsItsNewestPropAndRemovesTheRest()
		{
			Actor actor = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("CharBodies/pf_body_customer_a")).GetComponent<Actor>();
			GameObject prefab = Resources.Load<GameObject>("Characters/Props/pf_doggy_bag");
			GameObject kept = actor.Attach(prefab, Body.Attachment.joints.torso_joint);
			GameObject popped = actor.Attach(prefab, Body.Attachment.joints.neck_joint);

			Assert.Same(popped, actor.PopProp());
			actor.RemoveHeadsAndProps();
			EngineLoop.Step();

			Assert.True(kept == null);
			Assert.False(popped == null);
		}

		[Fact]
		public void CutscenePlaysItsStepsToTheEndAndMovesOnToItsNextStage()
		{
			global::Game game = new GameObject("Game").AddComponent<global::Game>();
			game.gameState = global::Game.eStates.intro;

			GameObject root = new GameObject("Cutscene");
			root.SetActive(false);
			StageSet stage = root.AddComponent<StageSet>();
			Cutscene cutscene = root.AddComponent<Cutscene>();
			cutscene.m_StageSet = stage;
			cutscene.m_SkipButtonPrefab = new GameObject("SkipButton");
			cutscene.m_Type = CharacterType.None;

			// The scene's clip: two steps, then the end.
			GameObject anim = new GameObject("Anim");
			anim.transform.parent = root.transform;
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			JsonUtility.FromJsonOverwrite("{\"m_States\": [{\"name\": \"Play\", \"clip\": {\"type\": \"AnimationClip\", \"m_Length\": 2, \"m_Events\": [" +
				"{\"time\": 0.5, \"functionName\": \"RaiseAnimatorEvent\", \"stringParameter\": \"Step1\"}," +
				"{\"time\": 1.0, \"functionName\": \"RaiseAnimatorEvent\", \"stringParameter\": \"Step2\"}," +
				"{\"time\": 2.0, \"functionName\": \"RaiseAnimatorEvent\", \"stringParameter\": \"CutsceneEnd\"}]}}]}", controller);
			anim.AddComponent<Animator>().runtimeAnimatorController = controller;
			anim.AddComponent<AnimatorUtils>();

			List<AnimatorEvent> steps = Record<AnimatorEvent>();
			List<GameRequestStateEvent> requests = Record<GameRequestStateEvent>();
			root.SetActive(true);
			EngineLoop.Step((int)(3f / EngineLoop.FrameTime));

			Assert.Equal(new[] { "Step1", "Step2", "CutsceneEnd" }, steps.ConvertAll(e => e.animatorEvent).ToArray());
			Assert.Contains(requests, r => r.requestState == stage.m_NextState);
		}

		// Puzzle-scene types are reached by name: a customer-order collectible with one sub.
		static void Set(object o, string sName, object value)
		{
			Type t = o.GetType();
			FieldInfo f = t.GetField(sName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (f != null)
			{
				f.SetValue(o, value);
				return;
			}
			t.GetProperty(sName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
		}

		static Type MemberType(Type t, string sName)
		{
			FieldInfo f = t.GetField(sName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			return f != null ? f.FieldType : t.GetProperty(sName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).PropertyType;
		}

		static ActorManager BuildRestaurant()
		{
			global::Game game = new GameObject("Game").AddComponent<global::Game>();
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Characters/ChefGuestHeads"));
			Transform parent = new GameObject("BodiesAndHeads").transform;
			game.tBodiesAndHeads = parent;
			game.m_BodyAssets = new[] { new BodyAsset { m_UnlockLevel = 0, m_AssetName = "pf_body_customer_a" } };
			game.headPool = new HeadPool(Resources.Load<GameObject>("Characters/Heads/pf_head_base"), parent);
			game.bodyPool = new BodyPool();
			game.bodyPool.Build(1);

			global::Environment environment = new GameObject("Environment").AddComponent<global::Environment>();
			environment.m_CustomerAnchor = new GameObject("CustomerAnchor").transform;
			new GameObject("Counter").AddComponent<CounterProps>();
			new GameObject("ObjectiveCharacter").AddComponent<ObjectiveCharacter>();

			ActorManager manager = new GameObject("ActorManager").AddComponent<ActorManager>();
			manager.m_CustomerTimingInfo = new ActorManager.CustomerTimingInfo();
			GameObject order = new GameObject("UICustomerOrder");
			order.AddComponent<UICustomerOrder>();
			manager.m_UICustomerOrder = order;
			return manager;
		}

		[Fact]
		public void CustomerEntersWithAPooledBodyAndTheCustomerController()
		{
			ActorManager manager = BuildRestaurant();
			List<CustomerEnterEvent> entered = Record<CustomerEnterEvent>();
			Actor customer = null;
			manager.StartCoroutine(manager.crBuildActor(a => customer = a));
			EngineLoop.Step();

			Assert.Single(entered);
			Assert.NotNull(customer);
			Assert.NotNull(customer.headBase);
			Assert.Same(global::Environment.get.m_CustomerAnchor, customer.transform.parent);
			Assert.Equal("Customer", customer.GetAnimator().runtimeAnimatorController.name);
		}

		[Fact]
		public void QueuedCustomerWalksToTheCounterAndIsServedWhenItsOrderIsFilled()
		{
			ActorManager manager = BuildRestaurant();
			List<CustomerEnterEvent> entered = Record<CustomerEnterEvent>();
			List<CustomerServedEvent> served = Record<CustomerServedEvent>();

			object collectible = RuntimeHelpers.GetUninitializedObject(typeof(Collectible));
			object sub = RuntimeHelpers.GetUninitializedObject(typeof(Collectible.sub));
			Set(sub, "subRequirement", RuntimeHelpers.GetUninitializedObject(MemberType(typeof(Collectible.sub), "subRequirement")));
			List<Collectible.sub> subs = new List<Collectible.sub> { (Collectible.sub)sub };
			Set(collectible, "nextSubs", subs);
			Set(collectible, "activeSubs", subs);
			MethodInfo crCustomer = typeof(ActorManager).GetMethod("crCustomer", BindingFlags.NonPublic | BindingFlags.Instance);
			manager.StartCoroutine((System.Collections.IEnumerator)crCustomer.Invoke(manager, new object[] { collectible }));
			EngineLoop.Step(2);
			Assert.Single(entered);

			// The order is up once the collectible moves on to its next subs; it is filled when they empty.
			Set(collectible, "nextSubs", new List<Collectible.sub>());
			EngineLoop.Step((int)(4f / EngineLoop.FrameTime));
			Assert.Empty(served);
			Set(collectible, "activeSubs", new List<Collectible.sub>());
			EngineLoop.Step(2);

			Assert.Single(served);
		}
	}
}
