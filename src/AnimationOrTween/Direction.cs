/*
 * Play direction whose explicit values make Reverse -1, Forward 1 and Toggle 0, the default.
 */
namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse              = -1,
        Toggle               =  0,
        Forward              =  1,
    }
}
