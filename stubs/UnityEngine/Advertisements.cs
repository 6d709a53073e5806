// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialised; Show answers at once
// with the next result, Finished unless a test set another.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialized;

		/// <summary>Host-side: what the next Show answers.</summary>
		public static ShowResult nextResult = ShowResult.Finished;

		internal static void Clear() { initialized = false; nextResult = ShowResult.Finished; }

		public static void Initialize(string appId) { initialized = true; }
		public static bool IsReady() { return initialized; }

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("Unity Ads: showing " + zoneId + " -> " + nextResult);
			ShowResult result = nextResult;
			nextResult = ShowResult.Finished;
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}
	}
}
