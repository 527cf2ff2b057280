/*
 * Shows a tabbed status dialog over the navigation screen and, from the same dialog, a feedback
 * form that posts a support ticket over HTTP. OnCreateDialog must run first: it resolves the
 * application and service that every other method reads, builds the GNSS page and, for two GNSS
 * sources only, an auto-steer page, and hands both to a ViewPager2 whose tabs are titled by
 * position. The dialog's neutral button checks network status and the app version code, then opens
 * either the feedback form or a prompt to update the app. On submit, the feedback form builds a
 * plain-text body from the user's input and a snapshot of device, GNSS, correction and steering
 * state. All the secondary dialogs register this fragment as their dismiss listener, so closing
 * any of them runs the same OnDismiss logic.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Aid.AgriBusCore;
using static Aid.Navigation.GnssProperties;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;
using GnssCorrection.Client;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Connect.Manager.Client.Model;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// A dialog fragment that owns the pager, its page fragments and the feedback workflow; it also
    /// answers dismiss events for every dialog it creates.
    /// </summary>
    public class StatusDialogFragment : DialogFragment, IDialogInterfaceOnClickListener, IDialogInterfaceOnDismissListener
    {
        /// <summary>
        /// Address of the help-desk ticket API the feedback form posts to.
        /// </summary>
        public static string HelpDeskTicketsUrl { get; set; } = "https://helpdesk.example/api/v2/tickets.json";

        /// <summary>
        /// Page indices to pass to the constructor; they match the order in which OnCreateDialog
        /// adds fragments to FragmentList, GNSS first and auto-steer second.
        /// </summary>
        public static int GnssStatsPage = 0;
        public static int AutoSteerPage = 1;

        /// <summary>
        /// Resolved in OnCreateDialog from the hosting activity; the button handlers, feedback
        /// submission and OnDismiss all read it and NaviService, so they depend on OnCreateDialog
        /// having run first.
        /// </summary>
        private AgriBusNaviApplication NaviApplication { get; set; } = null;
        private AgriBusNaviService NaviService { get; set; } = null;
        /// <summary>
        /// Filled only when feedback is submitted; it is used there to look up the paired device's
        /// name from its stored address.
        /// </summary>
        private BluetoothAdapter BluetoothAdapter { get; set; } = null;
        /// <summary>
        /// Both page fragments are kept so that UpdateStatus can push fresh data to them; the
        /// auto-steer one stays null unless the GNSS source qualifies.
        /// </summary>
        private GnssStatsDetailFragment GnssStatsDetailFragment { get; set; } = null;
        private AutoSteerStatsDetailFragment AutoSteerStatsDetailFragment { get; set; } = null;
        private ViewPager2 ViewPager2 { get; set; } = null;
        /// <summary>
        /// Parallel lists where index i of each describes the same page; the pager adapter reads
        /// fragments by position from the first list.
        /// </summary>
        private List<Fragment> FragmentList { get; set; } = null;
        private List<string> FragmentKeyList { get; set; } = null;
        private CustomFragmentStatePagerAdapter PagerAdapter { get; set; } = null;

        /// <summary>
        /// Page the pager scrolls to once the adapter is attached; the default is the GNSS page.
        /// </summary>
        private int FirstPage { get; set; } = 0;

        /// <summary>
        /// When the system restores a fragment, it goes through the no-argument constructor, so
        /// FirstPage keeps its default of 0 in that case.
        /// </summary>
        public StatusDialogFragment() { }

        /// <summary>
        /// Takes one of the page index constants, e.g. AutoSteerPage (1) to open on the auto-steer
        /// tab.
        /// </summary>
        public StatusDialogFragment(int page = 0)
        {
            FirstPage = page;
        }

        /// <summary>
        /// Builds the whole dialog: it inflates the layout, chooses a style by screen width,
        /// creates the pages, wires pager and tabs, and attaches the OK and feedback buttons. New
        /// page fragments and a new adapter are created every time this runs.
        /// </summary>
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The cast assumes the hosting activity's application is the app's own application
            // class; NaviService is read through it.
            NaviApplication = (AgriBusNaviApplication)Activity.Application;
            NaviService = NaviApplication.NaviService;

            LayoutInflater layoutInflater = (LayoutInflater)(Activity.GetSystemService(Context.LayoutInflaterService));
            View dialogView = layoutInflater.Inflate(Resource.Layout.layout_status_dialog, null);

            AlertDialog.Builder builder;
            // Width in density-independent pixels, e.g. 1080 px at density 2.0 gives 540 dp, which
            // is below 720 and selects the small style; 1920 px at 2.0 gives 960 dp and the
            // regular style.
            if (Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density < 720)
                builder = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogStyleSmall);
            else
                builder = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogStyle);

            // Fresh lists on each call, so a recreated dialog never reuses fragments from an
            // earlier one.
            FragmentList = new List<Fragment>();
            FragmentKeyList = new List<string>();

            string s;
            GnssStatsDetailFragment = new GnssStatsDetailFragment();
            FragmentList.Add(GnssStatsDetailFragment);
            s = "GnssStatsDetailFragmentKey";
            FragmentKeyList.Add(s);
            // The auto-steer page is added only for these two GNSS sources, so the pager has two
            // pages for them and one for every other source.
            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2 ||
                NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries)
            {
                AutoSteerStatsDetailFragment = new AutoSteerStatsDetailFragment();
                FragmentList.Add(AutoSteerStatsDetailFragment);
                s = "AutoSteerStatsDetailFragmentKey";
                FragmentKeyList.Add(s);
            }

            ViewPager2 = dialogView.FindViewById<ViewPager2>(Resource.Id.viewpager2);
            // The adapter takes the hosting activity, so the pages are managed through the
            // activity's fragment manager and not through this fragment's child manager.
            PagerAdapter = new CustomFragmentStatePagerAdapter(NaviApplication, Activity, FragmentList, FragmentKeyList);
            ViewPager2.Adapter = PagerAdapter;

            // The mediator is attached with auto-refresh and smooth scroll turned on; tab titles
            // come from TabConfigurationStrategy by position, which relies on page 0 being GNSS
            // and page 1 being auto-steer.
            new TabLayoutMediator(dialogView.FindViewById<TabLayout>(Resource.Id.tab_layout), ViewPager2, true, true, new TabConfigurationStrategy(Activity)).Attach();
            // Scrolling happens only after the adapter is set and the tabs are attached, so the
            // chosen page index refers to the pages just built.
            ViewPager2.SetCurrentItem(FirstPage, true);

            builder.SetView(dialogView);
            // Routes the dialog's dismissal to this fragment's OnDismiss, which restores the
            // navigation screen's settings.
            builder.SetOnDismissListener(this);
            // The OK button only closes the fragment, which in turn triggers OnDismiss.
            builder.SetPositiveButton(Android.Resource.String.Ok, (sender, e) =>
            {
                Dismiss();
            });
            // The feedback button is gated in this order: first network status, then app version;
            // only an online session with an up-to-date version code reaches the feedback form.
            builder.SetNeutralButton(GetString(Resource.String.AppFeedback), (sender, e) =>
            {
                // Any status other than Online, including NoNetwork and NotInitialized, shows the
                // offline alert and stops here.
                if (NaviService.ConnectSession.NetworkStatus != Aid.AgriBusConnect.NetworkStatusEnum.Online)
                {
                    ShowAlartDialog(NaviService.GetResourceString(Resource.String.NetworkOfflineMaybe));
                    return;
                }

                // If the installed version code is older than the published one, the user is asked
                // to update instead of sending feedback.
                if (CheckAppVersion())
                {
                    ShowFeedbackDialog();
                }
                else
                {
                    ShowPromoteAppUpdate();
                }
            });

            return builder.Create();
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

        }

        /// <summary>
        /// Null-conditional calls make this safe before OnCreateDialog runs and when the auto-steer
        /// page was not created for the current GNSS source.
        /// </summary>
        public void UpdateStatus()
        {
            GnssStatsDetailFragment?.UpdateStatus();
            AutoSteerStatsDetailFragment?.UpdateStatus();
        }

        /// <summary>
        /// Supplies tab titles by position; the context comes from the hosting activity.
        /// </summary>
        private class TabConfigurationStrategy : Java.Lang.Object, TabLayoutMediator.ITabConfigurationStrategy
        {
            private Context Context;

            public TabConfigurationStrategy(Context context)
            {
                Context = context;
            }
            public void OnConfigureTab(TabLayout.Tab tab, int position)
            {
                string tabTitle = "";
                // Only positions 0 and 1 have titles; any other position gets an empty tab label.
                switch (position)
                {
                    case 0:
                        tabTitle = Context.Resources.GetString(Resource.String.GnssStatus);
                        break;
                    case 1:
                        tabTitle = Context.Resources.GetString(Resource.String.AutoSteerStatus);
                        break;
                }
                tab.SetText(tabTitle);
            }
        }

        /// <summary>
        /// Dismisses whichever dialog reports a click through this interface.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
            dialog.Dismiss();
        }

        /// <summary>
        /// Runs when this dialog closes and, because the feedback, update and status dialogs all
        /// register this fragment as their dismiss listener, when any of those closes too.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);

            // Null-conditional access leaves this a no-op if the navigation activity is not
            // available.
            NaviApplication.NaviFormActivity?.ResumeScreenSettings();

            // The coach-mode tutorial moves past step 7 only when that step is current; at any
            // other step, closing the dialog leaves the tutorial where it is.
            if(NaviApplication.NaviFormActivity?.CoachModeView?.CurrentStep == 7)
            {
                NaviApplication.NaviFormActivity?.CoachModeView?.Next();
            }
        }

        /// <summary>
        /// Compares the installed version code with the production version code from remote config
        /// and returns false only when the installed version is strictly older.
        /// </summary>
        private bool CheckAppVersion()
        {
            int latest = 0;
            // If remote config is not ready, latest stays 0, so any installed version code of 0 or
            // more passes and feedback is allowed.
            if (NaviApplication.RemoteConfig.IsReady)
                latest = (int)NaviApplication.RemoteConfig.GetLong(RemoteConfigSettings.ConfigKeys.production_version_code);

            // Example: installed 41 and remote 42 returns false, which leads to the update prompt;
            // installed 42 and remote 42 returns true.
            if (NaviApplication.VersionCode < latest)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Shows the feedback form and sends the ticket when the user confirms. The form stays open
        /// until a send succeeds or the user cancels.
        /// </summary>
        private void ShowFeedbackDialog()
        {
            LayoutInflater layoutInflater = (LayoutInflater)(Activity.GetSystemService(Context.LayoutInflaterService));
            View feedbackView = layoutInflater.Inflate(Resource.Layout.view_feedback_input, null);

            EditText feedbackNameEditText = feedbackView.FindViewById<EditText>(Resource.Id.etName);
            EditText feedbackEmailEditText = feedbackView.FindViewById<EditText>(Resource.Id.etMail);
            EditText feedbackContentEditText = feedbackView.FindViewById<EditText>(Resource.Id.etContent);

            // A signed-in user's nickname and email are filled in from the account, greyed and
            // made non-focusable so they cannot be edited; signed-out users type both by hand.
            if (NaviService.ConnectSession.IsSignedIn)
            {
                var accountColor = ContextCompat.GetColorStateList(Activity.ApplicationContext, Resource.Color.na_dark_gray);
                feedbackNameEditText.Text = NaviService.AccountManager.UserInfo.Nickname;
                feedbackEmailEditText.Text = NaviService.AccountManager.UserInfo.Email;
                feedbackNameEditText.SetTextColor(accountColor);
                feedbackEmailEditText.SetTextColor(accountColor);
                feedbackNameEditText.Focusable = false;
                feedbackEmailEditText.Focusable = false;
            }
            // This dialog always uses the regular style, whatever the screen width.
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogStyle);
            builder.SetView(feedbackView);
            builder.SetTitle(NaviService.GetResourceString(Resource.String.AppFeedback));
            builder.SetOnDismissListener(this);
            // These placeholder handlers only make the buttons appear; the real handlers are
            // attached after Show, because GetButton returns the button only once the dialog is
            // shown.
            builder.SetPositiveButton(NaviService.GetResourceString(Resource.String.Ok), (sender, e) =>
            {
                return;
            });
            builder.SetNegativeButton(Android.Resource.String.Cancel, (sender, e) =>
            {
                return;
            });

            AlertDialog dialog = builder.Create();
            // Show must come before GetButton below; replacing the button's click listener
            // afterwards means the dialog no longer closes on its own, so a failed check keeps the
            // form open.
            dialog.Show();

            // Validates the three fields, builds the ticket body and posts it. On HTTP 201 the
            // form is closed; on any other result it stays open with an error toast.
            dialog.GetButton((int)DialogButtonType.Positive).Click += delegate
            {
                string content = "";
                string name = feedbackNameEditText.Text;
                string mail = feedbackEmailEditText.Text;
                string body = feedbackContentEditText.Text;

                // Checks run in the order name, email, content; the first empty field shows a
                // toast naming it and returns, so nothing is posted.
                if (string.IsNullOrEmpty(name))
                {
                    NaviService.ShowToastMsg(NaviService.GetResourceString(Resource.String.NaviSetting_UserSetting_UserName));
                    return;
                }
                if (string.IsNullOrEmpty(mail))
                {
                    NaviService.ShowToastMsg(NaviService.GetResourceString(Resource.String.NaviSetting_UserSetting_Email));
                    return;
                }
                if (string.IsNullOrEmpty(body))
                {
                    NaviService.ShowToastMsg(NaviService.GetResourceString(Resource.String.NaviSetting_UserSetting_Content));
                    return;
                }

                // The user's own input comes first, one "Label : value" per line, followed by a
                // separator and then the diagnostic lines below.
                content = content + "Name : " + name;
                content = content + "\nEmail : " + mail;
                content = content + "\nContent : " + body;

                content += " \n\n----------";

                // Below API level 31 (Android S) the static default adapter is used; from API 31
                // on, the adapter is taken from the system Bluetooth manager.
                if (Build.VERSION.SdkInt < BuildVersionCodes.S)
                {
                    BluetoothAdapter = BluetoothAdapter.DefaultAdapter;
                }
                else
                {
                    BluetoothManager bluetoothManager = (BluetoothManager)NaviApplication.GetSystemService(Context.BluetoothService);
                    BluetoothAdapter = bluetoothManager.Adapter;
                }

                // Signed-in users get an account block with nickname, username, email, plan and
                // time zone info; signed-out users get none of these lines.
                if (NaviService.ConnectSession.IsSignedIn)
                {
                    var userInfo = NaviService.AccountManager.UserInfo;
                    content += "\nName : " + userInfo.Nickname + " (" + userInfo.Username + ")";
                    content += "\nMail : " + userInfo.Email;

                    string plan = "";
                    // Only the two listed plan values are named; any other value leaves the plan
                    // line empty.
                    switch (userInfo.Functionality)
                    {
                        case UserInfo.FunctionalityEnum.Free:
                            plan = "Free";
                            break;
                        case UserInfo.FunctionalityEnum.Standard:
                            plan = "Standard";
                            break;
                    }
                    content += "\nPlan : " + plan;
                    content += "\nArea : " + userInfo.Zoneinfo;
                }

                // Reports manufacturer, model and OS release, e.g. "Device : <manufacturer>,
                // <model>, Android 13".
                string deviceVersion = Build.Manufacturer;
                string modelName = Build.Model;
                string androidVersion = Build.VERSION.Release;
                content += "\nDevice : " + deviceVersion + ", " + modelName + ", Android " + androidVersion;

                // Records whether Google Play services is available on this device, based on a
                // Success result from the availability check.
                if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(NaviApplication?.ApplicationContext) == ConnectionResult.Success)
                    content += "\nGoogle Play Services : Available";
                else
                    content += "\nGoogle Play Services : Not Available";

                // Version name and long version code both come from the package info, e.g.
                // "Version : 2.1.0 (42)".
                string versionName = NaviApplication.PackageManager.GetPackageInfo(NaviApplication.PackageName, PackageInfoFlags.Activities).VersionName;
                long versionCode = NaviApplication.PackageManager.GetPackageInfo(NaviApplication.PackageName, PackageInfoFlags.Activities).LongVersionCode;
                content += "\nVersion : " + versionName + " (" + versionCode + ")";

                // Maps the configured GNSS source to a fixed label; an unlisted source produces an
                // empty label.
                string gnssSource = "";
                switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                {
                    case GnssSourceEnum.Internal:
                        gnssSource = "Internal";
                        break;
                    case GnssSourceEnum.UsbSerial:
                        gnssSource = "Usb";
                        break;
                    case GnssSourceEnum.Bluetooth:
                        gnssSource = "Bluetooth";
                        break;
                    case GnssSourceEnum.TcpServer:
                        gnssSource = "Port";
                        break;
                    case GnssSourceEnum.DemoReplay:
                        gnssSource = "DemoReplay";
                        break;
                    case GnssSourceEnum.DemoVirtual:
                        gnssSource = "DemoVirtual";
                        break;
                    case GnssSourceEnum.Gplus:
                        gnssSource = "AgriBus-GPlus";
                        break;
                    case GnssSourceEnum.TcpClient:
                        gnssSource = "TcpClient";
                        break;
                    case GnssSourceEnum.AutoSteerGnssTest:
                        gnssSource = "AutoSteerGnssTest";
                        break;
                    case GnssSourceEnum.GMini:
                        gnssSource = "AgriBus-GMini";
                        break;
                    case GnssSourceEnum.GMiniRSeries:
                        gnssSource = "AgriBus-GMiniR";
                        break;
                    case GnssSourceEnum.G2:
                        gnssSource = "AgriBus-G2";
                        break;
                    case GnssSourceEnum.NtripClient:
                        gnssSource = "NtripClient";
                        break;
                    default:
                        gnssSource = "";
                        break;
                }
                content += "\nGNSS Source : " + gnssSource;

                // The platform's GPS provider state is relevant only when the built-in receiver is
                // the source.
                if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Internal)
                {
                    if (NaviService.IsGpsProviderEnabled())
                        content += "\nBuilt-in GPS : ON";
                    else
                        content += "\nBuilt-in GPS : OFF";
                }

                // These five sources are Bluetooth-paired, so the stored device address and the
                // serial-port connection state are reported.
                if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Bluetooth ||
                    NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Gplus ||
                    NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMini ||
                    NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries ||
                    NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
                {
                    var deviceId = NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress;
                    // The lookup is skipped when the address is empty or the adapter is null, and
                    // the name then shows as "---".
                    var device = !string.IsNullOrEmpty(deviceId) ? BluetoothAdapter?.GetRemoteDevice(deviceId) : null;
                    string deviceName = device != null ? device.Name : "---";
                    string deviceConnected = NaviService.BluetoothSppService.IsConnected ? "Connected" : "Not Connected";
                    content += "\nDevice : " + deviceName + " / " + deviceConnected;
                }

                // Firmware lines appear only for the two device sources that report firmware: one
                // version for the first, and two versions separated by a slash for the second.
                // Both show "---" while the serial link is down or a version is null.
                switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                {
                    case GnssSourceEnum.GMiniRSeries:
                        string firmwareVersionMiniR = "---";
                        if (NaviService.BluetoothSppService.IsConnected)
                            firmwareVersionMiniR = NaviService.AgriBusDevice.EspFirmwareVersionString ?? "---";

                        content += "\nFirmware : " + firmwareVersionMiniR;
                        break;

                    case GnssSourceEnum.G2:
                        string firmwareVersionEsp = "---";
                        string firmwareVersionNxp = "---";
                        if (NaviService.BluetoothSppService.IsConnected)
                        {
                            firmwareVersionEsp = NaviService.AgriBusDevice.EspFirmwareVersionString ?? "---";
                            firmwareVersionNxp = NaviService.AgriBusDevice.NxpFirmwareVersionString ?? "---";
                        }
                        content += "\nFirmware : " + firmwareVersionEsp + " / " + firmwareVersionNxp;
                        break;
                }

                // Correction details are reported only for these five sources; for other sources
                // no correction lines are added.
                switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                {
                    case GnssSourceEnum.Bluetooth:
                    case GnssSourceEnum.Gplus:
                    case GnssSourceEnum.GMiniRSeries:
                    case GnssSourceEnum.G2:
                    case GnssSourceEnum.NtripClient:
                        switch (NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource)
                        {
                            // The relational pattern depends on the enum's declared order, with
                            // every direct-client source lying between these two bounds; the app
                            // itself runs the correction client in this range.
                            case >= GnssCorrectionDataSourceEnum.DirectNtripClientGnssCorrectionServer and <= GnssCorrectionDataSourceEnum.DirectNtripClientHokurenServer:
                            {
                                // The upper-bound source of this range gets a fixed host label and
                                // no mount-point line.
                                bool isHokuren = NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.DirectNtripClientHokurenServer;

                                content += "\nNtripClient : AgriBus-NAVI";

                                string internetStatus = "";
                                switch (NaviService.ConnectSession.NetworkStatus)
                                {
                                    case Aid.AgriBusConnect.NetworkStatusEnum.Offline:
                                        internetStatus = "Offline";
                                        break;

                                    case Aid.AgriBusConnect.NetworkStatusEnum.Online:
                                        internetStatus = "Online";
                                        break;

                                    case Aid.AgriBusConnect.NetworkStatusEnum.NoNetwork:
                                        internetStatus = "NoNetwork";
                                        break;

                                    case Aid.AgriBusConnect.NetworkStatusEnum.NotInitialized:
                                        internetStatus = "NotInitialized";
                                        break;
                                }
                                content += "\nInternet : " + internetStatus;

                                // Host, port, mount point and status are all read from the
                                // service's current correction client.
                                GnssCorrectionClient recentClient = NaviService.GnssCorrectionClient;

                                string host = "";
                                int port;
                                // For the upper-bound source only the label replaces the host; the
                                // port still comes from the client. Example: "Host : <host>:2101".
                                if (!isHokuren)
                                {
                                    host = !string.IsNullOrEmpty(recentClient.Host) ? recentClient.Host : "";
                                    port = recentClient.Port;
                                }
                                else
                                {
                                    host = "Hokuren Server";
                                    port = recentClient.Port;
                                }
                                content += "\nHost : " + host + ":" + port;

                                // The mount point is reported only when the client is working, as
                                // the name followed by "/ Online" or "/ Offline"; otherwise it is
                                // "---".
                                if (!isHokuren)
                                {
                                    string mpString = "";
                                    if (!recentClient.IsWorking)
                                    {
                                        mpString = "---";
                                    }
                                    else
                                    {
                                        mpString += !string.IsNullOrEmpty(recentClient.Mountpoint) && recentClient.Mountpoint != string.Empty ? recentClient.Mountpoint : "---";
                                        mpString += recentClient.IsMpOnline ? " / Online" : " / Offline";
                                    }
                                    content += "\nMount Point : " + mpString;
                                }

                                // Maps the client's connection status to a label; an unlisted
                                // status leaves the line empty.
                                string korString = "";
                                switch (recentClient.Status)
                                {
                                    case GnssCorrectionClient.ConnectionStatus.ConnectionStarted:
                                        korString = "ConnectionStarted";
                                        break;
                                    case GnssCorrectionClient.ConnectionStatus.ConnectionStopped:
                                        korString = "ConnectionStopped";
                                        break;
                                    case GnssCorrectionClient.ConnectionStatus.ConnectionError:
                                        korString = "ConnectionError";
                                        break;
                                    case GnssCorrectionClient.ConnectionStatus.ReceivingData:
                                        korString = "ReceivingData";
                                        break;
                                    case GnssCorrectionClient.ConnectionStatus.Unauthorized:
                                        korString = "Unauthorized";
                                        break;
                                    case GnssCorrectionClient.ConnectionStatus.MissingMountPoint:
                                        korString = "MissingMountPoint";
                                        break;
                                    case GnssCorrectionClient.ConnectionStatus.OfflineMountPoint:
                                        korString = "OfflineMountPoint";
                                        break;
                                    case GnssCorrectionClient.ConnectionStatus.ConnectionTimeout:
                                        korString = "ConnectionTimeout";
                                        break;
                                    case GnssCorrectionClient.ConnectionStatus.RetryTimesOver:
                                        korString = "RetryTimesOver";
                                        break;
                                }
                                content += "\nCorrection Data : " + korString;
                                break;
                            }

                            // The second ordinal range covers sources where the paired device runs
                            // the correction client, so every value here is read from device
                            // status messages.
                            case >= GnssCorrectionDataSourceEnum.IndirectNtripClientGnssCorrectionServer and <= GnssCorrectionDataSourceEnum.IndirectNtripClientHokurenServer:
                            {
                                bool isHokurenFromBtDevice = NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource == GnssCorrectionDataSourceEnum.IndirectNtripClientHokurenServer;

                                content += "\nNtripClient : AgriBus-Device";

                                // Modem, host, mount point and correction details are read from
                                // the device only while the serial link is up; otherwise each line
                                // shows "---".
                                if (NaviService.BluetoothSppService.IsConnected)
                                {
                                    string modemSignal = "";
                                    switch (NaviService.AgriBusDevice.CellularSignalStrength)
                                    {
                                        case ModemStatusMessage.SignalStrength.Excellent:
                                            modemSignal = "Excellent";
                                            break;
                                        case ModemStatusMessage.SignalStrength.Good:
                                            modemSignal = "Good";
                                            break;
                                        case ModemStatusMessage.SignalStrength.Ok:
                                            modemSignal = "Ok";
                                            break;
                                        case ModemStatusMessage.SignalStrength.Marginal:
                                            modemSignal = "Marginal";
                                            break;
                                        default:
                                            modemSignal = "Invalid";
                                            break;
                                    }
                                    content += "\nModem Signal : " + modemSignal;

                                    string modemNetwork = "";
                                    switch (NaviService.AgriBusDevice.CellularNetworkStatus)
                                    {
                                        case ModemStatusMessage.NetworkStatus.Invalid:
                                            modemNetwork = "Invalid";
                                            break;
                                        case ModemStatusMessage.NetworkStatus.NoNetwork:
                                            modemNetwork = "NoNetwork";
                                            break;
                                        case ModemStatusMessage.NetworkStatus.Offline:
                                            modemNetwork = "Offline";
                                            break;
                                        case ModemStatusMessage.NetworkStatus.Online:
                                            modemNetwork = "Online";
                                            break;
                                    }
                                    content += "\nModem Network : " + modemNetwork;

                                    // An empty host from the device shows as nothing before the
                                    // colon; for the upper-bound source the host is replaced with
                                    // the fixed label.
                                    string host = !string.IsNullOrEmpty(NaviService.AgriBusDevice.NtripClientStatus.Host) ? NaviService.AgriBusDevice.NtripClientStatus.Host : "";
                                    int port = NaviService.AgriBusDevice.NtripClientStatus.Port;
                                    if (isHokurenFromBtDevice)
                                    {
                                        host = "Hokuren Server";
                                        port = NaviService.AgriBusDevice.NtripClientStatus.Port;
                                    }
                                    content += "\nHost : " + host + ":" + port;

                                    // The mount point is "Online" only when the device reports
                                    // exactly the Online status; any other status shows as
                                    // "Offline".
                                    if (!isHokurenFromBtDevice)
                                    {
                                        string mpString = "";
                                        bool isOnline = NaviService.AgriBusDevice.NtripClientStatus.MountpointStatus == NtripClientStatusMessage.MountpointStatusEnum.Online;
                                        mpString += !string.IsNullOrEmpty(NaviService.AgriBusDevice.NtripClientStatus.Mountpoint) ? NaviService.AgriBusDevice.NtripClientStatus.Mountpoint : "---";
                                        mpString += isOnline ? " / Online" : " / Offline";
                                        content += "\nMount Point : " + mpString;
                                    }

                                    string korString = "";
                                    switch (NaviService.AgriBusDevice.NtripClientStatus.ConnectionStatus)
                                    {
                                        case NtripClientStatusMessage.ConnectionStatusEnum.Connected:
                                            korString = "Connected";
                                            break;
                                        case NtripClientStatusMessage.ConnectionStatusEnum.Disconnected:
                                            korString = "Disconnected";
                                            break;
                                        case NtripClientStatusMessage.ConnectionStatusEnum.ReceivingData:
                                            korString = "ReceivingData";
                                            break;
                                        case NtripClientStatusMessage.ConnectionStatusEnum.Unauthorized:
                                            korString = "Unauthorized";
                                            break;
                                        case NtripClientStatusMessage.ConnectionStatusEnum.MountpointError:
                                            korString = "MountpointError";
                                            break;
                                        case NtripClientStatusMessage.ConnectionStatusEnum.ConnectionTimeout:
                                            korString = "ConnectionTimeout";
                                            break;
                                        default:
                                            korString = "---";
                                            break;
                                    }
                                    content += "\nCorrection Data : " + korString;
                                }
                                else
                                {
                                    // Keeps the same set of lines as the connected case, so the
                                    // body layout stays the same when the device is disconnected.
                                    content += "\nModem Signal : ---";
                                    content += "\nModem Network : ---";
                                    content += "\nMount Point : ---";
                                    content += "\nCorrection Data : ---";
                                }
                                break;
                            }
                        }
                        break;
                }

                // An inactive position is reported as NoConnection whatever the stored status is.
                GnssStatusEnum? status = NaviService.CurrentGnssStatus.PositionStatus.IsActive ? NaviService?.CurrentGnssStatus.GnssStatus : GnssStatusEnum.NoConnection;
                // The status stays empty for a value the switch does not list.
                string gnssStatus = "";
                if (status != null)
                {
                    switch (status)
                    {
                        case GnssStatusEnum.NoConnection:
                            gnssStatus = "NO GNSS";
                            break;
                        case GnssStatusEnum.Invalid:
                            gnssStatus = "NO POS";
                            break;
                        case GnssStatusEnum.Single:
                            gnssStatus = "SINGLE";
                            break;
                        case GnssStatusEnum.Dgps:
                            gnssStatus = "D-GNSS";
                            break;
                        case GnssStatusEnum.RtkFix:
                            gnssStatus = "FIX";
                            break;
                        case GnssStatusEnum.RtkFloat:
                            gnssStatus = "FLOAT";
                            break;
                    }
                }
                content += "\nGNSS Status : " + gnssStatus;

                // A heading line is added only for the two dual-receiver sources; it reports the
                // device's heading solution state.
                string heading = "---";
                switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                {
                    case GnssSourceEnum.Gplus:
                    case GnssSourceEnum.G2:
                        switch (NaviService.AgriBusDevice.HeadingStatus)
                        {
                            case GnssMblStatusEnum.None:
                                heading = "None";
                                break;
                            case GnssMblStatusEnum.Diff:
                                heading = "Diff";
                                break;
                            case GnssMblStatusEnum.Float:
                                heading = "Float";
                                break;
                            case GnssMblStatusEnum.Fixed:
                                heading = "Fixed";
                                break;
                        }
                        content += "\nHeading : " + heading;
                        break;
                }

                // Signal strength comes from the device for the device sources and from the
                // service's averaged GNSS status for all others.
                switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                {
                    case GnssSourceEnum.GMiniRSeries:
                        // A null average means the device has not reported yet, so the line shows
                        // "Retrieving"; a value such as 42 shows as "42 dB".
                        byte? cnr = NaviService.AgriBusDevice?.Gnss1AverageCarrerToNoiseRatio;
                        string cnrString = cnr.HasValue ? cnr.ToString() + " dB" : "Retrieving";
                        content += "\nSignal Strength : " + cnrString;
                        break;

                    case GnssSourceEnum.Gplus:
                    case GnssSourceEnum.G2:
                        byte? cnr1 = NaviService.AgriBusDevice?.Gnss1AverageCarrerToNoiseRatio;
                        byte? cnr2 = NaviService.AgriBusDevice?.Gnss2AverageCarrerToNoiseRatio;
                        string cnr1String = cnr1.HasValue ? cnr1.ToString() + " dB" : "Retrieving";
                        string cnr2String = cnr2.HasValue ? cnr2.ToString() + " dB" : "Retrieving";
                        content += "\nSignal Strength : " + cnr1String + ", " + cnr2String;
                        break;

                    default:
                        // Rounded to one decimal with midpoint away from zero, e.g. 38.25 becomes
                        // 38.3 and is written as "38.3dB".
                        double averageCnr = Math.Round(NaviService.CurrentGnssStatus.SignalStrengthAverage, 1, MidpointRounding.AwayFromZero);
                        content += "\nSignal Strength : " + averageCnr.ToString() + "dB";
                        break;
                }

                // The satellite count follows the same split: per receiver from the device for
                // device sources, and one count from the service otherwise.
                switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                {
                    case GnssSourceEnum.GMiniRSeries:
                        int? gmr1satellites = NaviService.AgriBusDevice?.Gnss1AvailableSats;
                        content += "\nSatellites : " + (gmr1satellites == null ? "Retrieving" : gmr1satellites.ToString());
                        break;

                    case GnssSourceEnum.Gplus:
                    case GnssSourceEnum.G2:
                        int? g2_1satellites = NaviService.AgriBusDevice?.Gnss1AvailableSats;
                        int? g2_2satellites = NaviService.AgriBusDevice?.Gnss2AvailableSats;
                        content += "\nSatellites : " + (g2_1satellites == null ? "Retrieving" : g2_1satellites.ToString()) + ", " + (g2_2satellites == null ? "Retrieving" : g2_2satellites.ToString());
                        break;

                    default:
                        // The built-in receiver's count comes from the location-listener field;
                        // other sources use the general satellite count.
                        int satellites = NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.Internal ? NaviService.CurrentGnssStatus.NumOfSatsLocationListener : NaviService.CurrentGnssStatus.NumOfSats;
                        content += "\nSatellites : " + satellites.ToString();
                        break;
                }

                // The device accuracy in centimetres is read up front and used only by the
                // device-source cases below.
                double? devAcc = NaviService.AgriBusDevice?.GnssAccuracyCentimetre; ;
                string accuracy = "";
                switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                {
                    case GnssSourceEnum.GMiniRSeries:
                        // With no connection or an invalid fix, the accuracy is hidden as "---
                        // cm"; otherwise it is formatted with at most one decimal, e.g. 12.34
                        // gives "12.3 cm".
                        devAcc = NaviService.CurrentGnssStatus.GnssStatus == GnssStatusEnum.NoConnection || NaviService.CurrentGnssStatus.GnssStatus == GnssStatusEnum.Invalid ? null : devAcc;
                        accuracy = devAcc.HasValue ? string.Format("{0:#.#} cm", devAcc) : "--- cm";
                        break;

                    case GnssSourceEnum.Gplus:
                    case GnssSourceEnum.G2:
                        devAcc = NaviService.CurrentGnssStatus.GnssStatus == GnssStatusEnum.NoConnection || NaviService.CurrentGnssStatus.GnssStatus == GnssStatusEnum.Invalid ? null : devAcc;
                        accuracy = devAcc.HasValue ? string.Format("{0:#.#} cm", devAcc) : "--- cm";
                        break;

                    default:
                        // For other sources, HDOP is reported instead of centimetres; an inactive
                        // position counts as 0.
                        float hdop = NaviService.CurrentGnssStatus.PositionStatus.IsActive ? (float)NaviService.CurrentGnssStatus.Hdop : 0;
                        // Only values above 0 and up to 99 are shown, e.g. 1.2 gives "1.2"; 0 or
                        // 150 gives "---".
                        accuracy = hdop > 0 && hdop <= 99 ? hdop.ToString() : "---";
                        break;
                }
                content += "\nAccuracy : " + accuracy;

                // The steering block (type, control state, centre and alarm) is written only when
                // the auto-steer link reports Connected.
                if (NaviService?.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
                {
                    content += "\nAutoSteer : Connected";

                    string steerType = "";
                    // Maps the steer type to a label; an unlisted type leaves the line empty.
                    switch (NaviService.AgriBusDevice.AutoDriveSteerType)
                    {
                        case AutoDriveSteerTypeEnum.Mam:
                            steerType = "AutoSteer/M";
                            break;
                        case AutoDriveSteerTypeEnum.Hexagon:
                            steerType = "AutoSteer/H";
                            break;
                        case AutoDriveSteerTypeEnum.IsoDanfoss:
                            steerType = "AutoSteer/I";
                            break;
                        case AutoDriveSteerTypeEnum.KeyaRevA:
                            steerType = "AutoSteer/K Rev.A";
                            break;
                        case AutoDriveSteerTypeEnum.KeyaRevB:
                            steerType = "AutoSteer/K Rev.B";
                            break;
                        case AutoDriveSteerTypeEnum.KubotaRobot:
                            steerType = "AutoSteer/K Robot";
                            break;
                        case AutoDriveSteerTypeEnum.YamahaRobot:
                            steerType = "AutoSteer/Y Robot";
                            break;
                    }
                    content += "\nSteer Type : " + steerType;

                    if (NaviService?.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
                        content += "\nSteer Control : On";
                    else
                        content += "\nSteer Control : Off";

                    // The centre-set line is added only for these three steer types.
                    if (NaviService?.AgriBusDevice.AutoDriveSteerType == AutoDriveSteerTypeEnum.Hexagon ||
                        NaviService?.AgriBusDevice.AutoDriveSteerType == AutoDriveSteerTypeEnum.KeyaRevA ||
                        NaviService?.AgriBusDevice.AutoDriveSteerType == AutoDriveSteerTypeEnum.KeyaRevB)
                    {
                        if (NaviService?.CheckAutoSteerCenterStatus() == true)
                            content += "\nSteer Center : Set";
                        else
                            content += "\nSteer Center : Not set";
                    }

                    string steerAlarm = "---";

                    // The alarm is read only for the Hexagon type and only once its safety
                    // feedback message is available. Bit 0x4000 is the only alarm code decoded
                    // here, and every other code stays "---".
                    if (NaviService.AgriBusDevice.AutoDriveSteerType == AutoDriveSteerTypeEnum.Hexagon && NaviService.AgriBusDevice.HxgnSafetyFeedbackMessage.Available)
                    {
                        if (NaviService.AgriBusDevice?.HxgnSafetyFeedbackMessage.AlarmCode != 0) // アラームが出ている時
                        {
                            if ((NaviService.AgriBusDevice?.HxgnSafetyFeedbackMessage.AlarmCode & 0x4000) != 0) // 外部電源が無い
                                steerAlarm = "No external power supply";
                        }
                    }
                    content += "\nSteer Alarm : " + steerAlarm;
                }
                else
                {
                    content += "\nAutoSteer : Not Connected";
                }

                // Only the part of the session id before the first underscore is sent, e.g.
                // "abc_123" becomes "abc"; an id without an underscore is sent whole.
                content = content + "\nSession : " + NaviService.FirestoreService.CurrentSessionId.Split("_")[0]; 

                // The ticket takes the typed name and email as requester, a fixed subject, and the
                // assembled text as its comment body.
                ZendeskTicket ticket = new ZendeskTicket();
                ticket.ticket.requester.name = name;
                ticket.ticket.requester.email = mail;
                ticket.ticket.subject = "Support";
                ticket.ticket.comment.body = content;

                // Signed-in users also get a custom field carrying their email.
                if (NaviService.ConnectSession.IsSignedIn)
                {
                    CustomField customField = new CustomField();
                    customField.id = 360033094234;
                    customField.value = mail;
                    ticket.ticket.custom_fields.Add(customField);
                }

                var client = new HttpClient();
                // The ticket object is serialized to JSON and sent as a UTF-8 request body.
                var zendeskPostData = new StringContent(JsonSerializer.Serialize(ticket), Encoding.UTF8, "application/json");

                // The API token comes from remote config; it is combined with a fixed account
                // string into Basic authorization credentials.
                var token = NaviApplication?.RemoteConfig?.GetString(RemoteConfigSettings.ConfigKeys.zendesk_api_token);
                var byteArray = Encoding.ASCII.GetBytes("support@helpdesk.example/token:" + token);

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(byteArray));
                // The post is awaited synchronously with .Result inside the click handler, so the
                // handler returns only after the response arrives.
                var response = client.PostAsync(HelpDeskTicketsUrl, zendeskPostData).Result;

                // Only 201 Created counts as success: the toast confirms it and the form closes,
                // which also triggers OnDismiss.
                if (response.StatusCode == System.Net.HttpStatusCode.Created)
                {
                    NaviService.ShowToastMsg(NaviService.GetResourceString(Resource.String.NaviSettings_UserSetting_PostFeedback_Success));
                    dialog.Dismiss();
                }
                else
                {
                    // On any other status the form stays open with its input intact, so the user
                    // can try again.
                    NaviService.ShowToastMsg(NaviService.GetResourceString(Resource.String.NaviSettings_UserSetting_PostFeedback_Error));
                }
            };

            dialog.GetButton((int)DialogButtonType.Negative).Click += delegate
            {
                dialog.Dismiss();
            };
        }

        /// <summary>
        /// Tells the user the app is out of date; OK opens the app's store listing, and both
        /// buttons close the prompt.
        /// </summary>
        private void ShowPromoteAppUpdate()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.PromoteAppUpdateStyle);
            builder.SetMessage(NaviService.GetResourceString(Resource.String.App_Not_Updated));
            builder.SetOnDismissListener(this);
            builder.SetPositiveButton(Android.Resource.String.Ok, (sender, e) =>
            {
                return;
            });
            builder.SetNegativeButton(Android.Resource.String.Cancel, (sender, e) =>
            {
                return;
            });

            AlertDialog dialog = builder.Create();
            dialog.Show();

            // This handler replaces the default click behaviour. It opens the store page for this
            // package through the navigation activity, then closes the prompt explicitly.
            dialog.GetButton((int)DialogButtonType.Positive).Click += (object sender, System.EventArgs e) =>
            {
                string appPackageName = NaviApplication.PackageName;
                Android.Net.Uri uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + appPackageName);
                Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);
                NaviApplication.NaviFormActivity.StartActivity(intent);
                dialog.Dismiss();
            };

            dialog.GetButton((int)DialogButtonType.Negative).Click += (object sender, System.EventArgs e) =>
            {
                dialog.Dismiss();
            };
        }

        /// <summary>
        /// Shows a single-message alert; its OK button also closes this status dialog fragment, and
        /// with it the status view.
        /// </summary>
        private void ShowAlartDialog(string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.PromoteAppUpdateStyle);
            builder.SetMessage(message);
            builder.SetPositiveButton(Android.Resource.String.Ok, (sender, e) =>
            {
                Dismiss();
            });

            builder.Create().Show();
        }

        /// <summary>
        /// Serves the pre-built fragments in list order instead of creating new ones; the page
        /// count equals the list length.
        /// </summary>
        public class CustomFragmentStatePagerAdapter : FragmentStateAdapter
        {
            private AgriBusNaviApplication NaviApplication { get; set; } = null;
            private List<Fragment> FragmentList { get; set; } = null;
            private List<string> FragmentKeyList { get; set; } = null;


            public CustomFragmentStatePagerAdapter(AgriBusNaviApplication naviApplication, FragmentActivity fragment, List<Fragment> fragmentList, List<string> keyList) : base(fragment)
            {
                NaviApplication = naviApplication;
                FragmentList = fragmentList;
                FragmentKeyList = keyList;
            }


            /// <summary>
            /// Returns the existing instance at the given position, so the pager and the outer
            /// fragment share the same page objects that UpdateStatus refreshes; an empty list
            /// yields null.
            /// </summary>
            public override Fragment CreateFragment(int position)
            {
                if (FragmentList.Count > 0)
                    return FragmentList[position];
                return null;
            }


            /// <summary>
            /// One page per fragment in the list; OnCreateDialog always adds at least the GNSS
            /// page.
            /// </summary>
            public override int ItemCount
            {
                get
                {
                    return FragmentList.Count;
                }
            }
        }
    }
}
