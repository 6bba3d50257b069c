/*
 * Holds serializable form definitions, debug and release enable flags, a static instance property
 * and a string-keyed value bag whose Get casts stored objects to the requested type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FeedbackSystem : MonoBehaviour
{
	public static FeedbackSystem		get { get; private set; }

	[Serializable]
	public class CFormField
	{
		public string		m_Key;
		public string		m_Value;
	}

	[Serializable]
	public class CForm
	{
		public string			m_Type;
		public string			m_URL;
		public CFormField[]		m_Fields;
	}

	public class CFeedbackData
	{
		internal Dictionary<string, object> m_oData = new Dictionary<string, object>();

		public void SetOrAdd( string sKey, object oValue )
		{
			// Indexer assignment overwrites an existing key instead of throwing on a duplicate.
			m_oData[ sKey ] = oValue;
		}

		public bool Get<T>( string sKey, out T oValue ) 
		{
			object oD;
			if( m_oData.TryGetValue( sKey, out oD ) )
			{
				// The cast throws InvalidCastException when the stored object is not a T, rather
				// than returning false.
				oValue = ( T ) oD;
				return true;
			}

			oValue = default( T );
			return false;
		}
	}

	public bool				m_DefaultEnabledInDebug = true;
	public bool				m_DefaultEnabledInRelease;

	public CForm[]			m_Forms;

	public static void Submit( CFeedbackData oData )
	{
	}
}
