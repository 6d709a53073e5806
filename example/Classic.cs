/*
 * Builds the classic mode's two scenes in code. Starter puts up the shared managers, a title and a
 * play button whose Click loads Main. Scene builds Main under a scaled UI root and hands BallMng,
 * through its public fields, the goal ring, starter circle, tap button, gauge, walls, ball, coins,
 * labels and retry popup. The walls and their bounce effects are made in one loop, so index 0 to 3
 * means left, right, top and bottom in both arrays. Popup and effect handlers reach BallMng only
 * by SendMessage names.
 */
using UnityEngine;
using static Build;

/// <summary>
/// The classic mode's scenes: 1, Starter, and 3, Main, where BallMng plays with 2D physics.
/// </summary>
public static class Classic
{
	/// <summary>The UI root's scale: the 1280 high screen is 2 world units high.</summary>
	public const float UIScale = 2f / 1280f;

	public static void Starter()
	{
		Obj("SettingMng", null).AddComponent<SettingMng>();
		Music();
		Lobby.Analytics();
		Label("StarterTitle", null, "CLASSIC");
		// Button lists "event Click" in the object's Tappable, so the host accepts "event
		// PlayButton Click". Main is registered to Classic.Scene.
		Button(Obj("PlayButton", null), "Click", f => Application.LoadLevel("Main"));
	}

	public static void Scene()
	{
		GameObject root = Obj("ClassicUIRoot", null);
		// 2 / 1280 is 0.0015625, so the 1280-high background is two world units high, and every
		// child can be placed in screen-pixel numbers.
		root.transform.localScale = new Vector3(UIScale, UIScale, UIScale);
		Transform ui = root.transform;
		GameObject camera = Obj("ClassicCamera", ui);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		GameObject mngObj = Obj("BallMng", ui);
		BallMng mng = mngObj.AddComponent<BallMng>();
		mng.widgetBackgroundScreen = Add<UIWidget>("ClassicBackground", ui);
		mng.widgetBackgroundScreen.width = 720;
		mng.widgetBackgroundScreen.height = 1280;
		// The play objects go under the 720 by 1280 background, which spans x from -360 to 360 and
		// y from -640 to 640.
		Transform field = mng.widgetBackgroundScreen.transform;
		mng.widgetRandomContainer = Add<UIWidget>("RandomContainer", field);

		Transform goal = Obj("GoalCircle", field).transform;
		mng.trsGualCircle = goal;
		// The rings are 300 wide, so the radius that Host.Show reports is width / 2 = 150. The
		// "On" versions start hidden.
		mng.sprGualCircle = Sprite("GoalRing", goal, 300, 300);
		mng.sprGualCircleOn = Sprite("GoalRingOn", goal, 300, 300, 0, 0, false);
		mng.sprGoalCircleOff = Sprite("GoalRingOff", goal, 300, 300);
		mng.sprGualInCircle = Sprite("InnerRing", goal, 60, 60);
		mng.sprGualInCircleOn = Sprite("InnerRingOn", goal, 60, 60, 0, 0, false);
		mng.arGoalCircleEffects = new GameObject[6];
		for (int i = 0; i < 6; i++) mng.arGoalCircleEffects[i] = Obj("RingEffect_" + (i + 1), goal, 0, 0, false);

		// The starter circle sits at y -450, where the ball starts, and its Arrow child is 60
		// above it.
		mng.fsmStarterCircle = Add<PlayMakerFSM>("StarterCircle", field, 0, -450);
		mng.trsBallArrow = Obj("Arrow", mng.fsmStarterCircle.transform, 0, 60).transform;
		// TapButton also gives the starter circle its "turn" command and stops that command on
		// Event_Stop.
		mng.fsmTapButton = TapButton(ui, mngObj, mng.fsmStarterCircle);
		mng.sprGauge = Sprite("GaugeFill", ui, 600, 20, 0, -600);
		mng.sprGaugeBack = Sprite("GaugeBack", ui, 600, 20, 0, -600);

		Transform[] walls = new Transform[4];
		string[] tags = { "BounceLeft", "BounceRight", "BounceTop", "BounceBottom" };
		// Each row is x, y, width, height. The side walls at x ±370 are 20 wide and cover 360 to
		// 380, just outside the field. The top wall covers y 640 to 660 and is 760 wide, so the
		// corners overlap.
		float[,] place = { { -370, 0, 20, 1320 }, { 370, 0, 20, 1320 }, { 0, 650, 760, 20 }, { 0, -650, 760, 20 } };
		GameObject[] effects = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// "Bounce" is six letters, so Substring(6) turns "BounceLeft" into "Left" and names
			// the object WallLeft.
			GameObject wall = Obj("Wall" + tags[i].Substring(6), field, place[i, 0], place[i, 1]);
			wall.tag = tags[i];
			wall.AddComponent<BoxCollider2D>().size = new Vector2(place[i, 2], place[i, 3]);
			walls[i] = wall.transform;
			effects[i] = Obj("BounceEffect" + tags[i].Substring(6), field, 0, 0, false);
		}

		GameObject ball = Obj("Ball", field, 0, -450);
		mng.trsBall = ball.transform;
		mng.rigid2D = ball.AddComponent<Rigidbody2D>();
		mng.rigid2D.drag = 1.5f;
		ball.AddComponent<CircleCollider2D>().radius = 30;
		BallState state = ball.AddComponent<BallState>();
		state.mng = mng;
		state.fsmSound = Sound("BallSound", ball.transform);
		// These arrays are in tag order, so BallState reads the wall and the effect for one side
		// at the same index.
		state.arTrsBounce = walls;
		state.arBounceEffects = effects;
		mng.labelStone = Label("StoneLabel", ball.transform, "");
		// StoneScore starts hidden. AddPoint copies the FSM string "point" into its label, then
		// after one second tells BallMng that the effect is over.
		mng.fsmStoneScore = Fsm(Label("StoneScore", ball.transform, "", 0, 0, false).gameObject, "AddPoint", f =>
		{
			f.GetComponent<UILabel>().text = f.FsmVariables.GetFsmString("point").Value;
			After(f, 1f, () => mngObj.SendMessage("OnEndPointEffect"));
		});

		TailEffect tail = Add<TailEffect>("Tail", field);
		tail.target = ball.transform;
		tail.shadows = new Transform[5];
		for (int i = 0; i < 5; i++) tail.shadows[i] = Add<PlayMakerFSM>("TailShadow_" + i, tail.transform, 0, 0, false).transform;
		mng.tailEffectControl = tail;

		// The two coins are built alike and differ only in CoinState.isMinus.
		mng.trsCoinPlus = Coin("CoinPlus", field, mng, false);
		mng.trsCoinMinus = Coin("CoinMinus", field, mng, true);

		mng.labelCoins = Label("CoinsLabel", ui, "", 250, 600);
		mng.labelZone = Label("ZoneLabel", ui, "ROUND 1", -250, 600);
		mng.labelScore = Label("ScoreLabel", ui, "0", 0, 600);
		mng.fsmPerfect = Add<PlayMakerFSM>("Perfect", ui, 0, 300);
		mng.labelPerfact = Label("PerfectLabel", mng.fsmPerfect.transform, "");
		// The effect shows its word, plays for a second and hides.
		Fsm(mng.fsmPerfect.gameObject, "START", f =>
		{
			f.GetComponent<UILabel>().text = f.FsmVariables.GetFsmString("jobname").Value;
			After(f, 1f, () => f.gameObject.SetActive(false));
		});
		// The label is added after the START handler is registered. This still works because the
		// handler looks it up only when the event fires.
		mng.fsmPerfect.gameObject.AddComponent<UILabel>();
		mng.fsmBtRetryNOver = RetryPopup(ui, mngObj);
	}

	static Transform Coin(string name, Transform field, BallMng mng, bool minus)
	{
		// A coin starts hidden, with a 60 by 60 trigger box. Its own FSM plays its own AudioSource
		// on Event_Sound, as Build.Sound does on a separate object.
		GameObject coin = Obj(name, field, 0, 0, false);
		BoxCollider2D box = coin.AddComponent<BoxCollider2D>();
		box.size = new Vector2(60, 60);
		box.isTrigger = true;
		CoinState state = coin.AddComponent<CoinState>();
		state.mng = mng;
		state.isMinus = minus;
		coin.AddComponent<AudioSource>();
		state.fsm = coin.AddComponent<PlayMakerFSM>();
		state.fsm.AddAction("Event_Sound", new HutongGames.PlayMaker.Actions.AudioPlayDef());
		return coin.transform;
	}

	/// <summary>Shows the options that the popup's variables allow; its buttons send to BallMng.</summary>
	static PlayMakerFSM RetryPopup(Transform ui, GameObject mng)
	{
		// The popup starts hidden, so the host refuses its three events until something shows it.
		GameObject go = Taps(Obj("RetryPopup", ui, 0, 0, false), "event Ad", "event Coin", "event Home");
		UILabel ad = Label("RetryAdOption", go.transform, "WATCH AD TO RETRY");
		UILabel coin = Label("RetryCoinOption", go.transform, "");
		PlayMakerFSM fsm = Fsm(go, "START", f =>
		{
			// START shows each retry option only when its FSM bool is set, and puts the
			// "retryCoins" string into the coin option's text.
			ad.gameObject.SetActive(f.FsmVariables.GetFsmBool("bOnAd").Value);
			coin.gameObject.SetActive(f.FsmVariables.GetFsmBool("bOnCoin").Value);
			coin.text = "RETRY FOR " + f.FsmVariables.GetFsmString("retryCoins").Value + " COINS";
		});
		fsm.AddHandler("Ad", f => mng.SendMessage("ShowVideoAd"));
		fsm.AddHandler("Coin", f => mng.SendMessage("CoinRetry"));
		fsm.AddHandler("Home", f => mng.SendMessage("HomeButton"));
		return fsm;
	}
}
