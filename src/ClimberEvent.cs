/// <summary>
/// Game event carrying a climber action that is set once at construction.
/// </summary>
public class ClimberEvent : ZGameEvent {

	public enum eActions {
		climb,
		destroyed,
		jump,
	};

	public ClimberEvent(eActions a){
		action = a;
	}

	public eActions action {get; private set;}
}
