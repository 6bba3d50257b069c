using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path of map waypoints: the children of this object, in order. Positions along it are node
/// numbers, with fractions in between (2.5 is halfway from the third waypoint to the fourth).
/// </summary>
public class MapPath : MonoBehaviour
{
	// The number of levels this path is laid out for.
	public int m_ForCount;
	public bool m_UseMapPathOffset = false;
	public Vector3 m_ChefScale = Vector3.one;
	public Vector3 m_ChefOffset = Vector3.zero;

	private List<Transform> m_OrderedTrans;

	public List<Transform> orderedTrans
	{
		get
		{
			if (m_OrderedTrans == null)
			{
				m_OrderedTrans = new List<Transform>();
				CalcOrderedPoints(m_OrderedTrans, false);
			}
			return m_OrderedTrans;
		}
	}

	/// <summary>
	/// Fills the list with the waypoints in order; inactive ones only when asked.
	/// </summary>
	public void CalcOrderedPoints(List<Transform> points, bool bIncludeInactive)
	{
		points.Clear();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (bIncludeInactive || t.gameObject.activeSelf)
			{
				points.Add(t);
			}
		}
	}

	/// <summary>
	/// The world position at a place along the path, plus an offset (the path's own chef offset
	/// too when it uses one, unless bIgnorePathOffset).
	/// </summary>
	public Vector3 CalcWorldPos(float fPos, Vector3 vOffset, bool bIgnorePathOffset)
	{
		List<Transform> points = orderedTrans;
		if (points.Count == 0)
		{
			return transform.position + vOffset;
		}
		int nLow;
		float t;
		CalcSegment(fPos, points.Count, out nLow, out t);
		Vector3 vPos = Vector3.Lerp(points[nLow].position, points[Mathf.Min(nLow + 1, points.Count - 1)].position, t);
		if (m_UseMapPathOffset && !bIgnorePathOffset)
		{
			vPos += m_ChefOffset;
		}
		return vPos + vOffset;
	}

	public Vector3 CalcWorldScale(float fPos)
	{
		List<Transform> points = orderedTrans;
		if (points.Count == 0)
		{
			return transform.lossyScale;
		}
		int nLow;
		float t;
		CalcSegment(fPos, points.Count, out nLow, out t);
		return Vector3.Lerp(points[nLow].lossyScale, points[Mathf.Min(nLow + 1, points.Count - 1)].lossyScale, t);
	}

	private static void CalcSegment(float fPos, int nCount, out int nLow, out float t)
	{
		fPos = Mathf.Clamp(fPos, 0f, nCount - 1);
		nLow = Mathf.FloorToInt(fPos);
		t = fPos - nLow;
	}
}
