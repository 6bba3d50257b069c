// Unity engine stand-in: Canvas, holding the sorting that scripts copy onto their renderers; it lays out and draws nothing.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		[SerializeField] internal string m_SortingLayerName = "Default";
		[SerializeField] internal int m_SortingOrder;

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}
	}
}
