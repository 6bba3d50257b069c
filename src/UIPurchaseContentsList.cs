using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists what a purchase or reward holds: one row per gift, built from the gift type's list display prefab
/// (GiftDisplayRes) under m_Grid and stepped down by m_RowOffset.
/// </summary>
public class UIPurchaseContentsList : MonoBehaviour
{
	public Transform m_Grid;
	public Vector3 m_RowOffset = new Vector3(0f, -60f, 0f);

	private readonly List<GameObject> m_Rows = new List<GameObject>();

	public void Setup(List<CustomGift> gifts)
	{
		Reset();
		if (gifts == null)
		{
			return;
		}
		Transform parent = m_Grid != null ? m_Grid : transform;
		foreach (CustomGift gift in gifts)
		{
			if (gift == null)
			{
				continue;
			}
			GameObject row = UIRewardConnector.BuildDisplay(parent, gift.gift, gift.quantity, true);
			if (row != null)
			{
				row.transform.localPosition = m_RowOffset * m_Rows.Count;
				m_Rows.Add(row);
			}
		}
	}

	public void Reset()
	{
		foreach (GameObject row in m_Rows)
		{
			if (row != null)
			{
				Destroy(row);
			}
		}
		m_Rows.Clear();
	}
}
