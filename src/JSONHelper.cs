/*
 * Reads typed values out of JSON data already decoded into Hashtables and ArrayLists, and decodes
 * JSON strings into typed objects or lists. The TryGet family probes a key and reports success
 * through a bool and a ref argument, with TryGetValue dispatching on the requested type; on a miss
 * they leave the ref argument untouched. Decode, DecodeList, ExtractField and ExtractList instead
 * throw: each raw value passes through ConvertJsonTypeToType to reach the JSON-side type JT, then
 * through a caller's func to reach T. Their exceptions are rewrapped at each level, so the message
 * names the failing key or list index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class JSONHelper 
{
	/// <summary>
	/// Only string, DateTime, TimeSpan, Int32, bool, float, ArrayList, Hashtable and enum types are
	/// handled; any other T, such as long or double, returns false without reading the table.
	/// </summary>
	public static bool TryGetValue<T>(Hashtable hashTable, string sKey, ref T t)
	{
		// special handling for built in types
		// unfortunately compilation time type resolution isn't supported in unity's compiler so we have to do a long if elseif chain
		if (typeof(T) == typeof(string))
		{
			string s = string.Empty;
			if (TryGetString(hashTable, sKey, ref s))
			{
				// Boxing through object is what lets a concrete value be cast to the generic T;
				// the type check above guarantees the unbox succeeds.
				t = (T)((object)s);
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (typeof(T) == typeof(DateTime))
		{
			DateTime d = DateTime.MinValue;
			if (TryGetDateTime(hashTable, sKey, ref d))
			{
				t = (T)((object)d);
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (typeof(T) == typeof(TimeSpan))
		{
			TimeSpan ts = TimeSpan.Zero;
			if (TryGetTimeSpan(hashTable, sKey, ref ts))
			{
				t = (T)((object)ts);
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (typeof(T) == typeof(Int32))
		{
			Int32 n = 0;
			if (TryGetInt(hashTable, sKey, ref n))
			{
				t = (T)((object)n);
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (typeof(T) == typeof(bool))
		{
			bool b = false;
			if (TryGetBool(hashTable, sKey, ref b))
			{
				t = (T)((object)b);
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (typeof(T) == typeof(float))
		{
			float f = 0.0f;
			if(TryGetFloat(hashTable, sKey, ref f))
			{
				t = (T)((object)f);
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (typeof(T) == typeof(ArrayList))
		{
			ArrayList a = null;
			if (TryGetArray(hashTable, sKey, ref a))
			{
				t = (T)((object)a);
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (typeof(T) == typeof(Hashtable))
		{
			Hashtable h = null;
			if (TryGetHashtable(hashTable, sKey, ref h))
			{
				t = (T)((object)h);
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (typeof(T).IsEnum)
		{
			if (GetEnum<T>(hashTable, sKey, ref t))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	public static bool TryGetString(Hashtable hashTable, string sKey, ref string sValue)
	{
		object oString = hashTable[sKey];
		if (oString != null && oString is string)
		{
			sValue = oString as string;
			return true;
		}
		return false;
	}

	public static bool TryGetDateTime(Hashtable hashTable, string sKey, ref DateTime dateTime)
	{
		// Dates are expected as a nested table whose "iso" entry holds the text, so a bare string
		// under the key gives false.
		Hashtable dateHashTable = hashTable[sKey] as Hashtable;
		if(dateHashTable == null)
		{
			return false;
		}

		string sValue = dateHashTable["iso"] as string;
		if(sValue == null) 
		{
			return false;
		}

		if(String.IsNullOrEmpty(sValue))
		{
			return false;
		}

		// Unlike the guards above, text that DateTime.Parse cannot read throws FormatException
		// instead of returning false.
		dateTime = DateTime.Parse(sValue);
		dateTime = dateTime.ToUniversalTime(); // Note:  the date is returned as relative to local the timezone.. so convert to utc
		return true;
	}

	public static bool TryGetTimeSpan(Hashtable hashTable, string sKey, ref TimeSpan timeSpan)
	{
		string sValue = hashTable[sKey] as string;
		if (String.IsNullOrEmpty(sValue))
		{
			return false;
		}

		// TimeSpan.Parse throws on malformed text, so only absent or empty values yield false.
		timeSpan = TimeSpan.Parse(sValue);
		return true;
	}

	public static bool TryGetInt(Hashtable hashTable, string sKey, ref Int32 nValue)
	{
		object oInt = hashTable[sKey];
		// Any non-null value counts as found; the conversion to int is left to zUser.getInt.
		if (oInt != null)
		{
			nValue = zUser.getInt(oInt);
			return true;
		}
		return false;
	}

	public static bool TryGetBool(Hashtable hashTable, string sKey, ref bool bValue)
	{
		object oBool = hashTable[sKey];
		if (oBool != null)
		{
			// Convert.ToBoolean accepts bools, numbers (0.0 gives false, any other value true) and
			// the strings "true"/"false"; other strings throw FormatException.
			bValue = Convert.ToBoolean(oBool);
			return true;
		}
		return false;
	}

	public static bool TryGetFloat(Hashtable hashTable, string sKey, ref float fValue)
	{
		object oFloat = hashTable[sKey];
		if (oFloat != null)
		{
			float fParsed;

			// Goes through text so both double and string values work; formatting and parsing use the
			// invariant culture.
			if(float.TryParse(Convert.ToString(oFloat, CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fParsed))
			{
				// For example, a double 1.5 becomes "1.5" and parses to 1.5f, and the string
				// "1,000.5" parses to 1000.5f because thousands separators are allowed.
				fValue = fParsed;
				return true;
			}
			else
			{
				return false;
			}
		}
		return false;
	}
	
	public static bool TryGetArray(Hashtable hashTable, string sKey, ref ArrayList arrayList)
	{
		object oArray = hashTable[sKey];
		if (oArray != null && oArray is ArrayList)
		{
			arrayList = oArray as ArrayList;
			return true;
		}
		return false;
	}

	public static bool TryGetHashtable(Hashtable hashTable, string sKey, ref Hashtable table)
	{
		object oTable = hashTable[sKey];
		if (oTable != null && oTable is Hashtable)
		{
			table = oTable as Hashtable;
			return true;
		}
		return false;
	}

	public static List<T> DecodeList<T,JT>(string sJsonString, Func<JT,T> func)
	{
		// Numbers are requested in double mode, so integer targets rely on Convert.ChangeType
		// later; DecodeList<int>("[2.5, 3.5]") rounds to even and yields [2, 4].
		object jsonObj = ZMiniJSON.Decode(sJsonString, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);
		if (jsonObj == null)
		{
			throw new Exception("Unable to decode json");
		}	
		
		return ConvertToList<T, JT>(jsonObj,func);
	}

	public static List<T> DecodeList<T>(string sJsonString)
	{
		// The identity func makes JT equal T, so each element only needs to be convertible to T.
		return DecodeList<T,T>(sJsonString, x => x);
	}

	public static T Decode<T, JT>(string sJsonString, Func<JT, T> func)
	{
		object jsonObj = ZMiniJSON.Decode(sJsonString, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);
		if (jsonObj == null)
		{
			throw new Exception("Unable to decode json");
		}

		return DeserializeJsonType<T, JT>(jsonObj, func);
	}

	public static T Decode<T>(string sJsonString)
	{
		return Decode<T, T>(sJsonString, x => x);
	}

	public static List<T> ConvertToList<T,JT>(object jsonObj, Func<JT,T> func)
	{
		if (jsonObj == null)
		{
			throw new Exception("ParseList called with null object");
		}

		IList listInJson = jsonObj as IList;
		if (listInJson == null)
		{
			throw new Exception("ParseList must be called with an IList");
		}

		List<T> retList = new List<T>();
		// An empty JSON array yields an empty list; the first failing element stops the whole
		// conversion.
		for (int i = 0; i < listInJson.Count; i++)
		{
			object element = listInJson[i];
			JT jsonElement = default(JT);
			try
			{
				jsonElement = ConvertJsonTypeToType<JT>(element);
			}
			catch (Exception)
			{
				// The two try blocks keep a wrong JSON type apart from a failure inside func, and
				// both messages carry the element index.
				throw new Exception(string.Format("Wrong json type for element {0}. Expected '{1}', got '{2}'", i, typeof(JT), element != null ? element.GetType().ToString() : "null"));
			}
			
			try
			{
				retList.Add(func(jsonElement));
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Error parsing element {0}: {1}", i, ex.Message));
			}
		}

		return retList;
	}

	public static List<T> ConvertToList<T>(object obj)
	{
		return ConvertToList<T,T>(obj,x=>x);
	}

	public static List<T> ExtractList<T, JT>(Hashtable oTable, string sKey, bool bRequired, Func<JT,T> func, List<T> oDefaultValue = null)
	{
		// A missing optional key comes back as null here and falls through to oDefaultValue; a key
		// present with a JSON null still throws, since bIsNullable is left false.
		ArrayList oArr = ExtractField<ArrayList>(oTable, sKey, bRequired, null);

		if (oArr == null)
			return oDefaultValue;

		List<T> value;
		try
		{
			value = ConvertToList<T,JT>(oArr, func);
		}
		catch (Exception e)
		{
			// Messages nest, e.g. "Error parsing key 'items': Error parsing element 2: ..." for a
			// func failure on the third element.
			throw new Exception(string.Format("Error parsing key '{0}': {1}", sKey, e.Message));
		}

		return value;
	}

	public static List<T> ExtractList<T>(Hashtable oObject, string sKey, bool bRequired, List<T> oDefaultValue = null)
	{
		return ExtractList<T,T>(oObject,sKey,bRequired,x=>x,oDefaultValue);
	}

	public static T ExtractField<T,JT>(Hashtable oObject, string sKey, bool bRequired, Func<JT,T> func, T oDefaultValue = default(T), bool bIsNullable = false)
	{
		// ContainsKey separates an absent key, which falls back to oDefaultValue, from a key
		// mapped to null, which is handled below; the indexer alone returns null for both.
		if (!oObject.ContainsKey(sKey))
		{
			if (bRequired)
			{
				throw new Exception(string.Format("Missing required key '{0}'", sKey));
			}
			return oDefaultValue;
		}

		object oValue = oObject[sKey];
		if (oValue == null)
		{
			if (bIsNullable)
			{
				// With a reference type or Nullable T this yields null.
				return (T) oValue;
			}
			else
			{
				throw new Exception(string.Format("Null value found for non-nullable key '{0}'", sKey));
			}
		}

		// throws the exception if the constructor called fails, so the below catch statement will catch it
		T value;
		try
		{
			value = DeserializeJsonType<T,JT>(oValue, func);
		}
		catch (Exception e)
		{
			throw new Exception(string.Format("Error parsing key '{0}': {1}", sKey, e.Message));
		}

		return value;
	}

	public static T ExtractField<T>(Hashtable oObject, string sKey, bool bRequired, T oDefaultValue = default(T), bool bIsNullable = false)
	{
		return ExtractField<T,T>(oObject,sKey,bRequired,x=>x,oDefaultValue,bIsNullable);
	}

	private static T DeserializeJsonType<T, JT>(object o, Func<JT, T> func)
	{
		JT jsonObj = default(JT);
		try
		{
			jsonObj = ConvertJsonTypeToType<JT>(o);
		}
		catch (Exception)
		{
			// Only conversion failures are reworded to name the expected and actual types;
			// exceptions thrown by func reach the caller unchanged.
			throw new Exception(string.Format("Wrong json type. Expected '{0}', got '{1}'", typeof(JT), o != null ? o.GetType().ToString() : "null"));
		}

		return func(jsonObj);
	}
	
	// added a new function path for handling underlying nullable types because
	// 'jt' was null going into ConvertJsonTypeToType
	// and to trouble shoot the root cause I created this path to find the underlying type to handle the cast
	
	private static T ConvertJsonTypeToType<T>(object jsonType)
	{
		if (jsonType is T)
		{
			return (T) jsonType;
		}
		else if(typeof(T) == typeof(string) || typeof(T) == typeof(bool))
		{
			// Strings and bools are never converted: any other JSON value makes this cast throw,
			// which callers report as a wrong-type error.
			return (T) jsonType;
		}
		else
		{
			System.Type tempType = typeof(T); // temporary type to denote either "T" or underlying type of Nullable<T>
			
			// Check and set Underlying type of Nullable<T> is exists
			Type underlyingType = Nullable.GetUnderlyingType(tempType);
			if (underlyingType != null)
			{
				// T is a Nullable<>
				tempType = underlyingType;
			}
			
			// Convert.ChangeType cannot target Nullable types, so for int? a double 3.0 is
			// converted to int 3 and then cast back to int?.
			return (T)System.Convert.ChangeType(jsonType, tempType);
		}
	}

	public static bool GetEnum<T>(Hashtable table, string key, ref T t)
	{
		// A missing key or a value of any other type, such as a string enum name, gives false and
		// leaves t unchanged.
		object o = table[key];

		// json doesn't distinguish between floats ints or doubles, so we need to accomodate
		if(o != null)
		{
			if(o is double)
			{
				// The int cast truncates toward zero, so 2.9 selects the enum value 2; unboxing
				// the int as T assumes the enum's underlying type is int.
				t = (T)((object)(int)((double)o));
				return true;
			}
			else if(o is float)
			{
				t = (T)((object)(int)((float)o));
				return true;
			}
			else if(o is int)
			{
				t = (T)((object)(int)o);
				return true;
			}
		}
	
		return false;
	}
}
