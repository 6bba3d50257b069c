// Unity engine stand-in: AnimationCurve, written from Unity's public API (Hermite evaluation, clamped outside the keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve : IEquatable<AnimationCurve>
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			if (keys != null)
				SetKeys(keys);
		}

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set { SetKeys(value); }
		}

		public int length { get { return m_Keys.Count; } }

		public Keyframe this[int index] { get { return m_Keys[index]; } }

		void SetKeys(Keyframe[] keys)
		{
			m_Keys.Clear();
			if (keys != null)
				m_Keys.AddRange(keys);
			SortKeys();
		}

		void SortKeys()
		{
			for (int i = 1; i < m_Keys.Count; i++)
			{
				Keyframe k = m_Keys[i];
				int j = i - 1;
				while (j >= 0 && m_Keys[j].time > k.time)
				{
					m_Keys[j + 1] = m_Keys[j];
					j--;
				}
				m_Keys[j + 1] = k;
			}
		}

		int FindKey(float time)
		{
			for (int i = 0; i < m_Keys.Count; i++)
				if (m_Keys[i].time == time)
					return i;
			return -1;
		}

		int InsertSorted(Keyframe key)
		{
			if (FindKey(key.time) >= 0)
				return -1;
			int index = 0;
			while (index < m_Keys.Count && m_Keys[index].time < key.time)
				index++;
			m_Keys.Insert(index, key);
			return index;
		}

		public int AddKey(float time, float value)
		{
			int index = InsertSorted(new Keyframe(time, value));
			if (index >= 0)
				SmoothTangents(index, 0f);
			return index;
		}

		public int AddKey(Keyframe key)
		{
			return InsertSorted(key);
		}

		/// <summary>
		/// The weight argument is ignored in this stub: both tangents get the same averaged slope
		/// whatever weight is passed, though Unity's SmoothTangents applies the weight to the
		/// tangents it smooths.
		/// </summary>
		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= m_Keys.Count)
				return;
			Keyframe key = m_Keys[index];
			float slope = 0f;
			if (m_Keys.Count > 1)
			{
				if (index == 0)
				{
					Keyframe next = m_Keys[1];
					slope = (next.value - key.value) / (next.time - key.time);
				}
				else if (index == m_Keys.Count - 1)
				{
					Keyframe prev = m_Keys[index - 1];
					slope = (key.value - prev.value) / (key.time - prev.time);
				}
				else
				{
					Keyframe prev = m_Keys[index - 1];
					Keyframe next = m_Keys[index + 1];
					float dtPrev = key.time - prev.time;
					float dtNext = next.time - key.time;
					float slopePrev = (key.value - prev.value) / dtPrev;
					float slopeNext = (next.value - key.value) / dtNext;
					slope = (slopePrev * dtNext + slopeNext * dtPrev) / (dtPrev + dtNext);
				}
			}
			key.inTangent = slope;
			key.outTangent = slope;
			m_Keys[index] = key;
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0)
				return 0f;
			Keyframe first = m_Keys[0];
			if (count == 1 || time <= first.time)
				return first.value;
			Keyframe last = m_Keys[count - 1];
			if (time >= last.time)
				return last.value;
			int lo = 0;
			int hi = count - 1;
			while (hi - lo > 1)
			{
				int mid = (lo + hi) / 2;
				if (m_Keys[mid].time <= time)
					lo = mid;
				else
					hi = mid;
			}
			Keyframe k0 = m_Keys[lo];
			Keyframe k1 = m_Keys[hi];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public override bool Equals(object o)
		{
			return Equals(o as AnimationCurve);
		}

		public bool Equals(AnimationCurve other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(this, other))
				return true;
			if (m_Keys.Count != other.m_Keys.Count)
				return false;
			for (int i = 0; i < m_Keys.Count; i++)
			{
				Keyframe a = m_Keys[i];
				Keyframe b = other.m_Keys[i];
				if (a.time != b.time || a.value != b.value || a.inTangent != b.inTangent || a.outTangent != b.outTangent)
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			int hash = 17;
			for (int i = 0; i < m_Keys.Count; i++)
				hash = hash * 31 + m_Keys[i].time.GetHashCode() ^ m_Keys[i].value.GetHashCode();
			return hash;
		}
	}
}
