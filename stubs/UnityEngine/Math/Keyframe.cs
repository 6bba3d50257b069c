// Unity engine stand-in: Keyframe, written from Unity's public API.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		float m_Time;
		float m_Value;
		float m_InTangent;
		float m_OutTangent;
		float m_InWeight;
		float m_OutWeight;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
			m_InWeight = 1f / 3f;
			m_OutWeight = 1f / 3f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
			m_InWeight = 1f / 3f;
			m_OutWeight = 1f / 3f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
			m_InWeight = inWeight;
			m_OutWeight = outWeight;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
		public float inWeight { get { return m_InWeight; } set { m_InWeight = value; } }
		public float outWeight { get { return m_OutWeight; } set { m_OutWeight = value; } }
	}
}
