/*
 * Two-state enable choice, with DoNothing as the zero default value.
 */
namespace AnimationOrTween
{
    public enum EnableCondition
    {
        DoNothing,
        EnableThenPlay
    }
}
