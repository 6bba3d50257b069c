/*
 * Concrete UIStatesParent<Enum> with an empty public parameterless constructor.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIStatesWrapper : UIStatesParent<Enum> 
{
	public UIStatesWrapper()
	{
	}
}
