// Stand-in for the SocialConnector plug-in (the device's share sheet): it records and logs the
// shared text and opens nothing.
using UnityEngine;

public static class SocialConnector
{
	public static string sharedText { get; private set; }

	public static void Share(string text, string url, string textureUrl)
	{
		sharedText = text;
		Debug.Log("SocialConnector.Share: " + text);
	}
}
