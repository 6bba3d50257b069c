// Stand-in for the Mecanim Event System plug-in's MecanimEvent: one event of an animator
// controller's state, sent as a message when the state's normalized time passes m_NormalizedTime.
using System;
using UnityEngine;

[Serializable]
public class MecanimEvent
{
	// The controller the event belongs to (empty: any) and the state it fires in.
	public string controllerName = "";
	public string stateName = "";
	public float normalizedTime;

	public string functionName = "";
	public MecanimEventParamTypes paramType = MecanimEventParamTypes.None;
	public int intParam;
	public float floatParam;
	public string stringParam = "";
	public bool boolParam;

	// The context of the firing, as the plug-in hands it to listeners.
	[NonSerialized] public EventContext context;

	public object parameter
	{
		get
		{
			switch (paramType)
			{
				case MecanimEventParamTypes.Int32:
					return intParam;
				case MecanimEventParamTypes.Float:
					return floatParam;
				case MecanimEventParamTypes.String:
					return stringParam;
				case MecanimEventParamTypes.Boolean:
					return boolParam;
				default:
					return null;
			}
		}
	}
}
