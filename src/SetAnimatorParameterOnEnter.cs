/*
 * On entering its animator state, sets one parameter on that animator from a type, a name and a
 * text value set in the inspector. The text is read according to the type. Bools accept only
 * "true" or "false" in any letter case, floats and ints are parsed, and triggers ignore the value.
 * Text that does not parse leaves the parameter untouched.
 */
using System.Globalization;
using UnityEngine;

public class SetAnimatorParameterOnEnter : StateMachineBehaviour
{

    public enum ParameterType
    {
        pINT,
        pBOOL,
        pFLOAT,
        pTRIGGER
    }

    public ParameterType m_ParameterType;
    public string m_Parameter;
    public string m_Value;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (m_ParameterType)
        {
            case ParameterType.pBOOL:
                // Any other text, such as "1" or "yes", sets nothing.
                if (m_Value.ToLower() == "true")
                {
                    animator.SetBool(m_Parameter, true);
                }
                else if (m_Value.ToLower() == "false")
                {
                    animator.SetBool(m_Parameter, false);
                }
                break;
            case ParameterType.pTRIGGER:
                animator.SetTrigger(m_Parameter);
                break;
            case ParameterType.pFLOAT:
                float floatValue = 0;
                // TryParse uses the invariant culture, so the decimal separator is always a dot.
                // Unparsable text is skipped silently.
                if (float.TryParse(m_Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue))
                {
                    animator.SetFloat(m_Parameter, floatValue);
                }
                break;
            case ParameterType.pINT:
                int intValue = 0;
                // This int.TryParse overload uses the current culture, unlike the float branch.
                if (int.TryParse(m_Value, out intValue))
                {
                    animator.SetInteger(m_Parameter, intValue);
                }
                break;
        }
    }
}
