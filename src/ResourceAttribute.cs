/*
 * A Unity PropertyAttribute that holds a System.Type, set by its constructor.
 */
using UnityEngine;

public class ResourceAttribute : PropertyAttribute
{
	public System.Type m_oType = null;

	public ResourceAttribute(System.Type oType)
	{
		m_oType = oType;
	}
}
