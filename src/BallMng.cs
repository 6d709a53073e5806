/*
 * Runs one screen of a ball-throwing game. The player charges a force gauge and throws a ball
 * along an arrow. Once the rigidbody sleeps, the ball's distance to a randomly placed goal circle
 * decides whether it scores and advances the round or opens a retry popup. Update drives
 * everything: bStart runs the force oscillation and bEnd runs the goal checks. listRuleState
 * shrinks the goal as zoneNum grows. Coins, round and score persist in PlayerPrefs, best values go
 * to Social leaderboards, and countRetry decides when the scene returns to "Starter".
 */
using System.Collections.Generic;
using System;
using System.Text;
using System.Data;
using UnityEngine;
using UnityEngine.Advertisements;
using HutongGames.PlayMaker;

public class BallMng : MonoBehaviour {

	public enum StateForce { UpForce, DownForce };
	
	public TailEffect tailEffectControl;

	public UILabel labelStone;
	public UILabel labelCoins;
	public PlayMakerFSM fsmStoneScore;

	public PlayMakerFSM fsmStarterCircle;
	public PlayMakerFSM fsmTapButton;
	public PlayMakerFSM fsmPerfect;
	public PlayMakerFSM fsmBtRetryNOver;
	public PlayMakerFSM fsmBallScore;
	public UILabel labelZone;
	public UILabel labelScore;
	public UILabel labelPerfact;
	public UISprite sprGauge;
	public UISprite sprGaugeBack;
	public UIWidget widgetBackgroundScreen;
	public UIWidget widgetRandomContainer;
	public Transform trsGualCircle;
	public UISprite sprGualCircle;
	public UISprite sprGualCircleOn;
	public UISprite sprGoalCircleOff;
	public UISprite sprGualInCircle;
	public UISprite sprGualInCircleOn;
	public UISprite sprGualInCircleX;
	public UISprite sprVideoAd;
	public UISprite sprVideoAd_child1;
	public UISprite sprVideoAd_child2;

	public Transform trsCoinPlus;
	public Transform trsCoinMinus;
	public Transform trsBall;
	public Transform trsBallArrow;
	public Rigidbody2D rigid2D;
	/// <summary>
	/// Current throw strength. It ping-pongs between minScaleForce and maxScaleForce while charging
	/// and is frozen when the ball is thrown.
	/// </summary>
	public float startForce = 10f;
	public float maxScaleForce = 150f;
	public float minScaleForce = 10f;
	public Vector2 direction = Vector2.zero;
	/// <summary>
	/// Multiplier for score and coin changes. Reset puts it back to 1 every round.
	/// </summary>
	public int blockCount = 1;
	public GameObject[] arGoalCircleEffects;

	private bool bStart = false;
	private bool bEnd = false;

	private float deltaTime = 0f;
	private delegate void StateForceFunc();
	/// <summary>
	/// Indexed by (int)forceState, so entries must be added in the same order as the StateForce
	/// values.
	/// </summary>
	private List<StateForceFunc> listForceState = new List<StateForceFunc>();
	private StateForce forceState;
	public enum StateRule { Level_1, Level_2, Level_3, Level_4, Level_5, Level_6 }
	private delegate void StateRuleLogic();
	/// <summary>
	/// Indexed by (int)ruleState, so Start must add one handler per StateRule value, in enum order.
	/// </summary>
	private List<StateRuleLogic> listRuleState = new List<StateRuleLogic>();
	private StateRule ruleState;

	private int zoneNum = 1;
	private long score;
	private string strStageScore = string.Empty;

	private float timeWaitRetry;
	private bool bWaitRetry;
	private bool bRetry;
	/// <summary>
	/// Retry stage: 0 means no ad retry used, 1 means a retry after a finished ad, and 3 means no
	/// more retries, which makes UpdateWaitRetry end the game.
	/// </summary>
	private int countRetry;
	private bool bBackKey;
	/// <summary>
	/// True only while no ball is in flight. ThrowBall clears it and Reset or Start set it, so
	/// Escape is ignored during a throw.
	/// </summary>
	private bool bBackProcess;
	
	private int nCoins;
	private int nCoinRetryCount;
	/// <summary>
	/// Coin price of the next coin retry. CoinRetry raises it after each use.
	/// </summary>
	private int nNeedCoin = 10;
	
	/// <summary>
	/// Shared builder. Every use must clear it afterwards, or the next AppendFormat would append to
	/// old text.
	/// </summary>
	StringBuilder sb = new StringBuilder();

	void Start() {
		listForceState.Add( new StateForceFunc( ForceScaleUp ) );
		listForceState.Add( new StateForceFunc( ForceScaleDown ) );
		listRuleState.Add( new StateRuleLogic( RuleLogicLevel_1 ) );
		listRuleState.Add( new StateRuleLogic( RuleLogicLevel_2 ) );
		listRuleState.Add( new StateRuleLogic( RuleLogicLevel_3 ) );
		listRuleState.Add( new StateRuleLogic( RuleLogicLevel_4 ) );
		listRuleState.Add( new StateRuleLogic( RuleLogicLevel_5 ) );
		listRuleState.Add( new StateRuleLogic( RuleLogicLevel_6 ) );
		ruleState = StateRule.Level_1;
		// With zoneNum 1 this runs RuleLogicLevel_1, which sizes the goal circles before
		// SetRandomGoalPosition reads the container size.
		listRuleState[(int)ruleState]();

		SetRandomGoalPosition();
		fsmPerfect.gameObject.SetActive( false );

		tailEffectControl.Initiate();

		InitCoins();
		bBackProcess = true;
	}

	void InitCoins() {
		if (PlayerPrefs.HasKey ("Pong_Coins")) {
			nCoins = PlayerPrefs.GetInt ("Pong_Coins");
		}
		else {
			nCoins = 0;
		}
	}
	
	void OnEndPointEffect() {
		// Re-runs the current level rule so the goal size follows the zoneNum that CheckClear just
		// raised. It also moves the score FSM back under the stone label's parent before resetting
		// the round.
		listRuleState[ (int)ruleState ]();

		labelStone.enabled = true;

		fsmStoneScore.transform.parent = labelStone.transform.parent;
		fsmStoneScore.gameObject.SetActive( false );

		Reset();
	}
	
	void Update () {
		labelStone.text = blockCount.ToString();
		labelCoins.text = nCoins.ToString ();
		if ( bStart ) {
			listForceState[(int)forceState]();
			SetGuague();
		}

		if ( bEnd ) {
			// bEnd is cleared before CheckClear so the result is evaluated only once per throw.
			// Until the body sleeps, only the ring highlights are updated.
			if ( rigid2D.IsSleeping() ) {
				bEnd = false;

				CheckClear();
			}
			else {
				CheckInGoal();
			}
		}

		UpdateWaitRetry();
		CheckBackKey();
	}

	void Reset() {
		SetRandomGoalPosition();
		fsmStarterCircle.gameObject.SetActive( true );
		trsBall.localPosition = fsmStarterCircle.transform.localPosition;
		trsBall.localRotation = Quaternion.identity;
		fsmTapButton.gameObject.SetActive( true );
		bEnd = false;
		bStart = false;
		// Charging restarts from 1, below minScaleForce. The clamp to minScaleForce applies only
		// on the way down.
		startForce = 1f;
		blockCount = 1;
		bBackProcess = true;

		sprGauge.fillAmount = 0f;
		sprGaugeBack.fillAmount = 1f;
		
		timeWaitRetry = 0f;
		bWaitRetry = false;
		bRetry = false;
		bBackKey = false;

		ClosePopupRetryNOver();

		// Builds "ROUND n" and then clears the shared builder.
		sb.AppendFormat( "ROUND {0}", zoneNum );
		labelZone.text = sb.ToString();
		sb.Remove( 0, sb.Length );

		labelScore.text = score.ToString();

		tailEffectControl.Stop();

		sprGualCircleOn.gameObject.SetActive( false );
		sprGoalCircleOff.gameObject.SetActive( true );
		sprGualInCircleOn.gameObject.SetActive( false );
		sprGualInCircle.gameObject.SetActive( true );

		RandomCoinPlus();
		RandomCoinMinus();
	}

	void ThrowBall() {
		// The arrow is briefly moved up to its grandparent so its localPosition is in the same
		// space as the pivot's localPosition. The difference is the throw direction, and the arrow
		// is then put back.
		Transform parent = trsBallArrow.parent;
		trsBallArrow.parent = trsBallArrow.parent.parent;
		direction = trsBallArrow.localPosition - parent.localPosition;
		direction.Normalize();
		trsBallArrow.parent = parent;

		bStart = false;
		// bStart is cleared first so startForce stops changing. The force is applied once with
		// that frozen value, and direction is zeroed afterwards.
		SetForce();
		bEnd = true;
		direction = Vector2.zero;

		bBackProcess = false;
		
		tailEffectControl.Play();
	}

	void StartScaleForce() {
		bStart = true;
		forceState = StateForce.UpForce;

		fsmStarterCircle.SendEvent( "Event_Stop" );
	}

	void ForceScaleUp() {
		// Rises at half of maxScaleForce per second. With 150 that is 75 per second, so going from
		// 10 to 150 takes about 1.9 seconds before the direction flips.
		startForce += maxScaleForce * Time.deltaTime * 0.5f;
		if ( startForce > maxScaleForce ) {
			startForce = maxScaleForce;
			forceState = StateForce.DownForce;
		}
	}

	void ForceScaleDown() {
		startForce -= maxScaleForce * Time.deltaTime * 0.5f;
		if ( startForce < minScaleForce ) {
			startForce = minScaleForce;
			forceState = StateForce.UpForce;
		}
	}

	void SetGuague() {
		// The front gauge shows startForce as a fraction of the maximum and the back gauge the
		// remainder, so 75 of 150 gives 0.5 and 0.5.
		sprGauge.fillAmount = (1f * startForce) / maxScaleForce;
		sprGaugeBack.fillAmount = 1f - ( startForce / maxScaleForce );
	}

	void SetForce() {
		rigid2D.AddForce( direction.normalized * startForce );
	}

	void SetRandomGoalPosition() {
		int halfWidth = (int)( widgetRandomContainer.width * 0.5f );
		int halfHeight = (int)( widgetRandomContainer.height * 0.5f );
		// Integer Random.Range excludes its upper bound, so with halfWidth 188 the x value runs
		// from -188 to 187.
		int x = UnityEngine.Random.Range( -halfWidth, halfWidth );
		int y = UnityEngine.Random.Range( -halfHeight, halfHeight );
		Vector2 goal = new Vector2( x, y );
		trsGualCircle.localPosition = goal;
	}

	void CheckInGoal() {
		float dist = Vector2.Distance( trsBall.localPosition, trsGualCircle.localPosition );
		// The outer test lights the outer ring. The nested inner test switches the inner ring
		// between its lit and plain sprites, and leaving the outer area turns the outer highlight
		// off.
		if ( dist < sprGualCircle.width * 0.5f + 30 ) {
			if ( dist < sprGualInCircle.width * 0.5f + 30 ) {
				sprGualInCircleOn.gameObject.SetActive( true );
				sprGualInCircle.gameObject.SetActive( false );
			}
			else {
				sprGualInCircleOn.gameObject.SetActive( false );
				sprGualInCircle.gameObject.SetActive( true );
			}

			sprGualCircleOn.gameObject.SetActive( true );
			sprGoalCircleOff.gameObject.SetActive( false );
		}
		else {
			sprGualCircleOn.gameObject.SetActive( false );
			sprGoalCircleOff.gameObject.SetActive( true );
		}
	}

	bool CheckClear() {
		float dist = Vector2.Distance( trsBall.localPosition, trsGualCircle.localPosition );
		// 골 라인 원 반지름 + 공 반지름
		if ( dist < sprGualCircle.width * 0.5f + 30 ) {
			// A hit anywhere inside the outer threshold advances the round. Only the inner
			// threshold multiplies the score.
			zoneNum += 1;
			PlayerPrefs.SetInt( "CurZone", zoneNum );

			if ( dist < sprGualInCircle.width * 0.5f + 30 ) {
				if ( score == 0 ) {	// 최초 코인 획득시 골득0 방지
					score = 1;
				}
				// A perfect hit multiplies the score: 5 with blockCount 3 becomes 15 and the label
				// reads GREAT. With blockCount 1 the score is unchanged and no rating popup
				// appears.
				score *= blockCount;
				
				sb.AppendFormat( "X {0}", blockCount );
				strStageScore = sb.ToString();
				sb.Remove( 0, sb.Length );
				if ( blockCount > 1 ) {
					if ( blockCount == 2 ) {
						fsmPerfect.FsmVariables.GetFsmString( "jobname" ).Value = "GOOD";
					}
					else if ( blockCount == 3 ) {
						fsmPerfect.FsmVariables.GetFsmString( "jobname" ).Value = "GREAT";
					}
					else if ( blockCount > 3 ) {
						fsmPerfect.FsmVariables.GetFsmString( "jobname" ).Value = "EXELLENT";
					}

					fsmPerfect.gameObject.SetActive( true );
				}
				sb.AppendFormat( "PERFECT X{0}", blockCount );
				labelPerfact.text = sb.ToString();
				sb.Remove( 0, sb.Length );
			}
			else {
				// An outer-ring hit adds blockCount instead of multiplying.
				score += blockCount;
				sb.AppendFormat( "+ {0}", blockCount );
				strStageScore = sb.ToString();
				sb.Remove( 0, sb.Length );
			}

			PlayerPrefs.SetString( "CurScore", score.ToString() );

			CheckRoundAchievement();	// 라운드 업적 체크
			CheckScoreAchievement();	// 스코어 업적 체크

			labelStone.enabled = false;

			fsmStoneScore.gameObject.SetActive( true );
			fsmStoneScore.transform.parent = labelStone.transform;
			fsmStoneScore.transform.localPosition = Vector3.zero;

			fsmStoneScore.FsmVariables.GetFsmString( "point" ).Value = strStageScore;
			fsmStoneScore.SendEvent( "AddPoint" );
			
			// Returning here skips BestScoreProcess and the retry popup, so best values are
			// checked only after a miss.
			return true;
		}
		else {
			PlayerPrefs.SetInt( "CurZone", zoneNum );
			PlayerPrefs.SetString( "CurScore", score.ToString() );
		}

		BestScoreProcess();

		bWaitRetry = true;
		
		if ( countRetry == 1 ) {	// 광고 1번 봤으면 코인 필수
			if ( nCoins < nNeedCoin ) {
				// After an ad retry, a player without enough coins for a coin retry gets no popup.
				// Setting 3 makes UpdateWaitRetry call GameOver.
				countRetry = 3;
			}
		}
		
		if ( countRetry < 3 ) {
			OpenPopupRetryNOver( countRetry );
		}
		
		return false;
	}

	void OpenPopupRetryNOver( int state ) {
		// The popup's bOnAd and bOnCoin variables are later read by ShowVideoAd and CoinRetry as
		// gates. State 100 turns both off for the Escape popup, and any other value sets no
		// variables.
		switch ( state ) {
			case 0:	// 패배
				fsmBtRetryNOver.FsmVariables.GetFsmBool( "bOnAd" ).Value = true;
				CheckOnCoinRetry();
				break;
			case 1:	// 광고보고 한 번 더 패배
				fsmBtRetryNOver.FsmVariables.GetFsmBool( "bOnAd" ).Value = false;
				CheckOnCoinRetry();
				break;
			case 100:	// 뒤로 가기
				fsmBtRetryNOver.FsmVariables.GetFsmBool( "bOnAd" ).Value = false;
				fsmBtRetryNOver.FsmVariables.GetFsmString( "retryCoins" ).Value = nNeedCoin.ToString();
				fsmBtRetryNOver.FsmVariables.GetFsmBool( "bOnCoin" ).Value = false;
				break;
		}
		
		fsmBtRetryNOver.gameObject.SetActive( true );
	}
	
	void ClosePopupRetryNOver() {
		fsmBtRetryNOver.gameObject.SetActive( false );
	}

	void CheckOnCoinRetry() {
		fsmBtRetryNOver.FsmVariables.GetFsmString( "retryCoins" ).Value = nNeedCoin.ToString();
		// For example, 7 coins against a price of 10 disables the coin button.
		if ( nCoins < nNeedCoin ) {
			fsmBtRetryNOver.FsmVariables.GetFsmBool( "bOnCoin" ).Value = false;
		}
		else {
			fsmBtRetryNOver.FsmVariables.GetFsmBool( "bOnCoin" ).Value = true;
		}
	}

	void BestScoreProcess() {
		Debug.Log( "Best Score Process" );
		// The round is reported to the leaderboard in both branches, either through SetBestRound
		// or directly.
		if ( PlayerPrefs.HasKey( "BestRound" ) ) {
			int bestRound = PlayerPrefs.GetInt( "BestRound" );
			if ( bestRound < zoneNum ) {
				SetBestRound();
			}
			else {
				Social.ReportScore( zoneNum, "YOUR_LEADERBOARD_ROUND_ID", CallLeaderboardRound );
			}
		}
		else {
			SetBestRound();
		}
		
		if ( PlayerPrefs.HasKey( "BestScore" ) ) {
			// The best score is stored as a string because PlayerPrefs has no 64-bit integer
			// setter. The stored text must parse as Int64, and only SetBestScore writes it here.
			long bestScore = Convert.ToInt64( PlayerPrefs.GetString( "BestScore" ) );
			if ( bestScore < score ) {
				SetBestScore();
			}
			else {
				Social.ReportScore( score, "YOUR_LEADERBOARD_SCORE_ID", CallLeaderboardScore );
			}
		}
		else {
			SetBestScore();
		}
	}

	void SetBestRound() {
		PlayerPrefs.SetInt( "BestRound", zoneNum );

		// Leader board
		Social.ReportScore( zoneNum, "YOUR_LEADERBOARD_ROUND_ID", CallLeaderboardRound );
	}

	void CallLeaderboardRound( bool result ) {
		if ( result ) {
			Debug.Log( "Succesed round to leaderboard." );
		}
		else {
			Debug.Log( "Failed round to leaderboard." );
		}
	}

	void SetBestScore() {
		PlayerPrefs.SetString( "BestScore", score.ToString() );

		// Leader board
		Social.ReportScore( score, "YOUR_LEADERBOARD_SCORE_ID", CallLeaderboardScore );
	}

	void CallLeaderboardScore( bool result ) {
		if ( result ) {
			Debug.Log( "Succesed score to leaderboard." );
		}
		else {
			Debug.Log( "Failed score to leaderboard." );
		}
	}

	void CheckScoreAchievement() {
		// Only the highest tier reached is reported on each call. A score of 2,500,000 reports the
		// SCORE_6 tier and nothing for SCORE_5.
		if ( score >= 1000000000000000 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_SCORE_9_ID", 100.0, CallAchievement );
		}
		else if ( score >= 1000000000000 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_SCORE_8_ID", 100.0, CallAchievement );
		}
		else if ( score >= 1000000000 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_SCORE_7_ID", 100.0, CallAchievement );
		}
		else if ( score >= 1000000 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_SCORE_6_ID", 100.0, CallAchievement );
		}
		else if ( score >= 1000 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_SCORE_5_ID", 100.0, CallAchievement );
		}
	}
	
		void CheckRoundAchievement() {
		// Comparisons are strict, so zoneNum 11 reports ROUND_3 but zoneNum 10 reports ROUND_2.
		if ( zoneNum > 100 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ROUND_9_ID", 100.0, CallAchievement );
		}
		else if ( zoneNum > 70 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ROUND_8_ID", 100.0, CallAchievement );
		}
		else if ( zoneNum > 50 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ROUND_7_ID", 100.0, CallAchievement );
		}
		else if ( zoneNum > 40 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ROUND_6_ID", 100.0, CallAchievement );
		}
		else if ( zoneNum > 30 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ROUND_5_ID", 100.0, CallAchievement );
		}
		else if ( zoneNum > 20 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ROUND_4_ID", 100.0, CallAchievement );
		}
		else if ( zoneNum > 10 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ROUND_3_ID", 100.0, CallAchievement );
		}
		else if ( zoneNum > 5 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ROUND_2_ID", 100.0, CallAchievement );
		}
		else if ( zoneNum > 2 ) {
			Social.ReportProgress( "YOUR_ACHIEVEMENT_ROUND_1_ID", 100.0, CallAchievement );
		}
	}

	void CallAchievement( bool result ) {
	}

	void GameOver() {
		// Both singleton GameObjects are destroyed immediately, before the "Starter" scene is
		// loaded.
		DestroyImmediate( SingletonMonoBehaviour<BGMMng>.Instance.gameObject );
		DestroyImmediate( SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.gameObject );
		Application.LoadLevel( "Starter" );
	}
	
	void ShowVideoAd() {
		if ( !fsmBtRetryNOver.FsmVariables.GetFsmBool( "bOnAd" ).Value ) {
			return;
		}

		WatchAds();
	}

	void CoinRetry() {
		if ( !fsmBtRetryNOver.FsmVariables.GetFsmBool( "bOnCoin" ).Value ) {
			return;
		}
		
		// Minus coin
		nCoins -= nNeedCoin;
		if ( nCoins < 0 ) {
			nCoins = 0;
		}

		nCoinRetryCount++;
		// The price becomes 10 raised to the power of (nCoinRetryCount + 1), so the first coin
		// retry makes the next one cost 100 and the second makes it cost 1000.
		int tCoin = 10;
		for ( int i=0; i<nCoinRetryCount; i++ ) {
			tCoin *= 10;
		}
		nNeedCoin = tCoin;

		PlayerPrefs.SetInt ("Pong_Coins", nCoins);
		
		// With countRetry 0, Retry(0) leaves it at 0, so a coin retry taken as the first retry
		// does not use up the retry stage.
		Retry( 0 );
	}
	
	void HomeButton() {
		GameOver();
	}
	
	
	#region Admob
	
	void WatchAds() {
		// If no ad is ready, nothing happens and the popup stays open.
		if ( Advertisement.IsReady() ) {
			var options = new ShowOptions();
            options.resultCallback = ResultWatch;
			Advertisement.Show ( "rewardedVideoZone", options );
		}
	}

    void ResultWatch( ShowResult result ) {
        switch ( result ) {
            case ShowResult.Failed:
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Finished:
                // Only a finished ad grants a retry. Failed and skipped results leave the popup as
                // it is.
                Retry( 1 );
                break;
        }
	}
	
	void Retry( int retrystate ) {
		bRetry = true;

		Reset();
		
		// The first retry records its kind: 0 for a coin retry, 1 for an ad retry. Any retry after
		// countRetry is nonzero sets 3, so the next miss ends the game.
		if ( countRetry == 0 ) {
			countRetry = retrystate;
		}
		else {
			countRetry = 3;
		}
	}
	
	#endregion
	
	void UpdateWaitRetry() {
		if ( bWaitRetry ) {
			// While waiting after a miss, the timer counts up and is clamped at 3 seconds.
			// Reaching retry stage 3 ends the game instead.
			if ( countRetry < 3 ) {
				timeWaitRetry += Time.deltaTime;
				
				if ( timeWaitRetry >= 3f ) {
					timeWaitRetry = 3f;
				}
			}
			else {
				GameOver();
			}
		}
	}

	void CheckBackKey() {
		// Escape toggles the back popup (state 100). Opening it hides the tap button and sets the
		// timer to 3, and pressing Escape again closes it and restores both.
		if ( bBackProcess && Input.GetKeyUp (KeyCode.Escape) ) {
			if ( !bBackKey ) {
				OpenPopupRetryNOver( 100 );
				fsmTapButton.gameObject.SetActive( false );
				timeWaitRetry = 3f;
				bBackKey = true;
			}
			else {
				ClosePopupRetryNOver();
				fsmTapButton.gameObject.SetActive( true );
				timeWaitRetry = 0f;
				bBackKey = false;
			}
		}
	}

	void RuleNextLevel() {
		// Turns off the current level's goal effect before advancing. The new level's handler may
		// chain further, so zoneNum 25 passes from Level_1 through Level_2 to Level_3.
		arGoalCircleEffects[ (int)ruleState ].SetActive( false );
		ruleState = ruleState + 1;
		listRuleState[(int)ruleState]();
	}
	
	void SetGualCircle( int outCircle, int inCircle ) {
		// The arguments are radii and the sprites take diameters, so outCircle 150 gives a width
		// of 300.
		sprGualCircle.width = outCircle * 2;
		sprGualCircle.height = outCircle * 2;
		
		sprGualCircleOn.width = outCircle * 2;
		sprGualCircleOn.height = outCircle * 2;
		
		sprGualInCircle.width = inCircle * 2;
		sprGualInCircle.height = inCircle * 2;
		
		sprGualInCircleOn.width = inCircle * 2;
		sprGualInCircleOn.height = inCircle * 2;
		
		// The goal's random area is the screen minus a 44 margin and minus the outer diameter. A
		// 720-wide screen with radius 150 leaves 376, so the whole circle stays on screen.
		widgetRandomContainer.width = widgetBackgroundScreen.width - 44 - sprGualCircle.width;
		widgetRandomContainer.height = widgetBackgroundScreen.height - 44 - sprGualCircle.height;
		
		// arGoalCircleEffects needs one entry per StateRule value.
		arGoalCircleEffects[ (int)ruleState ].SetActive( true );
	}

	void RuleLogicLevel_1() {
		// Each level keeps its size below its zone limit (10, 20, 30, 40, 50) and otherwise hands
		// over to the next level.
		if ( zoneNum < 10 ) {
			SetGualCircle( 150, 30 );
		}
		else {
			RuleNextLevel();
		}
	}

	void RuleLogicLevel_2() {
		if ( zoneNum < 20 ) {
			SetGualCircle( 125, 30 );
		}
		else {
			RuleNextLevel();
		}
	}
	
	void RuleLogicLevel_3() {
		if ( zoneNum < 30 ) {
			SetGualCircle( 100, 30 );
		}
		else {
			RuleNextLevel();
		}
	}
	
	void RuleLogicLevel_4() {
		if ( zoneNum < 40 ) {
			SetGualCircle( 75, 30 );
		}
		else {
			RuleNextLevel();
		}
	}
	
	void RuleLogicLevel_5() {
		if ( zoneNum < 50 ) {
			SetGualCircle( 60, 30 );
		}
		else {
			RuleNextLevel();
		}
	}
	
	void RuleLogicLevel_6() {
		// The last level never calls RuleNextLevel, so ruleState cannot move past Level_6.
		if ( zoneNum >= 50 ) {
			SetGualCircle( 50, 30 );
		}
	}
	
	public void EarnCoin() {
		// Coins change by blockCount and are saved immediately.
		nCoins += blockCount;

		PlayerPrefs.SetInt ("Pong_Coins", nCoins);
	}
	
	public void CostCoin() {
		nCoins -= blockCount;
		// Clamped so the stored coin count is never negative.
		if ( nCoins < 0 ) {
			nCoins = 0;
		}

		PlayerPrefs.SetInt ("Pong_Coins", nCoins);
	}

	void RandomCoinPlus() {
		// Hidden first, so a round that skips placement shows no bonus coin.
		trsCoinPlus.gameObject.SetActive( false );
		if ( zoneNum < 6 ) {
			return;
		}

		float a = UnityEngine.Random.value;
		float b = UnityEngine.Random.value;
		// For two independent uniform values, |a-b| is at most 0.3 with probability 1-0.7², about
		// 51%, so the plus coin appears in roughly half of rounds from zone 6 on.
		if ( Mathf.Abs( a - b ) > 0.3f ) {
			return;
		}

		int halfWidth = (int)( widgetRandomContainer.width * 0.5f );
		int halfHeight = (int)( widgetRandomContainer.height * 0.5f );
		int x = UnityEngine.Random.Range( -halfWidth, halfWidth );
		int y = UnityEngine.Random.Range( -halfHeight, halfHeight );

		trsCoinPlus.gameObject.SetActive( true );
		trsCoinPlus.localPosition = new Vector2( x, y );
	}

	void RandomCoinMinus() {
		trsCoinMinus.gameObject.SetActive( false );
		if ( zoneNum < 20 ) {
			return;
		}
		
		float a = UnityEngine.Random.value;
		float b = UnityEngine.Random.value;
		// A limit of 0.15 gives 1-0.85², about 28%, for the minus coin from zone 20 on.
		if ( Mathf.Abs( a - b ) > 0.15f ) {
			return;
		}
		
		int halfWidth = (int)( widgetRandomContainer.width * 0.5f );
		int halfHeight = (int)( widgetRandomContainer.height * 0.5f );
		int x = UnityEngine.Random.Range( -halfWidth, halfWidth );
		int y = UnityEngine.Random.Range( -halfHeight, halfHeight );
		
		trsCoinMinus.gameObject.SetActive( true );
		trsCoinMinus.localPosition = new Vector2( x, y );
	}
}
