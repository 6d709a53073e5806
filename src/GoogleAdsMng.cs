/*
 * Keeps one persistent AdMob banner across scenes. The first instance to run Start becomes
 * Instance, survives scene loads, requests the banner and hides it at once, while later instances
 * destroy themselves. AdShow and AdHide change visibility only when bHide shows the banner to be
 * in the other state, and AdShow does nothing once PurchaseMng records the no-ads purchase. An
 * interstitial path with a test purchase handler and a set of event handlers that only print
 * complete the class.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class GoogleAdsMng : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance whose Start runs; other code reaches the banner through it.
    /// </summary>
    public static GoogleAdsMng Instance;

	/*コインのpurchase用*/
	public comGetInApp getInApp;

	private BannerView bannerView;
    private InterstitialAd interstitial;
    private static string outputMessage = string.Empty;
    /*バナー表示位置*/
    public AdPosition bannerPosition = AdPosition.Bottom;
	/// <summary>
	/// True while the banner is hidden; repeated AdHide or AdShow calls do nothing because each
	/// checks this first.
	/// </summary>
	private bool bHide;

    private int prevLoadLevel = -1;


    public static string OutputMessage
    {
        set { outputMessage = value; }
    }

    void Start()
    {
        // バナー広告のリクエスト
		if (Instance == null) {
        	Instance = this;
			DontDestroyOnLoad(gameObject);

			// Hiding straight after the request, with bHide set to true, keeps the banner out of
			// sight until AdShow is called.
			RequestBanner();
			//最初は消しておく
			bannerView.Hide();
			bHide = true;
		} else {
			// A duplicate removes itself before creating any banner, so only Instance owns one.
			DestroyImmediate(gameObject);
		}
    }

	private void AdHide()
	{
		// 広告表示オフ
		if (bannerView != null && !bHide) {
			bannerView.Hide();
			bHide = true;
		}
	}

	private void AdShow()
	{
		// 広告表示オン
		if (PurchaseMng.Instance.purchasedNoAd) {
			return;
		}
		if (bannerView != null && bHide) {
			bannerView.Show();
			bHide = false;
		}
	}

	
	private void RequestBanner()
    {
        // 広告ユニットID
	    string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";


        // スマートバナーを作成
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, this.bannerPosition);

        // 広告のイヴェントハンドラ
        bannerView.AdLoaded += this.HandleAdLoaded;
        // These handlers are attached before LoadAd below, so the load result reaches
        // HandleAdLoaded or HandleAdFailedToLoad.
        bannerView.AdFailedToLoad += this.HandleAdFailedToLoad;
        bannerView.AdOpened += this.HandleAdOpened;
        bannerView.AdClosing += this.HandleAdClosing;
        bannerView.AdClosed += this.HandleAdClosed;
        bannerView.AdLeftApplication += this.HandleAdLeftApplication;

        // ロードリクエスト
        bannerView.LoadAd(this.createAdRequest());
    }

    private void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

        // インタースティシャルのインスタンスを初期化
        interstitial = new InterstitialAd(adUnitId);

        // Called when an ad request has successfully loaded.
        interstitial.AdLoaded += this.HandleInterstitialLoaded;
        // Called when an ad request failed to load.
        interstitial.AdFailedToLoad += this.HandleInterstitialFailedToLoad;
        // Called when an ad is shown.
        interstitial.AdOpened += this.HandleInterstitialOpened;
        // Called when the ad is closing.
        interstitial.AdClosing += this.HandleInterstitialClosing;
        // Called when the ad is closed.
        interstitial.AdClosed += this.HandleInterstitialClosed;
        // Called when the ad click caused the user to leave the application.
        interstitial.AdLeftApplication += this.HandleInterstitialLeftApplication;

        GoogleMobileAdsDemoHandler callback = new GoogleMobileAdsDemoHandler();
        interstitial.SetInAppPurchaseHandler(callback);
        
        // インタースティシャルのリクエスト
        interstitial.LoadAd(this.createAdRequest());
    }

    // ロードリクエストの作成(絶対必要)
    private AdRequest createAdRequest()
    {
        // An empty request built with default settings; both ad types load with it.
        return new AdRequest.Builder().Build();
    }


    private void ShowInterstitial()
    {
        // interstitial is only created by RequestInterstitial, which must run first; if the ad has
        // not loaded yet, this just prints a message.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            print("Interstitial is not ready yet.");
        }
    }

    #region バナーイヴェントハンドラ
    public void HandleAdLoaded(object sender, System.EventArgs args)
    {
        print("HandleAdLoaded event received.");

        // Only while the loaded scene index is 2, the sender is shown and hidden again directly,
        // without updating bHide.
        if (Application.loadedLevel == 2)
        {
            BannerView _view = sender as BannerView;
            if (_view != null)
            {
                _view.Show();
                _view.Hide();
            }
        }
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Failures are only printed; no retry is requested.
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleAdOpened(object sender, System.EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, System.EventArgs args)
    {
        print("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, System.EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, System.EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }
    #endregion

    #region 予備の広告用ハンドラ
    /// <summary>
    /// Like the banner handlers, the interstitial handlers only print.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
        print("HandleInterstitialLoaded event received.");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleInterstitialFailedToLoad event received with message: "+ args.Message);
    }

    public void HandleInterstitialOpened(object sender, System.EventArgs args)
    {
        print("HandleInterstitialOpened event received");
    }

    void HandleInterstitialClosing(object sender, System.EventArgs args)
    {
        print("HandleInterstitialClosing event received");
    }

    public void HandleInterstitialClosed(object sender, System.EventArgs args)
    {
        print("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }
    #endregion
}
