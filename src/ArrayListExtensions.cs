using System.Collections;
using System.Collections.Generic;

public static class ArrayListExtensions {
/// <summary>
/// Converts an ArrayList to a List<T>
/// </summary>
/// <typeparam name="T">The type of the List</typeparam>
/// <param name="arrayList">The ArrayList to convert</param>
/// <returns>A List<T> containing the ArrayList data</returns>
public static List<T> ToList<T> (this ArrayList arrayList) {
 List<T> list = new List<T>(arrayList.Count);
 // The foreach casts each element to T, so a non-T element throws InvalidCastException; null
 // converts only when T is a reference or nullable type.
 foreach (T instance in arrayList)
  list.Add (instance);
 return list;
}

/// <summary>
/// Adds to merged each table of serverList whose idKey value no table of localList holds: the
/// sync merges keep the saved entries that only the server has.
/// </summary>
public static void AddEntriesMissingFrom(this ArrayList serverList, ArrayList localList, string idKey, ArrayList merged) {
 foreach (Hashtable serverEntry in serverList) {
  bool inLocal = false;
  foreach (Hashtable localEntry in localList) {
   if (string.Equals(localEntry.ExtractValue(idKey, string.Empty), serverEntry.ExtractValue(idKey, string.Empty))) {
    inLocal = true;
    break;
   }
  }
  if (!inLocal)
   merged.Add (serverEntry);
 }
}
}
