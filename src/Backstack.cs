/*
 * Keeps one static, newest-first undo history shared by every BackstackTracking owner. Owners
 * record changes with PushBackstack, and Backbutton reverts the newest entry that PopBackstack
 * finds its owner still accepts. A push only merges with or trims entries of the same owner, and
 * ClearOwnerFromBackstack drops all of one owner's entries.
 */
using System.Collections.Generic;

public class Backstack {
    /// <summary>
    /// Implemented by anything whose changes go on the stack; ValidRevert lets the owner veto an
    /// entry when the stack is popped.
    /// </summary>
    public interface BackstackTracking {
        bool ValidRevert(object from, object to);
        void RevertChange(object from, object to);
    }

    public class BackstackEntry {
        public BackstackTracking m_Owner;
        public object m_From;
        public object m_To;
        public bool m_IncludeFrom;

        public BackstackEntry(BackstackTracking controller, object from, object to, bool includeFrom) {
            m_Owner = controller;
            m_From = from;
            m_To = to;
            m_IncludeFrom = includeFrom;
        }
    }

    /// <summary>
    /// Index 0 is the newest entry, because new entries are inserted at the front.
    /// </summary>
    static List<BackstackEntry> m_Backstack = new List<BackstackEntry>();

    public static bool Backbutton() {
        BackstackEntry entry = PopBackstack();
        if (entry == null) return false;
        entry.m_Owner.RevertChange(entry.m_From, entry.m_To);
        return true;
    }

    public static void PushBackstack(BackstackEntry entry) {
        // Without includeFrom nothing is inserted: same-owner entries ending at the new from state
        // are dropped, and the next same-owner entry is stretched to end at the new to state. For
        // example, with newest A entries (Y→X) and (W→V), pushing X→Z removes the first entry and
        // turns the second into W→Z.
        if (!entry.m_IncludeFrom) {
            for (int i=0; i<m_Backstack.Count; ++i) {
                BackstackEntry checkEntry = m_Backstack[i];
                if (checkEntry.m_Owner != entry.m_Owner)
                    continue;
                if (checkEntry.m_To.Equals(entry.m_From)) {
                    m_Backstack.RemoveAt(i);
                    i--;
                } else {
                    checkEntry.m_To = entry.m_To;
                    break;
                }
            }
        } else {
            // Collects this owner's entries, newest first, until one starts where the new change
            // ends; if one does, all collected entries are removed and nothing is pushed. For
            // example, A entries (B→C) and (A→B) followed by a push of C→A empty A's history.
            bool trim = false;
            List<BackstackEntry> overPushes = new List<BackstackEntry>();
            for (int i=0; i<m_Backstack.Count; ++i) {
                BackstackEntry checkEntry = m_Backstack[i];
                if (entry.m_Owner != checkEntry.m_Owner)
                    continue;
                overPushes.Add(checkEntry);
                if (entry.m_To.Equals(checkEntry.m_From)) {
                    trim = true;
                    break;
                }
            }
            if (trim) {
                foreach (var overPush in overPushes) {
                    m_Backstack.Remove(overPush);
                }
            } else {
                m_Backstack.Insert(0, entry);
            }
        }
    }

    public static BackstackEntry PopBackstack() {
        // Entries with a null owner are purged during the scan; the first entry that passes
        // ValidRevert is returned and stays in the list.
        for (int i=0; i<m_Backstack.Count; ++i) {
            BackstackEntry entry = m_Backstack[i];
            if (entry.m_Owner == null) {
                m_Backstack.RemoveAt(i);
                i--;
            } else if (entry.m_Owner.ValidRevert(entry.m_From, entry.m_To)) {
                return entry;
            }
        }
        return null;
    }

    public static void ClearOwnerFromBackstack(BackstackTracking owner) {
        for (int i=0; i<m_Backstack.Count; ++i) {
            if (m_Backstack[i].m_Owner == owner) {
                m_Backstack.RemoveAt(i);
                i--;
            }
        }
    }
}
