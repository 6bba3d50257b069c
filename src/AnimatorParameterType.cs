/// <summary>
/// Kinds of animator parameter: bool, int, float and trigger, numbered zero to three in declaration
/// order.
/// </summary>
public enum AnimatorParameterType
{
    tBool,
    tInt,
    tFloat,
    tTrigger
}
