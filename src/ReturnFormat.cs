/*
 * Formats prices for labels: whole units with thousands separators, e.g. 12500.7 gives 12,500.
 */
using UnityEngine;

public static class ReturnFormat
{
	public static string Money(float _price)
	{
		return Mathf.FloorToInt(_price).ToString("#,0",System.Globalization.CultureInfo.InvariantCulture);
	}
}
