// Stand-in for the phone's share sheet plug-in (SocialManager): nothing to share to here, so it logs
// what would have been shared.
using UnityEngine;

public static class SocialManager
{
	public static void ShowUIActivityViewController(string text, string url)
	{
		Debug.Log("Share sheet: " + text + " " + url);
	}
}
