/*
 * Tests each helper component on its own, through the Engine and Host that Play sets up. Each test
 * builds its objects inside Engine.Build, steps time with Engine.Frame or Engine.Run, then checks
 * component fields and the PlayerPrefs they write. Play resets the engine and save folder before
 * and after each test, and fails the test in Dispose if the engine recorded any exception. Tests
 * that change process-wide values, such as CultureInfo.CurrentCulture and UICamera.currentTouch,
 * set them back themselves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

/// <summary>
/// The helper parts as their callers use them, and the rules the jobs rest on.
/// </summary>
public class PartsTests : Play
{
	/// <summary>
	/// Adds the component while Engine.Build runs and hands it back through the local the lambda
	/// assigns.
	/// </summary>
	static T Made<T>(string name) where T : Component
	{
		T made = null;
		Engine.Build(() => made = new GameObject(name).AddComponent<T>());
		return made;
	}

	[Fact]
	public void PlayerPrefsXRoundTripsArraysWithDefaults()
	{
		Assert.True(PlayerPrefsX.SetBoolArray("b", true, false));
		// Setting no values returns false and keeps the pair stored above, as the next assert
		// shows.
		Assert.False(PlayerPrefsX.SetBoolArray("b"));
		Assert.Equal(new[] { true, false }, PlayerPrefsX.GetBoolArray("b"));
		PlayerPrefsX.SetIntArray("i", 1, -2, 3);
		Assert.Equal(new[] { 1, -2, 3 }, PlayerPrefsX.GetIntArray("i"));
		PlayerPrefsX.SetFloatArray("f", 1.5f, -0.25f);
		Assert.Equal(new[] { 1.5f, -0.25f }, PlayerPrefsX.GetFloatArray("f"));
		PlayerPrefsX.SetVector3("v", new Vector3(1, 2, 3));
		Assert.Equal(new Vector3(1, 2, 3), PlayerPrefsX.GetVector3("v"));
		PlayerPrefsX.SetStringArray("s", "a", "b|c");
		Assert.Equal(new[] { "a", "b|c" }, PlayerPrefsX.GetStringArray("s"));
		// This overload takes the separator as its first argument and must be read back with the
		// same one.
		PlayerPrefsX.SetStringArray("t", '|', "a", "b");
		Assert.Equal(new[] { "a", "b" }, PlayerPrefsX.GetStringArray("t", '|'));

		// For a missing key, a default and a count give that many copies of the default; with
		// neither, as below, the result is empty.
		Assert.Equal(new[] { true, true }, PlayerPrefsX.GetBoolArray("none", true, 2));
		Assert.Equal(new[] { 7, 7, 7 }, PlayerPrefsX.GetIntArray("none", 7, 3));
		Assert.Equal(new[] { 0.5f }, PlayerPrefsX.GetFloatArray("none", 0.5f, 1));
		Assert.Equal(new[] { "x", "x" }, PlayerPrefsX.GetStringArray("none", "x", 2));
		Assert.Equal(Vector3.zero, PlayerPrefsX.GetVector3("none"));
		Assert.Empty(PlayerPrefsX.GetIntArray("none"));

		// Unlike the empty bool set, an empty string set leaves "s" absent even though it held two
		// values.
		Assert.False(PlayerPrefsX.SetStringArray("s"));
		Assert.False(PlayerPrefs.HasKey("s"));
		Assert.Empty(PlayerPrefsX.GetStringArray("s"));
	}

	[Fact]
	public void PlayMakerActionsWorkOnTheirOwner()
	{
		// The owner carries the AudioSource and both colliders, so each action finds its target on
		// the FSM's own GameObject.
		PlayMakerFSM fsm = Made<PlayMakerFSM>("Owner");
		AudioSource audio = fsm.gameObject.AddComponent<AudioSource>();
		fsm.gameObject.AddComponent<BoxCollider>();
		fsm.gameObject.AddComponent<BoxCollider2D>();
		fsm.AddAction("Play", new AudioPlayDef());
		fsm.AddAction("Off", new ColliderEnable());
		fsm.AddAction("Off", new ColliderEnable2D());
		fsm.SendEvent("Play");
		fsm.SendEvent("Off");
		Assert.True(audio.isPlaying);
		Assert.False(fsm.gameObject.collider.enabled);
		Assert.False(fsm.gameObject.collider2D.enabled);

		// "Mute" has no AudioSource, yet the action still finishes and does not stall the state.
		AudioPlayDef silent = new AudioPlayDef();
		Made<PlayMakerFSM>("Mute").AddAction("Play", silent);
		Obj("Mute").GetComponent<PlayMakerFSM>().SendEvent("Play");
		Assert.True(silent.Finished);

		// No BGMMng exists yet, so the toggle only finishes; once one exists, on plays its bgm and
		// off stops it.
		BGMToggle toggle = new BGMToggle { on = true };
		fsm.AddAction("Music", toggle);
		fsm.SendEvent("Music");
		Assert.True(toggle.Finished);
		BGMMng bgm = Made<BGMMng>("BGMMng");
		bgm.bgm = bgm.gameObject.AddComponent<AudioSource>();
		fsm.SendEvent("Music");
		Assert.True(bgm.bgm.isPlaying);
		toggle.on = false;
		fsm.SendEvent("Music");
		Assert.False(bgm.bgm.isPlaying);

		// Invariant culture fixes N0 grouping, so "1234567" formats as "1,234,567 pts" on any
		// machine.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			FormatStringToNumber format = new FormatStringToNumber
			{
				format = new FsmString { Value = "{0:N0} pts" },
				valueString = new FsmString { Value = "1234567" },
				storeResult = new FsmString(),
				everyFrame = true,
			};
			fsm.AddAction("Format", format);
			fsm.SendEvent("Format");
			Assert.Equal("1,234,567 pts", format.storeResult.Value);
			// everyFrame keeps the action running. The unparsable "abc" on the next frame finishes
			// it and leaves the last good result.
			Assert.False(format.Finished);
			format.valueString.Value = "abc";
			Engine.Frame();
			Assert.True(format.Finished);
			Assert.Equal("1,234,567 pts", format.storeResult.Value);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void UIAlignPivotsAndFits()
	{
		UIWidget reference = null;
		Dictionary<string, UIAlign> aligned = new Dictionary<string, UIAlign>();
		Engine.Build(() =>
		{
			GameObject camera = new GameObject("Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			reference = new GameObject("Reference").AddComponent<UIWidget>();
			// The expected numbers imply a 720 by 1280 screen in reference units: half-width 360,
			// half-height 640.
			reference.height = 1280;
			foreach (string name in new[] { "LeftBottom", "RightCenter", "Full", "Ver" })
			{
				GameObject go = new GameObject(name);
				go.AddComponent<UIWidget>();
				UIAlign align = go.AddComponent<UIAlign>();
				align.refHeightWidget = reference;
				align.position = new Vector2(10, 20);
				aligned[name] = align;
			}
			aligned["LeftBottom"].pivot = UIAlign.PIVOT.LeftBottom;
			aligned["RightCenter"].pivot = UIAlign.PIVOT.RightCenter;
			aligned["Full"].pivot = UIAlign.PIVOT.Center;
			aligned["Full"].fitToScreen = true;
			aligned["Ver"].pivot = UIAlign.PIVOT.Nothing;
			aligned["Ver"].fitToScreen = true;
			aligned["Ver"].fitOption = UIAlign.FIT_OPTION.VER;
		});
		Engine.Frame();
		// LeftBottom offsets from the corner: -360 + 10 = -350 and -640 + 20 = -620. RightCenter
		// gives 360 + 10 = 370 and a centred y of 0 + 20 = 20.
		Assert.Equal(new Vector3(-350, -620, 0), aligned["LeftBottom"].transform.localPosition);
		Assert.Equal(new Vector3(370, 20, 0), aligned["RightCenter"].transform.localPosition);
		UIWidget full = aligned["Full"].GetComponent<UIWidget>(), ver = aligned["Ver"].GetComponent<UIWidget>();
		Assert.Equal(new[] { 720, 1280 }, new[] { full.width, full.height });
		// VER fits only the height to 1280 and keeps the widget's width of 100. Pivot Nothing
		// leaves the position at zero rather than applying (10, 20).
		Assert.Equal(new[] { 100, 1280 }, new[] { ver.width, ver.height });
		Assert.Equal(Vector3.zero, aligned["Ver"].transform.localPosition);
	}

	[Fact]
	public void CenterOnChildPicksTheNearestActiveInnerChild()
	{
		CustomUICenterOnChild center = null;
		Engine.Build(() =>
		{
			GameObject view = new GameObject("View");
			view.AddComponent<UIPanel>();
			view.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
			GameObject grid = new GameObject("Grid");
			grid.transform.parent = view.transform;
			for (int i = 0; i < 5; i++)
			{
				GameObject child = new GameObject("Child" + i);
				child.transform.parent = grid.transform;
				// Children sit at y = 0, -100, …, -400, and Child1 is then deactivated.
				child.transform.localPosition = new Vector3(0, -100 * i, 0);
			}
			grid.transform.GetChild(1).gameObject.SetActive(false);
			center = grid.AddComponent<CustomUICenterOnChild>();
			// Disabled so onCenter can be attached before enabling, which picks the centre at once
			// (checked before any frame).
			center.enabled = false;
		});
		List<GameObject> centred = new List<GameObject>();
		center.onCenter = go => centred.Add(go);
		center.enabled = true;
		Assert.Equal("Child2", center.centeredObject.name);
		Engine.Frame();
		// The view moves only after a frame. It reaches 200, which brings Child2 at -200 to the
		// centre.
		Assert.Equal(new Vector3(0, 200, 0), Obj("View").transform.localPosition);

		// A drag past the threshold moves one child on, but never out of the inner ones.
		center.nextPageThreshold = 50;
		UICamera.currentTouch = new UICamera.MouseOrTouch { totalDelta = new Vector2(0, -100) };
		// The first Recenter with the -100 drag moves on to Child3 (view at 300). The second one,
		// after a frame, stays on Child3 rather than reaching the last child.
		center.Recenter();
		Engine.Frame();
		center.Recenter();
		UICamera.currentTouch = null;
		Assert.Equal(new Vector3(0, 300, 0), Obj("View").transform.localPosition);

		for (int i = 0; i < 5; i++) Obj("Child" + i).SetActive(false);
		// With no active children, centeredObject becomes null and onCenter still fires, with
		// null.
		center.Recenter();
		Assert.Null(center.centeredObject);
		Assert.Equal(new[] { "Child2", "Child3", "Child3", null }, centred.Select(go => go == null ? null : go.name));
	}

	[Fact]
	public void ThemeShopButtonOnlyTurnsMarksOn()
	{
		ThemeShopButton button = Made<ThemeShopButton>("Button");
		button.appliedObj = new GameObject("Applied");
		button.purchasedObj = new GameObject("Purchased");
		button.appliedObj.SetActive(false);
		button.purchasedObj.SetActive(false);
		// Applied false with purchased true shows only the purchased mark. Applied true then turns
		// on the applied mark as well.
		button.Setting(false, true);
		Assert.True(button.purchasedObj.activeSelf);
		Assert.False(button.appliedObj.activeSelf);
		button.Setting(true, true);
		Assert.True(button.appliedObj.activeSelf && button.purchasedObj.activeSelf);
	}

	[Fact]
	public void SubjectRejectsDuplicatesAndDefersRemovalDuringANotify()
	{
		BallMng_valdero mng = Made<BallMng_valdero>("BallMng");
		ScoreLabel first = Made<ScoreLabel>("First"), second = Made<ScoreLabel>("Second");
		List<string> calls = new List<string>();
		// Observers run in registration order, so "second" runs before "first".
		mng.RegistObserver(second, r =>
		{
			calls.Add("second");
			mng.DeregistObserver(first, BallMng_valdero.Event.ChangedScore);
			mng.DeregistObserver(second, BallMng_valdero.Event.ChangedScore);
		}, BallMng_valdero.Event.ChangedScore);
		mng.RegistObserver(first, r => calls.Add("first"), BallMng_valdero.Event.ChangedScore);
		// A second registration of the same observer for the same event is ignored, so "again"
		// never appears.
		mng.RegistObserver(first, r => calls.Add("again"), BallMng_valdero.Event.ChangedScore);

		mng.score = 5;
		// Setting score notifies ChangedScore. "first" still runs after "second" removed it
		// mid-notify, so removals apply once the notify ends.
		Assert.Equal(new[] { "second", "first" }, calls);
		mng.score = 6;
		Assert.Equal(2, calls.Count);
	}

	[Fact]
	public void SingletonKeepsTheOriginalWhenAsked()
	{
		GameCenterMng original = Made<GameCenterMng>("First");
		GameCenterMng copy = null;
		Engine.Build(() =>
		{
			copy = new GameObject("Second").AddComponent<GameCenterMng>();
			copy.keepOrigObject = true;
		});
		// Unity's overloaded == reports the destroyed copy as null, which Assert.Null would not
		// see.
		Assert.True(copy == null);
		Assert.Same(original, GameCenterMng.Instance);

		GameCenterMng third = Made<GameCenterMng>("Third");
		Assert.Same(original, GameCenterMng.Instance);
		// Destroying a later copy leaves Instance null, though the line above showed it still
		// pointing at the original.
		UnityEngine.Object.DestroyImmediate(third.gameObject);
		Assert.Null(GameCenterMng.Instance);
	}

	static NotificationMng Notifications(int max)
	{
		NotificationMng made = null;
		Engine.Build(() =>
		{
			made = new GameObject("NotificationMng").AddComponent<NotificationMng>();
			// The slot limit is set in the same Build callback that adds the component.
			made.maxNotificationNum = max;
		});
		return made;
	}

	[Fact]
	public void NotificationsFillFreeSlotsExpireAndFireOnce()
	{
		DateTime now = DateTime.Now;
		// Saved entries are fire ticks, expire ticks and user data joined by underscores.
		string Saved(DateTime fire, DateTime expire, string data) { return fire.Ticks + "_" + expire.Ticks + "_" + data; }
		PlayerPrefs.SetString("SCHEDULED_NOTI_0", Saved(now.AddHours(-1), now.AddDays(1), "31"));
		PlayerPrefs.SetString("SCHEDULED_NOTI_1", "not a reminder");
		PlayerPrefs.SetString("SCHEDULED_NOTI_2", Saved(now.AddDays(-2), now.AddDays(-1), "37"));
		PlayerPrefs.SetInt("SCHEDULED_NOTI_NUM", 3);
		NotificationMng noti = Notifications(3);

		// Loading turns slot 0, due an hour ago and unexpired, into a local notification, drops
		// the unparsable slot 1, and deletes the expired slot 2.
		Assert.Equal(1, noti.localNotificationNum);
		Assert.Equal("31", noti.GetLastLocalNotification().userData["UserData"]);
		Assert.Equal(0, noti.scheduledNotificationNum);
		Assert.False(PlayerPrefs.HasKey("SCHEDULED_NOTI_2"));
		noti.ProcessedLocalNotification();
		Assert.Equal(0, noti.localNotificationNum);
		// With no local notifications left, reading index 0 throws UnityException.
		Assert.Throws<UnityException>(() => noti.GetLocalNotification(0));

		noti.PrepareScheduleProc();
		noti.ScheduleLocalNoti("now", now, now.AddDays(1), "41");
		noti.ScheduleLocalNoti("later", now.AddDays(1), now.AddDays(2), "43");
		noti.ScheduleLocalNoti("later", now.AddDays(2), now.AddDays(3), "47");
		noti.ScheduleLocalNoti("full", now.AddDays(3), now.AddDays(4), "53");
		noti.AfterScheduleProc();
		// Four requests against a limit of three leave three scheduled, and the AndroidJavaClass
		// call log holds two calls.
		Assert.Equal(3, noti.scheduledNotificationNum);
		Assert.Equal(2, AndroidJavaClass.calls.Count);
		// The first request takes slot 0 and the count key stays 3.
		Assert.EndsWith("_41", PlayerPrefs.GetString("SCHEDULED_NOTI_0"));
		Assert.Equal(3, PlayerPrefs.GetInt("SCHEDULED_NOTI_NUM"));

		// The reminder due now fires on the next check, once.
		Engine.Run(5.1f);
		Assert.Equal(1, noti.localNotificationNum);
		noti.ProcessedLocalNotification();
		Engine.Run(5);
		Assert.Equal(0, noti.localNotificationNum);
		// The fired reminder leaves the schedule, and another 5 seconds do not raise it again.
		Assert.Equal(2, noti.scheduledNotificationNum);
	}

	[Fact]
	public void RoundLogicEndsOnlyFromTwoRoundsAndKeepsTheBest()
	{
		RoundLogic logic = Made<Round10Logic>("RoundLogic");
		logic.modeName = "X";
		foreach (int max in new[] { -1, 0, 1 })
		{
			logic.maxRound = max;
			// A maxRound of 1 or less never ends a round, even at round 100.
			Assert.False(logic.IsEndRound(1) || logic.IsEndRound(100));
		}
		logic.maxRound = 10;
		Assert.False(logic.IsEndRound(9));
		Assert.True(logic.IsEndRound(10));

		logic.BestScoreProcess(3, 50);
		// The lower result (2, 20) does not replace the saved best (3, "50"), and the score is
		// stored as a string.
		logic.BestScoreProcess(2, 20);
		Assert.Equal(3, PlayerPrefs.GetInt("BestRound_X"));
		Assert.Equal("50", PlayerPrefs.GetString("BestScore_X"));
		logic.RetriedGame();
		// RetriedGame clears BestScoreComplete. The next new best sets it to 1 and reports the
		// score to the round-10 leaderboard.
		Assert.Equal(0, PlayerPrefs.GetInt("BestScoreComplete"));
		logic.BestScoreProcess(4, 70);
		Assert.Equal(4, PlayerPrefs.GetInt("BestRound_X"));
		Assert.Equal("70", PlayerPrefs.GetString("BestScore_X"));
		Assert.Equal(1, PlayerPrefs.GetInt("BestScoreComplete"));
		Assert.Contains("score LEADERBOARD_ID_ROUND10_SCORE 70", Social.reports);
	}

	[Fact]
	public void MissionSettingHandlesRewardExpiryAndClockJumps()
	{
		long day = TimeSpan.TicksPerDay;
		MissionMng Mission(bool reward, long fireTicks, long expireTicks)
		{
			// Each case resets the engine and prefs, then seeds the mission keys before the lobby
			// builds its MissionMng.
			Engine.Reset(dir, 1);
			PlayerPrefs.SetInt(MissionMng.KEY_REWARD_ABLE, reward ? 1 : 0);
			PlayerPrefs.SetString(MissionMng.KEY_MISSION_PRIMENUM, "41");
			PlayerPrefs.SetString(MissionMng.KEY_MISSION_DATE, fireTicks.ToString());
			PlayerPrefs.SetString(MissionMng.KEY_EXPIRE_DATE, expireTicks.ToString());
			MissionMng made = null;
			Engine.Build(() => made = Lobby.Missions());
			return made;
		}
		long now = DateTime.Now.Ticks;

		// A fire date 2 days and 1000 ticks back, with reward pending, moves forward by the 2
		// whole days to now - 1000, and expiry becomes fire + 1 day.
		MissionMng pending = Mission(true, now - 2 * day - 1000, now);
		Assert.True(pending.abledReward && pending.isComplete);
		Assert.Equal("41", pending.currentMission.GetMissionText());
		Assert.Equal(now - 1000, pending.curMissionFireDate);
		Assert.Equal(now - 1000 + day, pending.curMissionExpireDate);

		MissionMng expired = Mission(false, now - day, now - 1000);
		Assert.False(expired.isComplete);
		// Expired with no reward pending, a new mission replaces "41", its text a number from 11
		// to 199.
		Assert.InRange(long.Parse(expired.currentMission.GetMissionText()), 11, 199);

		MissionMng jumped = Mission(true, now - 8 * day, now);
		DateTime today = DateTime.Now;
		// Eight days back, the fire date resets to noon today and is saved back as its ticks
		// string.
		Assert.Equal(new DateTime(today.Year, today.Month, today.Day, 12, 0, 0).Ticks, jumped.curMissionFireDate);
		Assert.Equal(jumped.curMissionFireDate.ToString(), PlayerPrefs.GetString(MissionMng.KEY_MISSION_DATE));
	}
}
