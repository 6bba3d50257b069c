/*
 * Checks that pointer input fed through Input.SetPointer and EngineLoop.Step reaches listeners as
 * start, move, stop and gesture events, in that order and at the right positions. The constructor
 * resets the engine, gives each test its own data folder, steps one frame with the pointer up and
 * sets the movement threshold to 0.00001, then subscribes four handlers. All four handlers append
 * to one shared name list, so each test can assert the exact event sequence. Dispose unsubscribes
 * them, resets the engine and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	[Collection("Engine")]
	public class InputTrackerTests : IDisposable
	{
		readonly List<string> m_Events = new List<string>();
		readonly List<InputMoveEvent> m_Moves = new List<InputMoveEvent>();
		readonly List<InputGestureEvent> m_Gestures = new List<InputGestureEvent>();
		readonly string m_DataPath;

		public InputTrackerTests()
		{
			EngineLoop.Reset();
			m_DataPath = Path.Combine(Path.GetTempPath(), "input-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_DataPath);
			Application.persistentDataPath = m_DataPath;
			Input.SetPointer(Vector2.zero, false);
			// The frame is stepped before the listeners are added, so nothing from it is recorded.
			EngineLoop.Step();
			InputTracker.Get.SetMovementThreshold(0.00001f);

			ZEventSystem.AddListener<InputStartEvent>(OnStart);
			ZEventSystem.AddListener<InputMoveEvent>(OnMove);
			ZEventSystem.AddListener<InputStopEvent>(OnStop);
			ZEventSystem.AddListener<InputGestureEvent>(OnGesture);
		}

		public void Dispose()
		{
			ZEventSystem.RemoveListener<InputStartEvent>(OnStart);
			ZEventSystem.RemoveListener<InputMoveEvent>(OnMove);
			ZEventSystem.RemoveListener<InputStopEvent>(OnStop);
			ZEventSystem.RemoveListener<InputGestureEvent>(OnGesture);
			Input.SetPointer(Vector2.zero, false);
			EngineLoop.Reset();
			Directory.Delete(m_DataPath, true);
		}

		void OnStart(InputStartEvent e)
		{
			m_Events.Add("start");
		}

		void OnMove(InputMoveEvent e)
		{
			m_Events.Add("move");
			m_Moves.Add(e);
		}

		void OnStop(InputStopEvent e)
		{
			m_Events.Add("stop");
		}

		void OnGesture(InputGestureEvent e)
		{
			// Gestures are recorded by their enum name, such as "Tap" or "SwipeU".
			m_Events.Add(e.gesture.ToString());
			m_Gestures.Add(e);
		}

		// Where CameraHandler puts a move: the height on screen, from 0 at the bottom to 1 at the top.
		float ScreenHeightRatio(InputMoveEvent e)
		{
			return InputTracker.Get.ScreenToRatio(e.posTime.m_vPos).y;
		}

		[Fact]
		public void ATapStartsMovesOnceAtThePointAndStops()
		{
			Input.SetPointer(new Vector2(160f, 480f), true);
			EngineLoop.Step();
			Input.SetPointer(new Vector2(160f, 480f), false);
			EngineLoop.Step();

			Assert.Equal(new[] { "start", "move", "stop", "Tap" }, m_Events);
			Assert.Equal(new Vector3(160f, 480f, 0f), m_Moves[0].posTime.m_vPos);
			// The assertions imply a screen 960 high, so y = 480 maps to 480 / 960 = 0.5.
			Assert.Equal(0.5f, ScreenHeightRatio(m_Moves[0]), 4);
			Assert.Equal(new Vector2(160f, 480f), m_Gestures[0].start);
		}

		[Fact]
		public void ASwipeUpMovesAlongThePathAndEndsInASwipeGesture()
		{
			// As the player's swipe command does: press, six drags, release.
			for (int i = 0; i <= 6; i++)
			{
				Input.SetPointer(new Vector2(320f, 96f + 128f * i), true);
				EngineLoop.Step();
			}
			Input.SetPointer(new Vector2(320f, 864f), false);
			EngineLoop.Step();

			Assert.Equal(new[] { "start", "move", "move", "move", "move", "move", "move", "move", "stop", "SwipeU" }, m_Events);
			for (int i = 0; i < m_Moves.Count; i++)
			{
				// The first move is at 96 / 960 = 0.1, and each drag adds 128 / 960 ≈ 0.1333. The
				// seventh move lands at 864 / 960 = 0.9.
				Assert.Equal(0.1f + i * (128f / 960f), ScreenHeightRatio(m_Moves[i]), 4);
			}
			Assert.Equal(new Vector2(320f, 96f), m_Gestures[0].start);
			Assert.Equal(new Vector2(320f, 864f), m_Gestures[0].end);
		}
	}
}
