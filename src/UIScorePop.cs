using UnityEngine;
using System.Collections.Generic;

// A score that pops up over the board where pieces broke, rises and goes after m_Lifetime.
public class UIScorePop : MonoBehaviour
{
	public UILabel m_Label;
	public float m_Lifetime = 1f;
	public float m_RiseSpeed = 0.5f;

	Pool m_Pool;
	float m_fAge;

	public int score { get; private set; }

	// The pops of one board: popped scores reuse idle ones, built under the parent.
	public class Pool
	{
		UIScorePop m_Prefab;
		Transform m_tParent;
		Vector3 m_vScale;
		List<UIScorePop> m_Idle = new List<UIScorePop>();
		List<UIScorePop> m_Active = new List<UIScorePop>();

		// vPieceSpacing scales the pops to the board's piece size.
		public Pool(UIScorePop prefab, Transform tParent, Vector3 vPieceSpacing)
		{
			m_Prefab = prefab;
			m_tParent = tParent;
			m_vScale = new Vector3(Mathf.Abs(vPieceSpacing.x), Mathf.Abs(vPieceSpacing.y), 1f);
		}

		public int activeCount { get { return m_Active.Count; } }

		public UIScorePop Set(Vector3 vWorldPos, int nScore)
		{
			if (m_Prefab == null)
			{
				return null;
			}
			UIScorePop pop;
			if (m_Idle.Count > 0)
			{
				pop = m_Idle[m_Idle.Count - 1];
				m_Idle.RemoveAt(m_Idle.Count - 1);
			}
			else
			{
				pop = Object.Instantiate(m_Prefab, m_tParent, false);
				pop.m_Pool = this;
			}
			m_Active.Add(pop);
			pop.transform.position = vWorldPos;
			pop.transform.localScale = m_vScale;
			pop.Show(nScore);
			return pop;
		}

		public void Return(UIScorePop pop)
		{
			if (m_Active.Remove(pop))
			{
				pop.gameObject.SetActive(false);
				m_Idle.Add(pop);
			}
		}

		// bIdleToo also destroys the idle pops, not only the ones showing.
		public void DestroyAll(bool bIdleToo)
		{
			foreach (UIScorePop pop in m_Active)
			{
				if (pop != null)
				{
					Object.Destroy(pop.gameObject);
				}
			}
			m_Active.Clear();
			if (bIdleToo)
			{
				foreach (UIScorePop pop in m_Idle)
				{
					if (pop != null)
					{
						Object.Destroy(pop.gameObject);
					}
				}
				m_Idle.Clear();
			}
		}
	}

	void Show(int nScore)
	{
		score = nScore;
		m_fAge = 0f;
		if (m_Label != null)
		{
			m_Label.text = nScore.ToString();
		}
		gameObject.SetActive(true);
	}

	void Update()
	{
		m_fAge += Time.deltaTime;
		transform.localPosition += Vector3.up * m_RiseSpeed * Time.deltaTime;
		if (m_fAge >= m_Lifetime)
		{
			if (m_Pool != null)
			{
				m_Pool.Return(this);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
