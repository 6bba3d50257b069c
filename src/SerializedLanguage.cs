/*
 * Plain data holder pairing a language string with raw content bytes; it has no behaviour.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SerializedLanguage {
    public string m_Language;
    public byte[] m_Contents;
}
