using System;

/// <summary>
/// Names one object inside an asset bundle: ZAssetBundleSystem.Get(m_AssetBundle + "/" +
/// m_AssetBundleObject) gives it.
/// </summary>
[Serializable]
public class ZAssetBundleObjectDefinition
{
	public string m_AssetBundle;
	public string m_AssetBundleObject;
}
