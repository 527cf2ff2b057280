/*
 * Shows one web page in an Android WebView, chosen from an int page type in the starting intent
 * and from the application's language flags. ContentHtml maps each page type to seven per-language
 * addresses, picks one, and records the page type in OpenPageTypeInt. OnCreate sets up the toolbar
 * and WebView, loads that address, and attaches client objects built with this activity. The
 * options menu, which reads OpenPageTypeInt, can return to the caller or open the same address in
 * an external browser. OnActivityResult passes a picked document to the pending file callback.
 * Public methods let other objects change the progress bar, the toolbar title and the error text.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using Android.Webkit;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Net;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// SingleTask keeps at most one instance of this activity in its task. A keyboard-hidden
	/// configuration change is handled without recreating the activity.
	/// </summary>
	[Activity(Label = "AgriBus-NAVI", Theme = "@style/Aid.Theme.Home", Icon = "@mipmap/icon", LaunchMode = LaunchMode.SingleTask, HardwareAccelerated = true, ConfigurationChanges = ConfigChanges.KeyboardHidden)]
	public class WebViewActivity : AppCompatActivity
	{
		/// <summary>
		/// Senders pass these values as ints in the intent extra, so the declared order fixes each
		/// number: HowToUse is 0, which is also the fallback when the extra is missing.
		/// CustomerSupportPage, HomePage and PrimaryRequirements have no case in ContentHtml and
		/// open the default page.
		/// </summary>
		public enum OpenPageType
		{
			HowToUse,
			GMiniR,
			AutoSteer,
			GMiniRAutoSteer,
			Term,
			PrivacyPolicy,
			SignUp,
			StandardPlan,
			Questionnaire,
			AgriBusWeb,
			AgriBusStore,
			ImportantNotice,
			CustomerSupportPage,
			HomePage,
			PrimaryRequirements
		}

		/// <summary>
		/// Appended to the web top page for the AgriBusWeb type. It is static, so it keeps its
		/// value across instances and must be set before ContentHtml is read.
		/// </summary>
		public static string AgriBusWebPermalink { get; set; } = string.Empty;

		/// <summary>
		/// A result carrying this request code is routed to FilePathCallBack in OnActivityResult.
		/// </summary>
		public const int REQUEST_CODE_OPEN_DOCUMENT = 101;
		/// <summary>
		/// Intent extra key whose int value is cast from OpenPageType.
		/// </summary>
		public const string EXTRA_INFO_OPEN_PAGE_TYPE = "openpagetype";

		/// <summary>
		/// ContentHtml overwrites this on every read, and OnCreateOptionsMenu relies on it being
		/// set already.
		/// </summary>
		public int OpenPageTypeInt { get; set; }
		/// <summary>
		/// Both are assigned in OnCreate, so methods that use them must not run before it.
		/// </summary>
		AndroidX.AppCompat.Widget.Toolbar Toolbar { get; set; }
		public WebView WebView { get; set; }
		ProgressBar ProgressBar { get; set; }
		/// <summary>
		/// Pending file-pick callback. OnActivityResult answers it once and then clears it, and
		/// null means no pick is waiting.
		/// </summary>
		public IValueCallback FilePathCallBack { get; set; }

		/// <summary>
		/// Returned for any page type without a case in ContentHtml.
		/// </summary>
		private const string DefaultHtmlPage = "https://fieldguide.example/";
		private const string AgriBusWebTopPage = "https://portal.tractorcloud.example/";
		private const string AgriBusStoreTopPage = "https://store.fieldguide.example/";
		private const string AgriBusStoreTopPageUs = "https://store.fieldguide.example/en-us";
		private const string AgriBusStoreSSOLink = "https://portal.tractorcloud.example/sso/shopify?return_url=top";
		private const string AgriBusStoreSSOLinkUs = "https://portal.tractorcloud.example/sso/shopify?return_url=en-us";
		/// <summary>
		/// Some language constants, such as the German one here, hold the same address as the
		/// English one, so those users see the English page.
		/// </summary>
		private const string HowToUseHtmlJa = "https://fieldguide.example/howtouse/";
		private const string HowToUseHtmlEn = "https://fieldguide.example/en/howtouse/";
		private const string HowToUseHtmlPt = "https://fieldguide.example/pt-br/howtouse/";
		private const string HowToUseHtmlPl = "https://fieldguide.example/pl/howtouse/";
		private const string HowToUseHtmlDe = "https://fieldguide.example/en/howtouse/";
		private const string HowToUseHtmlEs = "https://fieldguide.example/es/howtouse/";
		private const string HowToUseHtmlRu = "https://fieldguide.example/ru/howtouse/";
		private const string StandardPlanJa = "https://fieldguide.example/paidplans/";
		private const string StandardPlanEn = "https://fieldguide.example/en/plan-comparison-chart/";
		private const string StandardPlanPt = "https://fieldguide.example/pt-br/quadro-comparativo-de-planos/";
		private const string StandardPlanPl = "https://fieldguide.example/pl/tabela-porownawcza-planow/";
		private const string StandardPlanDe = "https://fieldguide.example/en/plan-comparison-chart/";
		private const string StandardPlanEs = "https://fieldguide.example/es/cuadro-comparativo-de-planes/";
		private const string StandardPlanRu = "https://fieldguide.example/en/plan-comparison-chart/";
		private const string GnssUriJa = "https://fieldguide.example/gnss-device/";
		private const string GnssUriEn = "https://fieldguide.example/en/gnss-device/";
		private const string GnssUriPt = "https://fieldguide.example/pt-br/gnss-device/";
		private const string GnssUriPl = "https://fieldguide.example/en/gnss-device/";
		private const string GnssUriDe = "https://fieldguide.example/en/gnss-device/";
		private const string GnssUriEs = "https://fieldguide.example/en/gnss-device/";
		private const string GnssUriRu = "https://fieldguide.example/en/gnss-device/";		
		/// <summary>
		/// All seven auto-steer constants hold one address, so every language gets the same page;
		/// the kit constants below do the same.
		/// </summary>
		private const string AutoSteerUriJa = "https://fieldguide.example/agribus-autosteer-lp/";
		private const string AutoSteerUriEn = "https://fieldguide.example/agribus-autosteer-lp/";
		private const string AutoSteerUriPt = "https://fieldguide.example/agribus-autosteer-lp/";
		private const string AutoSteerUriPl = "https://fieldguide.example/agribus-autosteer-lp/";
		private const string AutoSteerUriDe = "https://fieldguide.example/agribus-autosteer-lp/";
		private const string AutoSteerUriEs = "https://fieldguide.example/agribus-autosteer-lp/";
		private const string AutoSteerUriRu = "https://fieldguide.example/agribus-autosteer-lp/";
		private const string GMiniRAutoSteerUriJa = "https://kit.fieldguide.example/";
		private const string GMiniRAutoSteerUriEn = "https://kit.fieldguide.example/";
		private const string GMiniRAutoSteerUriPt = "https://kit.fieldguide.example/";
		private const string GMiniRAutoSteerUriPl = "https://kit.fieldguide.example/";
		private const string GMiniRAutoSteerUriDe = "https://kit.fieldguide.example/";
		private const string GMiniRAutoSteerUriEs = "https://kit.fieldguide.example/";
		private const string GMiniRAutoSteerUriRu = "https://kit.fieldguide.example/";

		public const string TermJa = "file:///android_asset/term_ja.html";
		public const string TermEn = "file:///android_asset/term_en.html";
		public const string TermPt = "file:///android_asset/term_pt.html";
		public const string TermPl = "file:///android_asset/term_pl.html";
		public const string TermDe = "file:///android_asset/term_de.html";
		public const string TermEs = "file:///android_asset/term_es.html";
		public const string TermRu = "file:///android_asset/term_ru.html";

		public const string PolicyJa = "file:///android_asset/privacy_ja.html";
		public const string PolicyEn = "file:///android_asset/privacy_en.html";
		public const string PolicyPt = "file:///android_asset/privacy_pt.html";
		public const string PolicyPl = "file:///android_asset/privacy_pl.html";
		public const string PolicyDe = "file:///android_asset/privacy_de.html";
		public const string PolicyEs = "file:///android_asset/privacy_es.html";
		public const string PolicyRu = "file:///android_asset/privacy_ru.html";

		public const string SignUpJa = "https://fieldguide.example/agribus-web/";
		public const string SignUpEn = "https://fieldguide.example/en/agribus-web/";
		public const string SignUpPt = "https://fieldguide.example/pt-br/agribus-web/";
		public const string SignUpPl = "https://fieldguide.example/pl/agribus-web/";
		public const string SignUpDe = "https://fieldguide.example/en/agribus-web/";
		public const string SignUpEs = "https://fieldguide.example/es/agribus-web/";
		public const string SignUpRu = "https://fieldguide.example/ru/agribus-web/";

		public const string QuestionnaireFormJa = "https://fieldguide.example/questionnaire/";
		public const string QuestionnaireFormEn = "https://fieldguide.example/en/questionnaire/";
		public const string QuestionnaireFormPt = "https://fieldguide.example/pt-br/questionnaire/";
		public const string QuestionnaireFormPl = "https://fieldguide.example/pl/questionnaire/";
		public const string QuestionnaireFormDe = "https://fieldguide.example/de/questionnaire/";
		public const string QuestionnaireFormEs = "https://fieldguide.example/es/questionnaire/";
		public const string QuestionnaireFormRu = "https://fieldguide.example/ru/questionnaire/";

		/// <summary>
		/// Every language shares one notice address.
		/// </summary>
		public const string ImportantNoticeJa = "https://fieldguide.example/news/support-for-3g-outage-to-agribus-g2-users/";
		public const string ImportantNoticeEn = "https://fieldguide.example/news/support-for-3g-outage-to-agribus-g2-users/";
		public const string ImportantNoticePt = "https://fieldguide.example/news/support-for-3g-outage-to-agribus-g2-users/";
		public const string ImportantNoticePl = "https://fieldguide.example/news/support-for-3g-outage-to-agribus-g2-users/";
		public const string ImportantNoticeDe = "https://fieldguide.example/news/support-for-3g-outage-to-agribus-g2-users/";
		public const string ImportantNoticeEs = "https://fieldguide.example/news/support-for-3g-outage-to-agribus-g2-users/";
		public const string ImportantNoticeRu = "https://fieldguide.example/news/support-for-3g-outage-to-agribus-g2-users/";

        /// <summary>
        /// Computed on every read rather than cached. Each read takes the page type from the intent
        /// again, overwrites OpenPageTypeInt and re-checks the language flags. The cast throws if
        /// the application object is not an AgriBusNaviApplication.
        /// </summary>
        private string ContentHtml
		{
			get
			{
				var appLocale = (AgriBusNaviApplication)Application;
				var isJapanese = appLocale.IsJapanese;
				var isPortuguese = appLocale.IsPortuguese;
				var isPolski = appLocale.IsPolski;
				var isDeutsch = appLocale.IsDeutsch;
				var isEspanol = appLocale.IsEspanol;
				var isRussian = appLocale.IsRussian;

				// A missing extra falls back to HowToUse, which is 0.
				OpenPageTypeInt = Intent.GetIntExtra(EXTRA_INFO_OPEN_PAGE_TYPE, (int)OpenPageType.HowToUse);

				// Each case fills all seven language slots, and the if cascade after the switch
				// returns one of them.
				string JapaneseUri, PortugueseUri, PolishUri, DeutschUri, EspanolUri, RussianUri, EnglishUri;
				switch (OpenPageTypeInt)
				{
					case (int)OpenPageType.HowToUse:

						JapaneseUri = HowToUseHtmlJa;
						PortugueseUri = HowToUseHtmlPt;
						PolishUri = HowToUseHtmlPl;
						DeutschUri = HowToUseHtmlDe;
						EspanolUri = HowToUseHtmlEs;
						RussianUri = HowToUseHtmlRu;
						EnglishUri = HowToUseHtmlEn;
						break;

					case (int)OpenPageType.GMiniR:

						JapaneseUri = GnssUriJa;
						PortugueseUri = GnssUriPt;
						// Only Japanese and Portuguese have their own pages here; the other five
						// languages get the English address.
						PolishUri = GnssUriEn;
						DeutschUri = GnssUriEn;
						EspanolUri = GnssUriEn;
						RussianUri = GnssUriEn;
						EnglishUri = GnssUriEn;
						break;

					case (int)OpenPageType.AutoSteer:
						JapaneseUri = AutoSteerUriJa;
						PortugueseUri = AutoSteerUriPt;
						PolishUri = AutoSteerUriPl;
						DeutschUri = AutoSteerUriDe;
						EspanolUri = AutoSteerUriEs;
						RussianUri = AutoSteerUriRu;
						EnglishUri = AutoSteerUriEn;
						break;

					case (int)OpenPageType.GMiniRAutoSteer:
						JapaneseUri = GMiniRAutoSteerUriJa;
						PortugueseUri = GMiniRAutoSteerUriPt;
						PolishUri = GMiniRAutoSteerUriPl;
						DeutschUri = GMiniRAutoSteerUriDe;
						EspanolUri = GMiniRAutoSteerUriEs;
						RussianUri = GMiniRAutoSteerUriRu;
						EnglishUri = GMiniRAutoSteerUriEn;
						break;

					case (int)OpenPageType.Term:

						JapaneseUri = TermJa;
						PortugueseUri = TermPt;
						PolishUri = TermPl;
						DeutschUri = TermDe;
						EspanolUri = TermEs;
						RussianUri = TermRu;
						EnglishUri = TermEn;
						break;

					case (int)OpenPageType.PrivacyPolicy:

						JapaneseUri = PolicyJa;
						PortugueseUri = PolicyPt;
						PolishUri = PolicyPl;
						DeutschUri = PolicyDe;
						EspanolUri = PolicyEs;
						RussianUri = PolicyRu;
						EnglishUri = PolicyEn;
						break;

					case (int)OpenPageType.SignUp:

						JapaneseUri = SignUpJa;
						PortugueseUri = SignUpPt;
						PolishUri = SignUpPl;
						// German takes the English constant; SignUpDe holds the same address
						// anyway.
						DeutschUri = SignUpEn;
						EspanolUri = SignUpEs;
						RussianUri = SignUpRu;
						EnglishUri = SignUpEn;
						break;

					case (int)OpenPageType.StandardPlan:

						JapaneseUri = StandardPlanJa;
						PortugueseUri = StandardPlanPt;
						PolishUri = StandardPlanPl;
						// German and Russian are sent to the English plan comparison page.
						DeutschUri = StandardPlanEn;
						EspanolUri = StandardPlanEs;
						RussianUri = StandardPlanEn;
						EnglishUri = StandardPlanEn;
						break;

					case (int)OpenPageType.Questionnaire:

						JapaneseUri = QuestionnaireFormJa;
						PortugueseUri = QuestionnaireFormPt;
						PolishUri = QuestionnaireFormPl;
						DeutschUri = QuestionnaireFormDe;
						EspanolUri = QuestionnaireFormEs;
						RussianUri = QuestionnaireFormRu;
						EnglishUri = QuestionnaireFormEn;
						break;

					case (int)OpenPageType.ImportantNotice:

						JapaneseUri = ImportantNoticeJa;
						PortugueseUri = ImportantNoticePt;
						PolishUri = ImportantNoticePl;
						DeutschUri = ImportantNoticeDe;
						EspanolUri = ImportantNoticeEs;
						RussianUri = ImportantNoticeRu;
						EnglishUri = ImportantNoticeEn;
						break;

					// Returns at once and skips the language choice. With the default empty
					// permalink, the result is just the top page.
					case (int)OpenPageType.AgriBusWeb:
						// AgriBus-WebへのSSO+パーマリンク
						return AgriBusWebTopPage + AgriBusWebPermalink;

					// Japanese gets the main store page, and every other language, English
					// included, gets the US store page.
					case (int)OpenPageType.AgriBusStore:
						JapaneseUri = AgriBusStoreTopPage;
						// Chained assignment runs right to left, so EnglishUri is set here before
						// the next statement copies it into the other four slots.
						PortugueseUri = EnglishUri = AgriBusStoreTopPageUs;
						PolishUri = EspanolUri = DeutschUri = RussianUri = EnglishUri;
						break;

					// Any unlisted or out-of-range int also returns without a language choice.
					default:
						return DefaultHtmlPage;
				}

				// Flags are tested in a fixed order: Japanese, Portuguese, Polish, German,
				// Spanish, Russian, and English when none is set. If two flags were true, the
				// earlier one wins. For example, with only isEspanol true, the first five tests
				// fail through to EspanolUri.
				if (!isJapanese)
					if (!isPortuguese)
						if (!isPolski)
							if (!isDeutsch)
								if (!isEspanol)
									if (!isRussian)
										return EnglishUri;
									else
										return RussianUri;
								else
									return EspanolUri;
							else
								return DeutschUri;
						else
							return PolishUri;
					else
						return PortugueseUri;
				else
					return JapaneseUri;
			}
		}

		/// <summary>
		/// Order matters: the toolbar must be found before SetSupportActionBar, and the progress
		/// bar and WebView must be found before anything calls the public methods that use them.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Create your application here
			SetContentView(Resource.Layout.WebView);

			// Lookups by resource id depend on the WebView layout set just above.
			Toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

			// アクションバーの左横の余白を削除
			Toolbar.SetContentInsetsAbsolute(0, 0);

			// JavaScriptを動作させたとき、自動的にツールバーが消えることへの対策

			SetSupportActionBar(Toolbar);
			ProgressBar = FindViewById<ProgressBar>(Resource.Id.progress_bar);

			WebView = FindViewById<WebView>(Resource.Id.webView_fragment_webview);
			// Passing true also clears the cache files on disk, so each opening fetches pages
			// fresh.
			WebView.ClearCache(true);

			WebView.Settings.SetAppCacheEnabled(true);
			// JavaScript and DOM storage are enabled so the loaded pages' scripts and web storage
			// can run.
			WebView.Settings.JavaScriptEnabled = true;
			WebView.Settings.DomStorageEnabled = true;
			WebView.Settings.SetPluginState(WebSettings.PluginState.On);
			// This read of ContentHtml also sets OpenPageTypeInt, which the options menu needs
			// later.
			WebView.LoadUrl(ContentHtml);
			
			WebView.SetWebViewClient(new MyWebViewClient(this));
			WebView.SetWebChromeClient(new MyWebChromeClient(this));
		}

		/// <summary>
		/// Term, PrivacyPolicy and SignUp pages inflate no menu, so they have no options items,
		/// such as opening in a browser. Every other type inflates the WebView menu resource.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			switch (OpenPageTypeInt)
			{
				case (int)OpenPageType.Term:
				case (int)OpenPageType.PrivacyPolicy:
				case (int)OpenPageType.SignUp:
					break;

				default:
					MenuInflater.Inflate(Resource.Menu.webview_context_menu, menu);
					break;
			}

			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// These lifecycle overrides only call the base class.
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart();
		}

		protected override void OnRestart()
		{
			base.OnRestart();
		}

		protected override void OnResume()
		{
			base.OnResume();
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		protected override void OnStop()
		{
			base.OnStop();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
		}

		/// <summary>
		/// Back steps through the WebView's history first, and the activity closes normally only
		/// when no earlier page remains.
		/// </summary>
		public override void OnBackPressed()
		{
			if (WebView.CanGoBack())
				WebView.GoBack();
			else
				base.OnBackPressed();
		}

		/// <summary>
		/// The home button returns to the caller and the browser item opens the page externally.
		/// The base method is called for every item, including those handled here.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					GoBackToHomeActivity();
					break;

				case Resource.Id.item_open_browser:
					LaunchBrowser();
					break;

				default:
					// Leave Base to handle anything we don't
					break;
			}

			return base.OnOptionsItemSelected(item);
		}

        /// <summary>
        /// Only results with the document request code are handled here. A cancelled pick, or a
        /// result without data, passes null to the callback; a successful pick passes a one-element
        /// array with the picked URI. The base method runs on every path.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == REQUEST_CODE_OPEN_DOCUMENT)
            {
				if (FilePathCallBack == null)
                {
					base.OnActivityResult(requestCode, resultCode, data);
					return;
                }

				Android.Net.Uri[] results = null;
				if (resultCode == Result.Ok)
				{
					var dataString = data.DataString;
					if (dataString != null)
					{
						results = new Android.Net.Uri[] { Android.Net.Uri.Parse(dataString) };
					}
				}

				FilePathCallBack.OnReceiveValue(results);
				// Cleared after one delivery, so a later result cannot reach a callback that has
				// already been answered.
				FilePathCallBack = null;
            }

			base.OnActivityResult(requestCode, resultCode, data);
		}

		/// <summary>
		/// Reports OK to the starting activity and closes this one.
		/// </summary>
		public void GoBackToHomeActivity()
		{
			SetResult(Result.Ok);
			Finish();
		}

		/// <summary>
		/// ブラウザーで開く
		/// </summary>
		private void LaunchBrowser()
		{
			// Re-evaluates ContentHtml, so the browser opens the address chosen from the intent
			// and language, not the page the user has since navigated to inside the WebView.
			var uri = Android.Net.Uri.Parse(ContentHtml);
			var browserIntent = new Intent(Intent.ActionView, uri);
			// NewTask starts the browser in its own task.
			browserIntent.SetFlags(ActivityFlags.NewTask);
			StartActivity(browserIntent);
		}

		/// <summary>
		/// プログレスバー：表示
		/// </summary>
		public void ShowProgressBar()
		{
			ProgressBar.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// プログレスバー：非表示
		/// </summary>
		public void HideProgressBar()
		{
			// Gone also removes the bar from layout, so it takes no space.
			ProgressBar.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// 進捗状況が更新された場合、実行されます。
		/// </summary>
		/// <param name="progress">進行状況（パーセンテージ）</param>
		public void UpdateProgress(int progress)
		{
			// The animated SetProgress(int, bool) exists only from API 24; older versions set
			// Progress directly, without animation.
			if ((int)Build.VERSION.SdkInt < 24)
			{
				ProgressBar.Progress = progress;
			}
			else
			{
				ProgressBar.SetProgress(progress, true);
			}
		}
	
		/// <summary>
		/// Webページのタイトル表示を変更
		/// </summary>
		public void ChangeTitle()
		{
			// Copies the WebView's current page title to the toolbar.
			Toolbar.Title = WebView.Title;
		}

		/// <summary>
		/// エラー文字列表示
		/// </summary>
		/// <param name="str"></param>
		public void ShowError(string str)
		{
			// Swaps the WebView for a text view that shows the message. No method in this class
			// makes the WebView visible again.
			var textView = FindViewById<TextView>(Resource.Id.textView_fragment_webview);

			WebView.Visibility = ViewStates.Gone;
			textView.Visibility = ViewStates.Visible;
			textView.Text = str;
		}
	}
}
