// Unity engine stand-in: Input, fed by the host (the player's tap and swipe commands) one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly bool[] s_Held = new bool[3];
		static readonly int[] s_DownFrame = { -1, -1, -1 };
		static readonly int[] s_UpFrame = { -1, -1, -1 };
		static readonly List<Touch> s_Touches = new List<Touch>();

		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButton(int button)
		{
			return s_Held[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_DownFrame[button] == Time.frameCount;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_UpFrame[button] == Time.frameCount;
		}

		/// <summary>
		/// Only this class can fill the private touch list, and it only ever clears it. So
		/// touchCount stays zero and only mouse button 0 carries input.
		/// </summary>
		public static int touchCount
		{
			get { return s_Touches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return s_Touches[index];
		}

		public static Touch[] touches
		{
			get { return s_Touches.ToArray(); }
		}

		internal static void Reset()
		{
			for (int i = 0; i < s_Held.Length; i++)
			{
				s_Held[i] = false;
				s_DownFrame[i] = -1;
				s_UpFrame[i] = -1;
			}
			s_Touches.Clear();
			mousePosition = Vector3.zero;
		}

		// Host side: the pointer for the frame about to run (frame = Time.frameCount + 1).
		public static void SetPointer(Vector2 position, bool held)
		{
			int frame = Time.frameCount + 1;
			if (held && !s_Held[0])
			{
				s_DownFrame[0] = frame;
			}
			if (!held && s_Held[0])
			{
				s_UpFrame[0] = frame;
			}
			s_Held[0] = held;
			mousePosition = new Vector3(position.x, position.y, 0f);
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 deltaPosition { get; set; }

		public TouchPhase phase { get; set; }

		public int tapCount { get; set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}
}
