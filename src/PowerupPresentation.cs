// Raised while a selected powerup is presented on the board: when it starts (bStart) and when it
// has been used up or put back.
public class PowerupPresentation : ZGameEvent
{
	public PowerupPresentation(PowerupInventoryEvent.Inventory inventory, bool bStart)
	{
		this.inventory = inventory;
		start = bStart;
	}

	public PowerupInventoryEvent.Inventory inventory { get; private set; }
	public bool start { get; private set; }
}
