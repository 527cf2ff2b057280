/*
 * Shows the page a user sees before cancelling a subscription and picks one of two layouts from
 * the account's user info. Enterprise accounts and accounts whose purchase was billed through
 * Stripe get the admin guide and a link to the web billing page. All other accounts get the
 * default guide and a button that opens the store's subscription list. The pricing and plan
 * buttons hand off to the home activity, and the toolbar's Home item closes the page with an Ok
 * result.
 */
using Google.Android.Material.Button;
using Google.Android.Material.CheckBox;
using Google.Android.Material.TextField;
using Android.App;
using Android.Widget;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Aid.AgriBusConnect;
using Android.Graphics;
using System.Threading.Tasks;
using Connect.Manager.Client.Model;
using AndroidX.AppCompat.App;
using Microsoft.Maui.Networking;
using Firebase.Auth;

namespace Aid.AgriBusNavi
{
    [Activity(Label = "AgriBus-NAVI", Icon = "@mipmap/icon", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/Aid.Theme.Home", HardwareAccelerated = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class BeforeCancelSubscriptionActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private AgriBusNaviApplication NaviApplication { get; set; }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_before_cancel_subscription);
            NaviApplication = (AgriBusNaviApplication)Application;

            // Zero content insets let the custom toolbar layout reach both edges; the title and
            // home icon are hidden, so only the layout's own views show.
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.BeforeUpgradeNaviFormActivityToolbar);
            toolbar.SetContentInsetsAbsolute(0, 0);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayShowHomeEnabled(false);

            // This button opens the standard-plan page in the in-app web view, through the home
            // activity.
            FindViewById(Resource.Id.MembershipStandardPlanContactToWebPageButton).Click += (sender, e) =>
            {
                AboutStandardPlan();
            };

            FindViewById(Resource.Id.MembershipStandardPlanPricingAboutButton).Click += (sender, e) =>
            {
                // The null-conditional call means nothing opens if the application holds no home
                // activity reference.
                NaviApplication.HomeActivity?.GoToAgriBusWebPage();
            };
            // This container is only visible to non-enterprise, non-Stripe accounts (see the
            // branch below); it sends them to the store's subscription management.
            var startContainer = FindViewById(Resource.Id.startContainer);
            startContainer.Click += (s, e) =>
            {
                OpenGooglePlaySubscriptions();
            };
            var managementPageLink = FindViewById(Resource.Id.managementPageLink);
            managementPageLink.Click += (s, e) =>
            {
                // Adds "/billing" to the web page path so web-billed and enterprise users land on
                // the billing management page.
                NaviApplication.HomeActivity?.GoToAgriBusWebPage("/billing");
            };

            var defaultGuideContainer = FindViewById(Resource.Id.defaultGuideContainer);
            var adminGuideContainer = FindViewById(Resource.Id.adminGuideContainer);
            var userInfo = NaviApplication.NaviService.AccountManager.UserInfo;
            // PurchaseInfo may be null, and then only the enterprise flag decides. The two
            // branches toggle the same four views to opposite states, so exactly one guide and one
            // action is visible.
            if (userInfo.IsEnterprise == true || userInfo.PurchaseInfo?.BillingVendor == Connect.Manager.Client.Model.PurchaseInfo.BillingVendorEnum.Stripe)
            {
                defaultGuideContainer.Visibility = ViewStates.Gone;
                adminGuideContainer.Visibility = ViewStates.Visible;
                startContainer.Visibility = ViewStates.Gone;
                managementPageLink.Visibility = ViewStates.Visible;
            }else {
                defaultGuideContainer.Visibility = ViewStates.Visible;
                adminGuideContainer.Visibility = ViewStates.Gone;
                startContainer.Visibility = ViewStates.Visible;
                managementPageLink.Visibility = ViewStates.Gone;
            }
        }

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
        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The Home item sets an Ok result before finishing; the base handler still runs
                // afterwards.
                case Android.Resource.Id.Home:
                    GoBackToHomeActivity();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// Ok is the result returned for every exit through this method.
        /// </summary>
        public void GoBackToHomeActivity()
        {
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// A plain ActionView intent on the subscriptions URL lets the system pick the handler,
        /// such as the store app or a browser.
        /// </summary>
        private void OpenGooglePlaySubscriptions()
        {
            Intent i = new Intent(Intent.ActionView);
            i.SetData(Android.Net.Uri.Parse("https://play.google.com/store/account/subscriptions"));
            StartActivity(i);
        }

        private void AboutStandardPlan()
        {
            NaviApplication.HomeActivity?.StartWebViewActivity((int)WebViewActivity.OpenPageType.StandardPlan);
        }
        /// <summary>
        /// Reads the account manager's cached UserInfo on a thread-pool thread and returns it as a
        /// task; no fetch is made here.
        /// </summary>
        private Task<UserInfo> GetUserInfoAsync()
        {
            return Task.Run<UserInfo>(() =>
            {
                return NaviApplication.NaviService.AccountManager.UserInfo;
            });
        }
    }
}
