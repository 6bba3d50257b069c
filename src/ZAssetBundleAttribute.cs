using System;
using UnityEngine;

/// <summary>
/// Marks a string field as the name of an asset bundle object of the given type, as in
/// [ZAssetBundle(typeof(Texture2D))].
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ZAssetBundleAttribute : PropertyAttribute
{
	public readonly Type m_Type;

	public ZAssetBundleAttribute(Type oType)
	{
		m_Type = oType;
	}
}
