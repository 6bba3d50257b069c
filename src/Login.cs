using System.Collections;
using UnityEngine;

/// <summary>
/// The login state's screen: signs the player in, shows the reward for logging in if there is
/// one, then goes on to the state its StageSet names. While the reward shows,
/// m_DisplayingLoginReward holds others' popups back.
/// </summary>
[RequireComponent(typeof(StageSet))]
public class Login : MonoBehaviour
{
	public static bool m_DisplayingLoginReward = false;

	public string m_LoginRewardPopup;

	IEnumerator Start()
	{
		if (!zCurrentUser.instance.isLoggedIn())
		{
			using (UIShare.LoginHelper oLoginHelper = new UIShare.LoginHelper())
			{
				yield return StartCoroutine(oLoginHelper.Login());
			}
		}

		if (zCurrentUser.instance.isLoggedIn() && !string.IsNullOrEmpty(m_LoginRewardPopup))
		{
			GameObject pfReward = Prefabber.LoadGameObject(m_LoginRewardPopup);
			if (pfReward != null)
			{
				m_DisplayingLoginReward = true;
				GameObject oReward = UIGlobal.instance.showModalDialog(pfReward);
				while (oReward != null)
				{
					yield return null;
				}
				m_DisplayingLoginReward = false;
			}
		}

		GetComponent<StageSet>().Next();
	}

	void OnDestroy()
	{
		m_DisplayingLoginReward = false;
	}
}
