/*
 * Turns JSON into typed collections: text goes through Json.Deserialize, and the DecodeObjectTo
 * methods take values already deserialized. Each decoder casts arrays to IList<object> and objects
 * to Dictionary<string, object>, then casts or converts each element, so a value of the wrong
 * shape throws InvalidCastException instead of being skipped. Nested decoders reuse the flat ones,
 * so DecodeObjectToDictionaryOfListOfDictionaryOfString calls
 * DecodeObjectToListOfDictionaryOfString, which calls DecodeObjectToDictionary per element. Each
 * call builds new collections.
 */
using Wellezo.Core.JsonUtil;
using System.Collections.Generic;

namespace Wellezo.Dravalin
{
    internal class MarshalUtils
    {
        public static IList<string> DecodeArrayOfStrings(string encodedArray)
        {
            // Anything other than an IList<object> throws InvalidCastException here; a null result
            // passes the cast and then fails at array.Count.
            IList<object> array = (IList<object>)Json.Deserialize(encodedArray);
            List<string> result = new List<string>(array.Count);

            foreach (object o in array)
            {
                // A JSON null becomes a null entry, while any non-string element throws instead of
                // being turned into text.
                result.Add((string)o);
            }

            return result;
        }

        public static Dictionary<string, string> DecodeMapOfStrings(string jsonMap)
        {
            Dictionary<string, object> map = (Dictionary<string, object>)Json.Deserialize(jsonMap);
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> kvp in map)
            {
                // Values must be strings or null; unlike DecodeObjectToStringIntDictionary,
                // nothing is converted, so numbers or nested values throw.
                result[kvp.Key] = (string)kvp.Value;
            }

            return result;
        }

        // Helper functions to bridge from Json class

        public static string EncodeToJson(object obj)
        {
            string result = Json.Serialize(obj);
            return result;
        }

        public static object DecodeJson(string json)
        {
            object result = Json.Deserialize(json);
            return result;
        }

        /// <summary>
        /// Elements that are boxed IntPtr are kept as they are. Any other element goes through
        /// Convert.ToInt64, so the decoded numbers (long or double) become pointers.
        /// </summary>
        public static List<System.IntPtr> DecodeObjectToListOfPointer(object jsonObject)
        {
            IList<object> objectList = (IList<object>)jsonObject;
            List<System.IntPtr> pointerList = new List<System.IntPtr>(objectList.Count);

            foreach (object o in objectList)
            {
                // Convert.ToInt64 rounds doubles to even, so 2.5 gives 2 and 3.5 gives 4; a null
                // element gives IntPtr.Zero, an integer string is parsed, and in a 32-bit process
                // a value beyond the int range makes the IntPtr constructor throw
                // OverflowException.
                pointerList.Add(o is System.IntPtr ? (System.IntPtr)o : new System.IntPtr(System.Convert.ToInt64(o)));
            }

            return pointerList;
        }

        public static List<string> DecodeObjectToListOfString(object jsonObject)
        {
            IList<object> objectList = (IList<object>)jsonObject;
            List<string> stringList = new List<string>(objectList.Count);

            foreach (object o in objectList)
            {
                stringList.Add((string)o);
            }

            return stringList;
        }

        public static Dictionary<string, string> DecodeObjectToDictionary(object jsonObject)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            Dictionary<string, object> intermediateDictionary = (Dictionary<string, object>)jsonObject;

            foreach (KeyValuePair<string, object> kvp in intermediateDictionary)
            {
                dictionary[kvp.Key] = (string)kvp.Value;
            }

            return dictionary;
        }

        public static Dictionary<string, int> DecodeObjectToStringIntDictionary(object jsonObject)
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            Dictionary<string, object> intermediateDictionary = (Dictionary<string, object>)jsonObject;

            foreach (KeyValuePair<string, object> kvp in intermediateDictionary)
            {
                // Convert.ToInt32 also rounds to even and accepts integer strings; 3.7 gives 4,
                // and a value outside the int range throws OverflowException.
                dictionary[kvp.Key] = (int)System.Convert.ToInt32(kvp.Value);
            }

            return dictionary;
        }

        public static Dictionary<string, List<string>> DecodeObjectToDictionaryOfListOfString(object jsonObject)
        {
            Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
            Dictionary<string, object> intermediateDictionary = (Dictionary<string, object>)jsonObject;

            foreach (KeyValuePair<string, object> kvp in intermediateDictionary)
            {
                // Every value must itself be a list; the nested call casts each of its elements to
                // string.
                List<string> list = DecodeObjectToListOfString(kvp.Value);
                dictionary[kvp.Key] = list;
            }

            return dictionary;
        }

        public static List<Dictionary<string,string>> DecodeObjectToListOfDictionaryOfString(object jsonObject)
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            IList<object> intermediateList = (IList<object>)jsonObject;

            foreach (object o in intermediateList)
            {
                // Each element must be a Dictionary<string, object>; any other element throws when
                // DecodeObjectToDictionary casts it.
                Dictionary<string, string> dictionary = DecodeObjectToDictionary(o);
                list.Add(dictionary);
            }

            return list;
        }

        public static Dictionary<string, List<Dictionary<string, string>>> DecodeObjectToDictionaryOfListOfDictionaryOfString(object jsonObject)
        {
            Dictionary<string, List<Dictionary<string, string>>> dictionary = new Dictionary<string, List<Dictionary<string, string>>>();
            Dictionary<string, object> intermediateDictionary = (Dictionary<string, object>)jsonObject;

            foreach (KeyValuePair<string, object> kvp in intermediateDictionary)
            {
                // For {"a":[{"k":"v"}]} the result maps a to a one-item list holding a dictionary
                // with k mapped to v.
                List<Dictionary<string, string>> list = DecodeObjectToListOfDictionaryOfString(kvp.Value);
                dictionary[kvp.Key] = list;
            }

            return dictionary;
        }
    }
}
