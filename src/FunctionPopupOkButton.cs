/*
 * Shows one of several confirmation messages and runs the matching action when OK is pressed. The
 * popup kind comes from the "FunctionPopupType" PlayerPrefs key on each enable, so a caller must
 * store it before enabling the popup. SetFunctionType shows only the label for that kind and picks
 * the OK/Cancel or Cancel-only button set. Execute sends the confirmed action to the ShopPopup or
 * the font manager; theme and coin purchases read their item index from PlayerPrefs at that
 * moment.
 */
using UnityEngine;

public class FunctionPopupOkButton : MonoBehaviour 
{
	public enum FunctionType
	{
		ChangeLangauge = 0,
		ConfirmPurchaseNoAd,
		ConfirmPurchaseTheme,
		NotenoughCoin,
		ConfirmPurchaseCoin,
	}
	public FunctionType functionType { get; protected set; }
	
	public GameObject[] functionLabels;
	public GameObject okCancel;
	public GameObject cancel;
	public ShopPopup shopPopup;

	void OnEnable()
	{
		// 초기에 PlayerPrefs에 저장된 팝업type을 읽는다.
		int type = PlayerPrefs.GetInt( "FunctionPopupType", 0 );
		SetFunctionType( type );
	}

	public void SetFunctionType( int function )
	{
		functionType = (FunctionType)function;

		for( int i = 0; i < functionLabels.Length; ++i )
		{
			functionLabels[i].SetActive( false );
		}
		// functionLabels must hold one entry per enum value, in enum order, because the enum's int
		// value is the index; a stored value past the array's end throws here.
		functionLabels[ (int)functionType ].SetActive( true );

		switch( functionType )
		{
		case FunctionType.ChangeLangauge:
		case FunctionType.ConfirmPurchaseNoAd:
		case FunctionType.ConfirmPurchaseTheme:
		case FunctionType.ConfirmPurchaseCoin:
			okCancel.SetActive( true );
			cancel.SetActive( false );
			break;
		// A shortage of coins offers only Cancel, so Execute has nothing to do for this kind.
		case FunctionType.NotenoughCoin:
			cancel.SetActive( true );
			okCancel.SetActive( false );
			break;
		}
	}

	public void Execute()
	{
		switch( functionType )
		{
			// 언어 변경
		case FunctionType.ChangeLangauge:
			{
				GoogleAdsMng.Instance.SendMessage( "AdHide" );
				SingletonMonoBehaviour<TempFontMng>.Instance.ChangeLangauge();
			}
			break;
		case FunctionType.ConfirmPurchaseNoAd:
			{
				shopPopup.OnClickNoAd();
			}
			break;
		case FunctionType.ConfirmPurchaseTheme:
			{
				// The theme index must already be saved under "PurchaseThemeIndex" when OK is
				// pressed; without it, theme 0 is bought.
				int item = PlayerPrefs.GetInt( "PurchaseThemeIndex", 0 );
				shopPopup.OnClickThemeItem( item );
			}
			break;
		case FunctionType.NotenoughCoin:
			break;
		case FunctionType.ConfirmPurchaseCoin:
			{
				int item = PlayerPrefs.GetInt( "PurchaseCoinIndex", 0 );
				shopPopup.OnClickCoin( item );
			}
			break;
		}
	}
}
