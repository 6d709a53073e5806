/*
 * Keeps the player's purchase state: the no-ad flag, which themes are owned, the selected theme
 * and the coin count. It loads this state from AppDataMng at Awake and writes each change back.
 * No-ad and coin-pack purchases run as coroutines on GoogleAdsMng's in-app object. Their success
 * or failure handlers persist the result, call the one stored caller callback and log analytics.
 * Themes are paid for in coins through GetCoin. The loaded state and the no-ad purchase are
 * announced to observers registered through the base class.
 */
using UnityEngine;
using System;

public class PurchaseMng : SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>
{
	/// <summary>
	/// Each value's integer is the index of its observer list in the base class, so values must
	/// stay consecutive from zero.
	/// </summary>
	public enum Event
	{
		UpdatedInfo = 0,
		PurchasedNoAd,
		PurchasedCoin,
		PurchasedTheme,
	}

	[System.Serializable]
	public class ItemInfo
	{
		public int id;
		public string itemName;
	}

	public ItemInfo noAdItem = null;
	public ItemInfo[] coinItemItems;
	public ItemInfo[] themeItemItems;

	public bool purchasedNoAd { get; protected set; }
	public int theme { get; protected set; }
	public int themeNum = 11;
	private bool[] purchasedTheme = null;
	/// <summary>
	/// Returns false before Initiate builds the array, or for an index at or past themeNum.
	/// </summary>
	public bool IsPurchasedTheme(uint idx)
	{
		return (purchasedTheme != null && idx < purchasedTheme.Length ? purchasedTheme[idx] : false);
	}

	public bool updatedInfo { get; protected set; }

	public delegate void InApResultCallback(bool success);

	/// <summary>
	/// Holds one callback, so a purchase started before the previous one finishes replaces the
	/// earlier caller's callback.
	/// </summary>
	private InApResultCallback inapCallback;

	#region mng_func

	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad(gameObject);

		Initiate();
	}

	public void Initiate()
	{
		purchasedNoAd = AppDataMng.GetBool("PurchasedNoAd");

		if (themeNum > 0)
		{
			// Theme 0 is written as owned before the loop reads it, so it always loads as
			// purchased.
			AppDataMng.SetBool ("PurchasedTheme_00", true);
			purchasedTheme = new bool[themeNum];

			for (int idx = 0; idx < themeNum; ++idx) 
			{
				// D02 pads the index, e.g. idx 3 gives "PurchasedTheme_03"; each flag is also
				// mirrored into PlayerPrefs as 1 or 0.
				string keyName = string.Format("PurchasedTheme_{0:D02}", idx);
				purchasedTheme [idx] = AppDataMng.GetBool (keyName);

				PlayerPrefs.SetInt (keyName, purchasedTheme [idx] == true ? 1 : 0);
			}

			// Selected theme and coins load only inside this branch, so with themeNum 0 both keep
			// their previous values.
			theme = AppDataMng.GetInt ("SelectedTheme");
			BallMng_valdero.theme = theme;

			DefineCurlliard.Define.m_coins = AppDataMng.GetInt("Coin");
			PlayerPrefs.SetInt ("Coin", DefineCurlliard.Define.m_coins);
		}
		if(purchasedNoAd && GoogleAdsMng.Instance != null)
			GoogleAdsMng.Instance.SendMessage("AdHide");

		// Called last so UpdatedInfo observers see every field already loaded.
		ResponseUpdateInfo();
	}


	#endregion

	#region IAP func

	public void PurchaseNoAd(InApResultCallback callback)
	{
		inapCallback = callback;
		StartCoroutine(GoogleAdsMng.Instance.getInApp.BuyItem(noAdItem.id, OnSuccessNoAd, OnFailedNoAd));
	}

	private void OnSuccessNoAd(int id)
	{
		// Persisted before the callback and the event, so handlers that read the flag or storage
		// see the purchase.
		purchasedNoAd = true;
		AppDataMng.SetBool("PurchasedNoAd", purchasedNoAd);
		if(inapCallback != null)
			inapCallback (true);
		ResponseToObserver (PurchaseMng.Event.PurchasedNoAd, null);
		GoogleAdsMng.Instance.SendMessage("AdHide");

		SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent
		(SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.currentSceneName, noAdItem.itemName, noAdItem.itemName, IsCondition.cond_Shopping);
	}

	private void OnFailedNoAd()
	{
		if (inapCallback != null)
			inapCallback (false);
	}

	public void PurchaseTheme(int themeIdx)
	{
		DT_Shop_Theme_Info shopInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetShopInfo (themeItemItems[themeIdx].id.ToString());

		// GetCoin with the negated price deducts it and flushes, e.g. a price of 300 with 1000
		// coins leaves 700.
		AppDataMng.SetBool(string.Format("PurchasedTheme_{0:D02}", themeIdx), true);
		purchasedTheme [themeIdx] = true;
		GetCoin (-shopInfo.m_ThemePrice);

		SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent
		(SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.currentSceneName,
		 themeItemItems[themeIdx].itemName,
		 themeItemItems[themeIdx].itemName,
		 IsCondition.cond_Shopping);
	}

	public void PurchaseCoin(int coinItemIdx, InApResultCallback callback)
	{
		inapCallback = callback;
		StartCoroutine(GoogleAdsMng.Instance.getInApp.BuyItem(coinItemItems[coinItemIdx].id, OnSuccessCoin, OnFailedCoin));
	}

	private void OnSuccessCoin(int id)
	{
		// Writes the current m_coins to storage; this handler does not change the count itself.
		AppDataMng.SetInt("Coin", DefineCurlliard.Define.m_coins);

		if (inapCallback != null)
			inapCallback (true);
		
		// Maps the bought id back to its coinItemItems entry for analytics; an id not in the list
		// skips the log.
		int idx = -1;
		for (int i = 0; i < coinItemItems.Length; i++) {
			if (coinItemItems [i].id == id) {
				idx = i;
				break;
			}
		}

		if (idx >= 0) {
			
			DT_IAP_Appstore_Info iapInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo (id.ToString());
			string _item = coinItemItems[idx].itemName + iapInfo.m_ItemValue;
			SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent
			(SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.currentSceneName, _item, _item, IsCondition.cond_Shopping);
		}
	}

	private void OnFailedCoin()
	{
		if (inapCallback != null)
			inapCallback (false);
	}

	public void SelectTheme(int themeIdx)
	{
		theme = themeIdx;
		// The ball manager's static theme is set too, so both hold the same value.
		BallMng_valdero.theme = theme;

		AppDataMng.SetInt("SelectedTheme", theme);
		AppDataMng.Flush();
	}

	public void  GetCoin(int coin)
	{
		DefineCurlliard.Define.m_coins += coin;
		AppDataMng.SetInt("Coin", DefineCurlliard.Define.m_coins);
		AppDataMng.Flush();
	}

	#endregion

	public void ResponseUpdateInfo()
	{
		updatedInfo = true;

		ResponseToObserver (PurchaseMng.Event.UpdatedInfo, null);
	}

}
