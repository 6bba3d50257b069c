/*
 * At Start, if flagged and not a root, reattaches this transform to its grandparent, which keeps
 * its world position.
 */
using UnityEngine;

public class Reparent : MonoBehaviour 
{
	public bool m_MoveUpOneLevel;
	// Use this for initialization
	void Start () 
	{
		if(m_MoveUpOneLevel == true && transform.parent != null)
		{
			transform.parent = transform.parent.parent;
		}
	}
}
