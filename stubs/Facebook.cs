// Stand-in for the Facebook SDK: Init calls back at once; app events are only logged.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();

	public static class FB
	{
		public static void Init(InitDelegate onInitComplete)
		{
			Debug.Log("Facebook: initialised");
			if (onInitComplete != null) onInitComplete();
		}

		public static class AppEvents
		{
			public static void LogEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
			{
				Debug.Log("Facebook event: " + logEvent);
			}
		}
	}
}
