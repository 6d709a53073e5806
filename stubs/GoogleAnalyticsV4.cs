// Stand-in for the Google Analytics plug-in's component: each hit is logged and kept; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public readonly List<string> hits = new List<string>();

	void Hit(string hit)
	{
		hits.Add(hit);
		Debug.Log("Analytics: " + hit);
	}

	public void StartSession() { Hit("session start"); }
	public void DispatchHits() { }
	public void SetUserIDOverride(string userId) { Hit("user " + userId); }
	public void LogEvent(string category, string action, string label, long value) { Hit("event " + category + "/" + action + "/" + label + "/" + value); }
	public void LogScreen(string screen) { Hit("screen " + screen); }
	public void LogException(string description, bool isFatal) { Hit("exception " + description); }
}
