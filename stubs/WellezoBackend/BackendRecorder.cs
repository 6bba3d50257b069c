// Stands in for the company's track and log intake: it records each analytics event and log entry
// the game sends, in memory for the run and as one JSON line each in a file beside the back end's
// state.
using System.Collections.Generic;
using System.IO;
using Wellezo.Core.JsonUtil;

namespace WellezoBackend
{
	public class BackendRecord
	{
		public string m_Kind;
		public string m_Name;
		public string m_AppId;
		public string m_Zid;
		public Dictionary<string, object> m_Fields;
	}

	public class BackendRecorder
	{
		readonly object m_Lock = new object();
		readonly string m_Path;
		readonly List<BackendRecord> m_Records = new List<BackendRecord>();

		public BackendRecorder(string path)
		{
			m_Path = path;
		}

		// A copy of what was recorded in this run, oldest first.
		public List<BackendRecord> records
		{
			get
			{
				lock (m_Lock)
				{
					return new List<BackendRecord>(m_Records);
				}
			}
		}

		// kind is "track" or "log"; name is the track event or the log level.
		public void Record(string kind, string name, string appId, string zid, Dictionary<string, object> fields)
		{
			BackendRecord record = new BackendRecord { m_Kind = kind, m_Name = name, m_AppId = appId, m_Zid = zid, m_Fields = fields };
			string line = Json.Serialize(new Dictionary<string, object>
			{
				{ "kind", kind }, { "name", name }, { "appId", appId }, { "zid", zid }, { "fields", fields }
			});
			lock (m_Lock)
			{
				m_Records.Add(record);
				File.AppendAllText(m_Path, line + "\n");
			}
		}
	}
}
