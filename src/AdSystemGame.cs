using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.ZAP.Unity;

/// <summary>
/// The game's ads: a prestitial shown at a slot (app start, level end) and rewarded ads the player
/// watches for a reward. While an ad is on screen the game takes no input (IsPlaying). An ad that
/// fails to load or show ends at once: a rewarded ad's callback gets false.
/// </summary>
public class AdSystemGame : MonoBehaviour
{
	public static AdSystemGame instance { get; private set; }

	private static int ms_nPlaying;

	private Dictionary<string, PrestitialAd> m_Prestitials = new Dictionary<string, PrestitialAd>();
	private Dictionary<string, RewardedAd> m_Rewarded = new Dictionary<string, RewardedAd>();
	private Dictionary<string, Action<bool>> m_RewardedCallbacks = new Dictionary<string, Action<bool>>();

	/// <summary>
	/// True while an ad covers the game.
	/// </summary>
	public static bool IsPlaying()
	{
		return ms_nPlaying > 0;
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		foreach (PrestitialAd oAd in m_Prestitials.Values)
		{
			oAd.Dispose();
		}
		foreach (RewardedAd oAd in m_Rewarded.Values)
		{
			oAd.Dispose();
		}
		m_Prestitials.Clear();
		m_Rewarded.Clear();
		ms_nPlaying = 0;
		if (instance == this)
		{
			instance = null;
		}
	}

	public void ShowPrestitial(string sSlot)
	{
		PrestitialAd oAd;
		if (!m_Prestitials.TryGetValue(sSlot, out oAd))
		{
			oAd = new PrestitialAd(sSlot);
			oAd.AdDisplayed += (sender, args) => ms_nPlaying++;
			oAd.AdDismissed += (sender, args) => EndPlaying();
			oAd.AdFailedToLoad += (sender, args) => Debug.Log("AdSystemGame: no prestitial for " + sSlot);
			m_Prestitials[sSlot] = oAd;
			oAd.Precache();
		}
		oAd.Show();
	}

	public bool IsRewardedAdAvailable(string sSlot)
	{
		RewardedAd oAd;
		return m_Rewarded.TryGetValue(sSlot, out oAd) && oAd.Available;
	}

	/// <summary>
	/// Shows a rewarded ad; the callback is told whether the player earned the reward.
	/// </summary>
	public void ShowRewardedAd(string sSlot, Action<bool> onDone)
	{
		RewardedAd oAd = GetRewarded(sSlot);
		m_RewardedCallbacks[sSlot] = onDone;
		oAd.Show();
	}

	private RewardedAd GetRewarded(string sSlot)
	{
		RewardedAd oAd;
		if (!m_Rewarded.TryGetValue(sSlot, out oAd))
		{
			oAd = new RewardedAd(sSlot);
			oAd.AdDisplayed += (sender, args) => ms_nPlaying++;
			oAd.AdDismissedWithResult += (sender, bCredit) =>
			{
				EndPlaying();
				FinishRewarded(sSlot, bCredit);
			};
			oAd.AdFailedToDisplay += (sender, args) => FinishRewarded(sSlot, false);
			oAd.AdFailedToLoad += (sender, args) => Debug.Log("AdSystemGame: no rewarded ad for " + sSlot);
			m_Rewarded[sSlot] = oAd;
			oAd.Precache();
		}
		return oAd;
	}

	private static void EndPlaying()
	{
		if (ms_nPlaying > 0)
		{
			ms_nPlaying--;
		}
	}

	private void FinishRewarded(string sSlot, bool bCredit)
	{
		Action<bool> onDone;
		if (m_RewardedCallbacks.TryGetValue(sSlot, out onDone))
		{
			m_RewardedCallbacks.Remove(sSlot);
			if (onDone != null)
			{
				onDone(bCredit);
			}
		}
	}
}
