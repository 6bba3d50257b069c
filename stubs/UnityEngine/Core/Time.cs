// Unity engine stand-in: Time, following the frame loop's fixed step.
namespace UnityEngine
{
	public static class Time
	{
		static float s_Time;
		static float s_Unscaled;
		static int s_FrameCount;
		static float s_DeltaTime = EngineLoop.FrameTime;
		static float s_TimeScale = 1f;

		internal static void Advance(float step)
		{
			s_FrameCount++;
			s_DeltaTime = step * s_TimeScale;
			s_Time += s_DeltaTime;
			s_Unscaled += step;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_Unscaled = 0f;
			s_FrameCount = 0;
			s_TimeScale = 1f;
		}

		public static float time
		{
			get { return s_Time; }
		}

		public static float deltaTime
		{
			get { return s_DeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return EngineLoop.FrameTime; }
		}

		public static float unscaledTime
		{
			get { return s_Unscaled; }
		}

		public static float realtimeSinceStartup
		{
			// This is the sum of the loop's frame steps. Unity's value is wall-clock time that
			// also advances within a frame.
			get { return s_Unscaled; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value; }
		}
	}
}
