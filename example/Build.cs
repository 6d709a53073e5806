using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers that the scene builders share: objects placed under a parent as a scene holds them.
/// </summary>
public static class Build
{
	public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent, float x = 0, float y = 0, bool active = true) where T : Component
	{
		return Obj(name, parent, x, y, active).AddComponent<T>();
	}

	public static UILabel Label(string name, Transform parent, string text, float x = 0, float y = 0, bool active = true)
	{
		UILabel label = Add<UILabel>(name, parent, x, y, active);
		label.text = text;
		return label;
	}

	public static UISprite Sprite(string name, Transform parent, int width, int height, float x = 0, float y = 0, bool active = true)
	{
		UISprite sprite = Add<UISprite>(name, parent, x, y, active);
		sprite.width = width;
		sprite.height = height;
		return sprite;
	}

	/// <summary>A label whose text comes from the UI text table in the current language.</summary>
	public static UILabel GlobalLabel(string name, Transform parent, int textId, float x = 0, float y = 0, bool active = true)
	{
		UILabel label = Label(name, parent, "", x, y, active);
		label.gameObject.AddComponent<UITextGlobalLabel>().text_id = textId;
		return label;
	}

	public static PlayMakerFSM Fsm(GameObject go, string eventName, Action<PlayMakerFSM> handler)
	{
		PlayMakerFSM fsm = go.GetComponent<PlayMakerFSM>() ?? go.AddComponent<PlayMakerFSM>();
		fsm.AddHandler(eventName, handler);
		return fsm;
	}

	/// <summary>Names the host commands that a player's taps give the object, such as "event Click",
	/// "send OnEndShow", "open" or "turn".</summary>
	public static GameObject Taps(GameObject go, params string[] commands)
	{
		(go.GetComponent<Tappable>() ?? go.AddComponent<Tappable>()).commands.AddRange(commands);
		return go;
	}

	/// <summary>A button: a tap sends the event to its FSM.</summary>
	public static PlayMakerFSM Button(GameObject go, string eventName, Action<PlayMakerFSM> handler)
	{
		Taps(go, "event " + eventName);
		return Fsm(go, eventName, handler);
	}

	/// <summary>A screen lock: while its collider is on, it catches every tap.</summary>
	public static BoxCollider Lock(string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<Tappable>().screenLock = true;
		BoxCollider collider = go.AddComponent<BoxCollider>();
		collider.enabled = false;
		return collider;
	}

	/// <summary>The tap button: Press starts the gauge and stops the aim, and Release, after a Press,
	/// throws; then it and the aim wait, hidden, for the next round's Reset.</summary>
	public static PlayMakerFSM TapButton(Transform ui, GameObject mng, PlayMakerFSM starterCircle)
	{
		GameObject tap = Obj("TapButton", ui);
		Tappable aim = Taps(starterCircle.gameObject, "turn").GetComponent<Tappable>();
		starterCircle.AddHandler("Event_Stop", f => aim.stopped.Add("turn"));
		bool pressed = false;
		Button(tap, "Release", f =>
		{
			if (!pressed) return;
			pressed = false;
			mng.SendMessage("ThrowBall");
			tap.SetActive(false);
			starterCircle.gameObject.SetActive(false);
		});
		return Button(tap, "Press", f =>
		{
			if (pressed) return;
			pressed = true;
			mng.SendMessage("StartScaleForce");
		});
	}

	/// <summary>The scroll to the next scene: Scroll ends it; the old UI root goes with it.</summary>
	public static SceneScrollObj Scroll(GameObject root, string nextSceneName, Camera camera, Transform targetRoot, UIWidget refHeightWidget)
	{
		SceneScrollObj scroll = Add<SceneScrollObj>("SceneScrollObj", root.transform);
		scroll.nextSceneName = nextSceneName;
		scroll.destroyUIRoot = root;
		scroll.targetCamera = new[] { camera };
		scroll.targetRoot = targetRoot;
		scroll.refHeightWidget = refHeightWidget;
		scroll.fsm = Fsm(scroll.gameObject, "Scroll", f => f.SendMessage("OnEndScroll"));
		scroll.lockScreenCollider = Lock("ScrollLock", root.transform);
		return scroll;
	}

	/// <summary>BGMMng with its music, kept across loads.</summary>
	public static void Music()
	{
		GameObject go = Obj("BGMMng", null);
		BGMMng bgm = go.AddComponent<BGMMng>();
		bgm.keepOrigObject = true;
		bgm.bgm = go.AddComponent<AudioSource>();
	}

	/// <summary>A sound FSM: Event_Sound plays its AudioSource.</summary>
	public static PlayMakerFSM Sound(string name, Transform parent, string eventName = "Event_Sound")
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<AudioSource>();
		PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
		fsm.AddAction(eventName, new HutongGames.PlayMaker.Actions.AudioPlayDef());
		return fsm;
	}

	/// <summary>Runs the action after the delay, as an FSM wait state does.</summary>
	public static void After(MonoBehaviour owner, float seconds, Action action)
	{
		owner.StartCoroutine(Wait(seconds, action));
	}

	static System.Collections.IEnumerator Wait(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}

	public static Color Grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
}

/// <summary>
/// The host's note on a scene object of what a player's taps reach there, as the scene wires its
/// buttons: the commands it takes, or, for a screen lock, that its collider catches every tap while on.
/// </summary>
public class Tappable : MonoBehaviour
{
	public List<string> commands = new List<string>();
	public bool screenLock;
	/// <summary>Commands that an FSM has stopped until the object is shown again.</summary>
	public List<string> stopped = new List<string>();

	void OnEnable()
	{
		stopped.Clear();
	}
}
