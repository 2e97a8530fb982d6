/*
 * Stand-in for Unity's online services, which are not rebuilt: Analytics (events are logged)
 * and Advertisements (no video is shown; the ad reports that it was watched to the end).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName) { CustomEvent(customEventName, new Dictionary<string, object>()); }
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("Analytics.CustomEvent: " + customEventName + " {" + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value)) + "}");
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Advertisement.Show: " + placementId + " (no video is shown)");
			if (showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
