/*
 * Plays the classic mode end to end through scripted commands and checks labels, saved PlayerPrefs
 * and scene changes. Each test seeds PlayerPrefs, calls StartClassic, and then places objects,
 * throws the stone and asserts on what is shown. Place puts an object where a test needs it, and
 * Miss uses Place to set up a throw the tests count as a lost round. Because coins and progress
 * persist in PlayerPrefs, tests read them back to check payments and saves.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A full charge aimed down bounces off the bottom wall and comes to rest near (0, 477); a throw
/// without charge stops a little above the start.
/// </summary>
public class ClassicTests : Play
{
	void StartClassic()
	{
		// The one-second wait gives the starter time to come up before the Play click, and the
		// half second after it lets the first round appear before any assertion runs.
		Start(true);
		Do("wait 1", "event PlayButton Click", "wait 0.5");
	}

	static void Place(string name, float x, float y)
	{
		// The object is activated before it is moved, so an object that starts hidden, such as a
		// coin, takes part in the round once it is placed.
		Obj(name).SetActive(true);
		Obj(name).transform.localPosition = new Vector3(x, y, 0);
	}

	static void Miss()
	{
		// With the goal at (0, 400), the throw that follows loses the round, so each call uses up
		// one retry.
		Place("GoalCircle", 0, 400);
		Throw(0, 0, 5);
	}

	[Fact]
	public void PlayButtonStartsTheFirstRound()
	{
		// Seeding 30 coins gives a known value for CoinsLabel to show.
		PlayerPrefs.SetInt("Pong_Coins", 30);
		StartClassic();
		Assert.Equal("Main", Engine.SceneName(Application.loadedLevel));
		Assert.Equal(300, Obj("GoalRing").GetComponent<UISprite>().width);
		Assert.Equal(376, Obj("RandomContainer").GetComponent<UIWidget>().width);
		Vector3 goal = Obj("GoalCircle").transform.localPosition;
		// The goal is placed at random, so only its bounds are checked; -188 to 187 is the width
		// of 376 halved on each side of the container's centre.
		Assert.InRange(goal.x, -188, 187);
		Assert.InRange(goal.y, -468, 467);
		Assert.True(Shown("RingEffect_1"));
		Assert.False(Shown("Perfect"));
		Assert.Equal(2f, Fsm("TailShadow_0").FsmVariables.GetFsmFloat("hideTime").Value);
		Assert.Equal("30", Text("CoinsLabel"));
		string shown = Shows();
		Assert.Contains("ZoneLabel: ROUND 1", shown);
		Assert.Contains("ScoreLabel: 0", shown);
		// The expected text is built from the goal position read above, because that position
		// changes from run to run.
		Assert.Contains("goal ring at " + goal + " radius 150, stone at (0.0, -450.0, 0.0)", shown);
	}

	[Fact]
	public void ARoundCountsWallsAndCoinsAndClears()
	{
		PlayerPrefs.SetInt("Pong_Coins", 5);
		StartClassic();
		Place("GoalCircle", 0, 470);
		Place("CoinMinus", 0, -550);
		Place("CoinPlus", 0, 0);
		Assert.Contains("CoinMinus at (0.0, -550.0, 0.0)", Shows());
		Do("turn StarterCircle 180", "event TapButton Press", "wait 0.5");
		// The gauge's fill and back parts are checked to always add up to 1, to three decimal
		// places.
		Assert.Equal(1f, Obj("GaugeFill").GetComponent<UISprite>().fillAmount + Obj("GaugeBack").GetComponent<UISprite>().fillAmount, 3);
		Do("wait 1.4", "event TapButton Release", "wait 0.5");
		// For this throw, aimed at 180 degrees and held about 1.9 s, the test expects a wall count
		// of 2, one of them the bottom wall where the bounce effect appears.
		Assert.Equal("2", Text("StoneLabel"));
		Assert.True(Shown("BounceEffectBottom"));
		Assert.Equal(Obj("WallBottom").transform.position.y, Obj("BounceEffectBottom").transform.position.y, 3);
		Assert.Contains("Event_Sound", Fsm("BallSound").sentEvents);
		Do("wait 4");
		// The 5 seeded coins end at 6, and both coin pickups are hidden once the round ends.
		Assert.Equal(6, PlayerPrefs.GetInt("Pong_Coins"));
		Assert.False(Shown("CoinPlus") || Shown("CoinMinus"));

		Assert.Equal("PERFECT X2", Text("PerfectLabel"));
		Assert.Equal("GOOD", Text("Perfect"));
		Assert.True(Shown("Perfect"));
		Assert.Equal(2, PlayerPrefs.GetInt("CurZone"));
		Assert.Equal("2", PlayerPrefs.GetString("CurScore"));
		// A wall count of 2 gives the "X 2" multiplier, the saved CurScore of "2", and a move to
		// round 2.
		Assert.Contains("X 2", Text("StoneScore"));
		Assert.DoesNotContain("StoneLabel", Shows());
		// After 1.1 s more the banner is hidden and the round and score labels carry the new
		// values.
		Do("wait 1.1");
		Assert.False(Shown("Perfect"));
		Assert.Equal("ROUND 2", Text("ZoneLabel"));
		Assert.Equal("2", Text("ScoreLabel"));
		Assert.False(Shown("StoneScore"));
	}

	[Fact]
	public void MissesSpendTheRetriesThenTheGameEnds()
	{
		// 1200 coins pay for the coin retries at 10, 100 and 1000: 1200 - 10 = 1190, then 1090,
		// then 90.
		PlayerPrefs.SetInt("Pong_Coins", 1200);
		StartClassic();
		Miss();
		// The first miss already saves best round 1 and reports it as a score.
		Assert.Equal(1, PlayerPrefs.GetInt("BestRound"));
		Assert.Contains("score YOUR_LEADERBOARD_ROUND_ID 1", Social.reports);
		Assert.True(Shown("RetryAdOption"));
		Assert.Equal("RETRY FOR 10 COINS", Text("RetryCoinOption"));

		Do("event RetryPopup Coin", "wait 0.1");
		Assert.Equal(1190, PlayerPrefs.GetInt("Pong_Coins"));
		Miss();
		Assert.Equal("RETRY FOR 100 COINS", Text("RetryCoinOption"));
		Do("event RetryPopup Coin", "wait 0.1");
		Assert.Equal(1090, PlayerPrefs.GetInt("Pong_Coins"));

		Miss();
		// The third retry uses the ad, which closes the popup without spending coins.
		Do("event RetryPopup Ad", "wait 0.1");
		Assert.False(Shown("RetryPopup"));
		Miss();
		// Once the ad retry has been used, only the coin option remains, and its price has risen
		// to 1000.
		Assert.False(Shown("RetryAdOption"));
		Assert.Equal("RETRY FOR 1000 COINS", Text("RetryCoinOption"));
		Do("event RetryPopup Coin", "wait 0.1");
		Assert.Equal(90, PlayerPrefs.GetInt("Pong_Coins"));

		// The music manager is held here so the test can check that the scene change replaces it
		// with a new instance.
		BGMMng bgm = BGMMng.Instance;
		// With 90 coins left after the last payment, this miss ends the game and loads the Starter
		// scene.
		Miss();
		Do("wait 0.1");
		Assert.Equal("Starter", Engine.SceneName(Application.loadedLevel));
		Assert.True(bgm == null);
		Assert.NotNull(BGMMng.Instance);
		Assert.NotNull(GoogleAnalyticsMng.Instance);
	}

	[Fact]
	public void BackKeyPausesOnlyWhileTheStoneRests()
	{
		StartClassic();
		// While the stone rests, escape opens RetryPopup as a pause with no retry options and
		// hides TapButton, and a second escape restores it.
		Do("key escape");
		Assert.True(Shown("RetryPopup"));
		Assert.False(Shown("RetryAdOption") || Shown("RetryCoinOption"));
		Assert.False(Shown("TapButton"));
		Do("key escape");
		Assert.False(Shown("RetryPopup"));
		Assert.True(Shown("TapButton"));

		Place("GoalCircle", 0, 400);
		// Escape pressed just after a release, while the stone is moving, does not open the pause.
		Do("event TapButton Press", "wait 0.5", "event TapButton Release", "wait 0.1", "key escape");
		Assert.False(Shown("RetryPopup"));
	}

	[Fact]
	public void HomeLeavesForTheStarter()
	{
		// The first command comes once the starter is up.
		Start(true);
		// Unlike StartClassic, this test clicks without the one-second wait.
		Do("event PlayButton Click", "wait 0.5");
		Miss();
		Do("event RetryPopup Home", "wait 0.1");
		Assert.Equal("Starter", Engine.SceneName(Application.loadedLevel));
		Assert.True(Shown("PlayButton"));
	}
}
