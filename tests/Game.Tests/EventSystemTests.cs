/*
 * Checks that ZEventSystem delivers an event only to listeners registered for its type, and stops
 * once they are removed. ZEventBank is shown registering its listeners as soon as it is
 * constructed and removing them with RemoveAll. Each test gets its own temporary
 * persistentDataPath.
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
	public class EventSystemTests : IDisposable
	{
		class PingEvent : ZGameEvent
		{
		}

		class PongEvent : ZGameEvent
		{
		}

		readonly List<string> m_Heard = new List<string>();
		readonly string m_DataPath;

		public EventSystemTests()
		{
			EngineLoop.Reset();
			m_DataPath = Path.Combine(Path.GetTempPath(), "events-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_DataPath);
			Application.persistentDataPath = m_DataPath;
		}

		public void Dispose()
		{
			// Every handler is removed whatever the test's outcome, so a failed assertion does not
			// leave listeners hearing events in later tests of the collection.
			ZEventSystem.RemoveListener<PingEvent>(OnPing);
			ZEventSystem.RemoveListener<PingEvent>(OnAny);
			ZEventSystem.RemoveListener<PongEvent>(OnPong);
			EngineLoop.Reset();
			Directory.Delete(m_DataPath, true);
		}

		void OnPing(PingEvent e)
		{
			m_Heard.Add("ping");
		}

		void OnPong(PongEvent e)
		{
			m_Heard.Add("pong");
		}

		// Written for the base type, as several game handlers are.
		void OnAny(ZGameEvent e)
		{
			m_Heard.Add("any " + e.GetType().Name);
		}

		[Fact]
		public void AnEventReachesOnlyTheListenersOfItsTypeUntilTheyAreRemoved()
		{
			ZEventSystem.AddListener<PingEvent>(OnPing);
			ZEventSystem.AddListener<PongEvent>(OnPong);
			ZEventSystem.EventDelegate<ZGameEvent> any = OnAny;
			// The base-type handler is registered under PingEvent, so it hears PingEvent but not
			// PongEvent. It logs the runtime type name.
			ZEventSystem.AddListener<PingEvent>(any);

			ZEventSystem.Raise(new PingEvent());
			// Listeners are called in the order they were added.
			Assert.Equal(new[] { "ping", "any PingEvent" }, m_Heard);

			m_Heard.Clear();
			ZEventSystem.RemoveListener<PingEvent>(OnPing);
			ZEventSystem.RemoveListener<PingEvent>(OnAny);
			ZEventSystem.Raise(new PingEvent());
			ZEventSystem.Raise(new PongEvent());
			Assert.Equal(new[] { "pong" }, m_Heard);
		}

		[Fact]
		public void ABankRegistersItsListenersAndRemovesThem()
		{
			// The test raises events right after construction, with no further call, which shows
			// that the bank registers its listeners when it is built.
			ZEventBank bank = new ZEventBank(ZEventBank.Listener<PingEvent>(OnPing), ZEventBank.Listener<PongEvent>(OnPong));
			ZEventSystem.Raise(new PingEvent());
			ZEventSystem.Raise(new PongEvent());
			Assert.Equal(new[] { "ping", "pong" }, m_Heard);

			m_Heard.Clear();
			bank.RemoveAll();
			ZEventSystem.Raise(new PingEvent());
			ZEventSystem.Raise(new PongEvent());
			Assert.Empty(m_Heard);

			// Added through a bank and removed directly, as ChefShop does.
			bank = new ZEventBank(ZEventBank.Listener<PingEvent>(OnPing));
			ZEventSystem.RemoveListener<PingEvent>(OnPing);
			ZEventSystem.Raise(new PingEvent());
			Assert.Empty(m_Heard);
			// The test reaches its end without an exception, so RemoveAll after a direct removal
			// must not throw.
			bank.RemoveAll();
		}
	}
}
