using System.Collections.Generic;
using UnityEngine;

// Utility class that measures elapsed time between recordings.
public class ZPerfTimer
{
    private static Dictionary<string, Timer> m_oTimers = new Dictionary<string, Timer>();

    private class Timer
    {
        public Timer()
        {
        }

        public System.TimeSpan Elapsed { get { return m_oStopwatch.Elapsed; } }
        public void Start()
        {
            // Reset before Start makes each run measure from zero rather than adding to earlier
            // runs.
            m_oStopwatch.Reset();
            m_oStopwatch.Start();
        }
        public void Stop()
        {
            m_oStopwatch.Stop();
        }

        private System.Diagnostics.Stopwatch m_oStopwatch = new System.Diagnostics.Stopwatch();
    }

    // Adds a timer with specified name to begin measuring.
    public static void AddTimer(string sName)
    {
        // Adding a name that already exists throws ArgumentException.
        m_oTimers.Add(sName, new Timer());
    }

    // Removes all timers.
    public static void RemoveAllTimers()
    {
        m_oTimers.Clear();
    }

    // Starts the timer with specified name.
    public static void StartTimer(string sName)
    {
        Timer oTimer;
        // An unknown name is silently ignored.
        if (m_oTimers.TryGetValue(sName, out oTimer))
        {
            oTimer.Start();
        }
    }

    // Stops the timer with specified name and returns the elapsed time.
    public static System.TimeSpan StopTimerAndGetElapsed(string sName)
    {
        Timer oTimer;
        if (m_oTimers.TryGetValue(sName, out oTimer))
        {
            oTimer.Stop();

            return oTimer.Elapsed;
        }

        // An unknown name returns a zero TimeSpan, which cannot be told apart from a zero-length
        // measurement.
        return new System.TimeSpan();
    }
}
