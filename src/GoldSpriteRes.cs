using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps a gold quantity to sprite and effect settings, loading the shared resource on first use.
/// </summary>
public class GoldSpriteRes : SimpleRes<GoldSpriteRes>
{
    [Serializable]
    public class GoldSpriteInfo
    {
        public int m_MinCount;
        public string m_SpriteName;
        public bool m_ShowFX;
    }

    public List<GoldSpriteInfo> m_Infos;

    public static GoldSpriteInfo GetGoldSpriteInfo(int quantity)
    {
        LoadInstance("GoldSpriteRes");

        GoldSpriteInfo info = instance.InstanceGetGoldSpriteInfo(quantity);

        return info;
    }

    /// <summary>
    /// Picks the entry with the largest m_MinCount strictly below quantity. With minima 0, 10 and
    /// 100, quantity 50 gives the 10 entry, quantity 10 gives the 0 entry, and quantity 0 gives
    /// null. Ties keep the first listed, and negative minima never match.
    /// </summary>
    public GoldSpriteInfo InstanceGetGoldSpriteInfo(int quantity)
    {
        int nCountTest = -1;
        GoldSpriteInfo info = null;

        foreach (GoldSpriteInfo gInfo in m_Infos)
        {
            if (gInfo.m_MinCount > nCountTest && gInfo.m_MinCount < quantity)
            {
                nCountTest = gInfo.m_MinCount;
                info = gInfo;
            }
        }

        return info;
    }
}
