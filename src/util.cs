/*
 * Collection helpers: SOList is a KVList with string keys and object values, and UniqueQueue is a
 * first-in-first-out queue that keeps a HashSet beside its Queue so an item already waiting is not
 * added twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection; //MethodInfo
using System.Threading; //For ThreadPool.QueueWorkerItem and Thread.Sleep
using System.Security.Cryptography; //For Cryptography
using UnityEngine;

//===============================
// classes

public class SOList:KVList<string, object> {
  public SOList() {}
}

public class UniqueQueue<T> : IEnumerable<T>, IEnumerable {
  private HashSet<T> m_hs;
  private Queue<T> m_q;
  public UniqueQueue(int nCapacity) {
    m_hs = new HashSet<T>();
    m_q = new Queue<T>(nCapacity);
  }
  IEnumerator IEnumerable.GetEnumerator() {
    return m_q.GetEnumerator();
  }
  public int Count {
    get { return m_hs.Count; }
  }
  public void Clear() {
    m_hs.Clear();
    m_q.Clear();
  }
  public bool Contains(T item) {
    return m_hs.Contains(item);
  }
  public void Enqueue(T item) {
    // HashSet.Add returns false for a duplicate, so the item is ignored; after Dequeue it can be
    // queued again.
    if (m_hs.Add(item)) {
      m_q.Enqueue(item);
    }
  }
  /// <summary>
  /// An empty Queue throws here before the set is touched, so both collections stay in step.
  /// </summary>
  public T Dequeue() {
    T item = m_q.Dequeue();
    m_hs.Remove(item);
    return item;
  }
  public T Peek() {
    return m_q.Peek();
  }
  public IEnumerator<T> GetEnumerator() {
    return m_q.GetEnumerator();
  }
};
