/*
 * Plays the starter (lobby) scene: the boot of its managers, the mission timer and reminders,
 * mission popup paging, shop purchases, language change, mode selection, and layout and page
 * scrolling. Tests seed PlayerPrefs or the UI culture before Start, and then check labels, saved
 * prefs, static Define fields and the events sent by FSMs.
 */
using System;
using System.Globalization;
using System.Linq;
using DefineCurlliard;
using UnityEngine;
using Xunit;

public class LobbyTests : Play
{
	[Fact]
	public void BootStartsTheManagers()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		// The ko-KR UI culture makes the boot choose Korean. It is restored in the finally block
		// even if the start fails.
		CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
		try
		{
			PlayerPrefs.SetInt("Coin", 250);
			// A stored receipt for product 30001 is redeemed at boot: 250 coins become 350, and
			// both storage keys are removed.
			PlayerPrefs.SetString("ReceiptStorage", "receipt-1");
			PlayerPrefs.SetInt("ProductIDStorage", 30001);
			Start();
			Do("wait 1");
		}
		finally { CultureInfo.CurrentUICulture = culture; }

		Assert.Equal(Langauge.KOREA, Define.m_language);
		Assert.Equal("상점", Text("ShopTitleLabel"));
		Assert.Equal(350, Define.m_coins);
		Assert.False(PlayerPrefs.HasKey("ReceiptStorage") || PlayerPrefs.HasKey("ProductIDStorage"));
		Assert.Equal("11", Text("MissionNumberLabel"));
		// The boot is expected to make ten SetNotification calls to the Android plugin.
		Assert.Equal(10, AndroidJavaClass.calls.Count(c => c.Contains("SetNotification")));
		Assert.False(Shown("LoadingCover"));
		Assert.False(GoogleMobileAds.Api.BannerView.last.visible);
		Assert.True(UnityEngine.Advertisements.Advertisement.IsReady());
		GoogleAnalyticsV4 analytics = Obj("GoogleAnalyticsMng").GetComponent<GoogleAnalyticsV4>();
		Assert.Contains("session start", analytics.hits);

		Do("event Mode10Button Click", "wait 1");
		// Picking the ten-round mode loads Main_valdero and logs a screen hit for it.
		Assert.Contains("screen Main_valdero", analytics.hits);
	}

	[Fact]
	public void MissionDialogCountsDownAndTakesANewMission()
	{
		long now = DateTime.Now.Ticks;
		PlayerPrefs.SetInt(MissionMng.KEY_MISSION_COMPLETE, 1);
		PlayerPrefs.SetString(MissionMng.KEY_MISSION_PRIMENUM, "37");
		PlayerPrefs.SetString(MissionMng.KEY_MISSION_DATE, (now - TimeSpan.TicksPerHour).ToString());
		// Expiry is two hours ahead, so the timer shows just under 02:00, between 01:59'50" and
		// 01:59'59".
		PlayerPrefs.SetString(MissionMng.KEY_EXPIRE_DATE, (now + 2 * TimeSpan.TicksPerHour).ToString());
		// A reminder that fires half a second after the start.
		PlayerPrefs.SetString("SCHEDULED_NOTI_0", (now + TimeSpan.TicksPerSecond / 2) + "_" + (now + TimeSpan.TicksPerDay) + "_53");
		// The count tells the managers that one scheduled reminder is stored.
		PlayerPrefs.SetInt("SCHEDULED_NOTI_NUM", 1);
		Start();

		Assert.False(Shown("MissionGroup"));
		string timer = Text("MissionTimerLabel");
		Assert.Matches("^01:59'5[0-9]\"$", timer);
		Do("wait 1.05");
		Assert.NotEqual(timer, Text("MissionTimerLabel"));

		// The reminder's time comes on the device's clock; then the managers poll every 5 seconds.
		System.Threading.Thread.Sleep(600);
		// Eleven seconds covers at least two 5 s polls, after which the reminder's mission 53
		// appears and MissionButton receives Setting.
		Do("wait 11");
		Assert.Equal("53", Text("MissionNumberLabel"));
		Assert.Contains("Setting", Fsm("MissionButton").sentEvents);
	}

	[Fact]
	public void MissionPopupPagesItsItemsAndCloses()
	{
		Start();
		Do("wait 1", "event MissionButton Click", "wait 0.1");
		string[] items = Engine.Objects.Where(o => o.name.StartsWith("MissionItem") && o.GetComponent<MissionPopupItem>() != null).Select(o => o.name).ToArray();
		// Seven items are built, but only five are active while the popup opens.
		Assert.Equal(7, items.Length);
		Assert.Equal(5, Engine.Objects.Count(o => o.GetComponent<MissionPopupItem>() != null && o.activeInHierarchy));
		Assert.StartsWith("Mission reward", Text("MissionItemLabel"));

		Do("send MissionPopup OnEndShow", "wait 0.1");
		// OnEndShow activates all seven items, and PrepareHide cuts them back to the page that
		// stays visible.
		Assert.Equal(7, Engine.Objects.Count(o => o.GetComponent<MissionPopupItem>() != null && o.activeInHierarchy));
		Do("send MissionPopup PrepareHide");
		// The second item is centred, so the page keeps the items 0 to 3.
		Assert.Equal(4, Engine.Objects.Count(o => o.GetComponent<MissionPopupItem>() != null && o.activeInHierarchy));
		Do("close MissionPopup");
		Assert.False(Shown("MissionPopup"));
	}

	[Fact]
	public void ShopBuysThemesAndLeavesStorePurchasesUnpaid()
	{
		PlayerPrefs.SetInt("Coin", 250);
		Start();
		Do("wait 1", "open ShopPopup");
		Assert.Equal("250", Text("ShopCoinLabel"));
		Assert.Equal("$0.99", Text("NoAdPriceLabel"));
		Assert.Equal("300", Text("ThemePrice_03"));
		Assert.Equal("x 500", Text("CoinPackValue_1"));
		Assert.Equal("$2.99", Text("CoinPackPrice_1"));
		Assert.True(Shown("Applied_00"));
		Assert.False(Shown("Owned_01"));

		Do("event BuyButton_01 Click", "wait 0.1");
		Assert.True(Shown("OkCancel"));
		Do("event OkButton Click");
		// Theme 01 costs 100, so 250 coins become 150, and the theme is saved as purchased.
		Assert.Equal(150, Define.m_coins);
		Assert.True(Shown("Owned_01"));
		Assert.Equal(1, PlayerPrefs.GetInt("PurchasedTheme_01"));

		Do("event BuyButton_04 Click", "wait 0.1");
		// Theme 04 costs more than the 150 left, so a not-enough-coins message shows instead of
		// the confirm dialog.
		Assert.True(Shown("FunctionLabel_NotenoughCoin"));
		Assert.False(Shown("OkCancel"));
		Do("event CancelButton Click");
		Assert.Equal(150, Define.m_coins);
		Assert.False(Shown("Owned_04"));

		// An unowned theme's item can't be tapped, and a typed purchase message reaches nothing.
		Do("event ThemeItem_02 Click", "send PurchaseMng OnSuccessNoAd 30000", "send FunctionPopup SetFunctionType 2", "send ShopPopup SelectTheme 2");
		Assert.True(Shown("Applied_00"));
		Assert.False(PlayerPrefs.HasKey("SelectedTheme") || PlayerPrefs.HasKey("PurchasedNoAd"));
		Assert.False(Shown("FunctionPopup"));

		Do("event ThemeItem_01 Click");
		Assert.True(Shown("Applied_01"));
		Assert.False(Shown("Applied_00"));
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedTheme"));
		// Tapping an owned theme applies it, saves SelectedTheme, and sets the static theme used
		// by the game.
		Assert.Equal(1, BallMng_valdero.theme);

		Do("event NoAdButton Click", "event OkButton Click", "wait 0.1");
		// The no-ad purchase is not granted without a store success, yet ShopLock's collider is
		// off again afterwards.
		Assert.False(PurchaseMng.Instance.purchasedNoAd);
		Assert.False(Obj("ShopLock").GetComponent<BoxCollider>().enabled);
		Do("event CoinPackButton_0 Click", "event OkButton Click", "wait 0.1");
		Assert.Equal(150, Define.m_coins);

		InAppAndroidMng.SucceedNextPurchase("receipt-2");
		Do("event CoinPackButton_0 Click", "event OkButton Click", "wait 0.1");
		// Once the next store purchase is made to succeed, pack 0 adds 100: 150 becomes 250, and
		// the shop label follows.
		Assert.Equal(250, Define.m_coins);
		Assert.Equal("250", Text("ShopCoinLabel"));
	}

	[Fact]
	public void LanguageChangeReloadsTheLobbyAndHolds()
	{
		Start();
		Do("wait 1");
		Assert.Equal("SHOP", Text("ShopTitleLabel"));
		// Each tap takes a frame: the popup it opens has started by the next one.
		Do("open ShopPopup", "event KoreanButton Click");
		Assert.Contains("FunctionLabel_ChangeLangauge: Change the language?", Shows());
		Do("event OkButton Click", "wait 0.5");
		Assert.Equal("상점", Text("ShopTitleLabel"));
		// The chosen language is saved as an int under CurlliardLanguage.
		Assert.Equal((int)Langauge.KOREA, PlayerPrefs.GetInt("CurlliardLanguage"));

		// The in-memory language is reset to English, but the restart reads the saved choice and
		// shows the Korean title again.
		Define.m_language = Langauge.ENGLISH;
		Start();
		Do("wait 0.1");
		Assert.Equal("상점", Text("ShopTitleLabel"));
	}

	[Fact]
	public void ModeButtonGoesToTheGameAndExitComesBack()
	{
		Start();
		// The scroll's lock catches the second tap.
		Do("wait 1", "event Mode30Button Click", "event Mode10Button Click", "wait 1.5");
		RoundLogic logic = Obj("RoundLogic").GetComponent<RoundLogic>();
		Assert.IsType<Round30Logic>(logic);
		// The thirty-round mode uses Round30Logic, with maxRound 30.
		Assert.Equal(30, logic.maxRound);
		Assert.Equal("Main_valdero", Engine.SceneName(Application.loadedLevel));
		Assert.Null(Obj("LobbyUIRoot"));
		Assert.Equal(SceneState.Main, Define.m_stateScene);

		// A throw with no hold loses round 1, and Exit then unloads the game objects and returns
		// to the starter with the state reset.
		Throw(0);
		Do("event ResultPopup Exit", "wait 1.5");
		Assert.Equal("Starter_valdero", Engine.SceneName(Application.loadedLevel));
		Assert.Null(Obj("GameUIRoot"));
		Assert.Null(Obj("RoundLogic"));
		Assert.Equal(SceneState.Starter, Define.m_stateScene);
		Assert.True(Shown("MissionNumberLabel"));
	}

	[Fact]
	public void AlignedWidgetsAndPageIndicator()
	{
		Start();
		Do("wait 0.1");
		Assert.Equal(new Vector3(0, 520, 0), Obj("TitleLabel").transform.localPosition);
		// The bottom bar spans the 720-wide screen.
		Assert.Equal(720, Obj("BottomBar").GetComponent<UISprite>().width);

		Do("drag PageView -700", "wait 0.1");
		Assert.Equal(Color.white, Obj("Page_1").GetComponent<UISprite>().color);
		Assert.NotEqual(Color.white, Obj("Page_0").GetComponent<UISprite>().color);
		// Pages are 720 apart, so -1440 is the third page's offset. A drag of -1480 does not send
		// PageOver, while -1500 does.
		Do("drag PageView -1440", "wait 0.1", "drag PageView -1480");
		Assert.DoesNotContain("PageOver", Fsm("PageScroll").sentEvents);
		Do("drag PageView -1500");
		Assert.Contains("PageOver", Fsm("PageScroll").sentEvents);
		Do("drag PageView -2300");
		// A further drag to -2300 still leaves a single PageOver among the sent events.
		Assert.Equal(1, Fsm("PageScroll").sentEvents.Count(e => e == "PageOver"));
	}
}
