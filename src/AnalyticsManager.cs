/*
 * Static helpers that report page views and events through Analytics.gua; FlurryStartSession only
 * checks whether its key is empty.
 */
using UnityEngine;

public class AnalyticsManager
{
	public static void FlurryStartSession(string apiKey)
	{
		if (string.IsNullOrEmpty(apiKey))
		{
			Debug.Log("FlurryStartSession: Skipping Flurry analytics!");
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
	}

	public static void LogEvent(string eventName)
	{
	    // The current screen type's name goes in as the first argument, with eventName second.
	    Analytics.gua.sendPageViewHit(ScreenManager.Instance.CurrentScreenType.ToString(), eventName, null);
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
	}

	public static void LogEventWithParameter(string eventName, string paramKey, string paramValue)
	{
	    // The argument order is eventName, paramValue, then paramKey, with -1 last.
	    Analytics.gua.sendEventHit(eventName, paramValue, paramKey, -1);

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
	}
}
