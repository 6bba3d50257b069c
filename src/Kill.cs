using UnityEngine;

public class Kill : MonoBehaviour 
{
	/// <summary>
	/// Child of monobehavior, implement this function for class-specific implementation of killing a class
	/// </summary>
	protected virtual void onKill()
	{
	}
	
	/// <summary>
	/// onKill runs before destruction so overrides can still reach this object and its children.
	/// </summary>
	public void KillSelf()
	{
		onKill();
		ZDestroy.Destroy(this.gameObject);
	}
}
