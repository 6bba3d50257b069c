/*
 * Game event carrying one action value, set at construction and read-only afterwards.
 */
using UnityEngine;

public class PieEvent : ZGameEvent
{

    public enum eActions
    {
        newPiece,
        destroyed,
        
    };

    public PieEvent(eActions a)
    {
        this.action = a;
    }
    public eActions action { get; private set; }
}
