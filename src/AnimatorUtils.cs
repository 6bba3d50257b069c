/*
 * Wraps the Animator on the same GameObject with string-parameter methods that set, reset, step or
 * trigger Animator parameters. It turns non-empty names into AnimatorEvent instances raised
 * through ZEventSystem. Awake caches the Animator, so these methods need Awake to have run first.
 * Extension methods add integer increment and decrement by reading the parameter and then writing
 * it back.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorUtils : MonoBehaviour
{
    protected Animator m_Animator;

    //NORMAL ANIMATOR STUFF

    protected virtual void Awake()
    {
        m_Animator = GetComponent<Animator>();
    }

    public Animator GetAnimator()
    {
        return m_Animator;
    }

    private void OnResetInt(string s)
    {
        m_Animator.SetInteger(s, 0);
    }

    private void OnResetBool(string s)
    {
        m_Animator.SetBool(s, false);
    }

    private void OnSetBool(string s)
    {
        m_Animator.SetBool(s, true);
    }

    private void OnSetTrigger(string s)
    {
        m_Animator.SetTrigger(s);
    }

    private void OnDecrementInt(string s)
    {
        m_Animator.DecrementInteger(s);
    }

    private void OnIncrementInt(string s)
    {
        m_Animator.IncrementInteger(s);
    }

    //POST ANIMATION EVENTING

    protected virtual void OnAnimatorEvent(string s)
    {
        // Empty or null names raise nothing.
        if (!string.IsNullOrEmpty(s))
        {
            ZEventSystem.Raise(new AnimatorEvent(s, gameObject));
        }

    }

    private void RaiseAnimatorEvent(string s)
    {
        if (!string.IsNullOrEmpty(s))
        {
            ZEventSystem.Raise(new AnimatorEvent(s, gameObject));
        }
    }
}
public static class AnimatorExtensions
{
    /// <summary>
    /// Reads the current value and writes it back plus one, so 2 becomes 3.
    /// </summary>
    public static void IncrementInteger(this Animator animator, string parameterName)
    {
        int value = animator.GetInteger(parameterName);
        animator.SetInteger(parameterName, value + 1);
    }

    public static void DecrementInteger(this Animator animator, string parameterName)
    {
        int value = animator.GetInteger(parameterName);
        animator.SetInteger(parameterName, value - 1);
    }
}
