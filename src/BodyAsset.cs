using System;

/// <summary>
/// A pooled body that the body pool adds once the player reaches m_UnlockLevel; m_AssetName names
/// the prefab under Resources/CharBodies.
/// </summary>
[Serializable]
public class BodyAsset
{
	public int m_UnlockLevel;
	public string m_AssetName;
}
