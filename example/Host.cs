using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The engine's part: registers the scenes and prefabs, runs the frames and turns typed commands into
/// the taps and FSM events that the scenes would send.
/// </summary>
public static class Host
{
	static readonly string[] Popups = { "MissionPopup", "ShopPopup", "FunctionPopup", "ResultPopup", "RetryPopup" };

	/// <summary>Empties the engine, registers the build's scenes and loads the first one.</summary>
	public static void Start(string persistentDataPath, int seed, bool classic)
	{
		Engine.Reset(persistentDataPath, seed);
		Engine.RegisterScene("Starter_valdero", Lobby.Scene);
		Engine.RegisterScene("Starter", Classic.Starter);
		Engine.RegisterScene("Main_valdero", Game.Scene);
		Engine.RegisterScene("Main", Classic.Scene);
		Game.RegisterThemes();
		Engine.LoadNow(classic ? 1 : 0);
		// No player taps before the scene is up: its Start coroutines are past their first frames.
		Engine.Run(0.1f);
	}

	public static int Main(string[] args)
	{
		Start("save", Environment.TickCount, args.Length > 0 && args[0] == "classic");
		string line;
		while ((line = Console.ReadLine()) != null) Command(line);
		PlayerPrefs.Save();
		return 0;
	}

	/// <summary>An active object of that name, else an inactive one.</summary>
	public static GameObject Find(string name)
	{
		GameObject[] all = Engine.Objects.Where(o => o && o.name == name).ToArray();
		return all.FirstOrDefault(o => o.activeInHierarchy) ?? all.FirstOrDefault();
	}

	public static void Command(string line)
	{
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		Console.WriteLine("> " + line.Trim());
		GameObject go = w.Length > 1 ? Find(w[1]) : null;
		float number = 0;
		bool hasObject = go != null, hasNumber = w.Length > 2 && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		switch (w[0] + "/" + w.Length)
		{
			case "wait/2":
				float seconds;
				if (float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Engine.Run(seconds);
				else Console.WriteLine("Error: not a number of seconds: " + w[1]);
				return;
			case "show/1": Show(); return;
			case "key/2":
				if (w[1] != "escape") break;
				Input.escape = true;
				Engine.Frame();
				return;
		}
		bool objectCommand = new[] { "send", "event", "open", "close", "turn", "drag" }.Contains(w[0]);
		if (objectCommand && w.Length > 1 && !hasObject)
		{
			Console.WriteLine("Error: no object named " + w[1]);
			return;
		}
		string refused = objectCommand && hasObject ? Refusal(go, w) : null;
		if (refused != null)
		{
			Console.WriteLine("Error: " + refused);
			return;
		}
		// A player's taps come at least a frame apart: each one that lands takes a frame.
		bool tapped = true;
		switch (w[0] + "/" + w.Length)
		{
			case "send/3": go.SendMessage(w[2]); break;
			case "send/4":
				int arg;
				if (int.TryParse(w[3], out arg)) go.SendMessage(w[2], arg);
				else go.SendMessage(w[2], w[3]);
				break;
			case "event/3":
				PlayMakerFSM fsm = go.GetComponent<PlayMakerFSM>();
				if (fsm != null) { fsm.SendEvent(w[2]); break; }
				Console.WriteLine("Error: " + w[1] + " has no PlayMakerFSM");
				return;
			case "open/2": go.SetActive(true); break;
			case "close/2": go.SetActive(false); break;
			case "turn/3":
				tapped = hasNumber;
				if (hasNumber) go.transform.localRotation = Quaternion.Euler(0, 0, number);
				break;
			case "drag/3":
				tapped = hasNumber;
				if (!hasNumber) break;
				go.transform.localPosition = new Vector3(number, go.transform.localPosition.y, 0);
				Input.touchCount = 1;
				break;
			default: tapped = false; break;
		}
		if (tapped) Engine.Frame();
		else Console.WriteLine("Error: unknown command: " + line.Trim());
	}

	/// <summary>Why a player's tap can't give the object this command, or null: the scene's buttons don't
	/// give it, the object is hidden, its collider is off, or a screen lock catches the tap.</summary>
	static string Refusal(GameObject go, string[] w)
	{
		string command = (w[0] == "send" || w[0] == "event") && w.Length > 2 ? w[0] + " " + w[2] : w[0];
		Tappable taps = go.GetComponent<Tappable>();
		if (taps == null || !taps.commands.Contains(command)) return w[1] + " takes no " + command;
		if (w[0] != "open" && !go.activeInHierarchy) return w[1] + " is not shown";
		if (taps.stopped.Contains(command)) return w[1] + " is stopped until it is shown again";
		Collider collider = go.GetComponent<Collider>();
		if (collider != null && !collider.enabled) return w[1] + " can't be tapped";
		if (Engine.Objects.Any(o => o && o.activeInHierarchy && o.GetComponent<Tappable>() is Tappable t && t.screenLock && o.GetComponent<Collider>().enabled))
			return "the screen is locked";
		return null;
	}

	/// <summary>Each active label's object and text, the coins, the open popups and what the player sees besides.</summary>
	public static void Show()
	{
		foreach (GameObject go in Engine.Objects)
		{
			if (!go || !go.activeInHierarchy) continue;
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled && !string.IsNullOrEmpty(label.text)) Console.WriteLine("  " + go.name + ": " + label.text.Replace("\n", " / "));
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null && sprite.fillAmount < 1f) Console.WriteLine("  " + go.name + " fill " + sprite.fillAmount.ToString("F2", CultureInfo.InvariantCulture));
			PageScroll page = go.GetComponent<PageScroll>();
			if (page != null) Console.WriteLine("  page " + Array.FindIndex(page.pageSprites, s => s.color == page.curPageColor));
			if (go.GetComponent<UIAlign>() != null)
			{
				UIWidget widget = go.GetComponent<UIWidget>();
				Console.WriteLine("  " + go.name + " at " + go.transform.localPosition + (widget != null ? " size " + widget.width + "x" + widget.height : ""));
			}
			GoalCircle goal = go.GetComponent<GoalCircle>();
			if (goal != null) Console.WriteLine("  goal ring at " + go.transform.localPosition + " radius " + goal.goalRadius + ", core radius " + goal.bonusRadius);
			if (go.GetComponent<BallState_valdero>() != null) Console.WriteLine("  stone at " + go.transform.localPosition);
			if (go.GetComponent<CoinState>() != null) Console.WriteLine("  " + go.name + " at " + go.transform.localPosition);
			BallMng classic = go.GetComponent<BallMng>();
			if (classic != null)
				Console.WriteLine("  goal ring at " + classic.trsGualCircle.localPosition + " radius " + classic.sprGualCircle.width / 2 + ", stone at " + classic.trsBall.localPosition);
		}
		Console.WriteLine("  coins: " + DefineCurlliard.Define.m_coins + ", language: " + DefineCurlliard.Define.m_language + ", scene: " + Engine.SceneName(Application.loadedLevel));
		List<string> open = Popups.Where(p => Engine.Objects.Any(o => o && o.name == p && o.activeInHierarchy)).ToList();
		Console.WriteLine("  popups: " + (open.Count == 0 ? "none" : string.Join(", ", open)));
		if (GoogleMobileAds.Api.BannerView.last != null) Console.WriteLine("  banner: " + (GoogleMobileAds.Api.BannerView.last.visible ? "shown" : "hidden"));
	}
}
