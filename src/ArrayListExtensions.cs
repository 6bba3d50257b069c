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
}
