// Stand-in for Android.Webkit: a web view that keeps the URL or HTML it is given and tells its clients
// that the page started and finished; it fetches and renders nothing.
using System;
using Android.Content;
using Android.Util;

namespace Android.Webkit
{
	public interface IValueCallback
	{
		void OnReceiveValue(Java.Lang.Object value);
	}

	public interface IWebResourceRequest
	{
		Android.Net.Uri Url { get; }
	}

	public class WebResourceError : Java.Lang.Object
	{
		public Java.Lang.ICharSequence DescriptionFormatted { get; set; }
		public string Description => DescriptionFormatted?.ToString();
	}

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool DomStorageEnabled { get; set; }

		public enum PluginState { On = 0, OnDemand = 1, Off = 2 }
		public void SetPluginState(PluginState state) { }
		public void SetAppCacheEnabled(bool flag) { }
		public void SetAppCacheMaxSize(long appCacheMaxSize) { }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
		public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
		public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
	}

	public class WebChromeClient : Java.Lang.Object
	{
		public abstract class FileChooserParams : Java.Lang.Object
		{
		}

		public virtual void OnProgressChanged(WebView view, int newProgress) { }
		public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
	}

	/// <summary>Loading a page runs the client's start and finish callbacks on the main looper.</summary>
	public class WebView : Android.Widget.FrameLayout
	{
		private WebViewClient _Client = new WebViewClient();
		private WebChromeClient _ChromeClient = new WebChromeClient();
		private readonly System.Collections.Generic.List<string> _History = new System.Collections.Generic.List<string>();

		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		public string Title { get; private set; }
		public int Progress { get; private set; }
		public string Data { get; private set; }
		public void SetWebViewClient(WebViewClient client) => _Client = client ?? new WebViewClient();
		public void SetWebChromeClient(WebChromeClient client) => _ChromeClient = client ?? new WebChromeClient();
		public bool CanGoBack() => _History.Count > 1;
		public void GoBack()
		{
			if (!CanGoBack()) return;
			_History.RemoveAt(_History.Count - 1);
			Show(_History[^1], false);
		}
		/// <summary>
		/// Empty in this stub; the platform clears the view's resource cache.
		/// </summary>
		public void ClearCache(bool includeDiskFiles) { }
		public void LoadUrl(string url) => Show(url, true);
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Data = data;
			Show(baseUrl ?? "about:blank", true);
		}
		/// <summary>
		/// No script runs in this stub; the callback is posted the string "null" every time, while
		/// the platform passes the script's result as JSON.
		/// </summary>
		public void EvaluateJavascript(string script, IValueCallback resultCallback) => Post(() => resultCallback?.OnReceiveValue(new Java.Lang.String("null")));

		private void Show(string url, bool addToHistory)
		{
			if (_Client.ShouldOverrideUrlLoading(this, new Request(url))) return;
			if (addToHistory) _History.Add(url);
			Url = url;
			Title = url;
			Post(() =>
			{
				_Client.OnPageStarted(this, url, null);
				Progress = 100;
				_ChromeClient.OnProgressChanged(this, 100);
				_Client.OnPageFinished(this, url);
			});
		}

		private sealed class Request : Java.Lang.Object, IWebResourceRequest
		{
			public Request(string url) { Url = Android.Net.Uri.Parse(url); }
			public Android.Net.Uri Url { get; }
			public bool IsForMainFrame => true;
		}
	}
}
