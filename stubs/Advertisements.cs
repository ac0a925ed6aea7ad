// Stand-in for Unity Ads (UnityEngine.Advertisements): an ads stand-in that shows nothing: no ad is ready unless a
// test's own call (Advertisement.MakeReady) makes one ready and sets its result. Written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed, Skipped, Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		// Placement ids; null and "" both mean the default placement.
		static readonly Dictionary<string, ShowResult> ready = new Dictionary<string, ShowResult>();

		// True only while an ad's result is being handed back.
		public static bool isShowing { get; private set; }

		// Nothing to set up: an ad is ready only once a test's own call makes it ready.
		public static void Initialize(string gameId, bool testMode)
		{
		}

		public static bool IsReady(string placementId)
		{
			return ready.ContainsKey(placementId ?? "");
		}

		// A ready ad calls back at once with the result it was made ready with, and is then no longer
		// ready; an ad that is not ready calls back Failed.
		public static void Show(string placementId, ShowOptions showOptions)
		{
			string key = placementId ?? "";
			ShowResult result = ShowResult.Failed;
			if (ready.TryGetValue(key, out var r)) {
				result = r;
				ready.Remove(key);
			}
			var callback = showOptions?.resultCallback;
			if (callback == null) {
				return;
			}
			isShowing = true;
			try {
				Engine.Call(() => callback(result));
			} finally {
				isShowing = false;
			}
		}

		// Test switch: makes one ad of that placement ready, to end with that result when shown.
		public static void MakeReady(string placementId, ShowResult result)
		{
			ready[placementId ?? ""] = result;
		}

		internal static void ResetState()
		{
			ready.Clear();
			isShowing = false;
		}
	}
}
