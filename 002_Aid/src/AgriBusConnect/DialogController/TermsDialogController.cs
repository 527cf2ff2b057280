/*
 * Shows the terms of service or the privacy policy from the app's HTML assets in a web view, with
 * a button that switches between the two and a return button. CurrentContent records which
 * document is shown. SwitchContent flips it, and LoadContent picks the file for the device
 * language, loads it and relabels the switch button. ProgressWebClient hides the web view behind a
 * progress bar while a page loads. The return button raises OnAgreeTerm and then dismisses the
 * dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Aid.AgriBusConnect.DialogController
{
	/// <summary>
	/// Termダイアログを管理するクラス
	/// </summary>
	[Obsolete]
	public class TermsDialogController : ConnectDialogController
	{
		/// <summary>
		/// Raised on every return-button press, before the dialog is dismissed.
		/// </summary>
		public event EventHandler<EventArgs> OnAgreeTerm;    // Results user's order
		WebView TermWebView { get; set; }
		ProgressBar LoadingProgress;
		ProgressWebClient MyProgressWebClient;
		CurrentContentType CurrentContent { get; set; }
		public const string TermJa = "term_ja.html";
		public const string TermEn = "term_en.html";
		public const string TermPt = "term_pt.html";
		public const string TermPl = "term_pl.html";
		public const string TermDe = "term_de.html";
		public const string TermEs = "term_es.html";
		public const string TermRu = "term_ru.html";
		public const string PolicyJa = "privacy_ja.html";
		public const string PolicyEn = "privacy_en.html";
		public const string PolicyPt = "privacy_pt.html";
		public const string PolicyPl = "privacy_pl.html";
		public const string PolicyDe = "privacy_de.html";
		public const string PolicyEs = "privacy_es.html";
		public const string PolicyRu = "privacy_ru.html";

		Button SwitchTermsHtmlButton { get; set; }
		Button ReturnButton { get; set; }
		enum CurrentContentType
		{
			Terms,
			Privacy
		}

		public TermsDialogController(Activity activity, ConnectSession connectSession) : base(activity, connectSession)
		{
			ReturnButton = Layout.FindViewById<Button>(Resource.Id.ReturnButton);
			ReturnButton.Click += (sender, e) =>
			{
				OnAgreeTerm?.Invoke(this, new EventArgs());
				this.Dismiss();
			};

			TermWebView = Layout.FindViewById<WebView>(Resource.Id.WebView);
			// The dialog opens on the terms; the LoadContent call at the end of the constructor
			// loads them.
			CurrentContent = CurrentContentType.Terms;
			SwitchTermsHtmlButton = Layout.FindViewById<Button>(Resource.Id.SwitchTermsHtmlButton);
			SwitchTermsHtmlButton.Click += (sender, e) =>
			{
				SwitchContent();
				LoadContent();

			};
			LoadingProgress = Layout.FindViewById<ProgressBar>(Resource.Id.TermProgressbar);
			MyProgressWebClient = new ProgressWebClient(TermWebView, LoadingProgress);
			TermWebView.SetWebViewClient(MyProgressWebClient);
			LoadContent();
		}

		private void SwitchContent()
		{
			if (CurrentContent == CurrentContentType.Terms)
			{
				CurrentContent = CurrentContentType.Privacy;
			}
			else if (CurrentContent == CurrentContentType.Privacy)
			{
				CurrentContent = CurrentContentType.Terms;
			}
			LoadContent();
		}

		private void LoadContent()
		{
			string url = null;
			if (CurrentContent == CurrentContentType.Terms)
			{
				// The language flags are checked in order and the first true one wins, with
				// English as the fallback: if isJapanese and isPortuguese were both true,
				// term_ja.html would load.
				url = isJapanese ? TermJa :
						isPortuguese ? TermPt :
						isPolski ? TermPl :
						isDeutsch ? TermDe :
						isEspanol ? TermEs :
						isRussian ? TermRu :
						TermEn;
			}
			else if (CurrentContent == CurrentContentType.Privacy)
			{
				url = isJapanese ? PolicyJa :
						isPortuguese ? PolicyPt :
						isPolski ? PolicyPl :
						isDeutsch ? PolicyDe :
						isEspanol ? PolicyEs :
						isRussian ? PolicyRu :
						PolicyEn;
			}
			TermWebView.LoadUrl("file:///android_asset/" + url);
			// The switch button is labelled with the other document, the one a press would open:
			// while the terms are shown it reads as the privacy policy.
			if (CurrentContent == CurrentContentType.Terms)
			{
				SwitchTermsHtmlButton.Text = Activity.GetString(Resource.String.PrivacyPolicy);
				DialogBuilder.SetTitle(Activity.GetString(Resource.String.PrivacyPolicy)); //たまたまここでうまく取れたがおそらく部分文字列的なところを参照しても取れないと思う。
			}
			else if (CurrentContent == CurrentContentType.Privacy)
			{
				SwitchTermsHtmlButton.Text = Activity.GetString(Resource.String.TermsOfService);
				DialogBuilder.SetTitle(Activity.GetString(Resource.String.TermsOfService));
			}
		}

		protected override void SetUpLayout()
		{
			// レイアウトファイルからLayoutを設定
			LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
			Layout = inflater.Inflate(Resource.Layout.Terms, Activity.FindViewById<ViewGroup>(Resource.Id.TermsLayout));
		}

		protected override void SetUpDialogBuilder()
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.Aid_Theme_DialogWide);
			builder.SetView(Layout);
			DialogBuilder = builder;
		}
		/// <summary>
		/// Keeps its own references to the web view and progress bar and swaps their visibility, so
		/// the bar shows while a page is loading and the web view appears only after it has
		/// finished.
		/// </summary>
		class ProgressWebClient : WebViewClient
		{
			WebView webview;
		 ProgressBar progressBar;
			public ProgressWebClient(WebView webview ,ProgressBar progressBar)
			{
				this.webview = webview;	
				this.progressBar = progressBar;
			}
			public override void OnPageStarted(WebView view, string url, Bitmap favicon)
			{
				base.OnPageStarted(view, url, favicon);
				progressBar.Visibility = ViewStates.Visible;
				webview.Visibility = ViewStates.Gone;
			}
			public override void OnPageFinished(WebView view, string url)
			{
				base.OnPageFinished(view, url);
				progressBar.Visibility= ViewStates.Gone;
				webview.Visibility = ViewStates.Visible;
			}
		}
	}
}
