using System.Collections;
using UnityEngine;

/// <summary>
/// UIAction extends the Command model, provding it with an IEnumerator-based
/// implementation of asynchrony.
/// </summary>
public abstract class UIAction : MonoBehaviour
{
	/// <summary>
	/// Runs the action as a coroutine; callers must iterate or start the returned enumerator, or
	/// nothing happens.
	/// </summary>
	public abstract IEnumerator Execute();
}
