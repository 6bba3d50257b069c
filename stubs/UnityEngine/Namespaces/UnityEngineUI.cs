// Unity engine stand-in: UnityEngine.UI, imported by the scripts but barely used; one small layout component so the namespace exists.
namespace UnityEngine.UI
{
	public class LayoutElement : UnityEngine.EventSystems.UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1f;
		public float minHeight = -1f;
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
	}
}
