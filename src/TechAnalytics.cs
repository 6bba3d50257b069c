/*
 * On Awake, sends device and browser info via ZDeviceInfo and ZBrowserInfo, once per component
 * instance.
 */
using UnityEngine;

public class TechAnalytics : MonoBehaviour 
{
	void Awake()
	{
		ZDeviceInfo.Send();
		ZBrowserInfo.Send();
	}
}
