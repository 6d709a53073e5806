/*
 * Plays the valdero game scene through scripted commands and checks the layout, the aiming gauge,
 * the throws, round clears, missions, the result popup, ad and coin continues, retry and exit,
 * theme effects, and the ad managers. The Plain, Perfect and Short hold times passed to Throw give
 * repeatable outcomes. FarGoal, Mission and Stone set up or read shared state: the goal position,
 * the mission keys in PlayerPrefs, and the ball owned by BallMng_valdero. Best scores and rounds
 * are saved per mode under keys ending in _Round10.
 */
using System;
using System.Linq;
using DefineCurlliard;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// The stone's throws are deterministic: held 0.667 s straight up it stops in the ring, held 1.05 s it
/// bounces off the top cushion into the core, and a throw without charge stops short of the ring.
/// </summary>
public class GameTests : Play
{
	/// <summary>
	/// Values are hold times in seconds. A Perfect throw lands in the core and doubles the score,
	/// while Short releases at once.
	/// </summary>
	const float Plain = 0.667f, Perfect = 1.05f, Short = 0f;

	/// <summary>A continue places the goal at random; this puts it out of a short throw's reach.</summary>
	static void FarGoal()
	{
		// At (0, 390), a Short throw cannot reach the goal, so that throw is always a miss.
		Obj("Goal").transform.localPosition = new Vector3(0, 390, 0);
	}

	static BallState_valdero Stone { get { return BallMng_valdero.Instance.ball; } }

	static void Mission(string target)
	{
		// The mission began an hour ago and expires in a day, so it is active for the whole test;
		// target is saved as the mission's number.
		long now = DateTime.Now.Ticks;
		PlayerPrefs.SetString(MissionMng.KEY_MISSION_PRIMENUM, target);
		PlayerPrefs.SetString(MissionMng.KEY_MISSION_DATE, (now - TimeSpan.TicksPerHour).ToString());
		PlayerPrefs.SetString(MissionMng.KEY_EXPIRE_DATE, (now + TimeSpan.TicksPerDay).ToString());
	}

	[Fact]
	public void GameStartLaysOutTheTheme()
	{
		PlayerPrefs.SetInt("SelectedTheme", 3);
		StartGame();
		// Theme 3 is instantiated as Theme_003(Clone) under GameBackground.
		Assert.Equal(Obj("GameBackground").transform, Obj("Theme_003(Clone)").transform.parent);
		Assert.Equal(720, BallMng_valdero.Instance.mapWidth);
		Assert.Equal(1280, BallMng_valdero.Instance.mapHeight);
		Assert.Equal(350, Obj("CushionRight").transform.localPosition.x);
		Assert.Equal(1280, Obj("CushionLeft").GetComponent<UISprite>().height);
		Assert.Equal(24, Engine.Objects.Count(o => o.name.StartsWith("OutlinePlus")));
		// The bounce area is the map less 40 on each axis: 720 - 40 = 680 and 1280 - 40 = 1240,
		// with the cushions at x = ±350.
		Assert.Equal(680, Stone.ballBounceWidth);
		Assert.Equal(1240, Stone.ballBounceHeight);
		Assert.Equal("ROUND 1", Text("ZoneLabel"));
		Assert.Equal("1", Text("ScoreLabel"));
		Assert.Equal("0", Text("CoinLabel"));
		Assert.True(Shown("Mode10Tag"));
		Assert.False(Shown("Mode30Tag"));
		// With no mission seeded, the mission label shows 11.
		Assert.Equal("11", Text("MissionLabel"));
		Assert.Contains("goal ring at (0.0, 250.0, 0.0) radius 225, core radius 90", Shows());
		Assert.Contains("stone at (0.0, -450.0, 0.0)", Shows());
	}

	[Fact]
	public void GaugeSwingsAndTheThrowBouncesAndStops()
	{
		StartGame();
		// A release without a press throws nothing.
		Do("event TapButton Release", "wait 0.1");
		Assert.True(Shown("TapButton"));
		// Aiming at 60 degrees and holding for 1 s puts the fill between 0.55 and 0.58.
		Do("turn StarterCircle 60", "event TapButton Press", "wait 1");
		float fill = Obj("GaugeFill").GetComponent<UISprite>().fillAmount;
		Assert.InRange(fill, 0.55f, 0.58f);
		Assert.Equal(1f, fill + Obj("GaugeBack").GetComponent<UISprite>().fillAmount, 3);
		Do("wait 1.2");
		// After 2.2 s held, the fill has risen to between 0.8 and 0.95. After 2.7 s it is back to
		// between 0.5 and 0.7, so the gauge swings instead of filling once.
		Assert.InRange(Obj("GaugeFill").GetComponent<UISprite>().fillAmount, 0.8f, 0.95f);
		// The press stopped the aim, and a second press while held changes nothing.
		Do("turn StarterCircle 0", "event TapButton Press", "wait 0.5");
		Assert.Equal(Quaternion.Euler(0, 0, 60), Obj("StarterCircle").transform.localRotation);
		Assert.InRange(Obj("GaugeFill").GetComponent<UISprite>().fillAmount, 0.5f, 0.7f);

		Do("wait 3", "event TapButton Release", "wait 0.3");
		// A 60-degree aim tilts the throw to the left, so shortly after the release the stone is
		// left of x = -100 and above its start.
		Assert.True(Stone.trs.localPosition.x < -100 && Stone.trs.localPosition.y > -450);
		Assert.False(Stone.IsSleeping());
		Do("wait 6");
		Assert.True(Stone.IsSleeping());
		// The stone label mirrors the manager's blockCount, which is more than 2 for this long
		// throw.
		Assert.True(BallMng_valdero.Instance.blockCount > 2);
		Assert.Equal(BallMng_valdero.Instance.blockCount.ToString(), Text("StoneLabel"));
		Assert.NotEqual(Quaternion.identity, Obj("StoneBody").transform.localRotation);
		Assert.Contains("Event_Sound", Fsm("StoneSound").sentEvents);
	}

	[Fact]
	public void PerfectClearMultipliesPaysAndCompletesTheMission()
	{
		// Mission "2" is met by the score of 2 that a Perfect clear gives in round 1.
		Mission("2");
		StartGame();
		Assert.Equal("2", Text("MissionLabel"));
		Throw(Perfect);
		Assert.Equal("2", Text("ScoreLabel"));
		// The label shows 101, which is 1 coin from the round plus the mission's 100, while
		// Define.m_coins holds just the 100.
		Assert.Equal("101", Text("CoinLabel"));
		Assert.True(Shown("MissionComplete"));
		Assert.Equal(100, Define.m_coins);
		// The reward is paid once.
		Assert.False(MissionMng.Instance.GetMissionReward());
		Assert.Equal(100, Define.m_coins);
		Assert.Contains("Event_Sound", Fsm("CoreSound").sentEvents);
		Assert.Equal("ROUND 2", Text("ZoneLabel"));
		// The ring shrinks each round: 225 * 2 = 450 wide in round 1, and 414 in round 2.
		Assert.Equal(414, Obj("GoalRing").GetComponent<UISprite>().width);
		Assert.False(Shown("StoneScore"));
		// After the clear the stone is back at the starter circle, ready for the next throw.
		Assert.Equal(Obj("StarterCircle").transform.localPosition, Stone.trs.localPosition);
	}

	[Fact]
	public void PlainClearAddsAndFailsAPassedMission()
	{
		// A plain clear takes the score to 2, past the mission target of 1, so the mission fails.
		Mission("1");
		StartGame();
		Throw(Plain);
		Assert.Equal("2", Text("ScoreLabel"));
		Assert.Equal("0", Text("CoinLabel"));
		Assert.True(Shown("MissionFailed"));
		Assert.False(Shown("MissionComplete"));
		// The clear moves the goal away from its first position at (0, 250).
		Assert.NotEqual(new Vector3(0, 250, 0), Obj("Goal").transform.localPosition);
	}

	[Fact]
	public void MissSavesTheRunAndOpensTheResult()
	{
		StartGame();
		Throw(Short);
		Assert.True(Shown("ResultPopup"));
		Assert.Equal("1", Text("ResultScore"));
		Assert.Equal(1, PlayerPrefs.GetInt("CurZone_Round10"));
		Assert.Equal("1", PlayerPrefs.GetString("BestScore_Round10"));
		Assert.Equal(1, PlayerPrefs.GetInt("BestRound_Round10"));
		Assert.Contains("score LEADERBOARD_ID_ROUND10_SCORE 1", Social.reports);
		// In a first game, without ONCE_COMPLETE, no ad and no continue are offered, and clicking
		// the ad does nothing.
		Assert.Equal(1, PlayerPrefs.GetInt("ResultPopup_NoAd"));
		Assert.Equal(0, PlayerPrefs.GetInt("ResultPopup_ContinueAbled"));
		Assert.False(Shown("AdButton"));
		Do("event AdButton Click", "event ResultPopup Ad", "wait 0.1");
		Assert.True(Shown("ResultPopup"));
		Assert.Equal(0, PlayerPrefs.GetInt("FailedAd"));
		Assert.False(Shown("TapButton"));
	}

	[Fact]
	public void RetryStartsAgainAndExitPaysTheCoins()
	{
		StartGame();
		Throw(Perfect);
		FarGoal();
		Throw(Short);
		Assert.True(Shown("ResultPopup"));
		// The Perfect clear earned 1 coin, and that coin is still shown on the result after the
		// miss.
		Assert.Equal("1", Text("CoinLabel"));
		Do("send ContinueButton Show", "event ContinueRoot Click", "wait 1");
		FarGoal();
		Throw(Short);

		Do("event ResultPopup Retry", "wait 0.1");
		// Retry keeps the 1 coin, goes back to round 1 with the goal at (0, 250), and keeps the
		// best score of 2.
		Assert.Equal(1, Define.m_coins);
		Assert.Equal("ROUND 1", Text("ZoneLabel"));
		Assert.Equal("1", Text("ScoreLabel"));
		Assert.Equal(new Vector3(0, 250, 0), Obj("Goal").transform.localPosition);
		Assert.True(Shown("GuideArrow"));
		Assert.Equal("2", PlayerPrefs.GetString("BestScore_Round10"));

		// The retried game has its own continue.
		Throw(Short);
		Do("send ContinueButton Show", "wait 0.1");
		Assert.True(Shown("ContinueRoot"));
		Do("event ContinueRoot Click", "wait 1");
		Assert.False(Shown("ResultPopup"));
		Assert.True(Shown("TapButton"));

		FarGoal();
		Throw(Short);
		// Exit returns to the starter after the wait and saves the coins under "Coin".
		Do("event ResultPopup Exit", "wait 1.5");
		Assert.Equal("Starter_valdero", Engine.SceneName(Application.loadedLevel));
		Assert.Equal(1, PlayerPrefs.GetInt("Coin"));
		Assert.Equal("2", PlayerPrefs.GetString("BestScore_Round10"));
	}

	[Fact]
	public void AdContinueReplaysTheRoundOnce()
	{
		// ONCE_COMPLETE makes the result popup offer the ad continue.
		PlayerPrefs.SetInt("ONCE_COMPLETE", 1);
		StartGame();
		Throw(Short);
		Assert.True(Shown("AdButton"));
		Assert.Equal(0, PlayerPrefs.GetInt("ResultPopup_NoAd"));

		// Only the first click fails: it sends FailedAd and sets the pref, and the next click
		// plays the ad and continues the round.
		Advertisement.nextResult = ShowResult.Failed;
		Do("event AdButton Click");
		Assert.Contains("FailedAd", Fsm("ResultPopup").sentEvents);
		Assert.Equal(1, PlayerPrefs.GetInt("FailedAd"));
		Assert.True(Shown("ResultPopup"));

		Do("event AdButton Click", "wait 0.1");
		Assert.False(Shown("ResultPopup"));
		Assert.Equal("ROUND 1", Text("ZoneLabel"));
		Assert.True(Stone.IsSleeping());

		FarGoal();
		Throw(Short);
		Assert.True(Shown("ResultPopup"));
		Assert.False(Shown("AdButton"));
		// After the continue is spent, the next result offers no ad and NoAd is set back to 1.
		Assert.Equal(1, PlayerPrefs.GetInt("ResultPopup_NoAd"));
	}

	[Fact]
	public void ContinueIsImmediateWithoutAdsAndTheButtonCountsDown()
	{
		PlayerPrefs.SetInt("ONCE_COMPLETE", 1);
		// With the no-ad purchase, the ad click continues at once, so the failure armed below is
		// not used by it.
		PlayerPrefs.SetInt("PurchasedNoAd", 1);
		StartGame();
		Throw(Short);
		Assert.Equal(1, PlayerPrefs.GetInt("ResultPopup_NoAd"));
		Assert.True(Shown("AdButton"));
		Advertisement.nextResult = ShowResult.Failed;
		Do("event AdButton Click");
		Assert.False(Shown("ResultPopup"));

		FarGoal();
		Throw(Short);
		Do("send ContinueButton Show", "wait 0.5");
		UISprite fill = Obj("ContinueFill").GetComponent<UISprite>();
		Assert.Equal(1f, fill.fillAmount);
		Do("wait 1.5");
		// The continue countdown starts full and has drained to about half 1.5 s later.
		Assert.InRange(fill.fillAmount, 0.45f, 0.55f);

		// The ad armed to fail is still unplayed; a failed ad leaves the countdown running.
		Do("event ContinueRoot Click");
		Assert.True(Shown("CantAdLabel") && Shown("ContinueRoot"));
		// A played ad: the round is played again and the countdown is over.
		Do("event ContinueRoot Click", "wait 3");
		Assert.False(Shown("ResultPopup"));
		Assert.True(Shown("TapButton"));
		Assert.Equal("ROUND 1", Text("ZoneLabel"));
		Assert.Equal("Main_valdero", Engine.SceneName(Application.loadedLevel));

		// A second retry set for the button shows it again and continues.
		Obj("ContinueButton").GetComponent<ContinueButton>().ableRetryNum = 2;
		FarGoal();
		Throw(Short);
		Do("send ContinueButton Show", "wait 1.5");
		Assert.True(Shown("ContinueRoot"));
		Do("event ContinueRoot Click", "wait 1");
		Assert.True(Shown("TapButton"));

		// Its retries are used, so the next Show ends the game.
		FarGoal();
		Throw(Short);
		// The button's retries are used up, so Show hides it, and 1.5 s later the game returns to
		// the starter.
		Do("send ContinueButton Show", "wait 0.1");
		Assert.False(Shown("ContinueRoot"));
		Do("wait 1.5");
		Assert.Equal("Starter_valdero", Engine.SceneName(Application.loadedLevel));
	}

	[Fact]
	public void TheLastRoundOfTheModeEndsInTheResult()
	{
		StartGame();
		// Setting zoneNum to 10 makes the throw clear the last round of the ten-round mode. The
		// clear moves zoneNum to 11, saves best round 10, reports the achievement, and opens the
		// result with no continue.
		BallMng_valdero.Instance.zoneNum = 10;
		Throw(Plain);
		Assert.True(Shown("ResultPopup"));
		Assert.Equal(10, PlayerPrefs.GetInt("BestRound_Round10"));
		Assert.Equal("2", PlayerPrefs.GetString("BestScore_Round10"));
		Assert.Equal(11, BallMng_valdero.Instance.zoneNum);
		Assert.Contains("achievement ACHIEVEMENT_ID_ROUND_10", Social.reports);
		Assert.Equal(0, PlayerPrefs.GetInt("ResultPopup_ContinueAbled"));
		Assert.False(Shown("AdButton"));

		Do("event ResultPopup Retry", "wait 0.1");
		Assert.Equal(10, PlayerPrefs.GetInt("BestRound_Round10"));
		// The best round is reported to the leaderboard when the finished game is retried.
		Assert.Contains("score LEADERBOARD_ID_BEST_ROUND 10", Social.reports);
		Assert.Equal("ROUND 1", Text("ZoneLabel"));
	}

	[Fact]
	public void ThemeEffectsFollowTheStoneAndTheRounds()
	{
		StartGame();
		Vector3 plus = Obj("Plus_0").transform.localPosition;
		Do("wait 0.1");
		// The plus markers move on their own, even before any throw.
		Assert.NotEqual(plus, Obj("Plus_0").transform.localPosition);

		Throw(Perfect);
		// A Perfect clear shrinks the plus effect's radius ratio below 1.
		Assert.True(Obj("PlusEffect_0").GetComponent<GoalCirclePlusEffect>().curRadiusRatio < 1f);

		Obj("Goal").transform.localPosition = new Vector3(0, 250, 0);
		// The goal is put back at (0, 250) so the Perfect hold clears again, and zoneNum 4 makes
		// that clear move the game to round 5.
		BallMng_valdero.Instance.zoneNum = 4;
		Do("event TapButton Press", "wait " + Perfect, "event TapButton Release", "wait 0.3");
		Assert.False(Shown("GuideArrow"));
		Assert.Contains(Engine.Objects, o => o.name.StartsWith("TailShadow_") && o.activeInHierarchy);
		Assert.Contains(Engine.Objects, o => o.name.StartsWith("TrailShadow_") && o.activeInHierarchy);
		ParticleSystem particles = Obj("StoneEffect").GetComponent<ParticleSystem>();
		// The stone's particles emit while it moves and have stopped once it rests 4.5 s later.
		Assert.True(particles.emissionRate > 0);
		Do("wait 4.5");
		Assert.Equal(0, particles.emissionRate);

		Do("wait 1.5");
		Assert.Equal("ROUND 5", Text("ZoneLabel"));
		Assert.False(Shown("PlusEffect_0"));
		// In round 5 the second plus effect replaces the first, and the guide is marked hidden in
		// PlayerPrefs.
		Assert.True(Shown("PlusEffect_1"));
		Assert.Equal(1, PlayerPrefs.GetInt("HIDE_GUIDE"));
	}

	[Fact]
	public void BannerAndInterstitialFollowTheirMessages()
	{
		Start();
		// AdShow and AdHide switch the last banner on and off, and an interstitial can be
		// requested and then shown.
		Do("wait 1", "send GoogleAdsMng AdShow");
		Assert.True(GoogleMobileAds.Api.BannerView.last.visible);
		Do("send GoogleAdsMng AdHide");
		Assert.False(GoogleMobileAds.Api.BannerView.last.visible);
		Do("send GoogleAdsMng RequestInterstitial", "send GoogleAdsMng ShowInterstitial");
		Assert.True(GoogleMobileAds.Api.InterstitialAd.last.visible);

		// After the no-ad purchase and a restart, AdShow leaves the banner hidden.
		PlayerPrefs.SetInt("PurchasedNoAd", 1);
		Start();
		Do("wait 1", "send GoogleAdsMng AdShow");
		Assert.False(GoogleMobileAds.Api.BannerView.last.visible);
	}
}
