/*
 * Shows a wide dialog describing a plan, built from a localized HTML asset with price
 * placeholders. The constructor chooses the asset from the base class's language flags and reads
 * it as UTF-8. It fills four placeholders with strings from resources and loads the result into a
 * WebView. With a non-null price map, the year and month prices come from the map entries with the
 * two subscription product ids. With a null map, fallback prices come from string resources. The
 * close button only dismisses the dialog; the upgrade button is exposed without a handler, so the
 * owner attaches its click behavior.
 */
using System;
using System.Collections.Generic;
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
    public class AboutStandardPlanDialogController : ConnectDialogController
    {
        #region Constants

        #region HTML
        public const string HtmlJa = "AboutStandardPlan_ja.html";
        public const string HtmlEn = "AboutStandardPlan_en.html";
        public const string HtmlPt = "AboutStandardPlan_pt.html";
        public const string HtmlPl = "AboutStandardPlan_pl.html";
        public const string HtmlDe = "AboutStandardPlan_de.html";
        public const string HtmlEs = "AboutStandardPlan_es.html";
        public const string HtmlRu = "AboutStandardPlan_ru.html";
        #endregion

        #endregion

        #region Properties

        #region Views
        private WebView WebView { get; set; }
        private Button CloseButton { get; set; }
        /// <summary>
        /// Public with a private setter so the creator can subscribe to its Click; no handler is
        /// attached in this class.
        /// </summary>
        public Button UpgradeButton { get; private set; }
        #endregion

        #endregion

        #region Constuctors
        public AboutStandardPlanDialogController(Activity activity, ConnectSession connectSession, Dictionary<string, InAppPurchasePlan> googlePaidPlanMap)
            : base(activity, connectSession)
        {
            WebView = Layout.FindViewById<WebView>(Resource.Id.AboutStandardPlanContentWebView);

            WebView.ClearCache(true);
            WebView.Settings.SetAppCacheEnabled(true);
            WebView.Settings.SetAppCacheMaxSize(8 * 1024 * 1024);

            // The first true language flag wins and English is the fallback, the same precedence
            // as the other localized dialogs.
            string html = isJapanese ? HtmlJa : isPortuguese ? HtmlPt : isPolski ? HtmlPl : isDeutsch ? HtmlDe : isEspanol ? HtmlEs : isRussian ? HtmlRu : HtmlEn;

            string contentHtml;
            using (Stream stream = activity.Assets.Open(html))
            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                contentHtml = sr.ReadToEnd();

            // These start empty, so a map without one of the product ids leaves that description
            // empty. Only the separating space and the free-days text then fill its placeholder.
            string priceDescriptionYear = "";
            string priceDescriptionMonth = "";

            // A non-null but empty map also leaves both descriptions empty; the resource fallback
            // is used only when the map itself is null.
            if (googlePaidPlanMap != null)
            {
                foreach (string planKey in googlePaidPlanMap.Keys)
                {
                    // Each key is compared against both product ids, so one pass fills year and
                    // month. The Price of the matching entry is formatted into the description
                    // string.
                    if (planKey.Equals(InAppPurchasePlan.ConnectStandardSubscriptionProductId2020Year))
                    {
                        priceDescriptionYear = activity.GetString(Resource.String.PriceDescriptionYear, googlePaidPlanMap[planKey].Price);
                    }
                    if (planKey.Equals(InAppPurchasePlan.ConnectStandardSubscriptionProductId2020Month))
                    {
                        priceDescriptionMonth = activity.GetString(Resource.String.PriceDescriptionMonth, googlePaidPlanMap[planKey].Price);
                    }
                }
            }
            else
            {
                // Fallback path: the price text comes from resources and is formatted through the
                // same description resources as the map path.
                string yearPriceString = activity.GetString(Resource.String.StandardPlanPriceForYear);
                priceDescriptionYear = activity.GetString(Resource.String.PriceDescriptionYear, yearPriceString);
                string monthPriceString = activity.GetString(Resource.String.StandardPlanPriceForMonth);
                priceDescriptionMonth = activity.GetString(Resource.String.PriceDescriptionMonth, monthPriceString);
            }

            // Replace substitutes every occurrence and leaves the HTML unchanged when a
            // placeholder is absent, so an asset can omit any of the four.
            contentHtml = contentHtml.Replace("{PriceStandardPlanTitle}", activity.GetString(Resource.String.PriceDesctiptionTitle));
            contentHtml = contentHtml.Replace("{PriceStandardPlanDetail}", activity.GetString(Resource.String.PriceDesctiptionDetail));
            // The year line gets the DaysFree30 string and the month line the DaysFree7 string,
            // each appended after one space.
            contentHtml = contentHtml.Replace("{PriceStandardPlanYear}", priceDescriptionYear + " " + activity.GetString(Resource.String.DaysFree30));
            contentHtml = contentHtml.Replace("{PriceStandardPlanMonth}", priceDescriptionMonth + " " + activity.GetString(Resource.String.DaysFree7));


            WebView.LoadDataWithBaseURL("file:///android_asset/", contentHtml, "text/html", "UTF8", null);

            CloseButton = Layout.FindViewById<Button>(Resource.Id.AboutStandardPlanCloseButton);
            CloseButton.Click += (sender, e) =>
            {
                Dismiss();
            };
            // No Click handler is wired here; pressing the button does nothing until the owner
            // subscribes, and it does not dismiss the dialog.
            UpgradeButton = Layout.FindViewById<Button>(Resource.Id.AboutStandardPlanUpgradePlanButton);
        }
        #endregion

        #region Setup Methods
        protected override void SetUpLayout()
        {
            LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            Layout = inflater.Inflate(Resource.Layout.AboutStandardPlanDialogController, Activity.FindViewById<ViewGroup>(Resource.Id.AboutStandardPlanLayout));
        }

        protected override void SetUpDialogBuilder()
        {
            DialogBuilder = new AlertDialog.Builder(Activity, Resource.Style.Aid_Theme_DialogWide);
            DialogBuilder.SetView(Layout);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds no behavior; it only delegates to the base Show.
        /// </summary>
        public override void Show()
        {
            base.Show();
        }
        #endregion
    }
}
