/*
 * Builds the Main_valdero scene and the theme prefabs that it loads. Scene first makes the mission
 * managers, then a UI root whose BallMng_valdero receives two cameras, the starter circle and tap
 * button, the gauge and labels, the result popup and a scroll back to Starter_valdero.
 * RegisterThemes registers one factory per theme index under the path Themes/Theme_000 and up.
 * Each factory calls Theme, which builds a DefPoolThemeObj holding the background, cushions, goal
 * ring, stone, tail, trail and stone particles. The themes differ only in their name and the
 * background's tint.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using static Build;

/// <summary>
/// Scene 2, Main_valdero, and the theme prefabs Themes/Theme_000 to Theme_010 that it loads.
/// </summary>
public static class Game
{
	public static void Scene()
	{
		// Missions makes NotificationMng before MissionMng, so this scene has both, as the lobby
		// does.
		Lobby.Missions();

		GameObject root = Obj("GameUIRoot", null);
		Transform ui = root.transform;
		GameObject camera = Obj("GameCamera", ui);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		Camera ballCamera = Obj("BallCamera", ui).AddComponent<Camera>();
		// The ball camera starts disabled, and the manager receives it together with the main
		// camera.
		ballCamera.enabled = false;

		GameObject mngObj = Obj("BallMng", ui);
		BallMng_valdero mng = mngObj.AddComponent<BallMng_valdero>();
		PlayMakerFSM coreSound = Sound("CoreSound", ui);
		// A second FSM on the manager's object relays Event_CoreSound to CoreSound's Event_Sound,
		// which plays that object's AudioSource.
		mngObj.AddComponent<PlayMakerFSM>().AddHandler("Event_CoreSound", f => coreSound.SendEvent("Event_Sound"));
		mng.gameCamera = camera.GetComponent<Camera>();
		mng.ballCamera = ballCamera;
		mng.decreaseCircleSizeValue = 0.9f;

		mng.widgetBackgroundScreen = Add<UIWidget>("GameBackground", ui);
		mng.widgetBackgroundScreen.width = 720;
		mng.widgetBackgroundScreen.height = 1280;
		Transform field = mng.widgetBackgroundScreen.transform;
		mng.fsmStarterCircle = Add<PlayMakerFSM>("StarterCircle", field, 0, -450);
		// The tap object also gets a widget and an enabled BoxCollider. Host.Refusal refuses taps
		// whenever that collider is off.
		mng.fsmTapButton = TapButton(ui, mngObj, mng.fsmStarterCircle);
		mng.fsmTapButton.gameObject.AddComponent<UIWidget>();
		mng.fsmTapButton.gameObject.AddComponent<BoxCollider>();

		mng.gauge = Add<ShootBallGauge>("Gauge", ui, 0, -600);
		// The fill and the back are both 600 by 20 at the gauge's origin, 600 below the centre.
		mng.gauge.gauge = Sprite("GaugeFill", mng.gauge.transform, 600, 20);
		mng.gauge.backGauge = Sprite("GaugeBack", mng.gauge.transform, 600, 20);

		UILabel scoreText = Label("ScoreLabel", ui, "", 0, 600);
		scoreText.gameObject.AddComponent<ScoreLabel>().label = scoreText;
		UILabel coinText = Label("CoinLabel", ui, "", 250, 600);
		CoinLabel coin = coinText.gameObject.AddComponent<CoinLabel>();
		coin.label = coinText;
		coin.coinEffect = coin.gameObject.AddComponent<ParticleSystem>();
		UILabel zoneText = Label("ZoneLabel", ui, "", -250, 600);
		ZoneLabel zone = zoneText.gameObject.AddComponent<ZoneLabel>();
		zone.label = zoneText;
		// The round title takes text id 10001 from the text table and starts hidden.
		zone.globalLabel = GlobalLabel("RoundTitle", zone.transform, 10001, 0, 0, false).GetComponent<UITextGlobalLabel>();
		GameModeLabel mode = Add<GameModeLabel>("GameModeLabel", ui, 0, 550);
		// Index 0 is the 10-round tag and index 1 the 30-round tag, which matches the modeIndex
		// that Lobby.StartMode sets.
		mode.labels = new[] { Label("Mode10Tag", mode.transform, "10 ROUNDS").gameObject, Label("Mode30Tag", mode.transform, "30 ROUNDS").gameObject };
		UILabel missionText = Label("MissionLabel", ui, "", 0, 500);
		MissionLabel mission = missionText.gameObject.AddComponent<MissionLabel>();
		mission.root = mission.gameObject;
		mission.label = missionText;
		MissionUIObject missionUI = Add<MissionUIObject>("MissionUIObject", ui);
		missionUI.root = missionUI.gameObject;
		missionUI.completeObj = Label("MissionComplete", missionUI.transform, "MISSION COMPLETE", 0, 0, false).gameObject;
		missionUI.completeObj.AddComponent<Animation>();
		missionUI.failedObj = Label("MissionFailed", missionUI.transform, "MISSION FAILED", 0, 0, false).gameObject;
		missionUI.failedObj.AddComponent<Animation>();

		mng.resultPopup = ResultPopup(ui, mng);

		// The scroll leads back to the lobby and takes this UI root with it. It is set to scroll
		// left.
		mng.sceneScrollObj = Scroll(root, "Starter_valdero", camera.GetComponent<Camera>(), field, mng.widgetBackgroundScreen);
		mng.sceneScrollObj.leftScroll = true;
	}

	/// <summary>Setting formats the score and shows the continue when it is allowed; the buttons send
	/// their messages to the ball manager.</summary>
	static PlayMakerFSM ResultPopup(Transform ui, BallMng_valdero mng)
	{
		// Only Retry and Exit are listed as the popup's tap commands. The CONTINUE label and the
		// ContinueButton get their own Tappable.
		GameObject go = Taps(Obj("ResultPopup", ui, 0, 0, false), "event Retry", "event Exit");
		PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
		UILabel score = Label("ResultScore", go.transform, "");
		GameObject adButton = Label("AdButton", go.transform, "CONTINUE").gameObject;
		Button(adButton, "Click", f => mng.SendMessage("ShowVideoAd"));
		// "{0:N0}" writes the score with group separators: 12345 becomes "12,345" under an English
		// culture.
		FormatStringToNumber format = new FormatStringToNumber
		{
			format = new FsmString { Value = "{0:N0}" },
			valueString = fsm.FsmVariables.GetFsmString("score"),
			storeResult = fsm.FsmVariables.GetFsmString("scoreText"),
		};
		// Both START and Setting run the same three steps, added in the order the data flows:
		// write the manager's score into "score", format it into "scoreText", copy that into the
		// label.
		foreach (string setting in new[] { "START", "Setting" })
		{
			fsm.AddHandler(setting, f =>
			{
				f.FsmVariables.GetFsmString("score").Value = BallMng_valdero.Instance.score.ToString();
				// GetInt gives 0 for a missing key, so CONTINUE stays hidden unless the flag has
				// been saved as 1.
				adButton.SetActive(PlayerPrefs.GetInt("ResultPopup_ContinueAbled") == 1);
			});
			fsm.AddAction(setting, format);
			fsm.AddHandler(setting, f => score.text = f.FsmVariables.GetFsmString("scoreText").Value);
		}
		fsm.AddHandler("CompleteAd", f => go.SetActive(false));
		fsm.AddHandler("FailedAd", f => Debug.Log("ResultPopup: the ad could not be shown"));
		// The button object takes the host command "send Show".
		ContinueButton button = Taps(Obj("ContinueButton", go.transform), "send Show").AddComponent<ContinueButton>();
		// A retry starts a new game, with its own continue.
		fsm.AddHandler("Retry", f => { go.SetActive(false); button.ResetCount(); mng.SendMessage("OnUIMessage", 2); });
		// The OnUIMessage codes are 2 for Retry and 1 for Exit.
		fsm.AddHandler("Exit", f => { go.SetActive(false); mng.SendMessage("OnUIMessage", 1); });
		button.root = Obj("ContinueRoot", button.transform, 0, 0, false);
		// Its tap plays the ad; once the round is set up again, the button is reset and the popup closes.
		Button(button.root, "Click", f =>
		{
			button.WatchAds();
			// If the tap button is still hidden, the popup stays open and the button keeps its
			// state.
			if (!mng.fsmTapButton.gameObject.activeSelf) return;
			button.Reset();
			go.SetActive(false);
		});
		button.sprites = new[] { Sprite("ContinueFill", button.root.transform, 100, 100) };
		button.cantAdLabel = Label("CantAdLabel", button.transform, "NO AD AVAILABLE", 0, 0, false).gameObject;
		return fsm;
	}

	/// <summary>
	/// Theme paths are Themes/Theme_000 up to Themes/Theme_010.
	/// </summary>
	public static void RegisterThemes()
	{
		for (int i = 0; i < Lobby.ThemeNum; i++)
		{
			// A C# for loop shares one variable across all iterations, so without this copy every
			// factory would see ThemeNum, 11.
			int theme = i;
			Resources.RegisterPrefab(string.Format("Themes/Theme_{0:D03}", i), () => Theme(theme));
		}
	}

	/// <summary>One builder for every theme; blank art, a tint of its own.</summary>
	public static GameObject Theme(int index)
	{
		// The root has no parent and is made directly, not through Obj.
		GameObject root = new GameObject(string.Format("Theme_{0:D03}", index));
		Transform t = root.transform;
		DefPoolThemeObj pool = root.AddComponent<DefPoolThemeObj>();
		pool.widgetBackground = Add<UIWidget>("ThemeBackground", t);
		pool.widgetBackground.width = 600;
		// Only the red channel falls, by 0.05 per theme: theme 10 gets 1 - 0.5 = 0.5.
		pool.widgetBackground.color = new Color(1f - index * 0.05f, 1f, 1f, 1f);
		// The cushions are listed left, right, top, bottom, the same order as the classic walls.
		pool.sprBounces = new UIWidget[] { Sprite("CushionLeft", t, 20, 20), Sprite("CushionRight", t, 20, 20), Sprite("CushionTop", t, 20, 20), Sprite("CushionBottom", t, 20, 20) };
		pool.outlinePlus = new[] { Sprite("OutlinePlusA", t, 10, 10, -280, 600).gameObject, Sprite("OutlinePlusB", t, 10, 10, -280, -600).gameObject };

		GameObject goal = Obj("Goal", t, 0, 250);
		GoalCircle circle = goal.AddComponent<GoalCircle>();
		circle.spriteGoalCircle = Sprite("GoalRing", goal.transform, 450, 450);
		circle.spriteGoalCircleHighlight = Sprite("GoalRingOn", goal.transform, 450, 450, 0, 0, false);
		circle.spriteBonus = Sprite("GoalCore", goal.transform, 180, 180);
		circle.spriteBonusHighlight = Sprite("GoalCoreOn", goal.transform, 180, 180, 0, 0, false);
		// Effect 0 is given round 4 and effect 1 round 1000.
		pool.arGoalCircleEffects = new[] { PlusEffect(goal.transform, 0, 4), PlusEffect(goal.transform, 1, 1000) };

		Transform stone = Obj("Stone", t, 0, -450).transform;
		BallState_valdero ball = stone.gameObject.AddComponent<BallState_valdero>();
		ball.root = stone;
		ball.massFriction = 80f;
		ball.moveFriction = 0.4f;
		ball.rotationFriction = 0.5f;
		ball.fsmSound = Sound("StoneSound", stone);
		ball.rotationRoot = Obj("StoneBody", stone).transform;
		ball.labelStone = Label("StoneLabel", ball.rotationRoot, "1");
		ball.fsmScore = Fsm(Obj("StoneScore", stone, 0, 0, false), "AddPoint", f =>
			After(f, 1f, () => f.transform.parent.SendMessage("OnEndPointEffect")));
		ball.guideArrow = Label("GuideArrow", stone, "GUIDE", 0, 60).gameObject.AddComponent<GuideArrow>();
		ball.arBounceEffects = new GameObject[4];
		// Each effect is named by casting its index to BallDirection.
		for (int i = 0; i < 4; i++) ball.arBounceEffects[i] = Obj("BounceEffect_" + (BallDirection)i, t, 0, 0, false);

		TailEffect tail = Add<TailEffect>("Tail", t);
		tail.target = stone;
		tail.shadows = new Transform[5];
		for (int i = 0; i < 5; i++) tail.shadows[i] = Add<PlayMakerFSM>("TailShadow_" + i, tail.transform, 0, 0, false).transform;
		ball.tailEffect = tail;

		TrailShadowsMng trail = Add<TrailShadowsMng>("TrailShadows", t);
		trail.trsBall = stone;
		// The trail gets five plain child objects and follows the stone.
		for (int i = 0; i < 5; i++) Obj("TrailShadow_" + i, trail.transform);

		StoneEffectEmitter emitter = Add<StoneEffectEmitter>("StoneEffect", stone);
		emitter.ball = ball;
		emitter.maxEmitSpeed = 1000;
		emitter.minEmitSpeed = 50;
		// One particle entry, with emit speeds from 50 to 1000.
		emitter.particles = new[] { new StoneEffectEmitter.StoneParticle { particle = emitter.gameObject.AddComponent<ParticleSystem>() } };
		return root;
	}

	static GoalCirclePlusEffect PlusEffect(Transform goal, int index, int round)
	{
		GoalCirclePlusEffect effect = Add<GoalCirclePlusEffect>("PlusEffect_" + index, goal, 0, 0, false);
		effect.round = round;
		effect.srcSprite = Sprite("Plus_" + index, effect.transform, 10, 10);
		// Each effect has eight plus sprites between radius 60 and 260. Effect 0 turns at 30
		// degrees a second and effect 1 at 60.
		effect.effects = new[] { new GoalCirclePlusEffect.PlusEffect { radius = 260, minimunRadius = 60, num = 8, angleSpeedPerSecond = 30 + index * 30 } };
		return effect;
	}
}
