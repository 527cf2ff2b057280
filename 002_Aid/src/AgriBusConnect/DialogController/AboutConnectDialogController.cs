/*
 * Shows an information dialog whose body is a localized HTML asset picked from the device
 * language, with close, registration and sign-in actions. The base constructor inflates the
 * layout, builds the dialog and sets the language flags before this constructor body runs, so
 * Layout and the flags are ready here. Registration and sign-in close this dialog first and then
 * show SimpleSignUpDialog or SignInDialog, which callers must assign before those buttons are
 * tapped. Show hides both of those actions while the session is signed in.
 */
using System;
using System.IO;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Aid.AgriBusConnect.DialogController
{
    [Obsolete]
    public class AboutConnectDialogController : ConnectDialogController
    {
        public const string HtmlJa = "AboutAgriBusConnect_ja.html";
        public const string HtmlEn = "AboutAgriBusConnect_en.html";
        public const string HtmlPt = "AboutAgriBusConnect_pt.html";
        public const string HtmlPl = "AboutAgriBusConnect_pl.html";
        public const string HtmlDe = "AboutAgriBusConnect_de.html";
        public const string HtmlEs = "AboutAgriBusConnect_es.html";
        public const string HtmlRu = "AboutAgriBusConnect_ru.html";

        private WebView WebView { get; set; }
        private Button CloseButton { get; set; }

        private Button RagistrationButton { get; set; }

        private TextView SignInButton { get; set; }

        public Aid.AgriBusConnect.DialogController.SimpleSignUpDialogController SimpleSignUpDialog { get; set; }

        public Aid.AgriBusConnect.DialogController.SignInDialogController SignInDialog { get; set; }

        public AboutConnectDialogController(Activity activity, ConnectSession connectSession) : base(activity, connectSession)
        {
            WebView = Layout.FindViewById<WebView>(Resource.Id.AboutConnectContentWebView);
            WebView.ClearCache(true);
            WebView.Settings.SetAppCacheEnabled(true);
            // The cache limit is 1024 * 1024 * 8 = 8,388,608 bytes. ClearCache(true) just above
            // also removes disk files, so each construction starts with an empty cache.
            WebView.Settings.SetAppCacheMaxSize(1024 * 1024 * 8);

            // At most one flag can be true because each compares the same language code. For
            // example, "pt" picks HtmlPt, while "fr" matches none and falls through to HtmlEn.
            string asset = isJapanese ? HtmlJa :
                isPortuguese ? HtmlPt :
                    isPolski ? HtmlPl :
                    isDeutsch ? HtmlDe :
                        isEspanol ? HtmlEs :
                            isRussian ? HtmlRu :
                                HtmlEn;

            string html;
            using (var inputStream = activity.Assets.Open(asset))
            using (var streamReader = new StreamReader(inputStream, Encoding.UTF8))
            {
                html = streamReader.ReadToEnd();
            }

            // Using the asset folder as the base URL lets relative references inside the HTML
            // resolve against the app's bundled assets.
            WebView.LoadDataWithBaseURL("file:///android_asset/", html, "text/html", "UTF8", null);

            CloseButton = Layout.FindViewById<Button>(Resource.Id.AboutConnectCloseButton);
            CloseButton.Click += delegate
            {
                Dismiss();
            };

            RagistrationButton = Layout.FindViewById<Button>(Resource.Id.AboutConnectRagistrationButton);
            RagistrationButton.Click += delegate
            {
                Dismiss();
                SimpleSignUpDialog.Show();
            };

            SignInButton = Layout.FindViewById<TextView>(Resource.Id.AboutConnectSignInButton);
            // Underlines the sign-in text so that it reads as a link rather than a button.
            SignInButton.PaintFlags = PaintFlags.UnderlineText;
            SignInButton.Click += delegate
            {
                Dismiss();
                SignInDialog.Show();
            };
        }

        protected override void SetUpLayout()
        {
            LayoutInflater layoutInflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            Layout = layoutInflater.Inflate(Resource.Layout.AboutConnect, Activity.FindViewById<ViewGroup>(Resource.Id.AboutConnectLayout));
        }

        protected override void SetUpDialogBuilder()
        {
            DialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity, Resource.Style.Aid_Theme_DialogWide);
            DialogBuilder.SetView(Layout);
        }

        public override void Show()
        {
            // Visibility is recomputed on every Show, so the same instance reflects sign-in
            // changes made after it was constructed.
            if (ConnectSession.IsSignedIn)
            {
                RagistrationButton.Visibility = ViewStates.Gone;
                SignInButton.Visibility = ViewStates.Gone;
            }
            else
            {
                RagistrationButton.Visibility = ViewStates.Visible;
                SignInButton.Visibility = ViewStates.Visible;
            }
            base.Show();
        }
    }
}
