// Unity engine stand-in: UnityEngine.UI, imported by the scripts but barely used; one small layout component so the namespace exists.
namespace UnityEngine.UI
{
	public class LayoutElement : UnityEngine.EventSystems.UIBehaviour
	{
	}
}
