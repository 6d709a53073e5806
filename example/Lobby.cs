/*
 * Builds the lobby scene, Starter_valdero. Managers makes the managers and the purchase items.
 * Scene then builds the UI: camera, aligned title and bar, loading cover, mission dialog and
 * popup, shop, confirmation popup, language and music buttons, page dots and the two mode buttons
 * that scroll into Main_valdero. Every purchase and the language change pass through the one
 * FunctionPopup: OpenFunction saves the chosen type in PlayerPrefs and re-shows the popup, and the
 * chosen theme or coin pack goes through PlayerPrefs the same way. Classic and Game reuse
 * Analytics and Missions.
 */
using DefineCurlliard;
using UnityEngine;
using static Build;

/// <summary>
/// Scene 0, Starter_valdero: the lobby's managers and UI, as the scene file would hold them.
/// </summary>
public static class Lobby
{
	/// <summary>
	/// This is the same order in which Host.Start registers the scenes, so index 0 is this lobby
	/// and index 1 is the classic Starter.
	/// </summary>
	public static readonly string[] SceneNames = { "Starter_valdero", "Starter", "Main_valdero", "Main" };
	/// <summary>
	/// Sizes the theme purchase items and the shop's per-theme arrays, and bounds
	/// Game.RegisterThemes.
	/// </summary>
	public const int ThemeNum = 11;

	/// <summary>The lobby's managers; returns the purchase bridge, whose camera the UI sets.</summary>
	public static comGetInApp Managers()
	{
		Obj("SettingMng", null).AddComponent<SettingMng>();
		Obj("DataTableManager", null).AddComponent<DataTableManager>().keepOrigObject = true;
		Analytics();
		Obj("GameCenterMng", null).AddComponent<GameCenterMng>().keepOrigObject = true;
		Music();

		GameObject ads = Obj("GoogleAdsMng", null);
		// The assignment chains, so the one comGetInApp is both GoogleAdsMng's getInApp and the
		// return value.
		comGetInApp getInApp = ads.AddComponent<GoogleAdsMng>().getInApp = ads.AddComponent<comGetInApp>();
		getInApp.arLabelPrice = new UILabel[0];
		// These host commands reach the ads manager by SendMessage.
		Taps(ads, "send AdShow", "send AdHide", "send RequestInterstitial", "send ShowInterstitial");
		ads.AddComponent<RequestLocalizePriceInApp>().keepOrigObject = true;

		PurchaseMng purchase = Obj("PurchaseMng", null).AddComponent<PurchaseMng>();
		purchase.themeNum = ThemeNum;
		// The ids are 30000 for RemoveAds, 30001 to 30003 for coin packs and 20000 plus the index
		// for themes. For example, theme 3 is 20003, "Theme_003". BuyTheme looks prices up by
		// these ids.
		purchase.noAdItem = Item(30000, "RemoveAds");
		purchase.coinItemItems = new[] { Item(30001, "Coin"), Item(30002, "Coin"), Item(30003, "Coin") };
		purchase.themeItemItems = new PurchaseMng.ItemInfo[ThemeNum];
		for (int i = 0; i < ThemeNum; i++) purchase.themeItemItems[i] = Item(20000 + i, string.Format("Theme_{0:D03}", i));

		// ChangeLanguage later passes the language's int value to this manager.
		Obj("TempFontMng", null).AddComponent<TempFontMng>().fonts = new[] { new Font { name = "Korean" }, new Font { name = "English" } };
		Missions();
		return getInApp;
	}

	/// <summary>GoogleAnalyticsMng with its GoogleAnalyticsV4 and FacebookMng, kept across loads.</summary>
	public static void Analytics()
	{
		GameObject go = Obj("GoogleAnalyticsMng", null);
		GoogleAnalyticsMng ga = go.AddComponent<GoogleAnalyticsMng>();
		ga.keepOrigObject = true;
		ga.googleAnalytics = go.AddComponent<GoogleAnalyticsV4>();
		ga.facebookMng = go.AddComponent<FacebookMng>();
		// The analytics manager receives the scene names in build order.
		ga.sceneNames = SceneNames;
	}

	/// <summary>NotificationMng, then MissionMng, which reads it in Awake.</summary>
	public static MissionMng Missions()
	{
		Obj("NotificationMng", null).AddComponent<NotificationMng>();
		GameObject go = Obj("MissionMng", null);
		MissionMng mission = go.AddComponent<MissionMng>();
		// The mission object is a child of the manager's object.
		mission.missionGameObject = Obj("MissionObject", go.transform);
		return mission;
	}

	static PurchaseMng.ItemInfo Item(int id, string name)
	{
		return new PurchaseMng.ItemInfo { id = id, itemName = name };
	}

	public static void Scene()
	{
		// Managers runs first because the purchase bridge it returns needs the UI camera made
		// below.
		comGetInApp getInApp = Managers();

		GameObject root = Obj("LobbyUIRoot", null);
		Transform ui = root.transform;
		GameObject camera = Obj("LobbyCamera", ui);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		UICamera uiCamera = camera.AddComponent<UICamera>();
		getInApp.camUI = uiCamera;
		root.AddComponent<StarterSceneInfo>().lobbyCamera = camera.GetComponent<Camera>();

		UIWidget background = Add<UIWidget>("LobbyBackground", ui);
		background.width = 720;
		background.height = 1280;
		Transform panel = Obj("LobbyPanel", ui).transform;

		// The title takes text 10002, pinned to the top with a 120 offset, measured against the
		// background.
		UIAlign title = GlobalLabel("TitleLabel", panel, 10002).gameObject.AddComponent<UIAlign>();
		title.pivot = UIAlign.PIVOT.Top;
		title.position = new Vector2(0, -120);
		title.refHeightWidget = background;
		// The bar keeps no pivot and is stretched across the screen's width.
		UIAlign bar = Sprite("BottomBar", panel, 100, 120).gameObject.AddComponent<UIAlign>();
		bar.pivot = UIAlign.PIVOT.Nothing;
		bar.fitToScreen = true;
		bar.fitOption = UIAlign.FIT_OPTION.HOR;
		bar.refHeightWidget = background;

		GameObject loading = Label("LoadingCover", panel, "Loading...").gameObject;
		WaitCloudLoading wait = Add<WaitCloudLoading>("WaitCloudLoading", panel);
		// When WaitCloudLoading sends Loaded, the loading cover hides itself.
		wait.alertObjs = new[] { new WaitCloudLoading.AlertObj { fsm = Fsm(loading, "Loaded", f => f.gameObject.SetActive(false)), eventName = "Loaded" } };

		GlobalLabel("Mode10Label", panel, 10005, -150, -300);
		GlobalLabel("Mode30Label", panel, 10006, 150, -300);
		GlobalLabel("ShopTitleLabel", panel, 10003, 0, -450);

		MissionDialog(panel);
		GameObject missionPopup = MissionPopup(ui);
		MissionButton missionButton = Add<MissionButton>("MissionButton", panel, 0, 400);
		// The mission popup has no "open" tap command. Only this button shows it.
		missionButton.fsm = Button(missionButton.gameObject, "Click", f => missionPopup.SetActive(true));

		// The function popup is built first because the shop's buttons capture it. Its shop is
		// then set back on it.
		FunctionPopupOkButton function = FunctionPopup(ui);
		function.shopPopup = Shop(ui, function);

		Button(Obj("KoreanButton", panel), "Click", f => ChangeLanguage(function, Langauge.KOREA));
		Button(Obj("EnglishButton", panel), "Click", f => ChangeLanguage(function, Langauge.ENGLISH));
		// Each music button runs a BGMToggle action, with no handler of its own.
		Taps(Obj("BGMOnButton", panel), "event Click").AddComponent<PlayMakerFSM>().AddAction("Click", new HutongGames.PlayMaker.Actions.BGMToggle { on = true });
		Taps(Obj("BGMOffButton", panel), "event Click").AddComponent<PlayMakerFSM>().AddAction("Click", new HutongGames.PlayMaker.Actions.BGMToggle { on = false });

		PageScroll(panel);

		// The scroll leads to Main_valdero and takes the lobby's UI root with it.
		SceneScrollObj scroll = Scroll(root, "Main_valdero", camera.GetComponent<Camera>(), panel, background);

		// A mode button makes the round logic and then starts the scroll.
		Button(Obj("Mode10Button", panel), "Click", f => StartMode(scroll, 10));
		Button(Obj("Mode30Button", panel), "Click", f => StartMode(scroll, 30));
	}

	static void MissionDialog(Transform panel)
	{
		MissionDialog dialog = Add<MissionDialog>("MissionDialog", panel, 0, 300);
		dialog.missionGroup = Obj("MissionGroup", dialog.transform);
		dialog.labelMissionNumber = Label("MissionNumberLabel", dialog.missionGroup.transform, "");
		// The no-mission group starts hidden and holds the timer label.
		dialog.noMissionGroup = Obj("NoMissionGroup", dialog.transform, 0, 0, false);
		dialog.labelTimer = Label("MissionTimerLabel", dialog.noMissionGroup.transform, "");
	}

	/// <summary>A scroll view whose grid centres one child; the items go under the grid.</summary>
	static CustomUICenterOnChild ScrollGrid(string name, Transform parent, out UIPanel panel)
	{
		panel = Add<UIPanel>(name + "Scroll", parent);
		UIScrollView view = panel.gameObject.AddComponent<UIScrollView>();
		view.movement = UIScrollView.Movement.Vertical;
		CustomUICenterOnChild grid = Add<CustomUICenterOnChild>(name + "Grid", panel.transform);
		// The centring grid starts disabled, and the scroll view moves vertically.
		grid.enabled = false;
		return grid;
	}

	static GameObject MissionPopup(Transform ui)
	{
		// The popup starts hidden. Its tap commands are the two show steps and close.
		GameObject go = Taps(Obj("MissionPopup", ui, 0, 0, false), "send OnEndShow", "send PrepareHide", "close");
		MissionPopup popup = go.AddComponent<MissionPopup>();
		popup.childCenterObj = ScrollGrid("Mission", go.transform, out popup.panelScroll);
		popup.childCenterObj.panelCenterY = -100;
		MissionPopupItem item = Add<MissionPopupItem>("MissionItem", popup.childCenterObj.transform);
		item.spriteBg = item.gameObject.AddComponent<UISprite>();
		item.spriteComplete = Label("MissionItemComplete", item.transform, "COMPLETE").gameObject;
		item.labelMission = Label("MissionItemLabel", item.transform, "");
		item.labelCoin = Label("MissionItemCoin", item.transform, "");
		// One item is given to the popup as its source item.
		popup.itemSourceObj = item;
		popup.lockObj = new[] { Obj("MissionLock", go.transform, 0, -120) };
		// Seven colours, the first white.
		popup.arColor = new[] { Color.white, new Color(1, 0.8f, 0.8f), new Color(0.8f, 1, 0.8f), new Color(0.8f, 0.8f, 1), new Color(1, 1, 0.8f), new Color(1, 0.8f, 1), new Color(0.8f, 1, 1) };
		popup.missionLabelGlobalId = 10012;
		return go;
	}

	static ShopPopup Shop(Transform ui, FunctionPopupOkButton function)
	{
		// Unlike the mission popup, the shop also takes "open".
		GameObject go = Taps(Obj("ShopPopup", ui, 0, 0, false), "send OnEndShow", "send PrepareHide", "open", "close");
		ShopPopup shop = go.AddComponent<ShopPopup>();
		Transform t = go.transform;
		shop.childCenterObj = ScrollGrid("Shop", t, out shop.panelScroll);
		shop.labelCoin = Label("ShopCoinLabel", t, "");
		// The no-ads button opens the confirmation for that purchase.
		shop.btnNoAd = Button(Obj("NoAdButton", t), "Click", f => OpenFunction(function, FunctionPopupOkButton.FunctionType.ConfirmPurchaseNoAd)).gameObject;
		shop.labelNoAdValue = Label("NoAdPriceLabel", shop.btnNoAd.transform, "");
		shop.applyObjNoAd = Label("NoAdApplied", t, "ADS REMOVED").gameObject;
		// The shop's lock starts with its collider off. While it is on, the host refuses every
		// tap.
		shop.lockScreen = Lock("ShopLock", t);

		shop.allItems = new GameObject[ThemeNum];
		shop.labelThemeItemValue = new UILabel[ThemeNum];
		shop.buyBtnObj = new GameObject[ThemeNum];
		shop.appliedObj = new GameObject[ThemeNum];
		shop.purchasedObj = new GameObject[ThemeNum];
		shop.themeSelCollier = new BoxCollider[ThemeNum];
		for (int i = 0; i < ThemeNum; i++)
		{
			// Each closure needs its own copy of the index, because the for variable is shared.
			int index = i;
			// Items go 150 down apart, so ThemeItem_10 sits at y -1500.
			GameObject item = Obj(string.Format("ThemeItem_{0:D02}", i), shop.childCenterObj.transform, 0, -150 * i);
			shop.allItems[i] = item;
			shop.themeSelCollier[i] = item.AddComponent<BoxCollider>();
			// A tap on the item selects the theme, and its buy button starts the purchase.
			Button(item, "Click", f => shop.SelectTheme(index));
			shop.labelThemeItemValue[i] = Label(string.Format("ThemePrice_{0:D02}", i), item.transform, "");
			shop.buyBtnObj[i] = Button(Obj(string.Format("BuyButton_{0:D02}", i), item.transform), "Click", f => BuyTheme(function, index)).gameObject;
			shop.appliedObj[i] = Label(string.Format("Applied_{0:D02}", i), item.transform, "APPLIED").gameObject;
			shop.purchasedObj[i] = Label(string.Format("Owned_{0:D02}", i), item.transform, "OWNED").gameObject;
		}

		shop.labelCoinItemValue = new UILabel[3];
		shop.labelCoinItemPrice = new UILabel[3];
		for (int i = 0; i < 3; i++)
		{
			int index = i;
			GameObject button = Button(Obj("CoinPackButton_" + i, t), "Click", f =>
			{
				// The coin pack's index is saved before the popup opens, the same way BuyTheme
				// saves a theme's index.
				PlayerPrefs.SetInt("PurchaseCoinIndex", index);
				OpenFunction(function, FunctionPopupOkButton.FunctionType.ConfirmPurchaseCoin);
			}).gameObject;
			shop.labelCoinItemValue[i] = Label("CoinPackValue_" + i, button.transform, "");
			shop.labelCoinItemPrice[i] = Label("CoinPackPrice_" + i, button.transform, "");
		}
		return shop;
	}

	static FunctionPopupOkButton FunctionPopup(Transform ui)
	{
		// The popup starts hidden. OpenFunction is what shows it.
		GameObject go = Obj("FunctionPopup", ui, 0, 0, false);
		FunctionPopupOkButton function = go.AddComponent<FunctionPopupOkButton>();
		function.functionLabels = new GameObject[5];
		for (int i = 0; i < 5; i++)
			function.functionLabels[i] = GlobalLabel("FunctionLabel_" + (FunctionPopupOkButton.FunctionType)i, go.transform, 10007 + i).gameObject;
		function.okCancel = Obj("OkCancel", go.transform);
		function.cancel = Obj("CancelOnly", go.transform);
		Button(Obj("OkButton", function.okCancel.transform), "Click", f =>
		{
			// OK hides the popup before Execute runs.
			go.SetActive(false);
			function.Execute();
		});
		// Cancel only hides the popup. It sits under the root, not under CancelOnly.
		Button(Obj("CancelButton", go.transform), "Click", f => go.SetActive(false));
		return function;
	}

	/// <summary>The popup reads its type from PlayerPrefs when it opens.</summary>
	static void OpenFunction(FunctionPopupOkButton function, FunctionPopupOkButton.FunctionType type)
	{
		PlayerPrefs.SetInt("FunctionPopupType", (int)type);
		// Turning the popup off and on again makes it go through being shown once more, even when
		// it is already open, so it reads the new type.
		function.gameObject.SetActive(false);
		function.gameObject.SetActive(true);
	}

	static void BuyTheme(FunctionPopupOkButton function, int index)
	{
		PlayerPrefs.SetInt("PurchaseThemeIndex", index);
		int price = DataTableManager.Instance.GetShopInfo(PurchaseMng.Instance.themeItemItems[index].id.ToString()).m_ThemePrice;
		// Coins equal to the price are enough: a price of 500 with 500 coins gets the
		// confirmation, and 499 coins gets NotenoughCoin.
		OpenFunction(function, Define.m_coins >= price ? FunctionPopupOkButton.FunctionType.ConfirmPurchaseTheme : FunctionPopupOkButton.FunctionType.NotenoughCoin);
	}

	static void ChangeLanguage(FunctionPopupOkButton function, Langauge language)
	{
		// The chosen language goes to the font manager first, and the popup then asks for
		// confirmation.
		TempFontMng.Instance.SetChangingLangauge((int)language);
		OpenFunction(function, FunctionPopupOkButton.FunctionType.ChangeLangauge);
	}

	static void PageScroll(Transform panel)
	{
		PageScroll page = Add<PageScroll>("PageScroll", panel);
		// The host's "drag PageView x" moves the view sideways. A page is 720 wide.
		page.scrollView = Taps(Obj("PageView", panel), "drag").transform;
		page.pageUnit = 720;
		page.curPageColor = Color.white;
		page.pageColor = Grey;
		page.pageSprites = new UISprite[3];
		// Three dots at x -40, 0 and 40. Host.Show finds the current page as the dot whose colour
		// is white.
		for (int i = 0; i < 3; i++) page.pageSprites[i] = Sprite("Page_" + i, panel, 20, 20, -40 + 40 * i, -600);
		page.pageSprites[0].color = page.curPageColor;
		page.pageSprites[1].color = page.pageSprites[2].color = page.pageColor;
		page.fsm = Fsm(page.gameObject, "PageOver", f => Debug.Log("PageScroll: PageOver"));
	}

	/// <summary>A mode button: the round logic for the game, kept across the load, then the scroll.</summary>
	static void StartMode(SceneScrollObj scroll, int maxRound)
	{
		GameObject go = new GameObject("RoundLogic");
		// 10 gets Round10Logic; any other count gets Round30Logic. modeIndex is 0 for 10 and 1
		// otherwise.
		RoundLogic logic = maxRound == 10 ? (RoundLogic)go.AddComponent<Round10Logic>() : go.AddComponent<Round30Logic>();
		logic.maxRound = maxRound;
		logic.modeIndex = maxRound == 10 ? 0 : 1;
		logic.modeName = "Round" + maxRound;
		// The logic object has no parent, so DontDestroyOnLoad keeps it through the load of
		// Main_valdero that the scroll starts.
		Object.DontDestroyOnLoad(go);
		scroll.StartScrollScene();
	}
}
