// Unity engine stand-in: the collider a RaycastHit found (the rest of RaycastHit is in Math/RaycastHit.cs).
namespace UnityEngine
{
	public partial struct RaycastHit
	{
		Collider m_Collider;

		public Collider collider
		{
			get { return m_Collider; }
			set { m_Collider = value; }
		}

		public Transform transform
		{
			get { return m_Collider != null ? m_Collider.transform : null; }
		}
	}
}
