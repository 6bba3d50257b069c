/*
 * On entering this state machine, writes a random integer to the named animator parameter so
 * transitions can branch on it.
 */
using UnityEngine;

public class RandomizeOnEnterStateMachine : StateMachineBehaviour
{
    public string parameterName;
    public int optionCount;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // The integer Random.Range excludes the upper bound: optionCount 3 yields 0, 1 or 2.
        animator.SetInteger(parameterName, Random.Range(0, optionCount));   
    }
}
