/*
 * Plain value struct that pairs an animator controller id, a layer and two hashes with the current
 * MecanimEvent.
 */
using UnityEngine;

public struct EventContext
{
	public int controllerId;
	public int layer;
	public int stateHash;
	public int tagHash;
	public MecanimEvent current;
}
