/*
 * Tracks a single locked UI group, where -1 means no group is locked. CreateLockGroup locks a
 * newly issued id and replaces any earlier lock; a release takes effect only for the current id,
 * and Get refers to the most recently awakened instance.
 */
using UnityEngine;

public class UILockManager : MonoBehaviour {
    private int m_lockedGroup;
    private int m_lastLockedId = -1;

    public static UILockManager Get { get; private set; }

    void Awake() {
        Get = this;
        m_lockedGroup = -1;
    }

    /// <summary>
    /// Ids start at 0 and are never reused: the first two calls return 0 and then 1, and group 1 is
    /// left locked.
    /// </summary>
    public int CreateLockGroup() {
        this.m_lastLockedId++;
        this.m_lockedGroup = this.m_lastLockedId;
        return this.m_lastLockedId;
    }

    public void ReleaseLockGroup(int groupId) {
        if (this.m_lockedGroup == -1) {
            Debug.LogWarning("Trying to release when no UI group is locked !" + groupId);
        } else if (this.m_lockedGroup == groupId) {
            this.m_lockedGroup = -1;
        } else {
            Debug.LogWarning("Cannot release lock from different UI group");
        }
    }

    public bool HasLock() {
        if (this.m_lockedGroup == -1)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Also returns true when nothing is locked, so any group passes in that case.
    /// </summary>
    public bool IsActualLockedGroup(int groupId) {
        if (this.m_lockedGroup == groupId || this.m_lockedGroup == -1) {
            return true;
        } else {
            return false;
        }
    }

    public int GetActualLockedGroup() {
        return m_lockedGroup;
    }

    public void ReleaseActualLockGroup() {
        this.m_lockedGroup = -1;
    }
}
