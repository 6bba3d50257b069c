// Stands in for the Facebook SDK's ResultContainer (Facebook.Unity): one raw answer of the native
// SDK, its JSON text and the dictionary read from it.
using System.Collections;
using System.Collections.Generic;

namespace Facebook.Unity
{
	internal class ResultContainer
	{
		public ResultContainer(IDictionary<string, object> dictionary)
		{
			ResultDictionary = dictionary;
			RawResult = ZMiniJSON.Encode(dictionary);
		}

		public ResultContainer(string result)
		{
			RawResult = result;
			if (!string.IsNullOrEmpty(result))
			{
				Hashtable table = ZMiniJSON.Decode(result, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
				if (table != null)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (DictionaryEntry entry in table)
					{
						dictionary[(string)entry.Key] = entry.Value;
					}
					ResultDictionary = dictionary;
				}
			}
		}

		public string RawResult { get; private set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }
	}
}
