// Stand-in for the PlayMaker plug-in: PlayMakerFSM with its variables, and the action base classes and
// attributes of HutongGames.PlayMaker. No state graphs: the host gives each FSM a table, event name ->
// actions, that SendEvent runs (OnEnter, then OnUpdate each frame until Finish).
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	readonly List<KeyValuePair<string, FsmStateAction>> table = new List<KeyValuePair<string, FsmStateAction>>();
	readonly List<FsmStateAction> running = new List<FsmStateAction>();

	public FsmVariables FsmVariables { get; } = new FsmVariables();

	/// <summary>Host-side: the events this FSM has sent, in order.</summary>
	public readonly List<string> sentEvents = new List<string>();

	/// <summary>Host-side: adds an action to run on the event.</summary>
	public void AddAction(string eventName, FsmStateAction action)
	{
		action.Fsm = new Fsm(this);
		table.Add(new KeyValuePair<string, FsmStateAction>(eventName, action));
	}

	/// <summary>Host-side: adds a handler, given this FSM, to run on the event.</summary>
	public void AddHandler(string eventName, Action<PlayMakerFSM> handler) { AddAction(eventName, new Call(handler)); }

	public void SendEvent(string eventName)
	{
		sentEvents.Add(eventName);
		foreach (KeyValuePair<string, FsmStateAction> entry in table.ToArray())
		{
			if (entry.Key != eventName) continue;
			FsmStateAction action = entry.Value;
			action.Finished = false;
			running.Remove(action);
			running.Add(action);
			action.OnEnter();
		}
		running.RemoveAll(a => a.Finished);
	}

	// PlayMaker starts its FSM when it is enabled.
	void OnEnable() { SendEvent("START"); }

	void Update()
	{
		foreach (FsmStateAction action in running.ToArray())
			if (!action.Finished) action.OnUpdate();
		running.RemoveAll(a => a.Finished);
	}

	internal override void CopyHostState(Component source)
	{
		foreach (KeyValuePair<string, FsmStateAction> entry in ((PlayMakerFSM)source).table)
			AddAction(entry.Key, entry.Value.Copy());
	}

	sealed class Call : FsmStateAction
	{
		readonly Action<PlayMakerFSM> handler;
		public Call(Action<PlayMakerFSM> handler) { this.handler = handler; }
		public override void OnEnter() { handler(Fsm.Owner); Finish(); }
	}
}

namespace HutongGames.PlayMaker
{
	public abstract class NamedVariable { }
	public class FsmString : NamedVariable { public string Value; }
	public class FsmInt : NamedVariable { public int Value; }
	public class FsmBool : NamedVariable { public bool Value; }
	public class FsmFloat : NamedVariable { public float Value; }

	/// <summary>A variable is made on first use.</summary>
	public class FsmVariables
	{
		readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

		T Get<T>(string name) where T : NamedVariable, new()
		{
			NamedVariable v;
			if (!variables.TryGetValue(name, out v)) variables[name] = v = new T();
			return (T)v;
		}

		public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
		public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
		public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
		public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
	}

	/// <summary>A target object; none given means the FSM's own object.</summary>
	public class FsmOwnerDefault
	{
		public GameObject GameObject;
	}

	public class Fsm
	{
		public PlayMakerFSM Owner { get; private set; }
		public Fsm(PlayMakerFSM owner) { Owner = owner; }

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			return ownerDefault != null && ownerDefault.GameObject != null ? ownerDefault.GameObject : Owner.gameObject;
		}
	}

	public abstract class FsmStateAction
	{
		public Fsm Fsm { get; internal set; }
		public bool Finished { get; internal set; }

		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public void Finish() { Finished = true; }
		public void LogError(string text) { Debug.LogError(GetType().Name + ": " + text); }

		internal FsmStateAction Copy() { return (FsmStateAction)MemberwiseClone(); }
	}

	public enum ActionCategory { Custom, StringP }
	public enum UIHint { None, Variable }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(string category) { }
		public ActionCategoryAttribute(ActionCategory category) { }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute { public CheckForComponentAttribute(Type type) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
}
