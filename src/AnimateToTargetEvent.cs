using UnityEngine;

/// <summary>
/// Flies prop from 'from' to 'target' under 'panel' (UIGlobal runs it); AnimateToTargetCompleteEvent follows.
/// </summary>
public class AnimateToTargetEvent : ZGameEvent
{
	public enum eAnimType
	{
		PuzzleToHUDAB,
		CustomCollection_BadgeCollect
	}

	public readonly GameObject prop;
	public readonly Transform from;
	public readonly Transform target;
	public readonly Transform panel;
	public readonly eAnimType animType;
	public readonly bool destroyOnArrival;

	public AnimateToTargetEvent(GameObject oProp, Transform tFrom, Transform tTarget, Transform tPanel, eAnimType eType, bool bDestroyOnArrival = false) : base()
	{
		prop = oProp;
		from = tFrom;
		target = tTarget;
		panel = tPanel;
		animType = eType;
		destroyOnArrival = bDestroyOnArrival;
	}
}
