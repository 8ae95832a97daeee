// Stand-in for the UniWebView plug-in (UniWebView, UniWebViewOrientation) and its
// demo script UniWebDemo. The web view has no screen: Load fetches url through WWW and keeps the page text
// in PageText (the app's own files, file:///android_asset/..., are the project's Assets/StreamingAssets/...);
// Navigate(url) acts as the user tapping a link in the page (a "uniwebview://" link becomes
// OnReceivedMessage, any other url is loaded). Show/Hide set Visible; Show prints the page's text, each link
// as "text [url]". Events come on a later frame.
// Compiled into the Game assembly (not Plugins), as it needs UniWebViewMessage and UniWebViewEdgeInsets from src.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;

public enum UniWebViewOrientation { }

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;
	public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

	public string url { get; set; }
	public string PageText { get; private set; }
	public bool Visible { get; private set; }

	public void SetShowSpinnerWhenLoading(bool show)
	{
	}

	public void Load()
	{
		StartCoroutine(LoadPage());
	}

	IEnumerator LoadPage()
	{
		const string appFiles = "file:///android_asset/";
		WWW www = new WWW(url.StartsWith(appFiles) ? new Uri(Path.Combine(Application.dataPath, "StreamingAssets", url.Substring(appFiles.Length))).AbsoluteUri : url);
		yield return www;
		bool success = string.IsNullOrEmpty(www.error);
		PageText = success ? www.text : null;
		if (OnLoadComplete != null)
			OnLoadComplete(this, success, www.error);
	}

	public void Show()
	{
		Visible = true;
		if (PageText != null)
			Console.WriteLine("web view " + url + ":\n" + Render(PageText));
	}

	public void Hide()
	{
		Visible = false;
	}

	// The text of the page's body a line a block, each link as "text [url]".
	static string Render(string html)
	{
		string s = Regex.Replace(html, "<head.*?</head>|<script.*?</script>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		s = Regex.Replace(s, "<a\\s[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", "$2 [$1]", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		s = Regex.Replace(s, "<br\\s*/?>|</(p|div|h\\d|li)>", "\n", RegexOptions.IgnoreCase);
		s = WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]*>", ""));
		string text = "";
		foreach (string line in s.Split('\n'))
			if (line.Trim() != "")
				text += "  " + Regex.Replace(line.Trim(), "\\s+", " ") + "\n";
		return text.TrimEnd();
	}

	// The page runs no script here, so the result is empty.
	public void EvaluatingJavaScript(string javaScript)
	{
		Debug.Log("UniWebView script: " + javaScript);
		Later(() => {
			if (OnEvalJavaScriptFinished != null)
				OnEvalJavaScriptFinished(this, "");
		});
	}

	public void Navigate(string url)
	{
		if (!url.StartsWith("uniwebview://")) {
			this.url = url;
			Load();
			return;
		}
		Later(() => {
			if (OnReceivedMessage != null)
				OnReceivedMessage(this, new UniWebViewMessage(url));
		});
	}

	// Runs the action on a later frame unless the web view has been destroyed by then.
	void Later(Action action)
	{
		Engine.Post(() => {
			if (this != null)
				action();
		});
	}
}

public class UniWebDemo : MonoBehaviour
{
	public void ShowAlertInWebview(float time, bool first)
	{
		Debug.Log("UniWebDemo: target hit after " + time + " s" + (first ? " (first hit)" : ""));
	}
}
