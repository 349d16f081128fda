// Stand-in for Unity's UnityEngine.Analytics (engine not in the project): an event is written to
// the console instead of being sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }

	public static class Analytics
	{
		/// <summary>Unity's limit on the values of one event.</summary>
		const int MaxItems = 10;

		public static bool enabled = true;

		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, new Dictionary<string, object>());
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (!enabled) return AnalyticsResult.AnalyticsDisabled;
			if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
			if (eventData != null && eventData.Count > MaxItems) return AnalyticsResult.TooManyItems;
			var values = eventData == null ? string.Empty : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Console.WriteLine("Analytics.CustomEvent " + customEventName + " {" + values + "}");
			return AnalyticsResult.Ok;
		}
	}
}
