/*
 * Runs the account screen as a fragment with two tabs. The user-info tab covers sign-up, sign-in,
 * profile display, password change, account removal and sign-out. The subscription tab covers plan
 * panels, prices and store purchases. Profile and plan values are cached in properties of the
 * hosting HomeActivity. They are saved to and restored from the instance-state bundle, and
 * RetrieveInfo copies them into the views; missing pieces are fetched on background tasks and
 * posted back to the UI thread. Session and account-manager events are subscribed in OnCreateView
 * and removed in OnDestroyView, and they drive refreshes and tab switches. The Init methods must
 * find every view before SwitchTab or RetrieveInfo touch them.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using System;
using Google.Android.Material.Snackbar;
using System.Threading.Tasks;
using Aid.AgriBusConnect;
using Plugin.InAppBilling;
using Aid.AgriBusConnect.DialogController;
using Connect.Manager.Client.Model;
using Android.Content.Res;

namespace Aid.AgriBusNavi
{
    public class AccountFragment : Fragment
    {
        /// <summary>
        /// Taken from the application object in OnCreate. OnCreateView and every later handler
        /// dereference it, so it must be set before the view is built.
        /// </summary>
        private AgriBusNaviService NaviService;

        /// <summary>
        /// The hosting activity, cast once in OnCreate. Its UserIconBitmap, NickName, UserEmail,
        /// PlanStartedAt and PlanStatus properties serve as this fragment's cache of account data.
        /// </summary>
        private HomeActivity HomeActivity { get; set; }

        /// <summary>
        /// Stored as an int both in the saved bundle and in the KeyDisplayOnStart argument, so the
        /// numeric values 0 and 1 must stay stable.
        /// </summary>
        public enum Tabs
        {
            UserInfo = 0,
            Subscription,
        }

        /// <summary>
        /// Used with fragment.arguments as Int32.
        /// </summary>
        public const string KeyDisplayOnStart = "displayonstart";

        /// <summary>
        /// Store view state.
        /// </summary>
        public Tabs DisplayScreen { get; set; }

        /// <summary>
        /// Tab headers and underlines. SwitchTab recolours the headers and flips the underline
        /// visibility to mark the selected tab.
        /// </summary>
        private TextView Tab1 { get; set; }
        private TextView Tab2 { get; set; }
        private View Tab1UnderLine { get; set; }
        private View Tab2UnderLine { get; set; }
        /// <summary>
        /// Each tab has two alternative panels. The first user-info panel is the signed-out form
        /// and the second is the signed-in profile. The first subscription panel is for the Free
        /// plans and the second is for every other plan.
        /// </summary>
        private View AccountFragmentUserInfoRL { get; set; }
        private View AccountFragmentUserInfo2RL { get; set; }
        private View AccountFragmentSubscriptionRL { get; set; }
        private View AccountFragmentSubscription2RL { get; set; }

        #region Standard

        /// <summary>
        /// Registers this instance as HomeActivity.AccountFragment. OnDestroy clears that link
        /// again.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            AgriBusNaviApplication naviApplication = (AgriBusNaviApplication)Activity.Application;
            NaviService = naviApplication.NaviService;

            HomeActivity = (HomeActivity)this.Activity;
            HomeActivity.AccountFragment = this;
        }

        /// <summary>
        /// Inflates the layout and makes the toolbar the activity's action bar with an up arrow. It
        /// then finds all views, wires click handlers and subscribes to events, in that order,
        /// because SwitchTab reads views that InitUserInfoLayout sets.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_account, container, false);

            var myToolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.accountFragmentToolBar);
            // Zero content insets let the toolbar content start at the screen edge.
            myToolbar.SetContentInsetsAbsolute(0, 0);
            HomeActivity.SetSupportActionBar(myToolbar);
            this.HomeActivity.SupportActionBar?.SetDisplayShowTitleEnabled(false);
            this.HomeActivity.SupportActionBar?.SetDisplayShowHomeEnabled(true);
            this.HomeActivity.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);

            // Needed so that OnOptionsItemSelected receives the up-arrow press.
            HasOptionsMenu = true;

            Tab1 = view.FindViewById<TextView>(Resource.Id.accountFragmentTab1);
            Tab1.Click += (sender, e) =>
            {
                SwitchTab(Tabs.UserInfo);
            };

            Tab2 = view.FindViewById<TextView>(Resource.Id.accountFragmentTab2);
            Tab2.Click += (sender, e) =>
            {
                SwitchTab(Tabs.Subscription);
            };

            Tab1UnderLine = view.FindViewById(Resource.Id.accountFragmentTab1UnderLine);
            Tab2UnderLine = view.FindViewById(Resource.Id.accountFragmentTab2UnderLine);

            AccountFragmentUserInfoRL = view.FindViewById(Resource.Id.accountFragmentUserInfoRL);
            AccountFragmentUserInfo2RL = view.FindViewById(Resource.Id.accountFragmentUserInfoRL2);
            AccountFragmentSubscriptionRL = view.FindViewById(Resource.Id.accountFragmentSubscriptionRL);
            AccountFragmentSubscription2RL = view.FindViewById(Resource.Id.accountFragmentSubscriptionRL2);

            InitUserInfoLayout(view);
            InitPurchaseInfoLayout(view);
            // Each event subscription here is matched one-for-one by DiscardEventListeners in
            // OnDestroyView, so they cover exactly one view lifetime.
            SetEventListeners();

            // On a fresh start the user-info tab is shown first. OnViewCreated may then replace it
            // with the tab named in the arguments.
            if (savedInstanceState == null) { SwitchTab(Tabs.UserInfo); }

            return view;
        }

        /// <summary>
        /// Restores the cached account data into the views and picks the tab. A saved bundle wins
        /// over the fragment arguments, and with neither the choice made in OnCreateView stays.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            {   //Restore state.
                // A null bundle skips the restore step but still pushes cached HomeActivity values
                // into the views and starts the background fill-in.
                RetrieveInfo(savedInstanceState);
                if (savedInstanceState != null)
                {
                    // DisplayScreen was just read from the bundle by RetrieveInfo; a missing key
                    // reads as 0, which is UserInfo.
                    SwitchTab(this.DisplayScreen);
                }
                else if (this.Arguments != null)
                {
                    int tabInt32 = this.Arguments.GetInt(KeyDisplayOnStart, defaultValue: (int)Tabs.UserInfo);
                    // Enum.ToObject does not validate. An argument such as 5 becomes an unnamed
                    // Tabs value, SwitchTab then only records it and falls through its default
                    // branch, and no panel changes.
                    Tabs tab = (Tabs)Enum.ToObject(typeof(Tabs), tabInt32);
                    SwitchTab(tab);
                }
            }
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Runs the resume checks before base.OnResume. The checks react to what the web view left
        /// in the static WebViewActivity.AgriBusWebPermalink.
        /// </summary>
        public override void OnResume()
        {
            // Restores the Google sign-up button if no OAuth activity is alive, so a spinner from
            // an earlier attempt does not stay on screen.
            SetOAuthBtnVisibilityOnResume();

            if (NaviService.ConnectSession.IsSignedIn)
            {
                // After the user-settings web page, the cached icon, nickname and account-manager
                // user info are dropped. RetrieveInfo(null) then finds them missing and fetches
                // them again. The permalink is cleared so this runs only once per visit.
                if (WebViewActivity.AgriBusWebPermalink?.Contains("user/settings") ?? false)
                {
                    HomeActivity.UserIconBitmap = null;
                    HomeActivity.NickName = null;
                    NaviService.AccountManager._UserInfo = null;
                    WebViewActivity.AgriBusWebPermalink = null;
                    RetrieveInfo(null);
                }

                // After the billing web page, the account-manager cache is cleared and the plan is
                // refreshed on a worker thread, so the UI thread does not block on the update.
                if (WebViewActivity.AgriBusWebPermalink?.Contains("billing") ?? false)
                {
                    NaviService.AccountManager.ClearCache();
                    WebViewActivity.AgriBusWebPermalink = null;
                    Task.Run(() =>
                    {
                        var myPlan = NaviService.AccountManager.MyPlan;
                        NaviService.AccountManager.Update();
                    });
                }
            }

            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        /// <summary>
        /// Unsubscribes before the views go away, so session or account events no longer reach
        /// handlers that write to the views of this fragment.
        /// </summary>
        public override void OnDestroyView()
        {
            DiscardEventListeners();
            base.OnDestroyView();
        }

        /// <summary>
        /// Clears the back-reference set in OnCreate, so HomeActivity no longer points at a
        /// destroyed fragment.
        /// </summary>
        public override void OnDestroy()
        {
            ((HomeActivity)this.Activity).AccountFragment = null;// Unregister AccountFragment from HomeActivity. 

            base.OnDestroy();
        }

        /// <summary>
        /// The up arrow, which has the platform id Home, replaces this screen with a new
        /// HomeFragment. Every item, handled or not, still goes to the base implementation.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    this.HomeActivity?.StartFragment(new HomeFragment(), null);
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The cache is written before base.OnSaveInstanceState so it ends up in the same bundle
        /// that OnViewCreated later restores.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            PreservateInfo(outState);
            base.OnSaveInstanceState(outState);
        }

        #endregion

        /// <summary>
        /// Sign-in and sign-up success, and account-info updates, refresh the screen with user
        /// data. Sign-out success and every sign-in, sign-out or sign-up failure reset to the
        /// signed-out view. The password-change and removal-request results close their dialogs.
        /// </summary>
        private void SetEventListeners()
        {
            NaviService.ConnectSession.OnSignInSuccess += RefreshTabsWithUserInfo;
            NaviService.ConnectSession.OnSignUpSuccess += RefreshTabsWithUserInfo;
            NaviService.ConnectSession.OnSignOutSuccess += RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignOutSuccess += RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignInFailed += RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignOutFailed += RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignUpFailed += RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignOutFailed += RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnChangePasswordSucceess += OnChangePasswordSucceess;
            NaviService.ConnectSession.OnChangePasswordFailed += OnChangePasswordFailed ;
            NaviService.ConnectSession.OnInquireQuitSuccess += OnInquireQuitSuccess;
            NaviService.ConnectSession.OnInquireQuitFailed += OnInquireQuitFailed;
            NaviService.AccountManager.AccountInfoUpdated += RefreshTabsWithUserInfo;
        }

        /// <summary>
        /// Must list the same handlers as SetEventListeners, line for line, so every added delegate
        /// is removed.
        /// </summary>
        private void DiscardEventListeners()
        {
            NaviService.ConnectSession.OnSignInSuccess -= RefreshTabsWithUserInfo;
            NaviService.ConnectSession.OnSignUpSuccess -= RefreshTabsWithUserInfo;
            NaviService.ConnectSession.OnSignOutSuccess -= RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignOutSuccess -= RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignInFailed -= RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignOutFailed -= RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignUpFailed -= RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnSignOutFailed -= RefreshTabsWithoutUserInfo;
            NaviService.ConnectSession.OnChangePasswordSucceess -= OnChangePasswordSucceess;
            NaviService.ConnectSession.OnChangePasswordFailed -= OnChangePasswordFailed;
            NaviService.ConnectSession.OnInquireQuitSuccess -= OnInquireQuitSuccess;
            NaviService.ConnectSession.OnInquireQuitFailed -= OnInquireQuitFailed;
            NaviService.AccountManager.AccountInfoUpdated -= RefreshTabsWithUserInfo;
        }

        /// <summary>
        /// Time of the last session sign-in or sign-up event. It is DateTime.MinValue until one
        /// arrives.
        /// </summary>
        private DateTime LastLoginTime { get; set; }

        /// <summary>
        /// Event handlers may be raised off the UI thread, so all work is posted to it. The sender
        /// decides the tab: a ConnectSession event shows user info and stamps LastLoginTime, and an
        /// AccountManager event shows the subscription tab.
        /// </summary>
        private void RefreshTabsWithUserInfo(object sender, EventArgs e)
        {
            this.HomeActivity.RunOnUiThread(() =>
            {
                // Passing null skips the bundle restore and only refreshes the views from the
                // cache and the background fetch.
                RetrieveInfo(null);

                if (sender is ConnectSession)
                {
                    SwitchTab(Tabs.UserInfo);
                    LastLoginTime = DateTime.Now;
                }
                else if (sender is AccountManager)
                {
                    // An account update that comes right after a sign-in does not pull the user
                    // away from the user-info tab. For example, with a sign-in at 10:00:00 and an
                    // update at 10:00:02 the gap is 2 s and the tab stays. An update at 10:00:05
                    // gives 5 s, which is more than 3, so the subscription tab opens.
                    TimeSpan diff = DateTime.Now - LastLoginTime;
                    
                    // With no sign-in seen yet, LastLoginTime is MinValue, so every account update
                    // switches to the subscription tab.
                    if (LastLoginTime == DateTime.MinValue || diff.TotalSeconds > 3)
                    {
                        SwitchTab(Tabs.Subscription);
                    }
                }
            });
        }

        /// <summary>
        /// Clears all five cached HomeActivity fields and shows the signed-out user-info panel.
        /// SwitchTab also turns the sign-up buttons back on and hides their spinners.
        /// </summary>
        private void RefreshTabsWithoutUserInfo(object sender, EventArgs e)
        {
            this.HomeActivity.RunOnUiThread(() =>
            {
                ResetUserInfo();
                SwitchTab(Tabs.UserInfo);
            });
        }

        /// <summary>
        /// Closes the password dialog and shows the success message on the UI thread.
        /// </summary>
        private void OnChangePasswordSucceess(object sender, EventArgs e)
        {
            this.HomeActivity.RunOnUiThread(() =>
            {
                ChangePasswordDialog.Dismiss();
                this.HomeActivity.ShowAlartDialog("AgriBus-Web", GetString(Resource.String.popup_desc_con_change_password_success));
            });
        }

        /// <summary>
        /// Builds the error text off the UI thread, then closes the dialog and shows the text
        /// formatted into the failure message.
        /// </summary>
        private void OnChangePasswordFailed(object sender, ApiErrorEventArgs e)
        {
            string errMessage = string.Empty;

            // Prefers the inner exception's message and falls back to the outer exception when
            // there is no inner one.
            Exception exp = e.ApiError?.Exception?.InnerException;
            if (exp == null) exp = e.ApiError?.Exception;

            try
            {
                // Keeps the trimmed text after the first "status code:". For example, "Response
                // status code: 400 (Bad Request)" gives "400 (Bad Request)". When the marker is
                // absent the split has one element, index 1 throws, and the catch below takes
                // over; a null exception also ends up there.
                errMessage = exp.Message.Split("status code:", StringSplitOptions.TrimEntries)[1];
            }
            catch
            {
                // Falls back to the ApiError's own message, or to an empty string when there is
                // none.
                errMessage = e.ApiError?.Message ?? "";
            }
            
            this.HomeActivity.RunOnUiThread(() =>
            {
                ChangePasswordDialog.Dismiss();
                this.HomeActivity.ShowAlartDialog("AgriBus-Web", GetString(Resource.String.popup_desc_con_change_password_failed, errMessage));
            });
        }

        /// <summary>
        /// Once the removal request succeeds, the session is signed out. The sign-out events then
        /// reset the tabs, and the removal dialog is replaced by a completion message.
        /// </summary>
        private void OnInquireQuitSuccess(object sender, EventArgs e)
        {
            this.HomeActivity.RunOnUiThread(() =>
            {
                try
                {
                    NaviService.ConnectSession.SignOut();
                    RemoveAccountDialog.Dismiss();
                    this.HomeActivity.ShowAlartDialog("AgriBus-Web", GetString(Resource.String.popup_desc_con_request_withdrawal_completion));
                }
                catch
                {

                }
            });
        }

        /// <summary>
        /// Same error-text extraction as OnChangePasswordFailed, shown in the withdrawal-failure
        /// message after the removal dialog closes.
        /// </summary>
        private void OnInquireQuitFailed(object sender, ApiErrorEventArgs e)
        {
            string errMessage = string.Empty;

            Exception exp = e.ApiError?.Exception?.InnerException;
            if (exp == null) exp = e.ApiError?.Exception;

            try
            {
                errMessage = exp.Message.Split("status code:", StringSplitOptions.TrimEntries)[1];
            }
            catch
            {
                errMessage = e.ApiError?.Message ?? "";
            }

            this.HomeActivity.RunOnUiThread(() =>
            {
                RemoveAccountDialog.Dismiss();
                this.HomeActivity.ShowAlartDialog("AgriBus-Web", GetString(Resource.String.popup_desc_con_request_withdrawal_failed, errMessage)); 
            });
        }

        /// <summary>
        /// Records the tab in DisplayScreen so OnSaveInstanceState can keep it. It then sets the
        /// header colours, the underlines and the panels, and each branch hides the other tab's
        /// panels.
        /// </summary>
        private void SwitchTab(Tabs tab)
        {
            this.DisplayScreen = tab;
            switch (tab)
            {
                case Tabs.UserInfo:
                    Tab1.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.colorPrimary));
                    Tab2.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.colorSecondaryTextJade900));

                    Tab1UnderLine.Visibility = ViewStates.Visible;
                    Tab2UnderLine.Visibility = ViewStates.Invisible;

                    // Signed-in users see the profile panel. The title row and the change-password
                    // link depend on whether the sign-in came through OAuth.
                    if (NaviService.ConnectSession.IsSignedIn)
                    {
                        AccountFragmentUserInfoRL.Visibility = ViewStates.Gone;
                        AccountFragmentUserInfo2RL.Visibility = ViewStates.Visible;

                        // OAuth accounts show the Google title and hide the change-password link
                        // entirely, because that link is Gone rather than Invisible.
                        if (NaviService.ConnectSession.IsSignedInViaOAuth)
                        {
                            UserInfoTitleEmail.Visibility = ViewStates.Invisible;
                            UserInfoTitleGoogle.Visibility = ViewStates.Visible;
                            UserInfoChangePassword.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            UserInfoTitleEmail.Visibility = ViewStates.Visible;
                            UserInfoTitleGoogle.Visibility = ViewStates.Invisible;
                            UserInfoChangePassword.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        // Signed-out users see the sign-up form.
                        AccountFragmentUserInfoRL.Visibility = ViewStates.Visible;
                        AccountFragmentUserInfo2RL.Visibility = ViewStates.Gone;

                        { //Buttons should be enabled.
                            // Resets both sign-up buttons and hides their spinners, undoing the
                            // state that a pressed button leaves behind.
                            RegisterWithGoogleButton.Visibility = ViewStates.Visible;
                            RegisterWithEmailButton.Visibility = ViewStates.Visible;
                            GoogleSignUpButtonProgress.Visibility = ViewStates.Gone;
                            EmailSignUpButtonProgress.Visibility = ViewStates.Gone;
                        }
                    }

                    AccountFragmentSubscriptionRL.Visibility = ViewStates.Gone;
                    AccountFragmentSubscription2RL.Visibility = ViewStates.Gone;
                    return;

                // The subscription panel shown depends only on AccountManager.MyPlan.
                case Tabs.Subscription:
                    Tab1.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.colorSecondaryTextJade900));
                    Tab2.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.colorPrimary));

                    Tab1UnderLine.Visibility = ViewStates.Invisible;
                    Tab2UnderLine.Visibility = ViewStates.Visible;

                    AccountFragmentUserInfoRL.Visibility = ViewStates.Gone;
                    AccountFragmentUserInfo2RL.Visibility = ViewStates.Gone;

                    switch (NaviService.AccountManager.MyPlan)
                    {
                        case PlanEnum.Free:
                            AccountFragmentSubscriptionRL.Visibility = ViewStates.Visible;
                            AccountFragmentSubscription2RL.Visibility = ViewStates.Gone;
                            break;

                        // FreeWithAd shows the same plan-choice panel as Free, but with the
                        // remove-ads button greyed out, relabelled and disabled.
                        case PlanEnum.FreeWithAd:
                            AccountFragmentSubscriptionRL.Visibility = ViewStates.Visible;
                            AccountFragmentSubscription2RL.Visibility = ViewStates.Gone;

                            //Freeプランの時にシステムがバグった場合 buttonが押せる問題を防ぐため
                            var button = this.HomeActivity.FindViewById<Button>(Resource.Id.removeAdBannerButton);
                            button.Text = GetString(Resource.String.acct_ad_removed_2);
                            button.SetBackgroundColor(Android.Graphics.Color.Gray);
                            button.Enabled = false;
                            break;

                        default:
                            // Every plan other than Free and FreeWithAd gets the current-plan
                            // details panel.
                            AccountFragmentSubscriptionRL.Visibility = ViewStates.Gone;
                            AccountFragmentSubscription2RL.Visibility = ViewStates.Visible;
                            break;
                    }
                    return;

                default:
                    return;
            }
        }

        #region State

        /// <summary>
        /// Writes DisplayScreen and the non-null cached fields into the bundle. The keys must match
        /// the ones RetrieveInfo reads; skipped null fields read back as null.
        /// </summary>
        private void PreservateInfo(Bundle outState)
        {
            outState.PutInt("displayscreen", (int)this.DisplayScreen);

            if (HomeActivity.UserIconBitmap != null)
            {
                outState.PutParcelable("bitmap", HomeActivity.UserIconBitmap);
            }

            if (HomeActivity.NickName != null)
            {
                outState.PutString("nickname", HomeActivity.NickName);
            }

            if (HomeActivity.UserEmail != null)
            {
                outState.PutString("email", HomeActivity.UserEmail);
            }

            if (HomeActivity.PlanStartedAt != null)
            {
                outState.PutString("planstartedat", HomeActivity.PlanStartedAt);
            }

            if (HomeActivity.PlanStatus != null)
            {
                outState.PutString("planstatus", HomeActivity.PlanStatus);
            }
        }

        /// <summary>
        /// First restores the cache from the bundle when there is one. It then copies every
        /// non-null cached value into its view. Finally, on a worker thread, it fetches whatever is
        /// still missing and fills in the plan texts.
        /// </summary>
        private void RetrieveInfo(Bundle? savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // GetInt returns 0 for a missing key, so a bundle without this key restores the
                // UserInfo tab.
                this.DisplayScreen = (Tabs)Enum.ToObject(typeof(Tabs), savedInstanceState.GetInt("displayscreen"));
                // Null-valued keys were never written, so GetParcelable and GetString return null
                // for them and the cache stays empty.
                HomeActivity.UserIconBitmap = (Bitmap)savedInstanceState.GetParcelable("bitmap");
                HomeActivity.NickName = savedInstanceState.GetString("nickname");
                HomeActivity.UserEmail = savedInstanceState.GetString("email");
                HomeActivity.PlanStartedAt = savedInstanceState.GetString("planstartedat");
                HomeActivity.PlanStatus = savedInstanceState.GetString("planstatus");
            }

            // Null cache entries leave the views' current content in place rather than blanking
            // them.
            if (HomeActivity.UserIconBitmap != null)
            {
                UserIcon.SetImageBitmap(HomeActivity.UserIconBitmap);
            }

            if (HomeActivity.NickName != null)
            {
                UserNickName.Text = HomeActivity.NickName;
            }

            if (HomeActivity.UserEmail != null)
            {
                UserEmail.Text = HomeActivity.UserEmail;
            }

            if (HomeActivity.PlanStartedAt != null)
            {
                StandardPlanJoinedAt.Text = HomeActivity.PlanStartedAt;
            }

            if (HomeActivity.PlanStatus != null)
            {
                // The status is shown in parentheses; for example, a cached "Monthly" is displayed
                // as "(Monthly)".
                StandardInfoStatus.Text = "(" + HomeActivity.PlanStatus + ")";
            }

            // Reading UserInfo and MyPlan from the account manager happens off the UI thread. View
            // changes are posted back through RunOnUiThread or through the SetXxx helpers.
            Task.Run(() =>
            {
                if (NaviService.ConnectSession.IsSignedIn)
                {
                    // The icon is downloaded only when none is cached and the user has an icon. If
                    // UserInfo is null, the ?. comparison is null != None, which is true, and the
                    // IconUrl check below then prevents the download.
                    if (HomeActivity.UserIconBitmap == null && NaviService.AccountManager.UserInfo?.Icon != UserInfo.IconEnum.None)
                    {
                        if (NaviService.AccountManager.UserInfo?.IconUrl != null)
                        {
                            SetDownloadIconAsyncOnUiThread();
                        }
                    }

                    // Refetches both text fields when either one is missing.
                    if (HomeActivity.NickName == null || HomeActivity.UserEmail == null)
                    {
                        SetUserText();
                    }
                }
                
                // The Free plan leaves the plan title, the upgrade label and the badge as the
                // layout defines them.
                if (NaviService.AccountManager.MyPlan != PlanEnum.Free)
                {
                    var planTitle = View.FindViewById<TextView>(Resource.Id.planTitle);

                    string plantext = string.Empty;
                    // Standard and StandardWithAd are both titled "Plus". Any other plan shows its
                    // enum name, so Premium gives "Premium".
                    switch (NaviService.AccountManager.MyPlan)
                    {
                        case PlanEnum.Standard:
                        case PlanEnum.StandardWithAd:
                            plantext = "Plus";
                            break;
                        default:
                            plantext = NaviService.AccountManager.MyPlan.ToString();
                            break;
                    }

                    // The start date and status are fetched when either one is missing.
                    if (HomeActivity.PlanStartedAt == null || HomeActivity.PlanStatus == null)
                    {
                        SetPlanStatusText();
                    }

                    // Standard variants offer the upgrade-to-pro label and Premium offers
                    // cancellation. Any other plan gets an empty string.
                    var upgradePlan = View.FindViewById<TextView>(Resource.Id.UpgradePlan);
                    string upgradetext = string.Empty;
                    switch (NaviService.AccountManager.MyPlan)
                    {
                        case PlanEnum.Standard:
                        case PlanEnum.StandardWithAd:
                            upgradetext = this.GetString(Resource.String.button_upgrade_to_pro);
                            break;
                        case PlanEnum.Premium:
                            upgradetext = GetString(Resource.String.button_cancel_subscription);
                            break;
                        default:
                            break;
                    }

                    // The texts are computed on the worker thread and only assigned on the UI
                    // thread.
                    this.HomeActivity?.RunOnUiThread(() =>
                    {
                        planTitle.Text = plantext;
                        upgradePlan.Text = upgradetext;
                        StandardBudge.Visibility = ViewStates.Visible;
                    });
                }

            });
        }

        /// <summary>
        /// Clears the cache shared with HomeActivity. The views keep their old text until the next
        /// RetrieveInfo or SwitchTab.
        /// </summary>
        private void ResetUserInfo()
        {
            this.HomeActivity.UserIconBitmap = null;
            this.HomeActivity.NickName = null;
            this.HomeActivity.UserEmail = null;
            this.HomeActivity.PlanStartedAt = null;
            this.HomeActivity.PlanStatus = null;
        }

        #endregion

        /// <summary>
        /// 購入情報（間接参照用）
        /// </summary>
        private TextView StandardPlanJoinedAt { get; set; }
        /// <summary>
        /// Filled by SetPlanStatusTextAsync and RetrieveInfo with the plan status in parentheses.
        /// </summary>
        private TextView StandardInfoStatus { get; set; }

        /// <summary>
        /// Wires the subscription tab: terms links, cancellation, the upgrade label, the three
        /// purchase buttons and their price labels. It also marks which plans were bought before.
        /// </summary>
        private void InitPurchaseInfoLayout(View view)
        {
            StandardPlanJoinedAt = view.FindViewById<TextView>(Resource.Id.standardPlanJoinedAt);
            StandardInfoStatus = view.FindViewById<TextView>(Resource.Id.standardInfoStatus);

            // All three terms buttons open the same Term page in the web view activity.
            view.FindViewById(Resource.Id.adRemovedInfo_StandardProTermsButton).Click += (sender, e) =>
            {
                this.HomeActivity.StartWebViewActivity((int)WebViewActivity.OpenPageType.Term);
            };

            view.FindViewById(Resource.Id.standardInfo_StandardProTermsButton).Click += (sender, e) =>
            {
                this.HomeActivity.StartWebViewActivity((int)WebViewActivity.OpenPageType.Term);
            };

            view.FindViewById(Resource.Id.premiumInfo_StandardProTermsButton).Click += (sender, e) =>
            {
                this.HomeActivity.StartWebViewActivity((int)WebViewActivity.OpenPageType.Term);
            };

            view.FindViewById(Resource.Id.button_cancel_subscription).Click += (sender, e) =>
            {
                this.HomeActivity.StartBeforeCancelSubscriptionActivity();
            };

            // Stripe-billed accounts are sent to the web billing page. Store-billed accounts get a
            // store upgrade to the product id tied to their current plan. Plans without a case do
            // nothing.
            view.FindViewById<TextView>(Resource.Id.UpgradePlan).Click += async (sender, e) =>
            {
                var campaignController = AgriBusNaviApplication.Instance.CampaignController;
                // The campaign hook runs before any branch, including the web-billing one.
                campaignController.OnSubscribeStdPlan();

                if (NaviService.AccountManager.UserInfo.PurchaseInfo != null
                 && NaviService.AccountManager.UserInfo.PurchaseInfo.BillingVendor == Connect.Manager.Client.Model.PurchaseInfo.BillingVendorEnum.Stripe)
                {
                    this.HomeActivity.GoToAgriBusWebPage("/billing");
                }
                else
                {
                    switch (NaviService.AccountManager.MyPlan)
                    {
                        case PlanEnum.Standard:
                            await NaviService.AccountManager.PurchasePaidItemAsync("professional_subscription_1_year_2023_02",
                                                                                   upgrade: true,
                                                                                   itemType: ItemType.Subscription);
                            break;

                        case PlanEnum.StandardWithAd:
                            await NaviService.AccountManager.PurchasePaidItemAsync("professional_subscription_1_year_2023_01",
                                                                                   upgrade: true,
                                                                                   itemType: ItemType.Subscription);
                            break;

                        case PlanEnum.Premium:
                            await NaviService.AccountManager.PurchasePaidItemAsync("premium_subscription_1_year_2023_0001",
                                                                                   upgrade: true,
                                                                                   itemType: ItemType.Subscription);
                            break;
                    }
                }
            };

            // Each button is paired with a price label and a product id: remove-ads with
            // "in_app_item_remove_ads_2023_0001", premium with
            // "premium_subscription_1_year_2023_0001", and standard with
            // "professional_subscription_1_year_2023_01".
            Button adRemoveBtn = view.FindViewById<Button>(Resource.Id.removeAdBannerButton);
            Button premiumButton = view.FindViewById<Button>(Resource.Id.premiumButton);
            Button standardButton = view.FindViewById<Button>(Resource.Id.standardButton);

            TextView adRemovePrice = view.FindViewById<TextView>(Resource.Id.adRemovedInfo_priceStandardPro);
            TextView paidSubscriptionPrice = view.FindViewById<TextView>(Resource.Id.premiumInfo_priceStandardPro);
            TextView freeSubscriptionPrice = view.FindViewById<TextView>(Resource.Id.standardInfo_priceStandardPro);

            string adRemoveString, paidSubscriptionString, freeSubscriptionString;

            // Store prices come from AgriBusConnectPaidPlanMap keyed by product id. A null map or
            // a missing entry falls back to the price string resource, one product at a time.
            if ((NaviService?.AccountManager?.AgriBusConnectPaidPlanMap) != null)
            {
                NaviService.AccountManager.AgriBusConnectPaidPlanMap.TryGetValue("in_app_item_remove_ads_2023_0001", out var adRemovePlan);
                NaviService.AccountManager.AgriBusConnectPaidPlanMap.TryGetValue("premium_subscription_1_year_2023_0001", out var paidSubscriptionPlan);
                NaviService.AccountManager.AgriBusConnectPaidPlanMap.TryGetValue("professional_subscription_1_year_2023_01", out var freeSubscriptionPlan);

                adRemoveString = adRemovePlan?.Price ?? GetString(Resource.String.acct_processionplus_no_ads_price);
                paidSubscriptionString = paidSubscriptionPlan?.Price ?? GetString(Resource.String.plan_pro_standard_price);
                freeSubscriptionString = freeSubscriptionPlan?.Price ?? GetString(Resource.String.plan_custom_pro_price);
            }
            else
            {
                adRemoveString = GetString(Resource.String.acct_processionplus_no_ads_price);
                paidSubscriptionString = GetString(Resource.String.plan_pro_standard_price);
                freeSubscriptionString = GetString(Resource.String.plan_custom_pro_price);
            }
            adRemovePrice.Text = adRemoveString;
            paidSubscriptionPrice.Text = paidSubscriptionString;
            freeSubscriptionPrice.Text = freeSubscriptionString;

            var naviApplication = (AgriBusNaviApplication)Activity.Application;

            // A plan bought before has its button relabelled as the current plan. The button stays
            // clickable.
            bool isPaidSubscription = NaviService.AccountManager.IsPurchasedBefore("premium_subscription_1_year_2023_0001");

            bool isFreeSubscription = NaviService.AccountManager.IsPurchasedBefore("professional_subscription_1_year_2023_01");

            if (isPaidSubscription)
            {
                premiumButton.Text = GetString(Resource.String.button_select_current_plan);
            }

            if (isFreeSubscription)
            {
                standardButton.Text = GetString(Resource.String.button_select_current_plan);
            }

            //AdRemoveBanner
            adRemoveBtn.Click += async (sender, e) =>
            {

                // When in-app purchase is unavailable, every purchase button opens the app's store
                // page instead of starting a purchase.
                if (!NaviService.AccountManager.InAppPutchaseAvailable)
                {
                    this.HomeActivity.OpenNaviPlayStore();
                    return;
                }

                naviApplication.CampaignController.OnSubscribeStdPlan();

                // Remove-ads is the only purchase made as a one-time in-app item; the other two
                // are subscriptions. None of the three buttons asks for an upgrade.
                await NaviService.AccountManager.PurchasePaidItemAsync("in_app_item_remove_ads_2023_0001",
                                                                       upgrade: false,
                                                                       itemType: ItemType.InAppPurchase);
            };

            //premiumButton
            premiumButton.Click += async (sender, e) =>
            {
                if (!NaviService.AccountManager.InAppPutchaseAvailable)
                {
                    this.HomeActivity.OpenNaviPlayStore();
                    return;
                }

                naviApplication.CampaignController.OnSubscribeStdPlan();

                await NaviService.AccountManager.PurchasePaidItemAsync("premium_subscription_1_year_2023_0001",
                                                                       upgrade: false,
                                                                       itemType: ItemType.Subscription);
            };

            //freeSubscriptionButton
            standardButton.Click += async (sender, e) =>
            {

                if (!NaviService.AccountManager.InAppPutchaseAvailable)
                {
                    this.HomeActivity.OpenNaviPlayStore();
                    return;
                }

                naviApplication.CampaignController.OnSubscribeStdPlan();

                await NaviService.AccountManager.PurchasePaidItemAsync("professional_subscription_1_year_2023_01",
                                                                       upgrade: false,
                                                                       itemType: ItemType.Subscription);
            };

        }

        /// <summary>
        /// Posts SetPlanStatusTextAsync to the UI thread, so it can be called from RetrieveInfo's
        /// worker thread. Nothing happens when the fragment has no activity.
        /// </summary>
        private void SetPlanStatusText()
        {
            this.Activity?.RunOnUiThread(async () => await SetPlanStatusTextAsync());
        }

        /// <summary>
        /// Chooses the start date in order: server PurchaseInfo.PlanStartedAt, then a store
        /// purchase with a non-default date, then "---" when nothing was bought and the session is
        /// offline. With none of these, the earlier cached value stays.
        /// </summary>
        private async Task SetPlanStatusTextAsync()
        {
            // The UserInfo getter runs on a worker thread, and the await resumes on the UI thread
            // before the views are written.
            var userInfo = await GetUserInfoAsync();
            var itemInfo = NaviService.AccountManager.IapPurchaseInfo;

            if ((userInfo != null) && (userInfo.PurchaseInfo?.PlanStartedAt != null))
            {
                // The server value is parsed with DateTime.Parse and reformatted with the device's
                // long date pattern.
                HomeActivity.PlanStartedAt = DateTime.Parse(userInfo.PurchaseInfo?.PlanStartedAt).ToLongDateString();
            }
            else if ((itemInfo.Purchased) && (itemInfo?.PurchaseDateTimeUtc != default(DateTime)))
            {
                HomeActivity.PlanStartedAt = itemInfo?.PurchaseDateTimeUtc.ToLongDateString();
            }
            else if ((!itemInfo.Purchased) && (NaviService.ConnectSession.NetworkStatus != NetworkStatusEnum.Online))
            {
                // Shows a placeholder when no date can be known while offline.
                HomeActivity.PlanStartedAt = "---";
            }

            StandardPlanJoinedAt.Text = HomeActivity.PlanStartedAt;

            // Only Monthly and Yearly set a status. Other plan types keep the cached status, and a
            // null status makes the label read "()".
            if (NaviService.AccountManager.MyPlanType == IapManager.PlanType.Monthly)
            {
                HomeActivity.PlanStatus = ((Context)HomeActivity)?.GetString(Resource.String.plan_monthly);
            }
            else if (NaviService.AccountManager.MyPlanType == IapManager.PlanType.Yearly)
            {
                HomeActivity.PlanStatus = ((Context)HomeActivity)?.GetString(Resource.String.plan_yearly_with_trial);
            }

            StandardInfoStatus.Text = $"({HomeActivity.PlanStatus})";
        }

        /// <summary>
        /// Runs the UserInfo getter on the thread pool so the UI thread does not wait on it.
        /// </summary>
        private Task<UserInfo> GetUserInfoAsync()
        {
            return Task.Run(() =>
            {
                return NaviService.AccountManager.UserInfo;
            });
        }

        #region UserInfo

        /// <summary>
        /// Sign-up buttons and their spinners. A click hides the button and shows the spinner, and
        /// SwitchTab or SetOAuthBtnVisibilityOnResume restores them.
        /// </summary>
        private View RegisterWithGoogleButton { get; set; }
        private View RegisterWithEmailButton { get; set; }

        private ProgressBar GoogleSignUpButtonProgress { get; set; }
        
        private ProgressBar EmailSignUpButtonProgress { get; set; }

        /// <summary>
        /// Badge shown by RetrieveInfo for every plan other than Free.
        /// </summary>
        private ImageView StandardBudge { get; set; }

        private ImageView UserIcon { get; set; }

        /// <summary>
        /// Holds the most recent icon download. Each SetDownloadIcon call replaces it.
        /// </summary>
        private DownloadTask DownloadTask { get; set; }

        private TextView UserNickName { get; set; }
        private TextView UserEmail { get; set; }

        /// <summary>
        /// SwitchTab toggles these between the email and Google account styles.
        /// </summary>
        private TextView UserInfoTitleEmail { get; set; }
        private TextView UserInfoTitleGoogle { get; set; }
        private TextView UserInfoChangePassword { get; set; }

        /// <summary>
        /// Both dialog controllers are created at the end of InitUserInfoLayout. Their outcomes
        /// come back through the session's password-change and removal-request events, whose
        /// handlers dismiss them.
        /// </summary>
        public ChangePasswordDialogController ChangePasswordDialog { get; set; }

        public RemoveAccountDialogController RemoveAccountDialog { get; set; }

        /// <summary>
        /// Finds the user-info views and wires every account action. It also builds the two dialog
        /// controllers, which need HomeActivity and the session.
        /// </summary>
        private void InitUserInfoLayout(View view)
        {
            StandardBudge = view.FindViewById<ImageView>(Resource.Id.standardBudge);

            UserIcon = view.FindViewById<ImageView>(Resource.Id.userIcon);

            UserNickName = view.FindViewById<TextView>(Resource.Id.userNicName);
            UserEmail = view.FindViewById<TextView>(Resource.Id.userEmail);

            UserInfoTitleEmail = view.FindViewById<TextView>(Resource.Id.userInfoTitleEmail);
            UserInfoTitleGoogle = view.FindViewById<TextView>(Resource.Id.userInfoTitleGoogle);
            UserInfoChangePassword = view.FindViewById<TextView>(Resource.Id.userInfoChangePassword);

            view.FindViewById(Resource.Id.AccountFragmentPrimaryRequirementsButton).Click += (sender, e) =>
            {
                this.HomeActivity?.StartWebViewActivity((int)WebViewActivity.OpenPageType.PrimaryRequirements);
            };

            // The email sign-up is two steps. This button hides itself and the email field and
            // shows the password field, and showRegisterFromOAuth reverses that.
            var signUpWithEmailBtn = view.FindViewById(Resource.Id.registerWityEmailbutton);
            signUpWithEmailBtn.Click += (sender, e) =>
            {
                signUpWithEmailBtn.Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.signup_editEmailLayout).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.signup_editPasswordLayout).Visibility = ViewStates.Visible;

                // In landscape only, the secondary links are hidden during the password step and
                // shown again on going back.
                if (this.Resources.Configuration?.Orientation == Android.Content.Res.Orientation.Landscape)
                {
                    view.FindViewById(Resource.Id.forgotyournameButton).Visibility = ViewStates.Gone;
                    view.FindViewById(Resource.Id.forgotPasswordButton).Visibility = ViewStates.Gone;
                    view.FindViewById(Resource.Id.AccountFragmentPrimaryRequirementsButton).Visibility = ViewStates.Gone;
                    view.FindViewById(Resource.Id.managepaymentsButton).Visibility = ViewStates.Gone;
                }
            };

            view.FindViewById(Resource.Id.showRegisterFromOAuth).Click += (sender, e) =>
            {
                signUpWithEmailBtn.Visibility = ViewStates.Visible;
                view.FindViewById(Resource.Id.signup_editEmailLayout).Visibility = ViewStates.Visible;
                view.FindViewById(Resource.Id.signup_editPasswordLayout).Visibility = ViewStates.Gone;

                if (this.Resources.Configuration?.Orientation == Android.Content.Res.Orientation.Landscape)
                {
                    view.FindViewById(Resource.Id.forgotyournameButton).Visibility = ViewStates.Visible;
                    view.FindViewById(Resource.Id.forgotPasswordButton).Visibility = ViewStates.Visible;
                    view.FindViewById(Resource.Id.AccountFragmentPrimaryRequirementsButton).Visibility = ViewStates.Visible;
                    view.FindViewById(Resource.Id.managepaymentsButton).Visibility = ViewStates.Visible;
                }
            };

            // The Google button checks the network first. It then swaps to the spinner and starts
            // the OAuth login on the thread pool without awaiting it. The outcome comes back
            // through the session events subscribed in SetEventListeners.
            RegisterWithGoogleButton = view.FindViewById(Resource.Id.registerWithGooglebutton);
            GoogleSignUpButtonProgress = view.FindViewById<ProgressBar>(Resource.Id.googleSignUpButtonProgress);

            RegisterWithGoogleButton.Click += (sender, e) =>
            {
                ConnectSession session = NaviService?.ConnectSession;
                if (session?.NetworkStatus != NetworkStatusEnum.Online)
                {
                    this.HomeActivity?.ShowAlartDialog(string.Empty, this.GetString(Resource.String.popup_desc_con_network_connection_error_please_check));
                    return;
                }

                RegisterWithGoogleButton.Visibility = ViewStates.Invisible;
                GoogleSignUpButtonProgress.Visibility = ViewStates.Visible;
                Task.Run(() => { return NaviService?.ConnectSession?.OAuthLoginAsync(forAuthentication: true); });
            };

            RegisterWithEmailButton = view.FindViewById(Resource.Id.registerWithEmailButton);
            EmailSignUpButtonProgress = view.FindViewById<ProgressBar>(Resource.Id.emailSignUpButtonProgress);
            // Email sign-up checks the network, validates both fields, then signs up and signs in
            // on the thread pool. The result again comes back through session events.
            RegisterWithEmailButton.Click += (sender, e) =>
            {
                ConnectSession session = NaviService?.ConnectSession;
                if (session?.NetworkStatus != NetworkStatusEnum.Online)
                {
                    this.HomeActivity?.ShowAlartDialog(string.Empty, this.GetString(Resource.String.popup_desc_con_network_connection_error_please_check));
                    return;
                }

                var editEmail = view.FindViewById<EditText>(Resource.Id.signup_editEmail);
                var editPassword = view.FindViewById<EditText>(Resource.Id.signup_editPassword);

                //Validation.
                string email = editEmail.Text;
                string password = editPassword.Text;
                // Both validators run before the check. The non-short-circuit | keeps a failed
                // email check from skipping the password check.
                bool emailOK = ConnectUtils.ValidateAsEmailEditText(editEmail);
                bool passwordOK = ConnectUtils.ValidateAsStrongPasswordEditText(editPassword);

                // On invalid input the button and spinner stay as they are, so the user can
                // correct the fields and press again.
                if (!emailOK | !passwordOK) { return; }

                RegisterWithEmailButton.Visibility = ViewStates.Invisible;
                EmailSignUpButtonProgress.Visibility = ViewStates.Visible;
                Task.Run(() =>
                {
                    return NaviService?.ConnectSession?.SimpleSignUpAndSignIn(email, password);
                });
            };

            // Switches the password field between the visible and hidden text input types as the
            // box is ticked.
            CheckBox showPasswordCheckbox = view.FindViewById<CheckBox>(Resource.Id.showPasswordCheckbox);
            showPasswordCheckbox.CheckedChange += (sender, e) =>
            {
                EditText editPassword = view.FindViewById<EditText>(Resource.Id.signup_editPassword);

                if (showPasswordCheckbox.Checked)
                {
                    editPassword.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
                }
                else
                {
                    editPassword.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                }
            };

            // Sign-in, user settings and caster info each hand off to HomeActivity. The latter two
            // open pages on the web site by path.
            view.FindViewById(Resource.Id.SignInAsUserBtn).Click += (sender, e) =>
            {
                this.HomeActivity?.StartSignInActivity();
            };

            view.FindViewById(Resource.Id.AccountFragmentUserSettingsButton).Click += (sender, e) =>
            {
                this.HomeActivity?.GoToAgriBusWebPage("/user/settings");
            };

            view.FindViewById(Resource.Id.AccountFragmentChangeCasterButton).Click += (sender, e) =>
            {
                this.HomeActivity?.GoToAgriBusWebPage("/caster/info");
            };

            UserInfoChangePassword.Click += (sender, e) =>
            {
                ChangePasswordDialog?.Show();
            };

            // The sign-out link asks for confirmation first, while signOutButtonFormal opens the
            // account-removal dialog.
            view.FindViewById(Resource.Id.AccountFragmentSignOutButton).Click += (sender, e) =>
            {
                ShowConfirmDialog();
            };

            view.FindViewById(Resource.Id.signOutButtonFormal).Click += (sender, e) =>
            {
                RemoveAccountDialog?.Show();
            };

            ChangePasswordDialog = new ChangePasswordDialogController((Android.App.Activity)this.HomeActivity, NaviService.ConnectSession);
            RemoveAccountDialog = new RemoveAccountDialogController((Android.App.Activity)this.HomeActivity, NaviService.ConnectSession);
        }

        /// <summary>
        /// Posts the icon download to the UI thread using the current UserInfo's IconUrl. Nothing
        /// happens when the fragment has no activity.
        /// </summary>
        private void SetDownloadIconAsyncOnUiThread()
        {
            ((Android.App.Activity)this.Activity)?.RunOnUiThread(async () => await SetDownloadIconAsync(NaviService.AccountManager.UserInfo.IconUrl));
        }

        /// <summary>
        /// Runs SetDownloadIcon on the thread pool and returns that task.
        /// </summary>
        private Task SetDownloadIconAsync(string iconUrl)
        {
            return Task.Run(() =>
            {
                SetDownloadIcon(iconUrl);
            });
        }

        /// <summary>
        /// Starts a DownloadTask for the URL. When it reports DownloadDone, the bitmap is stored in
        /// the HomeActivity cache, so PreservateInfo can save it, and is then shown.
        /// </summary>
        void SetDownloadIcon(string iconUrl)
        {
            string[] downloadParams = { iconUrl };
            this.DownloadTask = new DownloadTask();

            //Executed asynchronously
            this.DownloadTask.Execute(downloadParams);

            // Defined when the task is complete
            this.DownloadTask.DownloadDone += (sender, e) =>
            {
                // Put Bitmap to imageview
                this.HomeActivity.UserIconBitmap = DownloadTask.Result;
                // The cached copy is shown, so the view and the cache hold the same bitmap.
                UserIcon.SetImageBitmap(this.HomeActivity.UserIconBitmap);
            };
        }

        /// <summary>
        /// Posts SetUserInfoTextAsync to the UI thread. Nothing happens when the fragment has no
        /// activity.
        /// </summary>
        private void SetUserText()
        {
            this.Activity?.RunOnUiThread(async () => await SetUserInfoTextAsync());
        }

        /// <summary>
        /// Caches the nickname and email and writes them to their views. A null value keeps the
        /// text the view already had.
        /// </summary>
        private async Task SetUserInfoTextAsync()
        {
            UserInfo userInfo = await GetUserInfoAsync();

            this.HomeActivity.NickName = userInfo?.Nickname;
            this.HomeActivity.UserEmail = userInfo?.Email;
            UserNickName.Text = this.HomeActivity.NickName ?? UserNickName.Text;
            UserEmail.Text = this.HomeActivity.UserEmail ?? UserEmail.Text;

            // Offline, fixed labels replace both texts, while the cache keeps whatever values were
            // just read.
            if (NaviService.ConnectSession.NetworkStatus != NetworkStatusEnum.Online)
            {
                UserNickName.Text = "No Internet Access";
                UserEmail.Text = "Offline";
            }
        }

        /// <summary>
        /// Builds a confirmation dialog. OK signs out, and the sign-out events then reset the
        /// screen; Cancel does nothing.
        /// </summary>
        public void ShowConfirmDialog()
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.HomeActivity);
            dialogBuilder.SetMessage(GetString(Resource.String.popup_desc_terms_sign_out));
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, async (sender, e) =>
            {
                var naviApplication = (AgriBusNaviApplication)Activity.Application;
                naviApplication.NaviService.ConnectSession.SignOut();
            });

            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (sender, e) => { });

            // Shown through RunOnUiThread, so callers on any thread can open it.
            this.HomeActivity?.RunOnUiThread(() =>
            {
                dialogBuilder.Create().Show();
            });
        }

        /// <summary>
        /// When the application holds no OAuthActivity, the Google sign-up button is shown again
        /// and its spinner hidden. A spinner left by an earlier OAuth attempt therefore clears on
        /// resume.
        /// </summary>
        private void SetOAuthBtnVisibilityOnResume()
        {            
            AgriBusNaviApplication naviApplication = (AgriBusNaviApplication)Activity.Application;

            if (naviApplication.OAuthActivity == null)
            {
                this.RegisterWithGoogleButton.Visibility = ViewStates.Visible;
                this.GoogleSignUpButtonProgress.Visibility = ViewStates.Invisible;
            }
        }

        #endregion
    }
}
