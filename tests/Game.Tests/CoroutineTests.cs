/*
 * Runs CoroutinesPackage coroutines against the engine's frame loop and checks three things:
 * nested routines, caught exceptions and timeouts. FrameDispatcher is the package's dispatcher and
 * runs queued actions and due timers from its Update. Each test starts a routine with RunFor,
 * which steps the engine for the given time. The routines call Note to record the order and time
 * of each step, and the test reads the log afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.CustomCoroutines;
using Wellezo.Core.Util;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	[Collection("Engine")]
	public class CoroutineTests : IDisposable
	{
		// The game's side of IThreadDispatcher: actions and timers wait for the next Update.
		class FrameDispatcher : MonoBehaviour, IThreadDispatcher
		{
			/// <summary>
			/// A timer counts as spent once m_Action is null, whether it fired or was cancelled.
			/// Update then drops it, so RestartWithTime cannot revive it.
			/// </summary>
			class FrameTimer : ITimer
			{
				public float m_Due;
				public Action m_Action;

				public void Cancel()
				{
					m_Action = null;
				}

				public void RestartWithTime(float newTime)
				{
					m_Due = Time.time + newTime;
				}
			}

			Queue<Action> m_Actions = new Queue<Action>();
			List<FrameTimer> m_Timers = new List<FrameTimer>();

			public void Invoke(Action action)
			{
				m_Actions.Enqueue(action);
			}

			public ITimer StartTimer(float delaySeconds, Action action)
			{
				FrameTimer timer = new FrameTimer { m_Due = Time.time + delaySeconds, m_Action = action };
				m_Timers.Add(timer);
				return timer;
			}

			public IHeartBeat GenerateHeartBeat()
			{
				throw new NotSupportedException();
			}

			public void Dispose()
			{
			}

			void Update()
			{
				// The loop walks over a copy, so a timer action that starts another timer does not
				// change the list being iterated. The new timer is checked on the next frame.
				foreach (FrameTimer timer in m_Timers.ToArray())
				{
					if (timer.m_Action != null && Time.time >= timer.m_Due)
					{
						Action action = timer.m_Action;
						timer.m_Action = null;
						action();
					}
				}
				// This removes both fired and cancelled timers in one pass.
				m_Timers.RemoveAll(timer => timer.m_Action == null);

				// Only the actions queued before this loop run now. An action that calls Invoke
				// while the loop runs waits for the next Update.
				for (int count = m_Actions.Count; count > 0; count--)
				{
					m_Actions.Dequeue()();
				}
			}
		}

		readonly List<string> m_Log = new List<string>();
		readonly Dictionary<string, float> m_Times = new Dictionary<string, float>();
		readonly List<Exception> m_Unhandled = new List<Exception>();
		readonly CoroutinesPackage m_Package;

		public CoroutineTests()
		{
			EngineLoop.Reset();
			FrameDispatcher dispatcher = new GameObject("Dispatcher").AddComponent<FrameDispatcher>();
			m_Package = new CoroutinesPackage(dispatcher, UnityCoroutines.CreateAdapter());
			// Failures that no routine catches are collected here, so tests can assert that none
			// happened.
			m_Package.Coroutines.UnhandledException += (sender, args) => m_Unhandled.Add(args.Exception);
		}

		public void Dispose()
		{
			m_Package.Dispose();
			EngineLoop.Reset();
		}

		void Note(string step)
		{
			m_Log.Add(step);
			// A repeated step name overwrites the time stored for the earlier one.
			m_Times[step] = Time.time;
		}

		CustomCoroutine RunFor(IEnumerator routine, float seconds)
		{
			CustomCoroutine coroutine = m_Package.Coroutines.Begin(routine);
			// The cast truncates, so a part of a frame is never stepped.
			EngineLoop.Step((int)(seconds / EngineLoop.FrameTime));
			return coroutine;
		}

		IEnumerator crOuter()
		{
			Note("outer");
			// Yielding a nested enumerator makes the outer routine wait until the inner one has
			// finished.
			yield return crInner();
			Note("outer after inner");
			yield return null;
			Note("outer end");
		}

		IEnumerator crInner()
		{
			Note("inner");
			yield return new WaitForSeconds(0.5f);
			Note("inner end");
		}

		IEnumerator crThrow()
		{
			yield return new WaitForSeconds(0.2f);
			throw new InvalidOperationException("boom");
		}

		IEnumerator crCatching()
		{
			yield return crThrow().TryCatch<InvalidOperationException>(e => Note("caught " + e.Message));
			Note("after catch");
		}

		IEnumerator crWaitForever()
		{
			// Nothing here ever notifies, so this only ends through the timeout wrapped around it.
			yield return new WaitForNotify();
			Note("never");
		}

		IEnumerator crTimingOut()
		{
			yield return crWaitForever().OnTimeout(1f, e => Note("timed out"));
			Note("after timeout");
			yield return new WaitForSeconds(0.5f);
			Note("end");
		}

		[Fact]
		public void NestedCoroutineCompletesInOrder()
		{
			CustomCoroutine coroutine = RunFor(crOuter(), 1f);

			Assert.Equal(new[] { "outer", "inner", "inner end", "outer after inner", "outer end" }, m_Log);
			// The inner wait of 0.5 s ends within about one frame of 0.5 s.
			Assert.InRange(m_Times["inner end"], 0.5f, 0.6f);
			Assert.True(coroutine.Executed);
			Assert.Null(coroutine.ExceptionThrown);
		}

		[Fact]
		public void CaughtExceptionIsHandledAndParentGoesOn()
		{
			CustomCoroutine coroutine = RunFor(crCatching(), 0.5f);

			Assert.Equal(new[] { "caught boom", "after catch" }, m_Log);
			Assert.Empty(m_Unhandled);
			Assert.True(coroutine.Executed);
			Assert.Null(coroutine.ExceptionThrown);
		}

		[Fact]
		public void TimeoutFiresAndParentGoesOn()
		{
			// Two seconds cover the 1 s timeout and the 0.5 s wait that follows it.
			CustomCoroutine coroutine = RunFor(crTimingOut(), 2f);

			Assert.Equal(new[] { "timed out", "after timeout", "end" }, m_Log);
			Assert.InRange(m_Times["timed out"], 1f, 1.1f);
			Assert.InRange(m_Times["end"] - m_Times["after timeout"], 0.5f, 0.6f);
			Assert.Empty(m_Unhandled);
			Assert.True(coroutine.Executed);
		}
	}
}
