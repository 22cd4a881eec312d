/*
 * Reads string preferences; the food name comes from the food key and is empty when that key is
 * unset.
 */
using UnityEngine;

public static class GlobalDataManager
{
	public static string GetData (string key, string defaultValue)
	{
		return PlayerPrefs.GetString (key, defaultValue);
	}

	public static string getFoodName ()
	{
		return GetData ("food", "");
	}
}
