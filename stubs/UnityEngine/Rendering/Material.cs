// Unity engine stand-in: Material and Shader, holding a material's named colours, numbers and textures; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		[SerializeField] internal Shader m_Shader;
		[SerializeField] internal int m_CustomRenderQueue = -1;
		internal Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		internal Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		internal Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material(Shader shader)
		{
			m_Shader = shader;
		}

		public Material(Material source)
		{
			if ((object)source == null)
			{
				return;
			}
			name = source.name;
			m_Shader = source.m_Shader;
			m_CustomRenderQueue = source.m_CustomRenderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}

		internal Material()
		{
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// -1 means the shader's queue; the stand-in's shaders all sit in the geometry queue.
		public int renderQueue
		{
			get { return m_CustomRenderQueue >= 0 ? m_CustomRenderQueue : 2000; }
			set { m_CustomRenderQueue = value; }
		}

		public void SetColor(string propertyName, Color value)
		{
			m_Colors[propertyName] = value;
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : (propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f));
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetInt(string propertyName, int value)
		{
			SetFloat(propertyName, value);
		}

		public int GetInt(string propertyName)
		{
			return (int)GetFloat(propertyName);
		}

		public void SetTexture(string propertyName, Texture value)
		{
			m_Textures[propertyName] = value;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		[SerializeField] internal int m_MaximumLOD = -1;

		// No shader code exists here: any name finds a blank shader of that name, the same one each time.
		public static Shader Find(string name)
		{
			Shader s;
			// An unknown name never gives null here. Unity's Shader.Find returns null when no
			// shader has that name.
			if (!s_Shaders.TryGetValue(name, out s) || !s)
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}

		public int maximumLOD
		{
			get { return m_MaximumLOD; }
			set { m_MaximumLOD = value; }
		}
	}
}
