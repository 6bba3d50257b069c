/*
 * Event payload describing a file being added or removed, with its name and optional byte
 * contents, which default to null.
 */
using UnityEngine;

public class AssetHandlerEvent : ZGameEvent
{
    public enum eActions
    {
        fileAdd,
        fileRemove
    }

    public AssetHandlerEvent(eActions action, string sfileName, byte[] bytes = null)
    {
        this.action = action;
        fileName = sfileName;
        this.bytes = bytes;
    }

    public eActions action { get; private set; }
    public string fileName { get; private set; }
    public byte[] bytes { get; private set; }
}
