/*
 * Builds a GET query for one table: constraints collect in a hashtable, RunAsync sends them as
 * JSON with optional order and limit to "classes/<table>", and Callback then reports analytics.
 */
using System.Collections;
using System;

public class ZParseQuery
{
	/// <summary>
	/// Maps each column to a raw value for equality or to a nested operator-to-value table;
	/// Hashtable.Add throws on a repeated key, so each column takes one constraint.
	/// </summary>
	private Hashtable m_oWhereParams = new Hashtable ();

	// Constructor

	public ZParseQuery(String sTable)
	{
		Table = sTable;
		Order = null;
		Limit = 0;
	}

	// Properties

	public String Table { get; private set; }
	public String Order { get; private set; }
	public Int32 Limit { get; set; }

	public String Query
	{
		get
		{
			String sWhere = ZMiniJSON.Encode (m_oWhereParams, false);
			return sWhere;
		}
	}

	private void Callback( ZParseOperation oOperation )
	{
		Int32 iLastSeparator = oOperation.PartialURL.LastIndexOf( '/' );
		// For "classes/Scores" this yields "Scores".
		String sTable = oOperation.PartialURL.Substring( iLastSeparator + 1 );

		Hashtable oParams = new Hashtable ();
		oParams.Add( "table", sTable );

		ZParse.SendAnalytics( "Query", oOperation, oParams );
	}

	// ParseQuery

	public ZParseOperation RunAsync(
		Single fTimeout=0 )
	{
		ZParseOperation oOperation = new ZParseOperation ();

		oOperation.Callbacks += Callback;
		oOperation.Timeout = fTimeout;

		oOperation.AddParam ("where", Query);

		if (Order != null)
		{
			oOperation.AddParam ("order", Order);
		}
		// A limit of zero or less sends no limit parameter.
		if (Limit>0)
		{
			oOperation.AddParam ("limit", Limit);
		}

		oOperation.Method = "GET";
		oOperation.PartialURL = "classes/" + Table;

		ZParse.AddOperation (oOperation);
		oOperation.Start ();

		return oOperation;
	}

	// Order Commands

	public void OrderByAscending(
		String sColumn )
	{
		Order = sColumn;
	}

	public void OrderByDescending(
		String sColumn )
	{
		// A leading minus marks descending order, so "score" becomes "-score"; each order call
		// replaces the previous one.
		Order = "-"+sColumn;
	}

	// Where Commands

	public void WhereEqualTo(
		String sColumn,
		object oValue )
	{
		m_oWhereParams.Add (sColumn, oValue);
	}

	public void WhereGreaterThan(
		String sColumn,
		object oValue )
	{
		AddWhereClause (sColumn, "$gt", oValue);
	}

	public void WhereExists(
		String sColumn,
		Boolean bExists )
	{
		AddWhereClause (sColumn, "$exists", bExists);
	}

	private void AddWhereClause(
		String sColumn,
		String sOperation,
		object oValue )
	{
		Hashtable oWhere = new Hashtable ();

		// GetType is called on oValue, so it must not be null here.
		if (oValue.GetType() == typeof(DateTime))
		{
			DateTime oDateTime = (DateTime)oValue;
			// Dates are sent as UTC inside an object of the form {"iso": ..., "__type": "Date"}.
			DateTime oIsoDateTime = oDateTime.ToUniversalTime ();

			Hashtable oIsoDate = new Hashtable ();
			oIsoDate.Add ("iso", oIsoDateTime.ToString ("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fff'Z'"));
			oIsoDate.Add ("__type", "Date");

			oWhere.Add (sOperation, oIsoDate);
		}
		else
		{
			oWhere.Add (sOperation, oValue);
		}
		m_oWhereParams.Add (sColumn, oWhere);
	}
}
