/*
 * Drives the shop screen, which offers the coin balance, a no-ad purchase, theme items and coin
 * packs. Setting refreshes all of it from PurchaseMng, the data table and PlayerPrefs, and runs on
 * each enable and on each UpdatedInfo event. The purchase handlers enable lockScreen and leave it
 * on until the purchase callback clears it. FunctionPopupOkButton calls OnClickNoAd,
 * OnClickThemeItem and OnClickCoin after the user confirms. Paging on show and hide works the same
 * way as in MissionPopup.
 */
using UnityEngine;

public class ShopPopup : ObserverComponent 
{
	public UIPanel panelScroll;
	public UILabel labelCoin;
	public GameObject btnNoAd;
	public GameObject applyObjNoAd;
	public UILabel labelNoAdValue;
	public CustomUICenterOnChild childCenterObj;
	public GameObject[] allItems;

	public GameObject noAdAppliedObj;
	public UILabel[] labelThemeItemValue;
	public GameObject[] buyBtnObj;
	public GameObject[] appliedObj;
	public GameObject[] purchasedObj;
	public BoxCollider[] themeSelCollier;

	public UILabel[] labelCoinItemValue;
	public UILabel[] labelCoinItemPrice;
	public BoxCollider lockScreen;

	public int maxNumInPage = 5;

	void Setting()
	{
		labelCoin.text = DefineCurlliard.Define.m_coins.ToString();

		btnNoAd.SetActive( !PurchaseMng.Instance.purchasedNoAd );
		applyObjNoAd.SetActive( PurchaseMng.Instance.purchasedNoAd );
		if( !PurchaseMng.Instance.purchasedNoAd )
		{
			if( SingletonMonoBehaviour<DataTableManager>.Instance != null )
			{
				// The no-ad product is IAP table entry 0.
				DT_IAP_Appstore_Info iapInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo( 0 );
				// A price string saved in PlayerPrefs under the product ID takes priority.
				// Otherwise the table's US price is shown with two decimals, for example 0.99
				// becomes "$0.99".
				if( PlayerPrefs.HasKey( iapInfo.m_ProductID ) )
				{
					labelNoAdValue.text = PlayerPrefs.GetString( iapInfo.m_ProductID );
				}
				else
				{
					labelNoAdValue.text = string.Format( "${0:F2}", iapInfo.m_PirceUS );
				}
			}
		}

		if( SingletonMonoBehaviour<DataTableManager>.Instance != null )
		{
			for( int i = 0; i < labelThemeItemValue.Length; ++i )
			{
				// labelThemeItemValue[i] matches themeItemItems[i], so the manager must hold at
				// least as many theme items as there are labels.
				DT_Shop_Theme_Info shopInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetShopInfo( PurchaseMng.Instance.themeItemItems[i].id.ToString() );
				labelThemeItemValue[i].text = shopInfo.m_ThemePrice.ToString();
			}
		}
		
		for( int i = 0; i < appliedObj.Length; ++i )
		{
			appliedObj[i].SetActive(false);
		}
		// Only the current theme gets the applied marker, so the theme value must be a valid index
		// into appliedObj.
		appliedObj[ PurchaseMng.Instance.theme ].SetActive(true);

		for( int i = 0; i < purchasedObj.Length; ++i )
		{
			// purchasedObj, buyBtnObj and themeSelCollier are indexed in parallel and must be at
			// least as long as purchasedObj. The selection collider is enabled only for owned
			// themes.
			bool isPurchased = PurchaseMng.Instance.IsPurchasedTheme( (uint)i );
			purchasedObj[i].SetActive( isPurchased );
			buyBtnObj[i].SetActive( !isPurchased );
			themeSelCollier[i].enabled = isPurchased;
		}

		if( SingletonMonoBehaviour<DataTableManager>.Instance != null )
		{
			for( int i = 0; i < labelCoinItemValue.Length; ++i )
			{
				DT_IAP_Appstore_Info iapInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo( PurchaseMng.Instance.coinItemItems[i].id.ToString() );
				// For example, an item value of 500 shows as "x 500".
				labelCoinItemValue[i].text = "x " + iapInfo.m_ItemValue.ToString();
				if( PlayerPrefs.HasKey( iapInfo.m_ProductID ) )
				{
					labelCoinItemPrice[i].text = PlayerPrefs.GetString( iapInfo.m_ProductID );
				}
				else
				{
					labelCoinItemPrice[i].text = string.Format( "${0:F2}", iapInfo.m_PirceUS );
				}
			}
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// The current coin count is saved every time the shop opens.
		PlayerPrefs.SetInt( "Coin", DefineCurlliard.Define.m_coins );

		Setting();
		panelScroll.clipping = UIDrawCall.Clipping.SoftClip;
		// For example, with 8 items and a page of 5, items 5 to 7 stay hidden until OnEndShow.
		for( int i = maxNumInPage; i < allItems.Length; ++i )
		{
			allItems[i].gameObject.SetActive( false );
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		for( int i = 0; i < maxNumInPage && i < allItems.Length; ++i )
		{
			allItems[i].gameObject.SetActive( true );
		}
	}
	
	protected override void RegistToObserver()
	{
		PurchaseMng.Instance.RegistObserver( this, OnUpdatedPurchasedInfo, PurchaseMng.Event.UpdatedInfo );
	}

	protected override void DeregistFromObserver()
	{
		if( PurchaseMng.Instance != null )
		{
			PurchaseMng.Instance.DeregistObserver( this, PurchaseMng.Event.UpdatedInfo );
		}
	}
	
	void OnUpdatedPurchasedInfo( object result )
	{
		Setting();
	}
	
	public void OnEndShow()
	{
		for( int i = maxNumInPage; i < allItems.Length; ++i )
		{
			allItems[i].gameObject.SetActive( true );
		}

		childCenterObj.enabled = true;
	}
	
	public void PrepareHide()
	{
		int centeredIndex = -1;
		for( int i = 0; i < allItems.Length; ++i )
		{
			if( object.ReferenceEquals( childCenterObj.centeredObject, allItems[i] ) ){
				centeredIndex = i;
				break;
			}
		}
		if( centeredIndex < 0 )
		{
			// If no item is centered, the list is treated as centered on the middle of the first
			// page.
			centeredIndex = maxNumInPage / 2;
		}
		
		int compensation = maxNumInPage / 2;
		// For example, centered on 4 with a page of 5, only items 2 to 6 stay visible.
		for( int i = 0; i < centeredIndex - compensation; ++i )
		{
			allItems[i].SetActive( false );
		}
		for( int i = centeredIndex + compensation + 1; i < allItems.Length; ++i )
		{
			allItems[i].SetActive( false );
		}
		panelScroll.clipping = UIDrawCall.Clipping.None;
		childCenterObj.enabled = false;
	}
	
	public void OnClickNoAd()
	{
		lockScreen.enabled = true;
		PurchaseMng.Instance.PurchaseNoAd( OnResultNoAd );
	}
	
	void OnResultNoAd( bool success )
	{
		Debug.Log( "OnResultNoAd. success: " + success); 
		lockScreen.enabled = false;
		// The button state is read back from the manager whatever the outcome was.
		btnNoAd.SetActive( !PurchaseMng.Instance.purchasedNoAd );
		applyObjNoAd.SetActive( PurchaseMng.Instance.purchasedNoAd );
	}

	public void OnClickThemeItem( int idx )
	{
		PurchaseMng.Instance.PurchaseTheme( idx );
		purchasedObj[idx].SetActive( true );
		themeSelCollier[idx].enabled = true;
		buyBtnObj[idx].SetActive( false );
		// The coin label and the saved coin count are read again after PurchaseTheme.
		labelCoin.text = DefineCurlliard.Define.m_coins.ToString();

		PlayerPrefs.SetInt( "Coin", DefineCurlliard.Define.m_coins );
	}

	public void OnClickCoin( int idx )
	{
		lockScreen.enabled = true;
		PurchaseMng.Instance.PurchaseCoin( idx, OnResultCoin );
	}

	void OnResultCoin( bool s )
	{
		lockScreen.enabled = false;

		labelCoin.text = DefineCurlliard.Define.m_coins.ToString();
	}

	public void SelectTheme( int idx )
	{
		int now = PurchaseMng.Instance.theme;
		// Choosing the theme that is already applied does nothing. Otherwise the new theme shows
		// as applied, and the old one goes back to purchased.
		if( now != idx )
		{
			PurchaseMng.Instance.SelectTheme( idx );
			appliedObj[idx].SetActive( true );
			purchasedObj[idx].SetActive( false );
			purchasedObj[now].SetActive( true );
			appliedObj[now].SetActive( false );
		}
	}
}
