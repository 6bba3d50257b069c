/// <summary>
/// Event that carries an IceBlock and whether it was hit or destroyed; only the constructor sets
/// both values.
/// </summary>
public class IceBlockEvent : ZGameEvent {

    public IceBlockEvent( IceBlock ib, eActions a ) {
        iceBlock = ib;
        action = a;
    }

    public enum eActions {
        hit,
        destroyed
    }

    public IceBlock iceBlock {
        get;
        private set;
    }

    public eActions action {
        get;
        private set;
    }

}
