/// <summary>
/// Generic callback that receives a single new value of type T and returns nothing.
/// </summary>
public delegate void DebugMenuDelegate<T>(T newValue);
