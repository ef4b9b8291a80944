// Stand-in for the share plug-in (Intent: the device's share sheet, Twitter and Facebook posts):
// nothing is posted; it logs what would be shared and keeps the last shared text.
using UnityEngine;

public static class Intent
{
	/// <summary>最後にシェアされたテキスト（テスト用）。</summary>
	public static string lastText;

	public static void Share(string text, string url, string imagePath, string facebookUrl, string lineUrl)
	{
		Post("Share", text, url, imagePath + " facebook:" + facebookUrl + " line:" + lineUrl);
	}

	public static void OnPostToTwitter(string text, string url, string imagePath)
	{
		Post("Twitter", text, url, imagePath);
	}

	public static void OnPostToFacebook(string text, string url, string imagePath)
	{
		Post("Facebook", text, url, imagePath);
	}

	static void Post(string where, string text, string url, string image)
	{
		lastText = text;
		Debug.Log("Intent." + where + ": " + text + " " + url + " image:" + image);
	}
}
