/*
 * Collects frame-rate statistics in static state shared by all callers. Start clears the counters
 * and registers Process with ZProcessor, which then calls it on each ZProcessor Update until Stop
 * unregisters it. Each call turns the unscaled frame delta into frames per second, updates min and
 * max, and counts the frame in one of the bands.
 */
using System;
using UnityEngine;

// Utility to track framerate.
public class ZPerfFrameRate
{
    private static float m_fTotalTime = 0f;
    private static int m_nTotalFrames = 0;
    /// <summary>
    /// Sized from the enum's member count, so each Band value has one slot.
    /// </summary>
    private static int[] m_aFramesPerBand = new int[Enum.GetValues(typeof(Band)).Length];

    public static int Frames { get { return m_nTotalFrames; } }
    /// <summary>
    /// Divides total frames by total time, e.g. 120 frames over 2.5 s gives 48; with no frames it
    /// returns 0 instead of dividing by zero.
    /// </summary>
    public static float Average { get { return (m_nTotalFrames == 0) ? 0f : m_nTotalFrames / m_fTotalTime; } }
    public static float Min { get; private set; }
    public static float Max { get; private set; }
    public static bool Recording { get; private set; }

    // Band of framerate to count occurrences per.
    public enum Band
    {
        Poor,
        Low,
        Medium,
        High,
        Best
    };

    public static void Reset()
    {
        for (int i = 0; i < m_aFramesPerBand.Length; i++)
        {
            m_aFramesPerBand[i] = 0;
        }

        // Sentinels let the first sample replace both; they remain until a frame is processed.
        Min = float.MaxValue;
        Max = float.MinValue;
        m_fTotalTime = 0f;
        m_nTotalFrames = 0;

        Stop();
    }

    private static ZProcessor.Delegate m_fnUpdate = new ZProcessor.Delegate(Process);
    public static void Start()
    {
        // Reset calls Stop, so an earlier registration is removed before registering again.
        Reset();   // Clear out stats.
        Recording = true;

        ZProcessor.Register(m_fnUpdate);
    }
    public static void Stop()
    {
        if (Recording)
        {
            Recording = false;

            ZProcessor.Unregister(m_fnUpdate);
        }
    }

    // Gets the number of frames that were within the given framerate band.
    public static int GetNumFramesForBand(Band eBand)
    {
        return m_aFramesPerBand[(int)eBand];
    }

    // Process the latest speed for the previous frame.
    private static void Process()
    {
        float fDeltaTime = Time.unscaledDeltaTime;

        m_fTotalTime += fDeltaTime;
        m_nTotalFrames++;

        // A zero delta yields infinity, which falls into Best.
        float fFps = 1f / fDeltaTime;

        Min = Math.Min(Min, fFps);
        Max = Math.Max(Max, fFps);

        Band eBand = CalcBand(fFps);
        m_aFramesPerBand[(int)eBand]++;
    }

    // Calculates the band for specified frame rate (frames-per-second).
    private static Band CalcBand(float fFps)
    {
        // Thresholds are exclusive upper bounds, e.g. 50 fps is High and 53 fps is Best.
        if (fFps < 15f)
        {
            return Band.Poor;
        }
        else if (fFps < 30f)
        {
            return Band.Low;
        }
        else if (fFps < 45f)
        {
            return Band.Medium;
        }
        else if (fFps < 53f)
        {
            return Band.High;
        }

        return Band.Best;
    }
}
