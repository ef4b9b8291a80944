// Stand-in for the web view plug-in (WebViewObject): nothing is drawn; LoadURL fetches the page
// through UnityEngine.WWW, and a page whose body text is a callback message such as
// "Close_<base64>" (what the page's script would send to the app) is handed to the Init callback.
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> callback;
	Action<string> onError;

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null)
	{
		callback = cb;
		onError = err;
	}

	public void SetVisibility(bool v)
	{
		Debug.Log(name + " visible:" + v);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void LoadURL(string url, string tag = null)
	{
		Debug.Log(name + " LoadURL:" + url);
		StartCoroutine(Load(url));
	}

	IEnumerator Load(string url)
	{
		using (WWW www = new WWW(url)) {
			yield return www;
			if (www.error != null) {
				Debug.LogError(name + " " + url + ": " + www.error);
				if (onError != null)
					onError(www.error);
				yield break;
			}
			// 本文（タグを除いた文字）が空白を含まない一語ならアプリへのメッセージ
			Match m = Regex.Match(www.text, "<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			string body = Regex.Replace(m.Success ? m.Groups[1].Value : www.text, "<[^>]*>", " ").Trim();
			if (body != string.Empty && !Regex.IsMatch(body, @"\s") && callback != null)
				callback(body);
		}
	}
}
