/*
 * Tests of the UI layer that run on a stepped engine loop: each test builds its game objects and
 * components by hand, advances frames with EngineLoop.Step, and then checks what listeners, popup
 * stacks and state screens did. The constructor resets the engine and points the saved-data folder
 * at a fresh temporary directory. Dispose removes every listener bank the test added and then
 * resets again. ListenForMessages gathers each UIMessageEvent into a list the test reads back.
 * UITestSlowAction writes its start and end into a shared static log, so tests can check the order
 * in which state actions run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	// Records when it starts and finishes, taking a few frames in between.
	public class UITestSlowAction : UIAction
	{
		/// <summary>
		/// Shared by every instance and never cleared by the action itself, so each test that reads
		/// it clears it first.
		/// </summary>
		public static readonly List<string> s_Log = new List<string>();
		public string m_Name;
		/// <summary>
		/// Frames waited between the two log entries; with zero the loop is skipped, and start and
		/// end are logged back to back in one resume.
		/// </summary>
		public int m_Frames = 3;

		public override IEnumerator Execute()
		{
			s_Log.Add(m_Name + " start");
			for (int i = 0; i < m_Frames; i++)
			{
				// Each null yield hands control back until a later step of the engine loop.
				yield return null;
			}
			s_Log.Add(m_Name + " end");
		}
	}

	/// <summary>
	/// Tests in the Engine collection run one after another, which these need because they share
	/// the static engine loop, Application.persistentDataPath, Player.Host and the static action
	/// log.
	/// </summary>
	[Collection("Engine")]
	public class UITests : IDisposable
	{
		/// <summary>
		/// Every bank made by ListenForMessages, kept so Dispose can remove its listener.
		/// </summary>
		readonly List<ZEventBank> m_Banks = new List<ZEventBank>();

		public UITests()
		{
			EngineLoop.Reset();
			// A new GUID-named folder for each test keeps one test's saved data out of the next.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Application.persistentDataPath);
		}

		public void Dispose()
		{
			foreach (ZEventBank bank in m_Banks)
			{
				// Removes the listeners this test registered, so later tests' events don't land in
				// this test's lists.
				bank.RemoveAll();
			}
			EngineLoop.Reset();
		}

		List<UIMessageEvent> ListenForMessages()
		{
			List<UIMessageEvent> heard = new List<UIMessageEvent>();
			// The lambda appends every UIMessageEvent raised after this point to the returned
			// list.
			m_Banks.Add(new ZEventBank(ZEventBank.Listener<UIMessageEvent>(e => heard.Add(e))));
			return heard;
		}

		static UIGlobal MakeUIGlobal()
		{
			UIGlobal ui = new GameObject("UIGlobal").AddComponent<UIGlobal>();
			// Steps one frame so the new UIGlobal has been through the engine loop before a test
			// calls it.
			EngineLoop.Step();
			return ui;
		}

		static UIButtonZ MakeButton(GameObject parent, string name, string command)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				// Passing false keeps the child's local transform as created instead of preserving
				// its world position.
				go.transform.SetParent(parent.transform, false);
			}
			UIButtonZ button = go.AddComponent<UIButtonZ>();
			button.m_ClickCommand = command;
			return button;
		}

		[Fact]
		public void ClickingAButtonZRaisesItsCommandAndData()
		{
			List<UIMessageEvent> heard = ListenForMessages();
			UIButtonZ button = MakeButton(null, "Play", "map point");
			button.m_IntData = 7;
			button.m_StringData = "level";
			// Click finds the button by its command string, and the button is stepped through one
			// frame before the click.
			EngineLoop.Step();

			// The event carries the button itself, so its command and data are read from the
			// button, and m_Owner is the button's own game object.
			Assert.True(Player.Host.Click("map point"));

			Assert.Single(heard);
			Assert.Same(button, heard[0].buttonZ);
			Assert.Equal("map point", heard[0].buttonZ.m_ClickCommand);
			Assert.Equal(7, heard[0].buttonZ.m_IntData);
			Assert.Same(button.gameObject, heard[0].buttonZ.m_Owner);
		}

		[Fact]
		public void ClicksAreIgnoredWhileInputIsDisabledButSimulatedClicksGoThrough()
		{
			UIGlobal ui = MakeUIGlobal();
			List<UIMessageEvent> heard = ListenForMessages();
			UIButtonZ button = MakeButton(null, "Buy", "buy_sale_item");
			EngineLoop.Step();

			// With input off, a host click raises nothing but simulateClick still raises one
			// event; once input is back on, the next host click makes two.
			ui.EnableInput(false);
			Player.Host.Click("buy_sale_item");
			Assert.Empty(heard);

			button.simulateClick();
			Assert.Single(heard);

			ui.EnableInput(true);
			Player.Host.Click("buy_sale_item");
			Assert.Equal(2, heard.Count);
		}

		/// <summary>
		/// Builds a screen root with a label and two pages as children, where main shows mainPage
		/// and quitconfirm shows quitPage, and main is the initial state.
		/// </summary>
		static PauseScreen_UIStates MakeStates(out UILabel label, out GameObject mainPage, out GameObject quitPage)
		{
			GameObject root = new GameObject("Screen");
			label = new GameObject("Label").AddComponent<UILabel>();
			label.transform.SetParent(root.transform, false);
			mainPage = new GameObject("Main");
			mainPage.transform.SetParent(root.transform, false);
			quitPage = new GameObject("Quit");
			quitPage.transform.SetParent(root.transform, false);
			PauseScreen_UIStates states = root.AddComponent<PauseScreen_UIStates>();
			states.m_InitialState = PauseScreen.main;
			PauseScreen_UIState main = new PauseScreen_UIState { m_State = PauseScreen.main };
			main.m_Objects.Add(mainPage);
			PauseScreen_UIState quit = new PauseScreen_UIState { m_State = PauseScreen.quitconfirm };
			quit.m_Objects.Add(quitPage);
			states.m_States.Add(main);
			states.m_States.Add(quit);
			return states;
		}

		/// <summary>
		/// Adds the action as a component on the screen's object, lets setup fill its fields, and
		/// attaches it to the state with flags for running on entry, on exit or both.
		/// </summary>
		static UIAction AddAction<TAction>(PauseScreen_UIStates states, PauseScreen state, bool bEntry, bool bExit, Action<TAction> setup) where TAction : UIAction
		{
			TAction action = states.gameObject.AddComponent<TAction>();
			setup(action);
			states.FindState(state).m_Actions.Add(new UIActionTrigger { m_OnEntry = bEntry, m_OnExit = bExit, m_Action = action });
			return action;
		}

		[Fact]
		public void AStateChangeRunsTheExitActionsOfTheOldStateAndTheEntryActionsOfTheNew()
		{
			UITestSlowAction.s_Log.Clear();
			PauseScreen_UIStates states = MakeStates(out UILabel label, out GameObject mainPage, out GameObject quitPage);
			// Zero frames make each logged action finish within the step that starts it.
			AddAction<UITestSlowAction>(states, PauseScreen.main, false, true, a => { a.m_Name = "leave main"; a.m_Frames = 0; });
			AddAction<UITestSlowAction>(states, PauseScreen.main, true, false, a => { a.m_Name = "enter main"; a.m_Frames = 0; });
			AddAction<UIActionSetLabel>(states, PauseScreen.quitconfirm, true, false, a => { a.m_LabelToSet = label; a.m_SetTo = "#Quit"; });
			AddAction<UITestSlowAction>(states, PauseScreen.quitconfirm, false, true, a => { a.m_Name = "leave quit"; a.m_Frames = 0; });
			// Entering the initial state runs only main's entry action; its exit action has not
			// run yet.
			EngineLoop.Step();
			Assert.Equal(new[] { "enter main start", "enter main end" }, UITestSlowAction.s_Log);
			Assert.True(mainPage.activeSelf);
			Assert.False(quitPage.activeSelf);

			UITestSlowAction.s_Log.Clear();
			states.ChangeState(PauseScreen.quitconfirm);
			EngineLoop.Step();

			Assert.True(states.IsIn(PauseScreen.quitconfirm));
			// Only main's exit action logs: quitconfirm's entry action sets the label instead, and
			// its exit action waits until quitconfirm is left.
			Assert.Equal(new[] { "leave main start", "leave main end" }, UITestSlowAction.s_Log);
			Assert.Equal("#Quit", label.text);
			Assert.False(mainPage.activeSelf);
			Assert.True(quitPage.activeSelf);
		}

		[Fact]
		public void SynchronizedActionsRunOneAfterAnotherAndChangesWaitTheirTurn()
		{
			UITestSlowAction.s_Log.Clear();
			PauseScreen_UIStates states = MakeStates(out UILabel label, out GameObject mainPage, out GameObject quitPage);
			// With the synchronized component, each action takes its default three frames, and the
			// second ChangeState waits until the first change's actions have finished.
			states.gameObject.AddComponent<PauseScreen_UIStatesActionsSynchronized>();
			AddAction<UITestSlowAction>(states, PauseScreen.main, false, true, a => a.m_Name = "leave main");
			AddAction<UITestSlowAction>(states, PauseScreen.quitconfirm, true, false, a => a.m_Name = "enter quit");
			AddAction<UITestSlowAction>(states, PauseScreen.quitconfirm, false, true, a => a.m_Name = "leave quit");
			EngineLoop.Step();

			states.ChangeState(PauseScreen.quitconfirm);
			states.ChangeState(PauseScreen.main);
			// 20 frames cover three actions of three frames each with room to spare.
			EngineLoop.Step(20);

			// Back in main, no entry action was added for it, so the log ends with quitconfirm's
			// exit action.
			Assert.Equal(new[] { "leave main start", "leave main end", "enter quit start", "enter quit end", "leave quit start", "leave quit end" }, UITestSlowAction.s_Log);
			Assert.True(states.IsIn(PauseScreen.main));
		}

		static GameObject MakePopupPrefab(string name)
		{
			GameObject prefab = new GameObject(name);
			prefab.AddComponent<UIPanel>();
			// The prefab is inactive, so the test activates each instance that showModalDialog
			// returns.
			prefab.SetActive(false);
			return prefab;
		}

		[Fact]
		public void APopupOpensAboveAnotherAndTheBackButtonClosesTheTopOne()
		{
			UIGlobal ui = MakeUIGlobal();
			GameObject first = ui.showModalDialog(MakePopupPrefab("First"));
			first.SetActive(true);
			ui.pushPopup(first, false);
			GameObject second = ui.showModalDialog(MakePopupPrefab("Second"));
			second.SetActive(true);
			ui.pushPopup(second, false);
			EngineLoop.Step();

			Assert.Same(second, ui.topPopup());
			// The popup shown later must get a higher UIPanel depth so it draws above the first.
			Assert.True(second.GetComponent<UIPanel>().depth > first.GetComponent<UIPanel>().depth);

			Assert.True(Player.Host.Click(UIGlobal.BACKBUTTON_COMMAND));
			// The frames give the closing popup time to be destroyed, and the check uses ==
			// because a destroyed Unity object compares equal to null while the reference is still
			// set.
			EngineLoop.Step(30);

			Assert.True(second == null);
			Assert.Same(first, ui.topPopup());
			// First is still open, so a modal dialog is still reported active.
			Assert.True(ui.isModalDialogActive());
		}

		[Fact]
		public void TheBackButtonWaitsOutItsDisabledTimeAndClicksAPopupsOwnBackButton()
		{
			UIGlobal ui = MakeUIGlobal();
			List<UIMessageEvent> heard = ListenForMessages();
			GameObject popup = ui.showModalDialog(MakePopupPrefab("Popup"));
			popup.SetActive(true);
			UIButtonZ own = MakeButton(popup, "Close", UIGlobal.BACKBUTTON_COMMAND);
			ui.pushPopup(popup, false);
			// While the back button is locked, Backbutton returns false and raises no message.
			ui.disableBackbutton(0.3f);
			EngineLoop.Step();

			Assert.False(ui.Backbutton());
			Assert.Empty(heard);

			EngineLoop.Step(30);
			Assert.True(ui.Backbutton());

			// The popup's own back button decides: its screen hears it and the popup stays for it to close.
			Assert.Single(heard);
			Assert.Same(own, heard[0].buttonZ);
			Assert.Same(popup, ui.topPopup());
		}

		[Fact]
		public void QueuedGiftsArePresentedOneAtATimeAndEachIsGivenOnce()
		{
			// The counts below start from zero after this reset: 3 after the first gift and 8
			// after both.
			zUserManager.Reset();
			UIGlobal ui = MakeUIGlobal();
			GiftParameters first = new GiftParameters(zFriendFlixUser.GiftTypes.Hammer, 3, "#MapReward_PostCollect_Title");
			GiftParameters second = new GiftParameters(zFriendFlixUser.GiftTypes.Hammer, 5, "#MapReward_PostCollect_Title");
			PowerupInventoryEvent.Inventory hammers = PowerupInventoryEvent.instance.getInv(zFriendFlixUser.GiftTypes.Hammer);
			ui.EnqueueGift(first);
			ui.EnqueueGift(second);
			ui.ShowQueuedGifts();
			EngineLoop.Step(40);

			GameObject popup = ui.topPopup();
			Assert.NotNull(popup);
			GiftCollect_UIStates states = popup.GetComponent<GiftCollect_UIStates>();
			Assert.True(states.IsIn(GiftCollect.collectible));

			Assert.True(Player.Host.Click("gift_collect"));
			Assert.True(states.IsIn(GiftCollect.collecting));
			// Collecting already adds the 3 hammers, and closing must not add them again, as the
			// unchanged count after the close checks.
			Assert.Equal(3, hammers.count);
			Assert.True(Player.Host.Click("gift_close"));
			EngineLoop.Step(40);

			Assert.True(popup == null);
			Assert.Equal(3, hammers.count);
			// The second gift shows only after the first popup is gone, one at a time.
			GameObject next = ui.topPopup();
			Assert.NotNull(next);
			Assert.True(next.GetComponent<GiftCollect_UIStates>().IsIn(GiftCollect.collectible));
			Assert.True(Player.Host.Click("gift_collect"));
			Assert.True(Player.Host.Click("gift_close"));
			EngineLoop.Step(40);
			// 3 + 5 = 8, with each gift given once.
			Assert.Equal(8, hammers.count);
		}
	}
}
