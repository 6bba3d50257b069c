// Unity engine stand-in: TextAsset, a text or binary file under Resources (.txt, .json, .bytes...).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		// The file's bytes and, once asked for or when made from text, its text.
		byte[] m_Bytes;
		string m_Text;

		public TextAsset()
		{
		}

		public TextAsset(string text)
		{
			m_Text = text ?? "";
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		// The text decoded as UTF-8 (or as the byte-order mark says), without the mark.
		public string text
		{
			get
			{
				if (m_Text == null)
				{
					m_Text = Decode(m_Bytes);
				}
				return m_Text;
			}
		}

		public byte[] bytes
		{
			get
			{
				if (m_Bytes == null)
				{
					m_Bytes = Encoding.UTF8.GetBytes(m_Text ?? "");
				}
				return m_Bytes;
			}
		}

		static string Decode(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return "";
			}
			if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
			{
				return Encoding.UTF8.GetString(data, 3, data.Length - 3);
			}
			if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
			{
				return Encoding.Unicode.GetString(data, 2, data.Length - 2);
			}
			if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
			{
				return Encoding.BigEndianUnicode.GetString(data, 2, data.Length - 2);
			}
			return Encoding.UTF8.GetString(data);
		}

		public override string ToString()
		{
			return text;
		}
	}
}
