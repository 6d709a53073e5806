using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test plays the program as the host joins it: its own save folder, a seeded engine, typed commands.
/// </summary>
public abstract class Play : IDisposable
{
	protected readonly string dir = Path.Combine(Path.GetTempPath(), "stone-tests-" + Guid.NewGuid().ToString("N"));

	protected Play()
	{
		Engine.Reset(dir, 1);
	}

	/// <summary>Saves what the test stored beforehand, then starts the program.</summary>
	protected void Start(bool classic = false)
	{
		PlayerPrefs.Save();
		Host.Start(dir, 1, classic);
	}

	protected static void Do(params string[] commands)
	{
		foreach (string command in commands) Host.Command(command);
	}

	/// <summary>From the lobby into a game of the mode.</summary>
	protected void StartGame(int rounds = 10)
	{
		Start();
		Do("wait 1", "event Mode" + rounds + "Button Click", "wait 1.5");
	}

	/// <summary>Aims at the angle, charges the gauge for the time given, then throws.</summary>
	protected static void Throw(float hold, float angle = 0, float rest = 6)
	{
		Do("turn StarterCircle " + angle, "event TapButton Press", "wait " + hold, "event TapButton Release", "wait " + rest);
	}

	/// <summary>What the show command prints.</summary>
	protected static string Shows()
	{
		TextWriter console = Console.Out;
		StringWriter text = new StringWriter();
		Console.SetOut(text);
		try { Do("show"); }
		finally { Console.SetOut(console); }
		return text.ToString();
	}

	protected static GameObject Obj(string name) { return Host.Find(name); }
	protected static string Text(string name) { return Obj(name).GetComponent<UILabel>().text; }
	protected static bool Shown(string name) { GameObject go = Obj(name); return go != null && go.activeInHierarchy; }
	protected static PlayMakerFSM Fsm(string name) { return Obj(name).GetComponent<PlayMakerFSM>(); }

	public void Dispose()
	{
		Exception[] thrown = Engine.exceptions.ToArray();
		Engine.Reset(dir, 1);
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		Assert.Empty(thrown.Select(e => e.ToString()));
	}
}
