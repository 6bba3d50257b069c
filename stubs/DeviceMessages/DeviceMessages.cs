// Stands in for the device's mail and messages apps that a share hands a message to (the native
// compose sheets): it keeps each message it is handed, its kind ("mail" or "text"), recipients,
// subject, body and the size of its picture, in memory and in a file under
// Application.persistentDataPath, and logs it. Nothing is sent anywhere.
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

namespace DeviceBackend
{
	public class DeviceMessages
	{
		static DeviceMessages ms_Instance;

		readonly string m_Path;
		ArrayList m_Sent = new ArrayList();

		// The device of this data folder (a new folder, as a test makes, is a new device).
		public static DeviceMessages instance
		{
			get
			{
				string sPath = Path.Combine(Application.persistentDataPath, "Device", "messages.json");
				if (ms_Instance == null || ms_Instance.m_Path != sPath)
				{
					ms_Instance = new DeviceMessages(sPath);
				}
				return ms_Instance;
			}
		}

		DeviceMessages(string sPath)
		{
			m_Path = sPath;
			if (File.Exists(m_Path))
			{
				m_Sent = (ArrayList)ZMiniJSON.Decode(File.ReadAllText(m_Path, Encoding.UTF8), ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt);
			}
		}

		// Keeps one message; gives its id.
		public string Send(string sKind, string[] aTo, string sSubject, string sBody, Texture2D oPicture)
		{
			Hashtable oMessage = new Hashtable();
			oMessage["id"] = sKind + "_" + (m_Sent.Count + 1);
			oMessage["kind"] = sKind;
			oMessage["to"] = new ArrayList(aTo ?? new string[0]);
			oMessage["subject"] = sSubject;
			oMessage["body"] = sBody;
			if (oPicture != null)
			{
				oMessage["width"] = oPicture.width;
				oMessage["height"] = oPicture.height;
			}
			m_Sent.Add(oMessage);
			Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
			File.WriteAllText(m_Path, ZMiniJSON.Encode(m_Sent), Encoding.UTF8);
			Debug.Log("Device: " + sKind + " \"" + sBody + "\" kept in " + m_Path);
			return (string)oMessage["id"];
		}
	}
}
