// Stand-in for the ads, billing and network plugin: there is no store here, so it answers unpaid.
using System;
using System.Net.NetworkInformation;

public enum AdType { kAdTypeAll }
public enum SkuType { kSkuTypeManaged }

public class PluginManager
{
	public static PluginManager Instance = new PluginManager ();
	public static bool netAvailable = NetworkInterface.GetIsNetworkAvailable ();
	public bool IsAdRemovedByIAP, isIap;
	public InternalSDK internalSDk = new InternalSDK ();
	public event Action<AdType> OnAdsRemoveHandler;
	public event Action<string> OnPurchaseSuccessEvent, OnRestoreSuccessEvent;
	public event Action<string[]> OnRestoreQuerySuccessEvent;
	public event Action OnStartIapEvent, OnEndIapEvent, OnProductsNotReadyEvent;

	public void AddNetworkCheckCallBack (Action<string> callBack)
	{
		netAvailable = NetworkInterface.GetIsNetworkAvailable ();
		callBack (netAvailable ? "online" : "offline");
	}

	public void PurchaseById (string id, SkuType type)
	{
		OnStartIapEvent?.Invoke ();
		OnProductsNotReadyEvent?.Invoke ();
		OnEndIapEvent?.Invoke ();
	}

	public void RestoreAllPurchases ()
	{
		OnStartIapEvent?.Invoke ();
		OnRestoreQuerySuccessEvent?.Invoke (new string[0]);
		OnEndIapEvent?.Invoke ();
	}

	public void RemoveAllAds ()
	{
		IsAdRemovedByIAP = true;
		OnAdsRemoveHandler?.Invoke (AdType.kAdTypeAll);
	}

	// Only the tests report a purchase or a restore as paid.
	internal void Paid (string id) { OnPurchaseSuccessEvent?.Invoke (id); }
	internal void Restored (string[] ids) { OnRestoreQuerySuccessEvent?.Invoke (ids); }
}

public class InternalSDK
{
	public void popAlertDialog (string message) { Console.WriteLine ("dialog: " + message); }
}
