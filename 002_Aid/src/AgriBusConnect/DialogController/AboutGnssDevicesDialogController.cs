/*
 * Shows a wide dialog whose body is a localized HTML asset rendered in a WebView, plus an optional
 * checkbox. The constructor picks the asset from the base class's language flags, reads it as
 * UTF-8 and loads it. It also wires a close button and a go-to-web button. Show decides per call
 * whether the checkbox is visible. The close button raises OnRefuseGnssIntro only when the
 * checkbox was shown for that display and is checked. SetUpDialogBuilder stores the checkbox
 * reference, and Show relies on it.
 */
using System;
using System.IO;
using System.Text;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Webkit;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Aid.AgriBusConnect.DialogController
{
    [Obsolete]
    public class AboutGnssDevicesDialogController : ConnectDialogController
    {
        #region Constants

        #region HTML
        public const string HtmlJa = "AboutGnssDevices_ja.html";
        public const string HtmlEn = "AboutGnssDevices_en.html";
        public const string HtmlPt = "AboutGnssDevices_pt.html";
        public const string HtmlPl = "AboutGnssDevices_pl.html";
        public const string HtmlDe = "AboutGnssDevices_de.html";
        public const string HtmlEs = "AboutGnssDevices_es.html";
        public const string HtmlRu = "AboutGnssDevices_ru.html";
        #endregion

        #endregion

        #region Events
        /// <summary>
        /// Raised by the go-to-web button just before the dialog is dismissed.
        /// </summary>
        public event EventHandler<EventArgs> OnGotoWeb;
        /// <summary>
        /// Raised on close only when Refused and ChangeFlg are both true.
        /// </summary>
        public event EventHandler<EventArgs> OnRefuseGnssIntro;
        #endregion

        #region Properties

        #region Views
        private WebView WebView { get; set; }
        private Button CloseButton { get; set; }
        private Button GotoWebButton { get; set; }
        private CheckBox AboutGnssDevicesCheckBox { get; set; }
        /// <summary>
        /// Tracks the checkbox state. It is updated only by the click handler that Show adds.
        /// </summary>
        private bool Refused { get; set; }
        /// <summary>
        /// True only for a display where the checkbox was made visible; it keeps a stale Refused
        /// value from firing the refusal event.
        /// </summary>
        private bool ChangeFlg { get; set; }
        #endregion
        /// <summary>
        /// A one-shot request: Show reads it and resets it to false, so it must be set again before
        /// each display that should offer the checkbox.
        /// </summary>
        public bool ShowCheckBox { get; set; } = false;

        #endregion

        #region Constuctors
        public AboutGnssDevicesDialogController(Activity activity, ConnectSession connectSession)
            : base(activity, connectSession)
        {
            WebView = Layout.FindViewById<WebView>(Resource.Id.AboutGnssDevicesContentWebView);

            WebView.ClearCache(true);
            WebView.Settings.SetAppCacheEnabled(true);
            WebView.Settings.SetAppCacheMaxSize(8 * 1024 * 1024);

            // The flags are tested in a fixed order and the first true one wins, so Japanese takes
            // precedence over the others; when none is set, the English file is used.
            string html = isJapanese ? HtmlJa : isPortuguese ? HtmlPt : isPolski ? HtmlPl : isDeutsch ? HtmlDe : isEspanol ? HtmlEs : isRussian ? HtmlRu : HtmlEn;

            string contentHtml;
            using (Stream stream = activity.Assets.Open(html))
            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                contentHtml = sr.ReadToEnd();

            // The asset base URL lets relative images, styles or links in the HTML resolve against
            // the app's assets folder.
            WebView.LoadDataWithBaseURL("file:///android_asset/", contentHtml, "text/html", "UTF8", null);

            CloseButton = Layout.FindViewById<Button>(Resource.Id.AboutGnssDevicesCloseButton);
            CloseButton.Click += (sender, e) =>
            {
                // Example: if the checkbox is shown and ticked, closing raises the event. If the
                // same dialog is shown again without ShowCheckBox, ChangeFlg is false and closing
                // raises nothing, even though Refused is still true.
                if (Refused && ChangeFlg)
                {
                    OnRefuseGnssIntro?.Invoke(this, new EventArgs());
                }
                Dismiss();
            };
            GotoWebButton = Layout.FindViewById<Button>(Resource.Id.AboutGnssDevicesGotoWebButton);

            GotoWebButton.Click += (sender, e) =>
            {
                OnGotoWeb?.Invoke(this, new EventArgs());
                Dismiss();
            };
        }

        #endregion

        #region Setup Methods
        protected override void SetUpLayout()
        {
            LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            Layout = inflater.Inflate(Resource.Layout.AboutGnssDevices, Activity.FindViewById<ViewGroup>(Resource.Id.AboutGnssDevicesLayout));
        }

        protected override void SetUpDialogBuilder()
        {
            DialogBuilder = new AlertDialog.Builder(Activity, Resource.Style.Aid_Theme_DialogWide);
            // The checkbox is looked up here rather than in the constructor. Show dereferences it,
            // so this setup must have run first.
            AboutGnssDevicesCheckBox = Layout.FindViewById<CheckBox>(Resource.Id.AboutGnssDevicesCheckBox);
            DialogBuilder.SetView(Layout);
        }
        #endregion

        #region Methods
        public override void Show()
        {
            if (ShowCheckBox)
            {
                AboutGnssDevicesCheckBox.Visibility = ViewStates.Visible;
                ChangeFlg = true;
                // The handler copies the checked state into Refused on every click, so unticking
                // before closing cancels the refusal.
                AboutGnssDevicesCheckBox.Click += (o, e) =>
                {
                    if (AboutGnssDevicesCheckBox.Checked)
                    {
                        Refused = true;
                    }
                    else
                    {
                        Refused = false;
                    }
                };
                // The request is consumed here, so the next Show hides the checkbox unless the
                // caller sets ShowCheckBox again.
                ShowCheckBox = false;
            }
            else
            {
                // Invisible hides the checkbox but keeps its space in the layout, so the dialog
                // keeps the same size.
                AboutGnssDevicesCheckBox.Visibility = ViewStates.Invisible;
                ChangeFlg = false;
            }
            base.Show();
        }
        #endregion
    }
}
