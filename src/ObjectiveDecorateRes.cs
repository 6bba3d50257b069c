using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectiveDecorateRes : ObjectiveBaseRes
{
	// for decoration when cake not destroyed yet
	[Serializable]
	public class CakeInfo
	{
		public int m_Width;
		public int m_Height;
		/// <summary>
		/// One prefab per cake level, paired with a footprint of m_Width by m_Height.
		/// </summary>
		public List<GameObject> m_CakeLevels;
	}
	public List<CakeInfo> m_Cakes;
}
