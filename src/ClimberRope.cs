/*
 * Unity rope component that starts its animation at a random point and passes its length and exit
 * trigger to its animator.
 */
using UnityEngine;

public class ClimberRope : MonoBehaviour {

	public Animator m_RopeAnimator;
	
	public CRPair coords {get;set;}
	public int length { get; set; }
	
	void Start () {
		AnimatorStateInfo animState;
		if (m_RopeAnimator.IsInTransition(0)) {
			animState = m_RopeAnimator.GetNextAnimatorStateInfo(0);
		} else {
			animState = m_RopeAnimator.GetCurrentAnimatorStateInfo(0);
		}
		m_RopeAnimator.Play(animState.fullPathHash, 0, UnityEngine.Random.value);
	
	}
	
	public void TriggerRopeExit() {
		m_RopeAnimator.SetTrigger("exit");
	}
	
	public void SetLength(int length) {
		this.length = length;
		m_RopeAnimator.SetInteger("length",length);
		// A zero or negative length hides the rope by scaling it to zero.
		transform.localScale = length <= 0 ? Vector3.zero : Vector3.one;
	}
}
