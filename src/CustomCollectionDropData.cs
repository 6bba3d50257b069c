/*
 * Holds the drop settings for a custom collection and converts them to and from Hashtable JSON
 * form. The outer FromJSON walks the nested arrays, creating a FailCountData or ValueData for each
 * table entry and letting it read its own keys. ToJSON writes the same key names back, nesting one
 * table per list entry. FailCountData can also take its drop rate and create amount from another
 * entry, or blend them between two entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

[Serializable]
public class CustomCollectionDropData
{
	[Serializable]
	public class FailCountData
	{
		public int		failCount;
		public float	simpleDropRate;
		public float	expectedCreateAmount;

		/** Copies the drop params from another instance. */
		public void CopyDropParamsFrom(FailCountData pOther)
		{
			simpleDropRate = pOther.simpleDropRate;
			expectedCreateAmount = pOther.expectedCreateAmount;
		}

		/** Does a linear interpolation of the drop params between two fail count data instances. */
		public void LerpDropParamsBetween(float lerp, FailCountData bound1, FailCountData bound2)
		{
			// Mathf.Lerp clamps lerp to 0..1, so 0 gives bound1's values and 1 gives bound2's; for
			// example, rates 0.2 and 0.6 at lerp 0.25 give 0.3.
			simpleDropRate = Mathf.Lerp(bound1.simpleDropRate, bound2.simpleDropRate, lerp);
			expectedCreateAmount = Mathf.Lerp(bound1.expectedCreateAmount, bound2.expectedCreateAmount, lerp);
		}

		public void FromJSON(Hashtable table)
		{
			// Each field is reset before its TryGet, so a key missing from the table leaves 0
			// rather than the previous value.
			failCount = 0;
			JSONHelper.TryGetInt(table, "failCount", ref failCount);

			simpleDropRate = 0f;
			JSONHelper.TryGetFloat(table, "simpleDropRate", ref simpleDropRate);

			expectedCreateAmount = 0f;
			JSONHelper.TryGetFloat(table, "expectedCreateAmount", ref expectedCreateAmount);
		}

		public void ToJSON(Hashtable table)
		{
			table["failCount"]				= failCount;
			table["simpleDropRate"]			= simpleDropRate;
			table["expectedCreateAmount"]	= expectedCreateAmount;
		}
	}

	[Serializable]
	public class ValueData
	{
		public string puzzlePieceBadgePrefab = null;
		public int value = 1;
		public float weight = 1f;

		public void FromJSON(Hashtable table)
		{
			// When keys are missing, the fields read back as an empty string and zeros, not the
			// null, 1 and 1f defaults.
			puzzlePieceBadgePrefab = string.Empty;
			JSONHelper.TryGetString(table, "puzzlePieceBadgePrefab", ref puzzlePieceBadgePrefab);

			value = 0;
			JSONHelper.TryGetInt(table, "value", ref value);

			weight = 0f;
			JSONHelper.TryGetFloat(table, "weight", ref weight);
		}

		public void ToJSON(Hashtable table)
		{
			table["puzzlePieceBadgePrefab"] = puzzlePieceBadgePrefab;
			table["value"] = value;
			table["weight"] = weight;
		}
	}

	[Serializable]
	public class PercentileData
	{
		public int percentile;
		public List<FailCountData> failCountData;
	}

	public string					dropDataID;
	public string					postGameBadgePrefab = null;
	public List<FailCountData>		dropFailCountAt50thData = null;
	public List<ValueData>			valueDataList = new List<ValueData>();
	public float					fallbackSimpleDropRate = 0f;
	public float					fallbackExpectedCreateAmount = 0f;
	public float					expectedCreateStandardDeviation = 0f;

	public void FromJSON(Hashtable table)
	{
		// Unlike the numeric fields, these two strings are not reset first, so a missing key keeps
		// the current value.
		JSONHelper.TryGetString(table, "dropDataID", ref dropDataID);

		JSONHelper.TryGetString(table, "postGameBadgePrefab", ref postGameBadgePrefab);

		ArrayList arr = null;
		JSONHelper.TryGetArray(table, "dropFailCountAt50thData", ref arr);
		// When the key is absent, the existing list (possibly null) is kept unchanged.
		if (arr != null)
		{
			dropFailCountAt50thData = new List<FailCountData>(arr.Count);
			for (int i = 0; i < arr.Count; ++i)
			{
				Hashtable innerTable = arr[i] as Hashtable;
				// Entries that are not tables are skipped, so the list can end up shorter than the
				// array.
				if (innerTable == null)
					continue;

				dropFailCountAt50thData.Add(new FailCountData());
				dropFailCountAt50thData[dropFailCountAt50thData.Count - 1].FromJSON(innerTable);
			}
		}

		// A missing fallback key leaves 0.
		fallbackSimpleDropRate  = 0f;
		JSONHelper.TryGetFloat(table, "fallbackSimpleDropRate", ref fallbackSimpleDropRate);

		fallbackExpectedCreateAmount = 0f;
		JSONHelper.TryGetFloat(table, "fallbackExpectedCreateAmount", ref fallbackExpectedCreateAmount);

		expectedCreateStandardDeviation = 0f;
		JSONHelper.TryGetFloat(table, "expectedCreateStandardDeviation", ref expectedCreateStandardDeviation);

		ArrayList arr2 = null;
		JSONHelper.TryGetArray(table, "valueData", ref arr2);
		// A present valueData array replaces the list built from the field initializer.
		if (arr2 != null)
		{
			valueDataList = new List<ValueData>(arr2.Count);
			for (int i = 0; i < arr2.Count; i++)
			{
				Hashtable innerTable = arr2[i] as Hashtable;
				if (innerTable == null)
					continue;

				valueDataList.Add(new ValueData());
				valueDataList[valueDataList.Count - 1].FromJSON(innerTable);
			}
		}
	}

	public void ToJSON(Hashtable table)
	{
		table["dropDataID"]				= dropDataID;
		table["postGameBadgePrefab"]	= postGameBadgePrefab;

		ArrayList arr = new ArrayList();
		// A null list is written as an empty array, so reading it back gives an empty list rather
		// than null.
		if (dropFailCountAt50thData != null)
		{
			foreach (FailCountData failCountData in dropFailCountAt50thData)
			{
				Hashtable t = new Hashtable();
				failCountData.ToJSON(t);
				arr.Add(t);
			}
		}
		table["dropFailCountAt50thData"] = arr;

		table["fallbackSimpleDropRate"]						= fallbackSimpleDropRate;
		table["fallbackExpectedCreateAmount"]				= fallbackExpectedCreateAmount;
		table["expectedCreateStandardDeviation"]			= expectedCreateStandardDeviation;

		ArrayList arr2 = new ArrayList();
		// Entries are written in list order, one table each.
		foreach (ValueData data in valueDataList)
		{
			Hashtable t = new Hashtable();
			data.ToJSON(t);
			arr2.Add(t);
		}
		table["valueData"] = arr2;
	}
}
