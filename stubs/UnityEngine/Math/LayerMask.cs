// Unity engine stand-in: LayerMask, written from Unity's public API.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		/// <summary>
		/// Unity reads layer names from project settings; this stub only uses this static built-in
		/// table, which SetLayerName alone changes.
		/// </summary>
		static readonly string[] s_LayerNames = CreateBuiltinNames();

		int m_Mask;

		static string[] CreateBuiltinNames()
		{
			string[] names = new string[32];
			for (int i = 0; i < names.Length; i++)
				names[i] = "";
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			return names;
		}

		internal static void SetLayerName(int layer, string name)
		{
			if (layer >= 0 && layer < s_LayerNames.Length)
				s_LayerNames[layer] = name ?? "";
		}

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask = new LayerMask();
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			for (int i = 0; i < s_LayerNames.Length; i++)
				if (s_LayerNames[i] == layerName)
					return i;
			return -1;
		}

	}
}
