/*
 * Runs the shop panel. At start it greys out products already bought and slides in the title, then
 * the decorations button, then the no-ads and unlock-all buttons. While enabled, it listens to the
 * plugin's purchase events. Each purchase is stored as PlayerPrefs key equal to the product id
 * with value 1. CheckIapId spreads unlock-all to the other products and promotes three separate
 * purchases to unlock-all, then greys the buttons again. Destroying the panel calls
 * shopDestoryCall.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShopController : MonoBehaviour
{
	public RectTransform title;
	public RectTransform allFoods;
	public RectTransform allDecorations;
	public RectTransform noAds;
	public RectTransform unlockAll;

	bool isBannerAdVisibleBeforeLoading;

	public UnityEngine.Events.UnityAction shopDestoryCall;
	void Start ()
	{
		CheckButtonGray ();

		AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in");
		// Each tween starts from the previous one's OnComplete. The order is title, then
		// decorations, then no-ads and unlock-all together. allFoods is not animated here.
		title.DOAnchorPosY (-40, .5f).SetDelay(.5f).SetEase(Ease.OutBack).OnComplete(()=>
			{
				AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in");
				allDecorations.DOAnchorPosX (170, .5f).SetDelay (.1f).SetEase (Ease.OutBack).OnComplete (() =>
					{
						AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in");
						noAds.DOAnchorPosY(150, .5f).SetDelay(.1f).SetEase(Ease.OutBack);
						unlockAll.DOAnchorPosY(300, .5f).SetDelay(.1f).SetEase(Ease.OutBack);
					});
			});
	}

	void OnEnable()
	{
		// Subscriptions are paired with OnDisable, so a hidden or destroyed shop stops receiving
		// purchase callbacks.
		PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
		PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
		PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;
		PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
		PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
		PluginManager.Instance.OnProductsNotReadyEvent += OnProductsNotReady;
	}

	void OnDisable()
	{
		PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
		PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
		PluginManager.Instance.OnRestoreSuccessEvent -= OnRestoreSuccess;
		PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
		PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
		PluginManager.Instance.OnProductsNotReadyEvent -= OnProductsNotReady;
	}

	void OnDestroy()
	{
		if (shopDestoryCall != null)
			shopDestoryCall ();

		if (isBannerAdVisibleBeforeLoading)
		{
		}
	}

	public void UnlockAllFood()
	{
		RequestIAP (IAPManager.iapIDUnlockFoods);
	}
	public void UnlockAllDecorations()
	{
		RequestIAP (IAPManager.iapIDUnlockDecorations);
	}
	public void UnlockNoAds()
	{
		RequestIAP (IAPManager.iapIDNOAds);
	}
	public void UnlockAll()
	{
		RequestIAP (IAPManager.iapIDUnlockAll);
	}

	public void Restore()
	{
		PluginManager.Instance.RestoreAllPurchases ();
	}

	void RequestIAP(string iapId)
	{
		// Any non-zero stored flag counts as bought. The user is alerted and no request is sent.
		if (PlayerPrefs.GetInt (iapId, 0) != 0)
		{
			PluginManager.Instance.internalSDk.popAlertDialog ("You've already purchased the items.");
			return;
		}
			
		if (PluginManager.netAvailable)
		{
			PluginManager.Instance.PurchaseById (iapId, SkuType.kSkuTypeManaged);
		}
		else
		{
			PluginManager.Instance.internalSDk.popAlertDialog ("Please connect to internet and try again!");
		}
	}

	public void Back()
	{
		Destroy (gameObject);
	}

	void OnPurchaseSuccess(string iapId)
	{
		// The flag is saved before CheckIapId runs, so the unlock-all check sees this purchase.
		PlayerPrefs.SetInt (iapId, 1);
		PlayerPrefs.Save ();
		CheckIapId (iapId);
	}

	void OnPurchaseFailed(string iapId)
	{
	}

	void OnPurchaseCancelled(string iapId)
	{
	}

	void OnRestoreFailed(string iapId)
	{
	}

	void OnRestoreQuerySuccess(string[] iapIds)
	{
		// A null or empty restore list stores nothing, but preferences are still saved below.
		if (iapIds != null && iapIds.Length > 0)
		{
			for (int i = 0; i < iapIds.Length; i++)
			{
				var iapId = iapIds [i];
				PlayerPrefs.SetInt (iapIds [i], 1);
				CheckIapId (iapId);
			}
		}
		else
		{
		}
		PlayerPrefs.Save ();
	}

	void OnRestoreSuccess(string iapId)
	{
	}

	void OnRestoreCancelled(string iapId)
	{
		
	}

	void OnNoRestore()
	{
		
	}

	void OnProductRequestBegin()
	{
		// The blocking layer is shown and removed only when not running on the iPhone player.
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			BlockLayer.Show ();
		}
	}

	void OnProductRequestEnd()
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			BlockLayer.Remove (2);
		}
	}

	void OnProductsNotReady()
	{
		PluginManager.Instance.internalSDk.popAlertDialog ("Purchase not ready.");
	}

	void CheckIapId(string iapId)
	{
		Debug.Log ("CheckIapId:" + iapId + "iap:" + IAPManager.iapIDUnlockAll);
		Debug.Log ("Equals:" + iapId.Equals (IAPManager.iapIDUnlockAll));
		Debug.Log ("compare:" + iapId.CompareTo (IAPManager.iapIDUnlockAll));
		// Unlock-all writes all four flags and marks ads as removed by purchase. The later checks
		// then grey every button.
		if (iapId.Equals(IAPManager.iapIDUnlockAll))
		{
			PlayerPrefs.SetInt (IAPManager.iapIDUnlockAll, 1);
			PlayerPrefs.SetInt (IAPManager.iapIDUnlockDecorations, 1);
			PlayerPrefs.SetInt (IAPManager.iapIDUnlockFoods, 1);
			PlayerPrefs.SetInt (IAPManager.iapIDNOAds, 1);
			PluginManager.Instance.IsAdRemovedByIAP = true;
			Debug.Log ("CheckIapId unlock all");
		}
		else if(iapId.Equals(IAPManager.iapIDUnlockFoods))
		{
			if (PlayerPrefs.GetInt (IAPManager.iapIDUnlockFoods, 0) == 0)
			{
				PlayerPrefs.SetInt (IAPManager.iapIDUnlockFoods, 1);
			}
		}
		else if(iapId.Equals(IAPManager.iapIDUnlockDecorations))
		{
			if (PlayerPrefs.GetInt (IAPManager.iapIDUnlockDecorations, 0) == 0)
			{
				PlayerPrefs.SetInt (IAPManager.iapIDUnlockDecorations, 1);
			}
		}
		else if(iapId.Equals(IAPManager.iapIDNOAds))
		{
			PlayerPrefs.SetInt (IAPManager.iapIDNOAds, 1);
			PluginManager.Instance.RemoveAllAds ();
			PluginManager.Instance.IsAdRemovedByIAP = true;
		}
		PlayerPrefs.Save ();
		CheckOtherIAPMakeUnlockAll ();
		CheckButtonGray ();
	}

	void CheckOtherIAPMakeUnlockAll()
	{
		// GetInt returns 0 for missing keys. Example: foods 1, decorations 1 and no-ads 1 all
		// exceed 0, so the unlock-all flag is set and the next CheckButtonGray greys all four
		// buttons.
		bool isAll = (PlayerPrefs.GetInt (IAPManager.iapIDUnlockFoods) > 0) &&
			(PlayerPrefs.GetInt (IAPManager.iapIDUnlockDecorations) > 0) &&
			(PlayerPrefs.GetInt (IAPManager.iapIDNOAds) > 0);
		
		if(isAll)
		{
			PlayerPrefs.SetInt (IAPManager.iapIDUnlockAll, 1);
			PlayerPrefs.Save ();
		}
	}

	void CheckButtonGray()
	{
		// Once unlock-all is owned, every button is greyed and the per-product checks are skipped.
		if (PlayerPrefs.GetInt (IAPManager.iapIDUnlockAll) > 0)
		{
			MakeAllButtonGray ();
			return;
		}
		
		if (PlayerPrefs.GetInt (IAPManager.iapIDUnlockFoods) > 0)
		{
			MakeButtonGray (allFoods);
		}
		if(PlayerPrefs.GetInt (IAPManager.iapIDUnlockDecorations) > 0)
		{
			MakeButtonGray (allDecorations);
		}
		if (PlayerPrefs.GetInt (IAPManager.iapIDNOAds) > 0)
		{
			MakeButtonGray (noAds);
		}
	}

	void MakeAllButtonGray()
	{
		MakeButtonGray (unlockAll);
		MakeButtonGray (noAds);
		MakeButtonGray (allFoods);
		MakeButtonGray (allDecorations);
	}

	void MakeButtonGray(RectTransform rectTr)
	{
		foreach (var image in rectTr.GetComponentsInChildren<Image>())
		{
			image.color = new Color (.6f, .6f, .6f, 1);
			// With raycastTarget off, the images stop catching taps, so a greyed button can no
			// longer be pressed.
			image.raycastTarget = false;
		}
	}
}
