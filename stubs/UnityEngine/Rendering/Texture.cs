// Unity engine stand-in: Texture, Texture2D and Sprite, blank images that only know their size.
namespace UnityEngine
{
	public class Texture : Object
	{
		[SerializeField] internal int m_Width;
		[SerializeField] internal int m_Height;

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		internal Texture2D()
		{
		}

		public void Apply()
		{
		}
	}

	public sealed class Sprite : Object
	{
		[SerializeField] internal Texture2D m_Texture;
		[SerializeField] internal Rect m_Rect;
		[SerializeField] internal float m_PixelsPerUnit = 100f;

		public Texture2D texture
		{
			get { return m_Texture; }
		}

		// The sprite's extent in its own space, centred on its pivot.
		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f)); }
		}
	}
}
