// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): a load always succeeds with a
// blank ad; Show and Hide only keep a visible flag and log. No ad network is reached.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public interface IInAppPurchaseResult
	{
		void FinishPurchase();
	}

	public interface IInAppPurchaseHandler
	{
		void OnInAppPurchaseFinished(IInAppPurchaseResult result);
		bool IsValidPurchase(string sku);
		string AndroidPublicKey { get; }
	}

	public abstract class AdView
	{
		readonly string kind;
		bool loaded;

		public bool visible { get; private set; }

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		protected AdView(string kind) { this.kind = kind; }

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			if (AdLoaded != null) AdLoaded(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }
		public void Show() { visible = true; Debug.Log(kind + ": shown"); }
		public void Hide() { visible = false; Debug.Log(kind + ": hidden"); }
	}

	public class BannerView : AdView
	{
		/// <summary>Host-side: the last banner made, for the host's show command.</summary>
		public static BannerView last;

		public BannerView(string adUnitId, AdSize size, AdPosition position) : base("Banner") { last = this; }
	}

	public class InterstitialAd : AdView
	{
		public static InterstitialAd last;

		public InterstitialAd(string adUnitId) : base("Interstitial") { last = this; }

		public void SetInAppPurchaseHandler(IInAppPurchaseHandler handler) { }
	}
}
