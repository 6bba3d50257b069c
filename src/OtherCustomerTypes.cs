/*
 * Looks up per-customer-type settings from a shared resource instance, loading that instance on
 * first use and each matched entry's prefab from Resources on demand.
 */
using System.Collections.Generic;
using UnityEngine;

public class OtherCustomerTypes : SimpleRes<OtherCustomerTypes>
{
	[System.Serializable]
	public class Info
	{
		public CustomerTypes m_Type;

		/// <summary>
		/// Auto-property, so Unity does not serialize it; it starts null and is set the first time
		/// its entry is looked up.
		/// </summary>
		public GameObject m_Prefab { get; set; }

		public string m_Resource;

		public ActorManager.CustomerTimingInfoOverride m_TimingOverrides;
	}

	private const string m_ResourcePath = "OtherCustomerTypes/";

	public List<Info> m_CustomerInfo;

	private static string GetPath()
	{
		return "OtherCustomerTypes/OtherCustomerTypes";
	}

	public static Info GetInfo(CustomerTypes type)
	{
		if (instance == null)
		{
			LoadInstance(GetPath(), true);
		}
		return instance.InstanceGetInfo(type);
	}

	public Info InstanceGetInfo(CustomerTypes type)
	{
		foreach (Info item in m_CustomerInfo)
		{
			// The first matching entry wins, so any later entry with the same type is never
			// returned.
			if (item.m_Type == type)
			{
				if (item.m_Prefab == null)
				{
					item.m_Prefab = (GameObject)Resources.Load(m_ResourcePath + item.m_Resource);
				}
				return item;
			}
		}
		// No entry for this type gives null, which GetInfo passes straight back.
		return null;
	}
}
