/*
 * Shows the device setup screen inside HomeActivity. OnCreate registers the fragment on its host
 * and OnDestroy clears that link, while OnCreateView builds the toolbar, the help links and a
 * next-step panel. Each help link and its button call HomeActivity.StartWebViewActivity with a
 * page number. The Japanese-only help rows are shown only when the application reports Japanese.
 * The next-step panel depends on a package-manager check for a companion app: if it is installed,
 * a button launches it with the current plan, and if not, a button opens its store page.
 */
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Tabs;
using Java.Util;

namespace Aid.AgriBusNavi
{
    public class DeviceFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Assigned in OnCreate, which runs before OnCreateView, so the handlers wired there find
        /// it already set.
        /// </summary>
        private HomeActivity HomeActivity { get; set; }
        /// <summary>
        /// Taken from the application in OnCreate and read only when the open-app button is tapped.
        /// </summary>
        private AgriBusNaviService NaviService;

        public DeviceFragment()
            : base()
        {
        }

        // ライフサイクル
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // アプリ情報取得
            var naviApp = (AgriBusNaviApplication)Activity.Application;

            NaviService = naviApp.NaviService;

            this.HomeActivity = (HomeActivity)this.Activity;
            // Registers this instance on the host so the activity can reach it, and OnDestroy sets
            // the field back to null. The cast throws if the host is not a HomeActivity.
            this.HomeActivity.DeviceFragment = this;
        }

        public override View OnCreateView(
            LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.device, container, false);

            // ツールバー
            var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar is not null)
            {
                // Removes the toolbar's default start and end insets so its content sits flush to
                // both edges.
                toolbar.SetContentInsetsAbsolute(0, 0);
            }
            HomeActivity?.SetSupportActionBar(toolbar);
            HomeActivity?.SupportActionBar?.SetDisplayShowTitleEnabled(false);
            HomeActivity?.SupportActionBar?.SetDisplayShowHomeEnabled(true);
            HomeActivity?.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
            // Without this flag the fragment would not receive the Up item enabled above in
            // OnOptionsItemSelected.
            this.HasOptionsMenu = true;

            // The text row and its button open the same help page, so both get the same handler.
            view.FindViewById(Resource.Id.navi18_install_help_center).Click +=
                (sender, e) =>
                {
                    HomeActivity?.StartWebViewActivity(1);
                };

            view.FindViewById(Resource.Id.navi18_install_help_center_button).Click +=
                (sender, e) =>
                {
                    HomeActivity?.StartWebViewActivity(1);
                };
            // These help rows are made visible and wired only in this branch, so in other
            // languages they keep their layout visibility and have no click handlers.
            if (AgriBusNaviApplication.Instance.IsJapanese) // 日本語
            {
                view.FindViewById(Resource.Id.navi18_connect_device_connect_help).Visibility = ViewStates.Visible;
                view.FindViewById(Resource.Id.navi18_connect_device_connect_help).Click +=
                    (sender, e) =>
                    {
                        HomeActivity?.StartWebViewActivity(2);
                    };

                view.FindViewById(Resource.Id.navi18_connect_device_connect_help_button).Click +=
                    (sender, e) =>
                    {
                        HomeActivity?.StartWebViewActivity(2);
                    };

                view.FindViewById(Resource.Id.navi18_connect_device_outdated_help).Visibility = ViewStates.Visible;
                view.FindViewById(Resource.Id.navi18_connect_device_outdated_help).Click +=
                    (sender, e) =>
                    {
                        HomeActivity?.StartWebViewActivity(3);
                    };

                view.FindViewById(Resource.Id.navi18_connect_device_outdated_help_button).Click +=
                    (sender, e) =>
                    {
                        HomeActivity?.StartWebViewActivity(3);
                    };
            }

            var nextStepDefaultView = view.FindViewById<View>(Resource.Id.navi18_next_step_default_guide);
            var nextStepIsInstalledGuide = view.FindViewById<View>(Resource.Id.navi18_next_step_guide_is_installed);
            // The check runs on every view creation, so installing or removing the app shows only
            // after the view is rebuilt.
            if (IsInstalledGTools)
            {
                nextStepDefaultView.Visibility = ViewStates.Gone;
                nextStepIsInstalledGuide.Visibility = ViewStates.Visible;
                view.FindViewById(Resource.Id.navi18_next_step_open_app_button).Click += (sender, e) =>
                {
                    // The plan is read at tap time, so a plan change made after the view was built
                    // is still passed on as its string form.
                    var accountType = NaviService.AccountManager.MyPlan.ToString();
                    HomeActivity?.StartGtools(accountType);
                };
            }
            else
            {
                nextStepDefaultView.Visibility = ViewStates.Visible;
                nextStepIsInstalledGuide.Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.navi18_next_step_open_playstore).Click += (sender, e) =>
                {
                    HomeActivity?.OpenGtoolsPlayStore();
                };
            }
            return view;
        }

        private bool IsInstalledGTools
        {
            get
            {
                var pm = Activity.PackageManager;
                try
                {
                    // GetPackageInfo throws NameNotFoundException for a package that is not
                    // installed. The returned info is discarded, because only a successful call
                    // matters.
                    var _ = pm.GetPackageInfo("com.galridor.AgriBusGTools", PackageInfoFlags.Activities);
                    return true;
                }
                catch (PackageManager.NameNotFoundException)
                {
                    return false;
                }
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Reads back screen state once the view exists, pairing with PreservateInfo, which
            // OnSaveInstanceState calls to write into the bundle.
            RetrieveInfo(savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnResume()
        {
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

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        /// <summary>
        /// Clears the link set in OnCreate so the host no longer points at a destroyed fragment. It
        /// casts Activity directly instead of using the cached property.
        /// </summary>
        public override void OnDestroy()
        {
            ((HomeActivity)this.Activity).DeviceFragment = null;
            base.OnDestroy();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Up replaces this screen with a new HomeFragment, and the item is still passed on
                // to the base handler afterwards.
                HomeActivity?.StartFragment(new HomeFragment());
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            PreservateInfo(outState);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// ライフサイクルイベント時のフラグメント画面情報の保存
        /// </summary>
        /// <param name="outState"></param>
        private void PreservateInfo(Bundle outState)
        {
        }

        /// <summary>
        /// ライフサイクルイベント時のフラグメント画面情報の復元
        /// </summary>
        /// <param name="savedInstanceState"></param>
        private void RetrieveInfo(Bundle savedInstanceState)
        {
        }
    }
}
