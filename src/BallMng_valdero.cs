/*
 * Runs the shoot-and-bounce loop for one play session. After the base Start, it loads a theme
 * prefab and waits until ball and goalCircle are assigned. Initiate then binds RoundLogic, sizes
 * the map and calls Reset to place the ball and the goal. Holding the tap button makes Update
 * swing startForce and fill the gauge; ThrowBall pushes the ball and sets bEnd. Update then tracks
 * the goal until the ball sleeps, and CheckClear either scores and advances zoneNum or opens the
 * result popup. Retry, ads and UI messages restart or end the run, and state changes go out
 * through ResponseToObserver.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BallMng_valdero : SingletonSubjectMonoBehaviour<BallMng_valdero, BallMng_valdero.Event>
{
	public enum Event
	{
		InitiatedMapSize,
		ChangedZone,
		ChangedScore,
		ChangedCoin,
		ChangedMission,
		ChangedBlockCount,
		ChangedCircleSize,
		FailedAd,
		CompleteAd,
		DisabledAd,
		GameOver,
		RetriedGame,

		ClearRound,
	}
	public enum StateRule
	{
		Level_1,
		Level_2,
		Level_3,
		Level_4,
		Level_5,
		Level_6,
	}
	/// <summary>
	/// These values double as indexes into listForceState, so UpForce must stay 0 and DownForce 1
	/// to match the order Initiate adds the functions.
	/// </summary>
	public enum StateForce
	{
		UpForce,
		DownForce,
	}
	/// <summary>
	/// OnUIMessage casts a plain int to this enum: 0 None, 1 Exit, 2 Retry, 3 Continue.
	/// </summary>
	public enum UIEvent
	{
		None,
		Exit,
		Retry,
		Continue,
	}
	private delegate void StateRuleLogic();
	private delegate void StateForceFunc();

	private const int SPAWN_GAP = 260;

	public Camera gameCamera;
	public Camera ballCamera;
	public PlayMakerFSM fsmStarterCircle;
	public PlayMakerFSM fsmTapButton;

	public ShootBallGauge gauge;
	public UIWidget widgetBackgroundScreen;
	public PlayMakerFSM resultPopup;
	public SceneScrollObj sceneScrollObj;

	[System.NonSerialized]
	public BallState_valdero ball;
	[System.NonSerialized]
	public GoalCircle goalCircle;

	private bool bStart = false;
	private bool bEnd = false;

	private StateForce forceState = StateForce.UpForce;

	private RoundLogic roundLogic;


	private int _zoneNum;
	private long _score;
	private int _coin;
	/// <summary>
	/// Starts at 1 and grows by one per cushion hit; CheckClear uses it as the score step or
	/// multiplier, and Update pays blockCount - 1 coins.
	/// </summary>
	private int _blockCount = 1;

	/// <summary>
	/// Unlike score and coin, this setter notifies ChangedBlockCount on every assignment, even when
	/// the value does not change.
	/// </summary>
	public int blockCount { get { return _blockCount; } set { _blockCount = value; ResponseToObserver( Event.ChangedBlockCount, _blockCount); } }

	public bool onceCompleted { get; protected set; }
	public int mapWidth { get; protected set; }
	public int mapHeight { get; protected set; }
	public int boundWidth { get; protected set; }
	public int boundHeight { get; protected set; }

	public int firstOutCircleRadius = 225;
	public int lastOutCircleRadius = 50;

	public int totalRoundForCircle = 50;

	/// <summary>
	/// Each zone's goal radius is last + (previous - last) * this factor, so 1.0 keeps the radius
	/// at firstOutCircleRadius until zone totalRoundForCircle.
	/// </summary>
	public float decreaseCircleSizeValue = 1.0f;

	private List<StateForceFunc> listForceState = new List<StateForceFunc>();

	/// <summary>
	/// Current shot strength: Reset sets it to 10, and the ramp functions clamp it between
	/// minScaleForce and maxScaleForce.
	/// </summary>
	public float startForce = 10.0f;
	public float maxScaleForce = 150.0f;
	public float minScaleForce = 10.0f;

	public int zoneNum
	{
		get { return _zoneNum; }
		set
		{
			if (_zoneNum != value)
			{
				_zoneNum = value;
			}
		}
	}

	public long score
	{
		get { return _score; }
		set
		{
			if (_score != value)
			{
				_score = value;
				ResponseToObserver(Event.ChangedScore, _score);
			}
		}
	}
	public int coin
	{
		get { return _coin; }
		set
		{
			if (_coin != value)
			{
				_coin = value;
				ResponseToObserver(Event.ChangedCoin, _coin);
			}
		}
	}

	public int roundLogicIndex { get { return roundLogic != null ? roundLogic.modeIndex : 0; } }

	/// <summary>
	/// Static, so its value outlives any one instance; Start builds the theme path from it and
	/// Initiate indexes themeItemItems with it.
	/// </summary>
	public static int theme = 0;

	public string gameSceneName = "#inGame.";
	GameObject themeObj;

	protected override IEnumerator Start()
	{
		yield return StartCoroutine(base.Start());

		// Initiate theme.
		string path = string.Format("Themes/Theme_{0:D03}", theme);
		// The theme number is zero-padded to three digits, so theme 2 loads Themes/Theme_002; a
		// missing prefab ends Start with an exception.
		GameObject themePrefab = Resources.Load<GameObject>(path);
		if (themePrefab == null) { throw new UnityException("Failed to load theme prefab: " + path); }

		themeObj = Instantiate(themePrefab) as GameObject;
		themeObj.transform.parent = widgetBackgroundScreen.transform;
		themeObj.transform.localPosition = Vector3.zero;
		themeObj.transform.localRotation = Quaternion.identity;
		themeObj.transform.localScale = Vector3.one;

		StartCoroutine(WaitForLoadTheme());
	}

	private IEnumerator WaitForLoadTheme()
	{
		// ball and goalCircle are not serialized and are set at runtime, so this polls every 0.05
		// seconds and calls Initiate only once both are present.
		while (ball == null || goalCircle == null) { yield return new WaitForSeconds(0.05f); }
		Initiate();
	}

	public void Initiate()
	{
		// Initiate logic.
		GameObject objRoundLogic = GameObject.Find("RoundLogic");
		if (objRoundLogic == null) { throw new UnityException("Failed to find RoundLogic GameObject"); }

		roundLogic = objRoundLogic.GetComponentInChildren<RoundLogic>();
		if (roundLogic == null) { throw new UnityException("Failed to find RoundLogic component"); }

		roundLogic.Initiate(widgetBackgroundScreen.height);
		PlayerPrefs.SetString("ModeName", roundLogic.modeName);
		SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogScene(gameSceneName + roundLogic.modeName);

		string themeItemName =
			SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>
			.Instance.themeItemItems[theme].itemName;
		SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent(
			SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.currentSceneName,
			"GameStart",
			themeItemName,
			0);

		showedAd = false;

		// The run starts at zone 1 with score 1; a nonzero start matters because a bonus goal
		// multiplies the score.
		zoneNum = 1;
		score = 1;
		coin = 0;

		// 맵 사이즈 설정.
		mapHeight = roundLogic.mapHeight;
		mapWidth = roundLogic.mapWidth;
		InitiateMapSize();

		// 공 스케일 값 여부에 따라 힘을 조절.
		listForceState.Add(ForceScaleUp);
		// This order must match StateForce, because Update calls listForceState[(int)forceState].
		listForceState.Add(ForceScaleDown);

		// Init Completed.
		onceCompleted = AppDataMng.GetBool("ONCE_COMPLETE");

		ResponseToObserver(Event.InitiatedMapSize, null);

		if (ball == null) { throw new UnityException("Not set ball object."); }
		if (goalCircle == null) { throw new UnityException("Not set goal circle object."); }
		// Passing false keeps the goal where it is for the first zone instead of picking a random
		// spot.
		Reset(false);

		SceneChangeInfo.loadedScene = true;
		SceneChangeInfo.gameCamera = gameCamera;
		SceneChangeInfo.gameCamera2 = ballCamera;

		if (SingletonSubjectMonoBehaviour<MissionMng, MissionMng.Event>.Instance != null)
		{
			SingletonSubjectMonoBehaviour<MissionMng, MissionMng.Event>.Instance.StartedGame();
			// The target is read from a ScoreMissionObj; when there is no current mission,
			// observers receive "-".
			ResponseToObserver(Event.ChangedMission,
				SingletonSubjectMonoBehaviour<MissionMng, MissionMng.Event>.Instance.currentMission != null ?
					(SingletonSubjectMonoBehaviour<MissionMng, MissionMng.Event>.Instance.currentMission as ScoreMissionObj).targetScore :
					"-");
			PlayerPrefs.SetString("CurMission",
				SingletonSubjectMonoBehaviour<MissionMng, MissionMng.Event>.Instance.currentMission != null ?
				SingletonSubjectMonoBehaviour<MissionMng, MissionMng.Event>.Instance.currentMission.GetMissionText() : "null");
		}
	}

	private void InitiateMapSize()
	{
		// UI - 탭 버튼.
		UIWidget tapWidget = fsmTapButton.GetComponent<UIWidget>();
		tapWidget.width = mapWidth;
		(tapWidget.collider as BoxCollider).size = new Vector3(mapWidth, mapHeight, 0.0f);

		// UI - 배경.
		widgetBackgroundScreen.width = mapWidth;
	}
	public void UpdateBoundSize(int boundSize)
	{
		// boundSize is trimmed from both sides: a mapWidth of 720 with boundSize 20 gives a
		// boundWidth of 680.
		boundWidth = mapWidth - (boundSize * 2);
		boundHeight = mapHeight - (boundSize * 2);
	}

	public void OnCushion()
	{
		blockCount++;
	}
	/// <summary>
	/// Last radius applied by CalcCircleSize; each later zone shrinks from it.
	/// </summary>
	private int prevGualSize;

	void Update()
	{
		if (bStart)
		{
			// While the button is held, each frame runs the up or down ramp chosen by forceState,
			// then mirrors startForce on the gauge.
			listForceState[(int)forceState]();
			SetGuague();
		}

		if (bEnd)
		{
			CheckGoalCircle();
			// bEnd is cleared before judging, so each throw is scored once; coins gain one per
			// bounce, so a blockCount of 4 adds 3.
			if (ball.IsSleeping())
			{
				bEnd = false;
				if (CheckClear())
				{
					ball.ShowAddPoint(blockCount);
					coin = coin + (blockCount - 1);
					ResponseToObserver(Event.ClearRound, zoneNum);
				}
			}
		}
	}

	private void CheckGoalCircle()
	{
		ball.UpdateInfo(goalCircle.trs.localPosition, goalCircle.goalRadius, goalCircle.bonusRadius);
		goalCircle.UpdateState(ball.isInGoal, ball.isInBonus);
	}

	/// <summary>
	/// 결과 팝업창 오픈 이벤트.
	/// </summary>
	private void UpdateResultPopupInfo(bool enabledContinue = true)
	{
		// The ad option is hidden when the caller allows no continue, ads are bought off, an ad was
		// already shown this run, or no goal has ever been made.
		PlayerPrefs.SetInt("ResultPopup_NoAd", !enabledContinue || SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance.purchasedNoAd || showedAd || !onceCompleted ? 1 : 0);
		// Continue is offered only when the caller allows it, a goal has been made at least once,
		// and no ad has been shown in this run.
		PlayerPrefs.SetInt("ResultPopup_ContinueAbled", enabledContinue && onceCompleted && !showedAd ? 1 : 0);
	}
	private void OpenResultPopup(bool enabledContinue)
	{
		UpdateResultPopupInfo(enabledContinue);
		resultPopup.gameObject.SetActive(true);
	}

	/// <summary>
	/// 다시 시작.
	/// </summary>
	public void Reset(bool randomPos = true)
	{
		// CheckClear has already advanced zoneNum, so zoneNum - 1 is the zone just cleared; if
		// that was the final round, the popup opens with continue off and nothing is reset.
		if (roundLogic.IsEndRound(zoneNum - 1))
		{
			OpenResultPopup(false);
			return;
		}

		if (randomPos)
		{
			goalCircle.SetRandomGoalPosition();
		}

		fsmStarterCircle.gameObject.SetActive(true);
		ball.trs.localPosition = fsmStarterCircle.transform.localPosition;

		fsmTapButton.gameObject.SetActive(true);

		bEnd = false;
		bStart = false;
		startForce = 10.0f;
		blockCount = 1;
		gauge.Fill(0.0f);
		// The goal is reset before the ball, and CheckGoalCircle refreshes the in-goal flags for
		// the new positions before this zone's radius is applied.
		goalCircle.Reset(zoneNum, totalRoundForCircle);
		ball.Reset();
		CheckGoalCircle();
		CircleLogicLevel();

		ResponseToObserver(Event.ChangedZone, zoneNum);
	}

	/// <summary>
	/// 공을 던진다.
	/// </summary>
	private void ThrowBall()
	{
		// Clearing bStart before the push freezes startForce and the gauge, and bEnd hands control
		// to the settle check in Update.
		Vector3 direction = fsmStarterCircle.transform.up;
		direction.Normalize();

		bStart = false;
		SetForce(direction);

		bEnd = true;
	}

	/// <summary>
	/// 버튼을 누를때 스케일 값을 시작시킨다.
	/// </summary>
	private void StartScaleForce()
	{
		// The ramp always starts upward from the current startForce.
		bStart = true;
		forceState = StateForce.UpForce;
		fsmStarterCircle.SendEvent("Event_Stop");
	}

	/// <summary>
	/// 값 업.
	/// </summary>
	private void ForceScaleUp()
	{
		// The force rises at half of maxScaleForce per second: with 150 that is 75 per second, so
		// from 10 it reaches the cap after about 1.9 seconds and then turns downward.
		startForce += maxScaleForce * Time.deltaTime * 0.5f;
		if (startForce > maxScaleForce)
		{
			startForce = maxScaleForce;
			forceState = StateForce.DownForce;
		}
	}
	/// <summary>
	/// 값 다운.
	/// </summary>
	private void ForceScaleDown()
	{
		// It falls at the same rate and turns upward again below minScaleForce, so holding the
		// button swings the force between the two limits.
		startForce -= maxScaleForce * Time.deltaTime * 0.5f;
		if (startForce < minScaleForce)
		{
			startForce = minScaleForce;
			forceState = StateForce.UpForce;
		}
	}

	/// <summary>
	/// 힘에 따른 게이지 바를 채운다.
	/// </summary>
	private void SetGuague()
	{
		// The fill fraction is startForce over maxScaleForce: 10 of 150 gives about 0.07, and the
		// cap gives 1.
		gauge.Fill(startForce / maxScaleForce);
	}

	/// <summary>
	/// 볼에 힘을 가한다.
	/// </summary>
	/// <param name="direction">방향</param>
	private void SetForce(Vector3 direction)
	{
		ball.AddForce(direction * startForce);
	}

	/// <summary>
	/// 결과.
	/// </summary>
	/// <returns>성공(true) / 실패(false)</returns>
	private bool CheckClear()
	{
		if (ball.isInGoal)
		{
			if (!onceCompleted)
			{
				onceCompleted = true;
				// The first goal ever made is saved under ONCE_COMPLETE; Initiate reads it back,
				// and it gates continues and ads.
				AppDataMng.SetInt("ONCE_COMPLETE", 1);
			}
			if (ball.isInBonus)
			{
				// A bonus goal multiplies the score: 5 with blockCount 3 becomes 15, and a zero
				// score is raised to 1 first. A plain goal adds instead, so 5 + 3 = 8.
				if (score == 0) { score = 1; }
				score *= blockCount;
				sb.AppendFormat("PERFECT X{0}", blockCount);
				sb.Remove(0, sb.Length);

				PlayMakerFSM fsmPopulatePoint = GetComponent<PlayMakerFSM>();
				fsmPopulatePoint.SendEvent("Event_CoreSound");
			}
			else
			{
				score += blockCount;
			}

			// check best score.
			if (roundLogic.IsEndRound(zoneNum)) { roundLogic.BestScoreProcess(zoneNum, score); }

			// The best score for the final round is saved before zoneNum moves on, and the current
			// score is then stored against the new zone.
			zoneNum++;
			roundLogic.ChangeCurrentScore(zoneNum, score);

			CheckRoundAchievement();
			CheckScoreAchievement();

			return true;
		}

		// A miss ends the run: the score is saved and checked as a best, and the popup allows a
		// continue only if a goal has ever been made.
		roundLogic.ChangeCurrentScore(zoneNum, score);
		roundLogic.BestScoreProcess(zoneNum, score);
		OpenResultPopup(onceCompleted);

		return false;
	}

	private void CheckScoreAchievement()
	{
		// Only the highest threshold reached is reported on each clear.
		if (score >= 1000000000000000)
			Social.ReportProgress("ACHIEVEMENT_ID_SCORE_1000000000000000", 100.0, CallAchievement); // 1,000,000,000,000,000점.
		else if (score >= 1000000000000)
			Social.ReportProgress("ACHIEVEMENT_ID_SCORE_1000000000000", 100.0, CallAchievement); // 1,000,000,000,000점.
		else if (score >= 1000000000)
			Social.ReportProgress("ACHIEVEMENT_ID_SCORE_1000000000", 100.0, CallAchievement); // 1,000,000,000점.
		else if (score >= 1000000)
			Social.ReportProgress("ACHIEVEMENT_ID_SCORE_1000000", 100.0, CallAchievement); // 1,000,000점.
		else if (score >= 1000)
			Social.ReportProgress("ACHIEVEMENT_ID_SCORE_1000", 100.0, CallAchievement); // 1,000점.
	}
	private void CheckRoundAchievement()
	{
		// zoneNum has already been incremented, so clearing round 2 makes it 3 and passes the > 2
		// test; only the highest bracket is reported.
		if (zoneNum > 100)
			Social.ReportProgress("ACHIEVEMENT_ID_ROUND_100", 100.0, CallAchievement); // 100라운드
		else if (zoneNum > 70)
			Social.ReportProgress("ACHIEVEMENT_ID_ROUND_70", 100.0, CallAchievement); // 70라운드
		else if (zoneNum > 50)
			Social.ReportProgress("ACHIEVEMENT_ID_ROUND_50", 100.0, CallAchievement); // 50라운드
		else if (zoneNum > 40)
			Social.ReportProgress("ACHIEVEMENT_ID_ROUND_40", 100.0, CallAchievement); // 40라운드
		else if (zoneNum > 30)
			Social.ReportProgress("ACHIEVEMENT_ID_ROUND_30", 100.0, CallAchievement); // 30라운드
		else if (zoneNum > 20)
			Social.ReportProgress("ACHIEVEMENT_ID_ROUND_20", 100.0, CallAchievement); // 20라운드
		else if (zoneNum > 10)
			Social.ReportProgress("ACHIEVEMENT_ID_ROUND_10", 100.0, CallAchievement); // 10라운드
		else if (zoneNum > 5)
			Social.ReportProgress("ACHIEVEMENT_ID_ROUND_5", 100.0, CallAchievement); // 5라운드
		else if (zoneNum > 2)
			Social.ReportProgress("ACHIEVEMENT_ID_ROUND_2", 100.0, CallAchievement); // 2라운드
	}

	/// <summary>
	/// 성공 콜백.
	/// </summary>
	/// <param name="result">결과 값.</param>
	private void CallAchievement(bool result)
	{
	}



	/// <summary>
	/// 게임 종료 이벤트.
	/// </summary>
	public void GameOver()
	{
		if (roundLogic != null)
		{
			DestroyImmediate(roundLogic.gameObject);
			roundLogic = null;
		}
		ResponseToObserver(Event.GameOver, null);
		// Run coins are credited to PurchaseMng, whose object is then destroyed before the scene
		// scroll starts.
		SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance.GetCoin(coin);

		if (SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance != null)
		{
			DestroyImmediate(SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance.gameObject);
		}
		sceneScrollObj.StartScrollScene();
	}

	/// <summary>
	/// 재시도.
	/// </summary>
	private void Retry()
	{
		// _coin is cleared directly, so no ChangedCoin is sent for this drop to zero.
		if (coin != 0)
		{
			SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance.GetCoin(coin);
			_coin = 0;
		}

		// The finished run's score is saved before zoneNum and score go back to 1.
		roundLogic.ChangeCurrentScore(zoneNum, score);
		roundLogic.BestScoreProcess(zoneNum, score);
		showedAd = false;
		zoneNum = 1;
		score = 1;
		blockCount = 1;
		bStart = false;
		bEnd = false;
		forceState = StateForce.UpForce;
		SingletonSubjectMonoBehaviour<MissionMng, MissionMng.Event>.Instance.Retry();

		roundLogic.RetriedGame();
		// Reset picks a random goal spot, then ResetPosition moves the goal again; ball.Reset runs
		// once more after the guide arrow is set.
		Reset();

		goalCircle.ResetPosition();

		if (CustomUtils.PlayerPrefs.GetBool("HIDE_GUIDE"))
		{
			ball.guideArrow.EndGuide();
			ball.guideArrow.Hide();
		}
		else
		{
			ball.guideArrow.InitiateGuideLogic();
		}
		ball.Reset();

		ResponseToObserver(Event.RetriedGame, null);
	}

	private void ShowVideoAd()
	{
		WatchAds();
	}
	private void OnCompleteAd()
	{
		// showedAd is set before the refresh, so this call writes ResultPopup_NoAd 1 and
		// ResultPopup_ContinueAbled 0.
		showedAd = true;
		UpdateResultPopupInfo();

		resultPopup.SendEvent("Setting");
		resultPopup.SendEvent("CompleteAd");
		PlayerPrefs.SetInt("FailedAd", 0);
	}
	private void OnFailedAd()
	{
		resultPopup.SendEvent("FailedAd");
		PlayerPrefs.SetInt("FailedAd", 1);
	}
	private void OnDisabledAd()
	{
		// An ad that is not ready is handled the same way as a failed show.
		resultPopup.SendEvent("FailedAd");
		PlayerPrefs.SetInt("FailedAd", 1);
	}

	bool showedAd = false;
	bool showingAds = false;

	public void WatchAds()
	{
		// With ads bought off, the continue is granted at once: the round resets and the
		// completed-ad path runs without showing anything.
		if (SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance.purchasedNoAd)
		{
			SingletonSubjectMonoBehaviour<BallMng_valdero, BallMng_valdero.Event>.Instance.Reset();

			OnCompleteAd();
			return;
		}

		// showingAds blocks a second request until ResultWatch reports back.
		if (showingAds) return;

		if (UnityEngine.Advertisements.Advertisement.IsReady())
		{
			showingAds = true;
			UnityEngine.Advertisements.ShowOptions showOption = new UnityEngine.Advertisements.ShowOptions();
			showOption.resultCallback = ResultWatch;

			GoogleAdsMng.Instance.SendMessage("AdHide");

			UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone", showOption);
		}
		else
		{
			OnDisabledAd();
		}
	}
	private void ResultWatch(UnityEngine.Advertisements.ShowResult result)
	{
		showingAds = false;
		switch (result)
		{
			case UnityEngine.Advertisements.ShowResult.Failed:
				OnFailedAd();
				break;
			// Skipped counts as Finished, so the player still gets the reset and the continue.
			case UnityEngine.Advertisements.ShowResult.Skipped:
				SingletonSubjectMonoBehaviour<BallMng_valdero, BallMng_valdero.Event>.Instance.Reset();

				OnCompleteAd();
				break;
			case UnityEngine.Advertisements.ShowResult.Finished:
				SingletonSubjectMonoBehaviour<BallMng_valdero, BallMng_valdero.Event>.Instance.Reset();

				OnCompleteAd();
				break;
		}
	}

	/// <summary>
	/// 성공 원 사이즈 설정.
	/// </summary>
	/// <param name="outCircle">실제 원 사이즈.</param>
	private void SetGualCircle(int outCircle)
	{
		goalCircle.UpdateSize(outCircle, (int)ball.ballBounceWidth, (int)ball.ballBounceHeight);
	}
	private StringBuilder sb = new StringBuilder();

	/// <summary>
	/// 원 사이즈.
	/// </summary>
	private void CalcCircleSize()
	{
		if (zoneNum == 1)
		{
			SetGualCircle(firstOutCircleRadius);
			prevGualSize = firstOutCircleRadius;
		}
		else
		{
			// The radius shrinks toward lastOutCircleRadius: with a factor of 0.9, zone 2 gets 50
			// + 175 * 0.9 = 207.5, cut to 207, and zone 3 gets 50 + 157 * 0.9 = 191.3, so 191.
			float backSize = (prevGualSize - lastOutCircleRadius);
			float radius = lastOutCircleRadius + (backSize * decreaseCircleSizeValue);
			SetGualCircle((int)radius);
			prevGualSize = (int)radius;
			// The Vector3 packs the last radius, the first radius and the shrink factor into x, y
			// and z.
			ResponseToObserver(Event.ChangedCircleSize, new Vector3(lastOutCircleRadius, firstOutCircleRadius, decreaseCircleSizeValue));
		}
	}
	/// <summary>
	/// 원 로직.
	/// </summary>
	private void CircleLogicLevel()
	{
		// From zone totalRoundForCircle onward, the goal stays at lastOutCircleRadius and
		// prevGualSize is left unchanged.
		if (zoneNum >= totalRoundForCircle)
		{
			SetGualCircle(lastOutCircleRadius);
		}
		else
			CalcCircleSize();
	}

	public void OnUIMessage(int messageIdx)
	{
		UIEvent ev = (UIEvent)messageIdx;
		// Exiting or retrying after the last round has been cleared steps zoneNum back, so the
		// saved round is the one actually finished.
		if(roundLogic.IsEndRound(zoneNum - 1))
		{
			zoneNum--;
		}
		// Exit saves the score and best before GameOver; Continue and None do nothing here.
		switch (ev)
		{
			case UIEvent.Exit:
				roundLogic.ChangeCurrentScore(zoneNum, score);
				roundLogic.BestScoreProcess(zoneNum, score);
				GameOver();
				break;
			case UIEvent.Retry:
				Retry();
				break;
			case UIEvent.Continue:
				break;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		ball = null;
		if (themeObj != null) themeObj = null;
	}
}
