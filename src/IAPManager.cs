/*
 * Tells whether an in-app purchase is unlocked from the integer preference stored under its
 * product id: any nonzero value counts, and a missing key counts as locked.
 */
using UnityEngine;

public class IAPManager
{
	public static IAPManager instance = new IAPManager ();
	public static string iapIDNOAds = "noads";
	public static string iapIDUnlockFoods = "unlockfoods";
	public static string iapIDUnlockDecorations = "unlockdecorations";
	public static string iapIDUnlockAll = "unlockall";

	public bool isIAPUnlock (string iapId)
	{
		return PlayerPrefs.GetInt (iapId, 0) != 0;
	}
}
