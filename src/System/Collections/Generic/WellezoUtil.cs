/*
 * Extension methods here read typed values out of string-keyed dictionaries. Each reader either
 * returns a caller-supplied default or null when the key is absent, or throws a descriptive
 * exception when it is absent or has the wrong shape. The scalar readers convert stored objects
 * with Convert rather than casting, so a boxed value of another numeric type or a numeric string
 * can still be read. Separate helpers build a random 32-character hex token and split the
 * Unity-reported operating system string into version parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System.Text.RegularExpressions;


namespace System.Collections.Generic
{
	public static class WellezoUtil
	{
		//-----------------------------------------
		// Generic Dictionary
		//-----------------------------------------
		public static T GetOrDefault<T>(this Dictionary<string, T> obj, string key, T defaultValue)
		{
			// Any value in a Dictionary<string, T> is already a T, so the type check below only
			// fails when the stored value is null; a stored null therefore yields defaultValue
			// rather than null.
			if (!obj.ContainsKey(key)) { return defaultValue; }

			object val = obj[key];
			if (!(val is T)) { return defaultValue; }

			T tval = (T)val;
			return tval;
		}


		//-----------------------------------------
		// Specialized Dictionary
		//-----------------------------------------
		public static bool GetOrDefault(this Dictionary<string, object> dict, string key, bool defaultValue)
		{
		    object outObject;
		    if (!dict.TryGetValue(key, out outObject)) 
            {
                return defaultValue;
            }
            // Convert.ToBoolean accepts other representations too, so a stored string "true" or a
            // nonzero number still reads as true; a value it cannot convert throws instead of
            // falling back to defaultValue.
            return Convert.ToBoolean(outObject);
		}

        public static float GetOrDefault(this Dictionary<string, object> dict, string key, float defaultValue)
		{
		    object outObject;
		    if (!dict.TryGetValue(key, out outObject)) 
            {
                return defaultValue;
            }
            return Convert.ToSingle(outObject);
		}

        public static double GetOrDefault(this Dictionary<string, object> dict, string key, double defaultValue)
		{
		    object outObject;
		    if (!dict.TryGetValue(key, out outObject)) 
            {
                return defaultValue;
            }
            return Convert.ToDouble(outObject);
		}

        public static int GetOrDefault(this Dictionary<string, object> dict, string key, int defaultValue)
		{
		    object outObject;
		    if (!dict.TryGetValue(key, out outObject)) 
            {
                return defaultValue;
            }
            return Convert.ToInt32(outObject);
		}

        public static uint GetOrDefault(this Dictionary<string, object> dict, string key, uint defaultValue)
		{
		    object outObject;
		    if (!dict.TryGetValue(key, out outObject)) 
            {
                return defaultValue;
            }
            // A boxed long cannot be unboxed straight to uint, so it is unboxed as long and then
            // narrowed; unlike Convert.ToUInt32, an unchecked narrowing keeps only the low 32
            // bits, e.g. 4294967297 becomes 1 instead of throwing.
            if (outObject is long)
            {
                return (uint) (long) outObject;
            }
            return Convert.ToUInt32(outObject);
		}

        public static long GetOrDefault(this Dictionary<string, object> dict, string key, long defaultValue)
		{
		    object outObject;
		    if (!dict.TryGetValue(key, out outObject)) 
            {
                return defaultValue;
            }
            return Convert.ToInt64(outObject);
		}

        public static string GetOrDefault(this Dictionary<string, object> dict, string key, string defaultValue)
		{
		    object outObject;
		    if (!dict.TryGetValue(key, out outObject)) 
            {
                return defaultValue;
            }
            return Convert.ToString(outObject);
		}

		public static bool? GetNullableBoolean( this Dictionary<string,object> dict , string key)
        {
            object outObject;
            return ( !dict.TryGetValue( key, out outObject)) ? (bool?)null : (Convert.ToBoolean(outObject));
        }

		public static float? GetNullableSingle( this Dictionary<string,object> dict , string key)
        {
            object outObject;
            return ( !dict.TryGetValue( key, out outObject)) ? (float?)null : (Convert.ToSingle(outObject));
        }
		public static double? GetNullableDouble( this Dictionary<string,object> dict , string key)
		{
		    object outObject;
		    return ( !dict.TryGetValue( key, out outObject)) ? (double?)null : (Convert.ToDouble(outObject));
		}
        
        public static int? GetNullableInt32( this Dictionary<string,object> dict , string key)
        {
            object outObject;
            return ( !dict.TryGetValue( key, out outObject)) ? (int?)null : (Convert.ToInt32(outObject));
        }

        public static uint? GetNullableUInt32(this Dictionary<string,object> dict , string key)
        {
            object outObject;
            if (!dict.TryGetValue( key, out outObject)) 
            {
                return (uint?) null;
            }
            // Same long handling as the uint overload of GetOrDefault; only a missing key gives
            // null.
            if (outObject is long)
            {
                return (uint) (long) outObject;
            }
            return Convert.ToUInt32(outObject);
        }

        public static long? GetNullableInt64(this Dictionary<string, object> dict, string key)
		{
		    object outObject;
		    if (!dict.TryGetValue(key, out outObject)) 
            {
                return default(long?);
            }
		    return Convert.ToInt64(outObject);
		}

        public static Dictionary<string,object> GetDictionary( this Dictionary<string,object> dict , string key )
        {
            object outObject;
            if (!dict.TryGetValue( key, out outObject)) 
            {
                return null;
            }
            if (outObject == null)
            {
                return null;
            }
            // Both missing keys and stored nulls come back as null, so callers cannot tell the two
            // apart.
            Dictionary<string,object> dictionary = outObject as Dictionary<string,object>;
            if (dictionary != null) 
            {
                return dictionary;
            }
            List<object> list = outObject as List<object>;
            // An empty list is accepted in place of an empty object and read as a new empty
            // dictionary; a non-empty list or any other type falls through to the exception, which
            // names the actual type.
            if ((list != null) && (list.Count == 0)) 
            {
                return new Dictionary<string, object>();
            }
            throw new InvalidCastException( "GetDictionary(\"" + key + "\") -- Type is actually: " + outObject.GetType().Name );
        }

        public static List<T> GetList<T>( this Dictionary<string,object> dict , string key )
        {
            object outObject;
            if (!dict.TryGetValue( key, out outObject)) 
            {
                return null;
            }
            if (outObject == null)
            {
                return null;
            }
            // An existing List<T> is returned as the same instance, so changes the caller makes
            // show up in the dictionary.
            if (outObject is List<T>) 
            {
                return (List<T>) outObject;
            }
            List<object> list = outObject as List<object>;
            if (list != null) 
            {
                // Cast<T> only unboxes or reference-casts each element and does no numeric
                // conversion, so a boxed long in a List<object> read as List<int> throws
                // InvalidCastException here; the result is a new list.
                return list.Cast<T>().ToList<T>();
            }
            Dictionary<string,object> dictionary = outObject as Dictionary<string,object>;
            // Mirrors GetDictionary: an empty dictionary stands in for an empty list.
            if ((dictionary != null) && (dictionary.Count == 0)) 
            {
                return new List<T>();
            }
            throw new InvalidCastException( "GetList(\"" + key + "\") -- Type is actually: " + outObject.GetType().Name );
        }
        
        //-----------------------------------------
        // Additional Failure Modes.
        //-----------------------------------------
        public static T GetOrThrow<T>(this Dictionary<string, object> obj, string key )
        {
            if (!obj.ContainsKey(key)) 
            {
                throw new Exception("Expected argument " + key + " of type " + typeof(T).Name);
            }

            object val = obj[key];
            T tval;
            try
            {
               // A wrong type here is a plain cast failure, which is rewrapped below with both the
               // expected and the actual type name.
               tval = (T)val;
			   return tval;
            }
            catch (InvalidCastException)
            {
               throw new Exception("Expected argument " + key + " to have type " + typeof(T).Name 
				+ " but had type " + val.GetType().Name);
            }
        }

        public static long GetOrParseLongOrThrow(this Dictionary<string, object> obj, string key )
        {
            if (!obj.ContainsKey(key)) 
            {
                throw new Exception("Expected argument " + key + " of type " + typeof(long).Name
						+ " or string.");
            }

            object val = obj[key];
            try
            {
               // Unboxing needs an exact boxed long, so a boxed int fails here and is then tried
               // as a string below, where it fails again with the "or string" message.
               long tval = (long)val;
			   return tval;
            }
            catch (InvalidCastException)
            {
				try
				{
					string strVal = (string) val;
					long longVal = 0;
					// For example "42" parses to 42. The Exception thrown for an unparsable string
					// is not an InvalidCastException, so it passes through the inner catch
					// unchanged.
					if(!long.TryParse(strVal, out longVal))
					{
						throw new Exception("Expected argument " + key + " to have type " + typeof(long).Name
								+ " or a parsable string, but was neither. It was type: " + val.GetType().Name
								+ " with value: " + val.ToString());
					}
					return longVal;
				}
				catch (InvalidCastException)
				{
               		throw new Exception("Expected argument " + key + " to have type " + typeof(long).Name
						+ " or string, but had type " + val.GetType().Name);
				}
            }
        }

		//-----------------------------------------
		// String / Token / Misc.
		//-----------------------------------------
		private static int 		ANON_PASSWORD_SIZE = 32;
		/// <summary>
		/// Each random byte picks one of these 16 characters. ANON_PASSWORD_SIZE sets both how many
		/// bytes are drawn and the length of the result.
		/// </summary>
		private static char[] 	ANON_PASSWORD_CHARS  = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};

		public static string GeneratePsuedoGuid()
		{
			StringBuilder builder = new StringBuilder();
			byte[] randomBytes = new byte[ANON_PASSWORD_SIZE];
			// Bytes come from the cryptographic generator, which is disposed once it has filled
			// the buffer.
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(randomBytes);
			}
			for (int i = 0; i < ANON_PASSWORD_SIZE; i++)
			{
				// 256 byte values divide evenly by 16, so every character is equally likely; e.g.
				// byte 171 gives 171 % 16 = 11, which maps to 'b'. The result is 32 lowercase hex
				// characters with no separators.
				int r = randomBytes[i] % ANON_PASSWORD_CHARS.Length;
				builder.Append(ANON_PASSWORD_CHARS[r]);
			}
			return builder.ToString();
		}

		public static string[] GetVersionNumbers()
		{
			string myOperatingSystem = SystemInfo.operatingSystem;
			Regex R1 = new Regex(" ");
			string[] OS_SplitVersion = new string[0];
			string[] finalVersionSplit = new string[0];
			
			
			try
			{
				// Only the last space-separated token is used, so for an OS string ending in
				// "12.4.1" the result is {"12", "4", "1"}; a string that does not end in a dotted
				// version gives a single token.
				OS_SplitVersion = R1.Split(myOperatingSystem);
			}
			catch (System.Exception e)
			{
				Debug.Log("Exception while splitting OS Version: " + e.Message);
				// On a failure the array is still the initial empty one, so callers get an empty
				// array rather than an exception.
				return OS_SplitVersion;
			}
			
			string osVersion;
			// A successful split returns at least one element, so the last token is taken; a
			// trailing space would make that token empty and give {""}.
			if (OS_SplitVersion.Length > 0)
			{
				osVersion = OS_SplitVersion[OS_SplitVersion.Length - 1];
				try
				{
					finalVersionSplit = Regex.Split(osVersion, @"\.");
				}
				catch (System.Exception e)
				{
					Debug.Log("Exception while splitting OS Version: " + e.Message);
					return finalVersionSplit;
				}
			}
			return finalVersionSplit;
		}
	}
}
