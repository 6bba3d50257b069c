/*
 * Keeps a set of event-type and delegate pairs and registers or unregisters them with ZEventSystem
 * in bulk. With the parameterless constructor the set starts null, and every method checks
 * isValid, so nothing happens until listeners are added. Adding stores the pairs and then
 * registers them. Removing unregisters only pairs this bank actually holds. The finalizer
 * unregisters everything still held.
 */
using System;
using System.Collections.Generic;

public class ZEventBank
{
    public struct ListenerSet
    {
        public Type type;
        public Delegate del;
        public ListenerSet(Type t, Delegate d) { type = t; del = d; }
    }
    private HashSet<ListenerSet> listeners { get; set; }
    /// <summary>
    /// Captures T so the delegate can be stored untyped and still be routed to its event type.
    /// </summary>
    public static ListenerSet Listener<T>(ZEventSystem.EventDelegate<T> pDel) where T : ZGameEvent
    {
        return new ListenerSet(typeof(T), pDel);
    }

    public ZEventBank() { }

    public ZEventBank(params ListenerSet[] eventListeners)
    {
        listeners = new HashSet<ListenerSet>(eventListeners);
        StartAll();
    }

    public ZEventBank(ListenerSet[] eventListeners, bool bStart)
    {
        listeners = new HashSet<ListenerSet>(eventListeners);
        if (bStart) { StartAll(); }
    }
    bool isValid { get { return listeners != null; } }        
    ~ZEventBank() { RemoveAll(); }

    public void AddRemove(bool bAdd, params ListenerSet[] eventListeners)
    {
        if (bAdd) { Add(eventListeners); }
        else { Remove(eventListeners); }
    }

    public void Add(params ListenerSet[] eventListeners)
    {
        // First, store the listeners
        if (isValid) { listeners.UnionWith(eventListeners); }
        else { listeners = new HashSet<ListenerSet>(eventListeners); }
        // Now, activate them
        Array.ForEach(eventListeners, l => ZEventSystem.AddListener(l));
    }

    /// <summary>
    /// When no set exists yet, the caller's set object itself is adopted, so later changes the
    /// caller makes to it also change this bank.
    /// </summary>
    public void Add(HashSet<ListenerSet> eventListeners)
    {
        // First, store the listeners
        if (isValid) { listeners.UnionWith(eventListeners); }
        else { listeners = eventListeners; }
        // Now, activate them
        foreach (ListenerSet l in eventListeners)
            ZEventSystem.AddListener(l);
    }

    public void Remove(params ListenerSet[] eventListeners)
    {
        if (isValid)
        {
            foreach (ListenerSet l in eventListeners)
            {
                // Pairs this bank does not hold are skipped, so they are not unregistered here.
                if (listeners.Remove(l))    // Deactivate the still-valid listeners
                    ZEventSystem.RemoveListener(l);
            }
        }
    }

    public void RemoveAll()
    {
        StopAll();
        // Nulling the set makes later Add calls start a fresh one, and makes StartAll and StopAll
        // do nothing.
        listeners = null;
    }

    public void StartAll()
    {
        if (isValid)
        {
            foreach (ListenerSet l in listeners)
            {
                ZEventSystem.AddListener(l);
            }
        }
    }
    public void StopAll()
    {
        if (isValid)
        {
            foreach (ListenerSet l in listeners)
            {
                ZEventSystem.RemoveListener(l);
            }
        }
    }

}
