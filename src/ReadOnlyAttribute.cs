using UnityEngine;

// Attribute to make properties read-only in the inspector.
public class ReadOnlyAttribute : PropertyAttribute 
{
}
