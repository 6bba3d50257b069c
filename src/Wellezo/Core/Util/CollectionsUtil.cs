namespace Wellezo.Core.Util
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Typed reads from decoded JSON (string-keyed dictionaries and object lists). The OrThrow
    /// forms throw KeyNotFoundException for a missing key and InvalidCastException for a value of
    /// another type; the others fall back to a default.
    /// </summary>
    public static class CollectionsUtil
    {
        /// <summary>
        /// The string under the key, or null when it is missing or not a string.
        /// </summary>
        public static string GetString(this Dictionary<string, object> dict, string key)
        {
            object value;
            return dict.TryGetValue(key, out value) ? value as string : null;
        }

        public static string GetStringOrThrow(this Dictionary<string, object> dict, string key)
        {
            return dict.GetObjectOrThrow<string>(key);
        }

        /// <summary>
        /// Accepts any integral number, and a floating number without a fraction; throws
        /// OverflowException when the value does not fit an int.
        /// </summary>
        public static int GetIntOrThrow(this Dictionary<string, object> dict, string key)
        {
            return checked((int)dict.GetLongOrThrow(key));
        }

        public static long GetLongOrThrow(this Dictionary<string, object> dict, string key)
        {
            long number;
            if (!TryGetLong(GetValueOrThrow(dict, key), out number))
            {
                throw new InvalidCastException("Value of '" + key + "' is not an integer.");
            }
            return number;
        }

        /// <summary>
        /// The integer under the key, or defaultValue when it is missing or not an integer.
        /// </summary>
        public static long GetLong(this Dictionary<string, object> dict, string key, long defaultValue)
        {
            object value;
            long number;
            return dict.TryGetValue(key, out value) && TryGetLong(value, out number) ? number : defaultValue;
        }

        public static Dictionary<string, object> GetDictionaryOrThrow(this Dictionary<string, object> dict, string key)
        {
            return dict.GetObjectOrThrow<Dictionary<string, object>>(key);
        }

        /// <summary>
        /// The dictionary under the key, or defaultValue when it is missing or not a dictionary.
        /// </summary>
        public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dict, string key, Dictionary<string, object> defaultValue)
        {
            object value;
            Dictionary<string, object> result = dict.TryGetValue(key, out value) ? value as Dictionary<string, object> : null;
            return result ?? defaultValue;
        }

        /// <summary>
        /// Never null: a missing or mistyped entry gives a new empty dictionary, so reads can be
        /// chained on the result.
        /// </summary>
        public static Dictionary<string, object> GetDictionaryOrDefault(this Dictionary<string, object> dict, string key)
        {
            return dict.GetDictionary(key, new Dictionary<string, object>());
        }

        /// <summary>
        /// Throws for a null value as well, since null is not a T.
        /// </summary>
        public static T GetObjectOrThrow<T>(this Dictionary<string, object> dict, string key)
        {
            object value = GetValueOrThrow(dict, key);
            if (!(value is T))
            {
                throw new InvalidCastException("Value of '" + key + "' is not a " + typeof(T).Name + ".");
            }
            return (T)value;
        }

        /// <summary>
        /// A List&lt;T&gt; is returned as is; any other list is copied, and every element must be a T.
        /// </summary>
        public static List<T> GetListOrThrow<T>(this Dictionary<string, object> dict, string key)
        {
            object value = GetValueOrThrow(dict, key);
            List<T> list = value as List<T>;
            if (list != null)
            {
                return list;
            }

            IList items = value as IList;
            if (items == null)
            {
                throw new InvalidCastException("Value of '" + key + "' is not a list.");
            }

            list = new List<T>(items.Count);
            foreach (object item in items)
            {
                if (!(item is T))
                {
                    throw new InvalidCastException("An element of '" + key + "' is not a " + typeof(T).Name + ".");
                }
                list.Add((T)item);
            }
            return list;
        }

        /// <summary>
        /// Calls the action for each element that is a T and skips the others.
        /// </summary>
        public static void SafeForEach<T>(this IList<object> list, Action<T> action)
        {
            foreach (object item in list)
            {
                if (item is T)
                {
                    action((T)item);
                }
            }
        }

        /// <summary>
        /// Calls the action for each entry whose value is a T and skips the others.
        /// </summary>
        public static void SafeForEach<T>(this Dictionary<string, object> dict, Action<string, T> action)
        {
            foreach (KeyValuePair<string, object> entry in dict)
            {
                if (entry.Value is T)
                {
                    action(entry.Key, (T)entry.Value);
                }
            }
        }

        private static object GetValueOrThrow(Dictionary<string, object> dict, string key)
        {
            object value;
            if (!dict.TryGetValue(key, out value))
            {
                throw new KeyNotFoundException("Missing key '" + key + "'.");
            }
            return value;
        }

        private static bool TryGetLong(object value, out long number)
        {
            number = 0;
            if (value == null)
            {
                return false;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    number = Convert.ToInt64(value);
                    return true;
                case TypeCode.UInt64:
                    if ((ulong)value > long.MaxValue)
                    {
                        return false;
                    }
                    number = (long)(ulong)value;
                    return true;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    double d = Convert.ToDouble(value);
                    if (d != Math.Floor(d) || d < long.MinValue || d >= 9.2233720368547758E+18)
                    {
                        return false;
                    }
                    number = (long)d;
                    return true;
                default:
                    return false;
            }
        }
    }
}
