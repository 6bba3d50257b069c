/*
 * Scales the material colour of every renderer under this object toward m_DimAmount while dimmed
 * and back to full when lit, fading over m_FadeTime or switching at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dims the renderers below this object by darkening their material colour to m_DimAmount.
/// </summary>
public class FTUEFocusableRenderer : FTUEFocusable
{
	public float m_DimAmount = 0.4f;
	public float m_FadeTime = 0.25f;

	float m_fCurrent = 1f;

	Dictionary<Material, Color> m_OriginalColors = new Dictionary<Material, Color>();

	protected override void Refresh(bool bAnimate)
	{
		// Stops a running fade so two fades don't write the same materials.
		StopAllCoroutines();
		float fTarget = isDimmed ? m_DimAmount : 1f;
		// Coroutines can't run on an inactive object, so an inactive one jumps straight to the
		// target.
		if (bAnimate && m_FadeTime > 0f && isActiveAndEnabled)
		{
			StartCoroutine(crFade(fTarget));
		}
		else
		{
			Apply(fTarget);
		}
	}

	IEnumerator crFade(float fTarget)
	{
		// Starts from the last amount applied, so a fade reversed halfway goes from 0.7 back to 1
		// rather than jumping.
		float fStart = m_fCurrent;
		for (float t = 0f; t < m_FadeTime; t += Time.deltaTime)
		{
			Apply(Mathf.Lerp(fStart, fTarget, t / m_FadeTime));
			yield return null;
		}
		Apply(fTarget);
	}

	void Apply(float fAmount)
	{
		m_fCurrent = fAmount;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			Material m = r.material;
			if (m == null)
			{
				continue;
			}
			Color original;
			// The colour first seen is kept as the base, so every amount scales the original.
			if (!m_OriginalColors.TryGetValue(m, out original))
			{
				original = m.color;
				m_OriginalColors[m] = original;
			}
			m.color = new Color(original.r * fAmount, original.g * fAmount, original.b * fAmount, original.a);
		}
	}
}
