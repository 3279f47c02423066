// Stand-in for the Google Analytics plug-in's Analytics.gua: sends nothing anywhere; each hit is only
// written to the log.
using UnityEngine;

public class Analytics
{
	public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}

public class GoogleUniversalAnalytics
{
	public void sendPageViewHit(string documentPath, string documentTitle, string documentHostName)
	{
		Debug.Log("Analytics (not sent): page " + documentPath + " \"" + documentTitle + "\"");
	}

	public void sendEventHit(string category, string action, string label, int value)
	{
		Debug.Log("Analytics (not sent): event " + category + " " + action + " " + label + " " + value);
	}
}
