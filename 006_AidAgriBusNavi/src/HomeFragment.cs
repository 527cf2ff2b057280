/*
 * Drives the home screen as an AndroidX fragment: the toolbar and account icon, the startup,
 * offline and debug bars, and cards for the map and signal strength, the GNSS receiver source, the
 * correction-data source and the work width. Once the application's InitSettings step is done,
 * RefreshViews inflates the cards a single time, starts location, NMEA and sensor input, registers
 * a Bluetooth discovery receiver and starts a 5-second timer. That timer's UpdateCard callback
 * switches GNSS transports and refreshes the cards. Timer work runs off the UI thread, so view
 * changes are posted with RunOnUiThread. Dialogs write straight into NaviService.NaviSettings,
 * then push correction settings to an attached device and re-manage the correction client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AndroidX.Fragment.App;

using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.AppCompat.App;
using Android.Gms.Maps;
using Android.Graphics;
using Microsoft.AppCenter.Crashes;
using Android.Bluetooth;
using Android.Content;
using Com.Tomergoldst.Tooltips;
using Aid.AgriBusConnect;
using Aid.AgriBusCore;
using Aid.Navigation;
using Aid.GeoInfo;
using Android.Gms.Maps.Model;
using Microsoft.Maui.Networking;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Implements ToolTipsManager.ITipListener so the tooltip library calls OnTipDismissed on this
    /// fragment. Most state lives in the private view properties below. Each one is filled when its
    /// card is inflated and stays null before that, which is why many calls use null-conditional
    /// access.
    /// </summary>
    public class HomeFragment : AndroidX.Fragment.App.Fragment, ToolTipsManager.ITipListener
    {
        /// <summary>
        /// The application and host activity are cast once in OnCreate. The fragment can only be
        /// hosted by HomeActivity inside an AgriBusNaviApplication, because these casts throw
        /// otherwise.
        /// </summary>
        private AgriBusNaviApplication NaviApplication { get; set; }
        private HomeActivity HomeActivity { get; set; }
        /// <summary>
        /// Options menu captured in OnCreateOptionsMenu. SetUserIconToMenu returns without changes
        /// until it is set.
        /// </summary>
        private IMenu Menu { get; set; }
        private View StartUpStatusBarRL { get; set; }
        private TextView StartUpStatusBar { get; set; }
        private View StartUpStatusBarClose { get; set; }
        private ImageView StartUpStatusBarCloseButton { get; set; }
        /// <summary>
        /// Spinner shown in place of the start button while the navigation form is launching.
        /// OnStart makes it invisible again when the fragment comes back to the foreground.
        /// </summary>
        public View StartNaviFormButtonProgress { get; set; }
        private View StartNaviFormActivityBtn { get; set; }
        /// <summary>
        /// Created anew each time the tooltip is shown. DismissToolTips works on the latest
        /// instance and does nothing before the first one exists.
        /// </summary>
        private ToolTipsManager ToolTipsManager { get; set; }
        private View ToolTipsBackGround { get; set; }
        /// <summary>
        /// Values stored in HomeActivity.ShownToolTips. Zero means no pending tooltip, which is why
        /// the only step starts at 1.
        /// </summary>
        public enum ToolTipSteps
        {
            StartGuidance = 1
        }

        /// <summary>
        /// Bundle kept from OnCreate so it can be handed to GoogleMapController when the map card
        /// is inflated later. OnDestroy clears it.
        /// </summary>
        private Bundle SavedInstanceState { get; set; }
        /// <summary>
        /// Set when the start button launches the navigation form, so that OnStop leaves the
        /// correction-data stream running for that screen. OnStart resets it on every return.
        /// </summary>
        private bool GoingToNaviFormActivity { get; set; }
        private TextView OfflineBar { get; set; }
        private View OfflineBarDesc { get; set; }
        private View OfflineBarDescTap { get; set; }
        private TextView DebugMessageBar { get; set; }

        /// <summary>
        /// Wires the fragment to its host before any view exists. HomeActivity.HomeFragment points
        /// back here until OnDestroy clears it, and UpdateGoogleMapCard reads a null back-reference
        /// as a sign that the fragment is gone.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.NaviApplication = (AgriBusNaviApplication)this.Activity.Application;
            this.HomeActivity = (HomeActivity)this.Activity;
            this.HomeActivity.HomeFragment = this;
            this.SavedInstanceState = savedInstanceState;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflates without attaching (attachToRoot false), because the fragment manager adds
            // the returned view to the container itself.
            View rootView = inflater.Inflate(Resource.Layout.fragment_home, container, false);
            var toolbar = rootView.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            // Zero insets let the toolbar content start at the edge. The toolbar is then installed
            // as the activity's action bar with title and home icon hidden, and HasOptionsMenu
            // makes the framework call OnCreateOptionsMenu.
            toolbar.SetContentInsetsAbsolute(0, 0);
            // DrawerToggle
            this.HomeActivity.SetSupportActionBar(toolbar);
            this.HomeActivity.SupportActionBar.SetDisplayShowTitleEnabled(false);
            this.HomeActivity.SupportActionBar.SetDisplayShowHomeEnabled(false);
            this.HasOptionsMenu = true;
            // The drawer toggle makes the toolbar navigation button open the activity's drawer.
            // SyncState sets its icon to match the drawer's current state, and the listener
            // registration is skipped when DrawerLayout is null.
            AndroidX.AppCompat.App.ActionBarDrawerToggle toggle = new AndroidX.AppCompat.App.ActionBarDrawerToggle(
                    this.HomeActivity, this.HomeActivity?.DrawerLayout, toolbar, Resource.String.CommonTextOpen, Resource.String.CommonTextClose);
            this.HomeActivity?.DrawerLayout?.AddDrawerListener(toggle);
            toggle.SyncState();

            // The offline bar is shared: refresh errors, document errors and deep-link data also
            // write into it. Its description and tap-to-retry views appear only for the
            // unauthorized-server state in ShowOfflineBar.
            this.OfflineBar = rootView.FindViewById<TextView>(Resource.Id.OfflineBar);
            this.OfflineBarDesc = rootView.FindViewById(Resource.Id.OfflineBarDesc);
            this.OfflineBarDescTap = rootView.FindViewById(Resource.Id.OfflineBarDescTap);

            this.DebugMessageBar = rootView.FindViewById<TextView>(Resource.Id.DebugMessageBar);

            this.StartUpStatusBarRL = rootView.FindViewById(Resource.Id.StartUpStatusBarRL);
            this.StartUpStatusBar = rootView.FindViewById<TextView>(Resource.Id.StartUpStatusBar);
            
            // The start button is wired here, but only RefreshViews makes it visible, once
            // settings are initialised.
            this.StartNaviFormActivityBtn = rootView.FindViewById(Resource.Id.StartNaviFormActivityBtn);
            this.StartNaviFormActivityBtn.Click += this.StartNaviFormActivityBtn_Click;
            this.StartNaviFormButtonProgress = rootView.FindViewById(Resource.Id.StartNaviFormButtonProgress);

            this.OfflineBarDescTap.Click += OfflineBarDescTap_Click;

            // The X icon stays hidden, while its surrounding area still handles clicks by calling
            // RefreshViews. That hides the status bar only if startup has reached InitSettings or
            // the activity forces it.
            this.StartUpStatusBarCloseButton = rootView.FindViewById<ImageView>(Resource.Id.StartUpStatusBarCloseButton);
            this.StartUpStatusBarCloseButton.Visibility = ViewStates.Gone;
            this.StartUpStatusBarClose = rootView.FindViewById(Resource.Id.StartUpStatusBarClose);
            this.StartUpStatusBarClose.Click += this.StartUpStatusBarClose_Click;

            // The how-to card is inflated at once from the root view. The other cards wait for
            // InflateCardLayout after startup.
            this.InflateHowToCard(rootView);

            // Dimming view shown while the tooltip is up. Its visibility also serves as the
            // already-shown check in ShowToolTipOnWindowFocusChanged, and OnTipDismissed hides it.
            this.ToolTipsBackGround = rootView.FindViewById<View>(Resource.Id.ToolTipsBackGround);

            return rootView;
        }

        /// <summary>
        /// RetrieveInfo runs here, after OnCreateView, so it restores flags onto HomeActivity and
        /// re-arms the tooltip only once the fragment's views exist.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            this.RetrieveInfo(savedInstanceState);
        }

        /// <summary>
        /// Runs on every return to the screen. It hides the launch spinner and refreshes views only
        /// once the application's whole startup sequence is finished. It also clears the
        /// navigation-form flag, forwards onStart to the MapView as the Maps API requires, and
        /// resumes the timer.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            if (this.StartNaviFormButtonProgress != null)
            {
                this.StartNaviFormButtonProgress.Visibility = ViewStates.Invisible;
            }
            if (this.NaviApplication.HasFinisedStartUpSequence)
            {
                this.RefreshViews();
            }
            GoingToNaviFormActivity = false;

            this.GoogleMapController?.MapView.OnStart();
            if (this.UpdateTimer != null)
            {
                // Change(0, 5000) fires UpdateCard immediately and then every 5000 ms. The timer
                // exists only after InflateCardLayoutAfterDisplayedHome has run, so the first
                // starts skip this.
                this.UpdateTimer.Change(0, 5000);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            this.GoogleMapController?.MapView.OnResume();
        }

        /// <summary>
        /// MapView lifecycle calls mirror the fragment's own: resume after base.OnResume, pause and
        /// stop before the base call.
        /// </summary>
        public override void OnPause()
        {
            this.GoogleMapController?.MapView.OnPause();
            base.OnPause();
        }

        public override void OnStop()
        {
            this.GoogleMapController?.MapView.OnStop();
            if (this.UpdateTimer != null)
            {
                // Change(-1, -1) sets both due time and period to Timeout.Infinite. This suspends
                // callbacks without disposing the timer, so OnStart can resume the same instance.
                this.UpdateTimer.Change(-1, -1);
            }
            // Correction data keeps streaming only when the user is leaving for the navigation
            // form. Any other stop, such as backgrounding the app, closes the client.
            if (GoingToNaviFormActivity == false)
            {
                this.NaviApplication.NaviService?.StopGnssCorrectionDataStreamClient();
            }
            base.OnStop();
        }

        /// <summary>
        /// Stops the location updates that InflateCardLayoutAfterDisplayedHome started.
        /// </summary>
        public override void OnDestroyView()
        {
            this.NaviApplication.NaviService?.StopLocationUpdate();
            base.OnDestroyView();

        }

        /// <summary>
        /// Tears down what this fragment set up: the tooltip, the activity back-reference, the
        /// Bluetooth receiver and the map event handlers, before destroying the MapView. Clearing
        /// HomeFragment first makes a late timer callback's UI work in UpdateGoogleMapCard return
        /// early.
        /// </summary>
        public override void OnDestroy()
        {
            this.DismissToolTips();
            this.HomeActivity.HomeFragment = null;

            this.SavedInstanceState = null;
            if (this.BtBroadcastReceiver != null)
            {
                // One UnregisterReceiver call removes the receiver for all four intent filters it
                // was registered with. Nulling the field lets a later
                // InflateCardLayoutAfterDisplayedHome register a fresh one.
                this.HomeActivity?.UnregisterReceiver(this.BtBroadcastReceiver);
                this.BtBroadcastReceiver = null;
            }
            if (this.GoogleMapController != null)
            {
                this.GoogleMapController.MapReady -= GoogleMapController_MapReady;
                this.GoogleMapController.MapFinish -= GoogleMapController_MapFinish;
                // CameraIdle is attached only in GoogleMapController_MapReady, so it is detached
                // only when the map got that far.
                if (this.GoogleMapController.GoogleMap != null)
                {
                    this.GoogleMapController.GoogleMap.CameraIdle -= GoogleMapController_CameraIdle;
                }
            }
            this.GoogleMapController?.MapView.OnDestroy();
            base.OnDestroy();
        }

        /// <summary>
        /// The three keys written here are the same ones RetrieveInfo reads back when the fragment
        /// is recreated.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            this.PreservateInfo(outState);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// The menu reference is kept because SetUserIconToMenu may run later, after startup
        /// finishes or when a download completes.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.home_menu, menu);
            this.Menu = menu;
            this.SetUserIconToMenu();
        }

        /// <summary>
        /// Only the account item is handled here, by pushing AccountFragment through HomeActivity.
        /// The base call still runs for every item.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch(item.ItemId)
            {
                case Resource.Id.AccountMenuItem:
                    this.HomeActivity.StartFragment(new AccountFragment(), null);
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Public so the host can call it as startup steps complete. Before InitSettings is
        /// reached, and unless the activity forces the bar hidden, it only updates the progress
        /// text. Afterwards it inflates cards, starts services and refreshes every bar and card.
        /// Each Show method posts to the UI thread in call order, so a later message, such as a
        /// refresh error, replaces an earlier offline message in the shared OfflineBar.
        /// </summary>
        public void RefreshViews()
        {
            if (this.NaviApplication.StartUpFinished.HasFlag(AgriBusNaviApplication.StartUpSequence.InitSettings) || this.HomeActivity.HideStartUpStatusBarForce)
            {
                // Safe to call repeatedly: card inflation, receiver registration and timer
                // creation are each guarded. The service start calls inside it are made again on
                // every refresh.
                this.InflateCardLayoutAfterDisplayedHome();
                this.StartUpStatusBarRL.Visibility = ViewStates.Gone;
                this.StartNaviFormActivityBtn.Visibility = ViewStates.Visible;
                this.ShowOfflineBar();
                this.ShowRefreshErrorBar();
                this.ShowOrHideDebugMessageBar();
                this.ShowCancelBillingDialog();
                this.SetCardContents();
                this.SetUserIconToMenu();
            }
            else
            {
                // Builds a four-slot progress marker, one slot per startup flag, in the order user
                // and token, plan, Firestore, settings. Example: with only UserAndTokenInfo and
                // PlanFixation set, the bar shows the fetching text followed by [**__].
                string str1 = this.GetString(Resource.String.HomeFragmentFetchingFromAgriBusServer);
                bool done1 = this.NaviApplication.StartUpFinished.HasFlag(AgriBusNaviApplication.StartUpSequence.UserAndTokenInfo);
                bool done2 = this.NaviApplication.StartUpFinished.HasFlag(AgriBusNaviApplication.StartUpSequence.PlanFixation);
                bool done3 = this.NaviApplication.StartUpFinished.HasFlag(AgriBusNaviApplication.StartUpSequence.ReadyToAccessFirestore);
                bool done4 = this.NaviApplication.StartUpFinished.HasFlag(AgriBusNaviApplication.StartUpSequence.InitSettings);

                string str5 = string.Empty;
                str5 += done1 ? "*" : "_";
                str5 += done2 ? "*" : "_";
                str5 += done3 ? "*" : "_";
                str5 += done4 ? "*" : "_";

                this.StartUpStatusBar.Text = str1 + " [" + str5 + "]";
            }
        }

        /// <summary>
        /// Replaces the account menu icon with the user's picture. It gives up until user info is
        /// loaded, when the icon kind is IconEnum.M, when there is no icon URL, or when the menu
        /// item does not exist yet. The bitmap is cached on HomeActivity, so later calls and
        /// recreated fragments reuse it instead of downloading again.
        /// </summary>
        private void SetUserIconToMenu()
        {
            if (this.NaviApplication.StartUpFinished.HasFlag(AgriBusNaviApplication.StartUpSequence.UserAndTokenInfo) == false)
            {
                return;
            }
            if (this.NaviApplication.NaviService?.AccountManager?.UserInfo?.Icon ==
                    Connect.Manager.Client.Model.UserInfo.IconEnum.M)
            {
                return;
            }
            if (this.NaviApplication.NaviService?.AccountManager?.UserInfo?.IconUrl == null)
            {
                return;
            }
            IMenuItem item = this.Menu?.FindItem(Resource.Id.AccountMenuItem);
            if (item == null)
            {
                return;
            }
            Android.Graphics.Bitmap downloaded = this.HomeActivity.UserIconBitmap;

            if (downloaded == null)
            {
                // The handler stores the downloaded bitmap in the activity cache first and then
                // posts the icon change to the UI thread, using the menu item captured before the
                // download.
                DownloadTask t = new DownloadTask();
                t.Execute(this.NaviApplication.NaviService?.AccountManager?.UserInfo?.IconUrl);
                t.DownloadDone += (sender, e) =>
                {
                    this.HomeActivity.UserIconBitmap = t.Result;
                    this.Activity?.RunOnUiThread(() =>
                    {
                        item?.SetIcon(new Android.Graphics.Drawables.BitmapDrawable(this.Resources, t.Result));
                    });
                    Android.Util.Log.Debug("____Icon", "Downloaded");
                };
            }
            else
            {
                item?.SetIcon(new Android.Graphics.Drawables.BitmapDrawable(this.Resources, downloaded));
            }
        }

        /// <summary>
        /// FYI card views. SetCardContents fills them and shows the card only for some
        /// device-relayed (ViaG2) correction sources.
        /// </summary>
        private CardView FYI_Card { get; set; }
        private TextView FYI_Title { get; set; }
        private TextView FYI_Description { get; set; }
        private TextView FYI_CardText { get; set; }
        private View FYI_OverFlow { get; set; }

        private ProgressBar FYI_ProgressBar { get; set; }
        private TextView FYI_ProgressText { get; set; }

        private CardView HowToCard { get; set; }
        /// <summary>
        /// Set by the first InflateCardLayout call. It stops the view stubs from being inflated
        /// twice and makes SetCardContents wait until the card views exist.
        /// </summary>
        private bool IsCompleteDeployCards { get; set; }

        /// <summary>
        /// Inflates the how-to card from the fragment's own root view. The image and the text both
        /// open the online manual, and the overflow icon opens the popup menu handled by
        /// MakePopUpMenu.
        /// </summary>
        private void InflateHowToCard(View view)
        {
            var viewStub = view.FindViewById<ViewStub>(Resource.Id.HowToCardBase);
            this.HowToCard = (CardView)viewStub.Inflate();
            var howToCardImage = this.HowToCard.FindViewById(Resource.Id.HowToCardImage);
            howToCardImage.Click += (sender, e) =>
            {
                this.HomeActivity.StartWebViewActivity(HomeActivity.WebViewRequestCodes.OnLineManual);
            };
            var howToCardText = this.HowToCard.FindViewById(Resource.Id.HowToCardText);
            howToCardText.Click += (sender, e) =>
            {
                this.HomeActivity.StartWebViewActivity(HomeActivity.WebViewRequestCodes.OnLineManual);
            };
            var howToCardOverFlow = this.HowToCard.FindViewById(Resource.Id.HowToCardOverFlow);
            howToCardOverFlow.Click += (sender, e) =>
            {
                this.MakePopUpMenu(Resource.Menu.home_popup_menu, howToCardOverFlow);
            };
        }

        /// <summary>
        /// Finds the stub through the activity rather than a root view, so it must run after the
        /// fragment view is attached. A ViewStub can be inflated only once, which the guard in
        /// InflateCardLayout ensures. The progress bar starts invisible, and the card text opens
        /// the web view with the OffDevice request code.
        /// </summary>
        private void InflateFyiCard()
        {
            var viewStub = this.Activity?.FindViewById<ViewStub>(Resource.Id.FYI_CardBase);
            this.FYI_Card = (CardView)viewStub.Inflate();
            this.FYI_Title = this.FYI_Card.FindViewById<TextView>(Resource.Id.FYI_Title);
            this.FYI_Description = this.FYI_Card.FindViewById<TextView>(Resource.Id.FYI_Description);
            this.FYI_ProgressBar = this.FYI_Card.FindViewById<ProgressBar>(Resource.Id.FYI_ProgressBar);
            this.FYI_ProgressText = this.FYI_Card.FindViewById<TextView>(Resource.Id.FYI_ProgressText);
            this.FYI_CardText = this.FYI_Card.FindViewById<TextView>(Resource.Id.FYI_CardText);
            this.FYI_OverFlow = this.FYI_Card.FindViewById(Resource.Id.FYI_CardOverFlow);

            this.FYI_ProgressBar.Visibility = ViewStates.Invisible;
            this.FYI_CardText.Click += (sender, e) =>
            {
                this.HomeActivity.StartWebViewActivity(HomeActivity.WebViewRequestCodes.OffDevice);
            };
            this.FYI_OverFlow.Click += (sender, e) =>
            {
                return;
            };
        }

        /// <summary>
        /// Starts the live part of the screen once startup allows it. Card inflation is posted to
        /// the UI thread; when this is called on the UI thread, RunOnUiThread runs it at once, so a
        /// following SetCardContents sees IsCompleteDeployCards already set. NMEA, location and
        /// sensor input are then started, and the receiver and timer are created on the first call
        /// only.
        /// </summary>
        public void InflateCardLayoutAfterDisplayedHome()
        {
            this.Activity.RunOnUiThread(() =>
            {
                this.InflateCardLayout();
            });
            this.NaviApplication.NaviService?.AddNmeaListener();
            this.NaviApplication.NaviService?.StartLocationUpdate();
            this.NaviApplication.NaviService?.InitNavigationSensor();
            // One receiver instance is registered for found devices, discovery start, discovery
            // finish and bond-state changes. OnDestroy unregisters it once for all four.
            if (this.BtBroadcastReceiver == null)
            {
                this.BtBroadcastReceiver = new BluetoothDeviceDiscovery();
                this.Activity.RegisterReceiver(this.BtBroadcastReceiver, new IntentFilter(BluetoothDevice.ActionFound));
                this.Activity.RegisterReceiver(this.BtBroadcastReceiver, new IntentFilter(BluetoothAdapter.ActionDiscoveryStarted));
                this.Activity.RegisterReceiver(this.BtBroadcastReceiver, new IntentFilter(BluetoothAdapter.ActionDiscoveryFinished));
                this.Activity.RegisterReceiver(this.BtBroadcastReceiver, new IntentFilter(BluetoothDevice.ActionBondStateChanged));
            }
            if (this.UpdateTimer == null)
            {
                // The Timer callback runs on a thread-pool thread. That is why UpdateCard, and
                // every method it calls, posts view changes through RunOnUiThread.
                this.UpdateTimer = new System.Threading.Timer(UpdateCard, null, 0, 5000);
            }
        }
        private System.Threading.Timer UpdateTimer { get; set; }

        /// <summary>
        /// Order matters here: the width, interval and correction-data views are looked up inside
        /// GnssSourceCard, so InflateGnssSourceCard must come before them. The flag is set before
        /// inflating, so a repeated call returns at once.
        /// </summary>
        private void InflateCardLayout()
        {
            if (this.IsCompleteDeployCards)
            {
                return;
            }
            this.IsCompleteDeployCards = true;
            this.InflateGoogleMapCard();
            this.InflateGnssSourceCard();
            this.InflateWidthAndIntervalCard();
            this.InflateNtripClientCard();
            this.InflateFyiCard();
        }

        /// <summary>
        /// Returns until the cards exist. The how-to card is hidden once the campaign controller
        /// says so. The FYI card is shown, and a campaign event is logged, only for the
        /// UserDefined, Virtualport, Ntrip and fourth listed ViaG2 sources; LoRaViaG2, VRS34ViaG2
        /// and every other source hide it. The GNSS source and correction status texts are
        /// refreshed afterwards.
        /// </summary>
        private void SetCardContents()
        {
            if (this.IsCompleteDeployCards == false)
            {
                return;
            }
            this.Activity.RunOnUiThread(() =>
            {
                if (NaviApplication.CampaignController.HideHowToCard)
                {
                    this.HowToCard.Visibility = ViewStates.Gone;
                }
                switch (this.NaviApplication.NaviService?.NaviSettings.CurrentGnssCorrectionSetting.DataSource)
                {
                    case GnssCorrectionDataSourceEnum.UserDefinedViaG2:
                    case GnssCorrectionDataSourceEnum.VirtualportViaG2:
                    case GnssCorrectionDataSourceEnum.NtripViaG2:
                    case GnssCorrectionDataSourceEnum.HokurenViaG2:
                        this.FYI_Card.Visibility = ViewStates.Visible;
                        this.FYI_Title.Text = this.HomeActivity.GetString(Resource.String.FYI_CardTitle);
                        this.FYI_Description.Text = this.HomeActivity.GetString(Resource.String.FYI_DescriptionText);
                        this.FYI_CardText.Text = this.HomeActivity.GetString(Resource.String.CardText);
                        NaviApplication.FirebaseEventLogger.SendCampaignEvent("DataSource_OnDevice", true);
                        break;
                    default:
                        this.FYI_Card.Visibility = ViewStates.Gone;
                        break;
                }
            });
            this.SetGnssSourceOptionToCard();
            this.SetNtripStatusToCard();
        }

        /// <summary>
        /// Asks for confirmation before hiding a card. Only the how-to card has a persisted hide
        /// flag; confirming for any other card just re-runs SetCardContents. The builder is
        /// prepared on the calling thread, and the dialog is created and shown on the UI thread.
        /// </summary>
        private void HideCardConfirmDialog(CardView card)
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.HomeActivity);
            dialogBuilder.SetMessage(this.GetString(Resource.String.ConfirmTextHideFromHelp));
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) =>
            {
                if (card == this.HowToCard)
                {
                    this.NaviApplication.CampaignController.SetHideHowToCard(true);
                }
                this.SetCardContents();
            });
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) =>
            {
                return;
            });
            this.Activity.RunOnUiThread(() =>
            {
                dialogBuilder.Create().Show();
            });
        }

        /// <summary>
        /// Timer callback, every 5 s while started. It makes the GNSS transport match the selected
        /// source, updates the map and signal views, lets the correction client reconnect if
        /// needed, and redraws both status texts.
        /// </summary>
        private void UpdateCard(object state)
        {
            this.ManageGnssSourceConnection();
            this.UpdateGoogleMapCard();
            this.SetGnssSourceOptionToCard();
            this.NaviApplication.NaviService?.ManageNtripClientConnection();
            this.SetNtripStatusToCard();
        }

        private CardView MapCard { get; set; }

        private MapView MapView { get; set; }
        private TextView MapViewStrengthText { get; set; }
        private TextView MapViewStrengthText2 { get; set; }
        private TextView GpsSenserNameText { get; set; }
        private ImageView GnssStatusImage { get; set; }

        /// <summary>
        /// Owns the map shown in MapView. It is created in InflateGoogleMapCard with the saved
        /// bundle, and each lifecycle override forwards to its MapView when the controller exists.
        /// </summary>
        private GoogleMapController GoogleMapController { get; set; }

        private LatLngBounds ItemsBounds { get; set; }
        /// <summary>
        /// Appends the device model to the sensor label text from the layout, wires the share
        /// button, and creates the map controller. Loading of nearby fields starts only when the
        /// controller raises MapReady.
        /// </summary>
        private void InflateGoogleMapCard()
        {
            var viewStub = this.Activity?.FindViewById<ViewStub>(Resource.Id.MapViewCardBase);
            this.MapCard = (CardView)viewStub.Inflate();

            this.MapView = this.MapCard?.FindViewById<MapView>(Resource.Id.MapView);
            this.MapViewStrengthText = this.MapCard?.FindViewById<TextView>(Resource.Id.MapViewStrength);
            this.MapViewStrengthText2 = this.MapCard?.FindViewById<TextView>(Resource.Id.MapViewStrength2);
            this.GpsSenserNameText = this.MapCard?.FindViewById<TextView>(Resource.Id.MapViewTextView3);
            this.GpsSenserNameText.Text = this.GpsSenserNameText.Text + " " + Microsoft.Maui.Devices.DeviceInfo.Model;
            this.GnssStatusImage = this.MapCard?.FindViewById<ImageView>(Resource.Id.MapGpsGnssStatus);

            View shareLocationView = this.MapCard?.FindViewById<ImageView>(Resource.Id.ShareLocationFB);
            shareLocationView.Click += (sender, e) =>
            {
                this.ShowShareLocationDialog();
            };

            this.GoogleMapController = new GoogleMapController(this.HomeActivity, this.SavedInstanceState, this.MapView);
            this.GoogleMapController.MapReady += GoogleMapController_MapReady;
            this.GoogleMapController.MapFinish += GoogleMapController_MapFinish;
        }

        public void HideMapView()
        {
            this.MapView.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Attaches the camera-idle handler. If nearby fields were already loaded in this activity
        /// it just hides the loading overlay; otherwise it loads them in the background. Loading
        /// needs a last known location, and if the one lookup finds none, the overlay stays
        /// visible.
        /// </summary>
        private void GoogleMapController_MapReady(object sender, EventArgs e)
        {
            this.GoogleMapController.GoogleMap.CameraIdle += GoogleMapController_CameraIdle;
            var progress = this.MapCard?.FindViewById(Resource.Id.ProgressLoadingMap);
            var loadingfield = this.MapCard?.FindViewById(Resource.Id.LoadingFieldLayout);
            var status = this.MapCard?.FindViewById<TextView>(Resource.Id.LoadingFieldStatus);
            if (this.HomeActivity.LoadedAroundFieldData)
            {
                progress.Visibility = ViewStates.Invisible;
                loadingfield.Visibility = ViewStates.Invisible;
            }
            else
            {
                Task.Run(async () =>
                {
                    if (GoogleMapController.LastKnownLocation == null)
                    {
                        await GoogleMapController.GetLastKnownLocationAsync();
                    }
                    if (GoogleMapController.LastKnownLocation != null)
                    {
                        var lp = new LatLonPoint(GoogleMapController.LastKnownLocation.Latitude, GoogleMapController.LastKnownLocation.Longitude, 0);
                        var utmpoint = lp.ToUtmPoint();
                        // Nearby fields and reference lines are fetched in pages of 10, with the
                        // page count taken from the number of own and followed sessions. Example:
                        // 23 own and 4 followed sessions give max = 27 / 10 = 2 by integer
                        // division, so pages at offsets 0, 10 and 20 are requested.
                        var dbFetchedNumber = 10;
                        var max = (this.NaviApplication.NaviService.FirestoreService.SessionIds.Count + this.NaviApplication.NaviService.FirestoreService.FollowUsersSessionIds.Count) / dbFetchedNumber;
                        for (int i = 0; i < max + 1; i++)
                        {
                            var actf = this.NaviApplication.NaviService.FirestoreService.GetAroundFields(utmpoint, 300, false, i * dbFetchedNumber, dbFetchedNumber);
                            var actr = this.NaviApplication.NaviService.FirestoreService.GetAroundRefLines(utmpoint, 300, false, i * dbFetchedNumber, dbFetchedNumber);
                            await Task.WhenAll(actf, actr);
                            this.HomeActivity?.RunOnUiThread(() =>
                            {
                                // Progress is the loop index divided by max + 1, as a percentage
                                // with two decimals. For example, an index of 1 with three pages
                                // gives 33.33. The overlay is hidden when the loop ends, not at
                                // 100%.
                                float per = ((float)i / (float)(max + 1)) * 100f;
                                status.Text = per.ToString("F2") + "%";
                            });
                        }
                        // Recorded on the activity and saved in instance state, so a recreated
                        // fragment skips the reload.
                        this.HomeActivity.LoadedAroundFieldData = true;
                        this.HomeActivity?.RunOnUiThread(() =>
                        {
                            ((View)status).Visibility = ViewStates.Invisible;
                            progress.Visibility = ViewStates.Invisible;
                            loadingfield.Visibility = ViewStates.Invisible;
                        });
                    }
                });
            }
        }

        private void GoogleMapController_MapFinish(object sender, EventArgs e)
        {

        }

        private void GoogleMapController_CameraIdle(object sender, EventArgs e)
        {

        }

        private AndroidX.CardView.Widget.CardView GnssSourceCard { get; set; }
        private TextView GnssSourceTextVal { get; set; }
        private TextView GnssSourceTextVal2 { get; set; }
        private View GnssSourceOptionBtn { get; set; }
        private RadioGroup GnssSourceRadioGroup { get; set; }
        private RadioGroup BtDevicesRadioGroup { get; set; }
        /// <summary>
        /// Devices kept in the same order as the radio buttons added to BtDevicesRadioGroup. Each
        /// button's Id equals its index here, and GnssOptionChange relies on that to find the
        /// chosen device.
        /// </summary>
        private List<BluetoothDevice> ListedOnRadioGroup { get; set; }

        /// <summary>
        /// Created and registered once per fragment in InflateCardLayoutAfterDisplayedHome. The
        /// Bluetooth option dialog subscribes to its events only while it is open.
        /// </summary>
        private BluetoothDeviceDiscovery BtBroadcastReceiver { get; set; }

        private TextView EmptyState { get; set; }
        private Button ScanBtn { get; set; }
        private ProgressBar ScanProgress { get; set; }

        /// <summary>
        /// Set when the matching option dialog is populated, and read again by GnssOptionChange
        /// when OK is pressed.
        /// </summary>
        private Spinner UsbSerialBaudrateSpinner { get; set; }
        private ExtendedEditText TcpPortHostEditText { get; set; }
        private ExtendedEditText TcpPortPortEditText { get; set; }

        /// <summary>
        /// The detail button opens the options for the current source, and the change button opens
        /// source selection. This card also hosts the correction and width/interval views that
        /// later inflate methods look up.
        /// </summary>
        private void InflateGnssSourceCard()
        {
            var viewStub = this.Activity?.FindViewById<ViewStub>(Resource.Id.GnssSourceBase);
            this.GnssSourceCard = (AndroidX.CardView.Widget.CardView)viewStub.Inflate();

            this.GnssSourceTextVal = this.GnssSourceCard?.FindViewById<TextView>(Resource.Id.GnssSourceText);
            this.GnssSourceTextVal2 = this.GnssSourceCard?.FindViewById<TextView>(Resource.Id.GnssSourceText2);
            this.GnssSourceOptionBtn = this.GnssSourceCard?.FindViewById(Resource.Id.GnssSourceDetail);
            this.GnssSourceOptionBtn.Click += (sender, e) =>
            {
                this.ShowGnssSourceOptionDialog();
            };
            View changeButton = this.GnssSourceCard?.FindViewById(Resource.Id.GnssSourceChange);
            changeButton.Click += (sender, e) =>
            {
                this.ShowSelectGnssSourceDialog();
            };
        }

        /// <summary>
        /// The dialog content is given as a layout id, so its views exist only after Show. That is
        /// why the radio-group lookup and the initial selection come after dialog.Show. OK goes to
        /// GnssSourceChange, which reads the GnssSourceRadioGroup field set here.
        /// </summary>
        private void ShowSelectGnssSourceDialog()
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.Activity);
            dialogBuilder.SetView(Resource.Layout.GnssSourceSelectionLayout);
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, this.GnssSourceChange);
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) =>
            {
                return;
            });
            this.Activity?.RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();
                dialog.Show();
                this.GnssSourceRadioGroup = dialog.FindViewById<RadioGroup>(Resource.Id.GnssSourceRadioGroup);
                this.SetGnssSourceValue();
                var plan = this.NaviApplication.NaviService.AccountManager.MyPlan;
                // On the five free plans, the Bluetooth SPP, USB serial, TCP server and GPlusR
                // choices are disabled, greyed and marked with (*), and both upgrade notices are
                // shown. The current source is checked before this runs, so a saved source among
                // these still appears selected.
                if (plan == PlanEnum.Free || plan == PlanEnum.FreeNoRegist || plan == PlanEnum.FreeRegist || plan == PlanEnum.CsFree || plan == PlanEnum.MfFree)
                {
                    var unavailable1 = dialog.FindViewById<TextView>(Resource.Id.GnssSourceRadioButton3);
                    var unavailable2 = dialog.FindViewById<TextView>(Resource.Id.GnssSourceRadioButton5);
                    var unavailable3 = dialog.FindViewById<TextView>(Resource.Id.GnssSourceRadioButtonNmea);
                    var unavailable4 = dialog.FindViewById<TextView>(Resource.Id.GnssSourceRadioButtonM56);
                    unavailable1.Enabled = unavailable2.Enabled = unavailable3.Enabled = unavailable4.Enabled = false;
                    unavailable1.Text = unavailable1.Text + " (*)";
                    unavailable2.Text = unavailable2.Text + " (*)";
                    unavailable3.Text = unavailable3.Text + " (*)";
                    unavailable4.Text = unavailable4.Text + " (*)";
                    unavailable1.SetTextColor(Color.DimGray);
                    unavailable2.SetTextColor(Color.DimGray);
                    unavailable3.SetTextColor(Color.DimGray);
                    unavailable4.SetTextColor(Color.DimGray);
                    dialog.FindViewById<TextView>(Resource.Id.PlanUpNotifyFGnss).Visibility = dialog.FindViewById<TextView>(Resource.Id.PlanUpNotifyMGnss).Visibility = ViewStates.Visible;
                }
                // The Auto choice is hidden for every plan.
                dialog.FindViewById(Resource.Id.GnssSourceRadioButtonAuto).Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// Maps the saved source to its radio button. The button ids do not follow the enum order
        /// (G2 is button 4, BluetoothSpp button 3), so this table must stay the exact inverse of
        /// GnssSourceChange. Any unlisted value, including Auto, checks the internal receiver.
        /// </summary>
        private void SetGnssSourceValue()
        {
            switch (this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                case GnssSourceEnum.Gplus:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButton1).Checked = true;
                    break;
                case GnssSourceEnum.G2:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButton4).Checked = true;
                    break;
                case GnssSourceEnum.GMini:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButton2).Checked = true;
                    break;
                case GnssSourceEnum.GMiniRSeries:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButtonSIM8).Checked = true;
                    break;
                case GnssSourceEnum.Internal:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButtonInternal).Checked = true;
                    break;
                case GnssSourceEnum.BluetoothSpp:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButton3).Checked = true;
                    break;
                case GnssSourceEnum.UsbSerial:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButton5).Checked = true;
                    break;
                case GnssSourceEnum.TcpServer:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButtonNmea).Checked = true;
                    break;
                case GnssSourceEnum.GPlusR:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButtonM56).Checked = true;
                    break;
                default:
                    this.GnssSourceRadioGroup.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButtonInternal).Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Reverse of SetGnssSourceValue. With nothing checked, CheckedRadioButtonId is -1 and the
        /// default branch selects Internal. The setting is written only when it differs; the card
        /// text updates at once, but the transport switch waits for the next timer tick in
        /// ManageGnssSourceConnection.
        /// </summary>
        private void GnssSourceChange(object sender, DialogClickEventArgs e)
        {
            GnssSourceEnum newGnssSource;
            switch (this.GnssSourceRadioGroup.CheckedRadioButtonId)
            {
                case Resource.Id.GnssSourceRadioButton1:
                    newGnssSource = GnssSourceEnum.Gplus;
                    break;
                case Resource.Id.GnssSourceRadioButton4:
                    newGnssSource = GnssSourceEnum.G2;
                    break;
                case Resource.Id.GnssSourceRadioButton2:
                    newGnssSource = GnssSourceEnum.GMini;
                    break;
                case Resource.Id.GnssSourceRadioButtonSIM8:
                    newGnssSource = GnssSourceEnum.GMiniRSeries;
                    break;
                case Resource.Id.GnssSourceRadioButton3:
                    newGnssSource = GnssSourceEnum.BluetoothSpp;
                    break;
                case Resource.Id.GnssSourceRadioButton5:
                    newGnssSource = GnssSourceEnum.UsbSerial;
                    break;
                case Resource.Id.GnssSourceRadioButtonNmea:
                    newGnssSource = GnssSourceEnum.TcpServer;
                    break;
                case Resource.Id.GnssSourceRadioButtonM56:
                    newGnssSource = GnssSourceEnum.GPlusR;
                    break;
                case Resource.Id.GnssSourceRadioButtonAuto:
                    newGnssSource = GnssSourceEnum.Auto;
                    break;
                default:
                    newGnssSource = GnssSourceEnum.Internal;
                    break;
            }
            if (newGnssSource != this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource = newGnssSource;
                this.SetGnssSourceOptionToCard();
            }
        }

        /// <summary>
        /// Picks the option layout by source: one Bluetooth layout for all six Bluetooth-based
        /// sources, separate ones for USB serial and the TCP server, and no dialog at all for
        /// Internal. Whenever the dialog closes, the receiver handlers are detached; removing a C#
        /// event handler that was never added has no effect.
        /// </summary>
        private void ShowGnssSourceOptionDialog()
        {
            int id = 0;
            switch (this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                case GnssSourceEnum.Internal:
                    return;
                case GnssSourceEnum.Gplus:
                case GnssSourceEnum.BluetoothSpp:
                case GnssSourceEnum.GMini:
                case GnssSourceEnum.G2:
                case GnssSourceEnum.GPlusR:
                case GnssSourceEnum.GMiniRSeries:
                    id = Resource.Layout.GnssSourceBluetoothOption;
                    break;
                case GnssSourceEnum.UsbSerial:
                    id = Resource.Layout.GnssSourceUsbSerialOption;
                    break;
                case GnssSourceEnum.TcpServer:
                    id = Resource.Layout.GnssSourceTcpPortOption;
                    break;
            }
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.Activity);
            dialogBuilder.SetView(id);
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, this.GnssOptionChange);
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) =>
            {
                return;
            });
            this.Activity?.RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();
                dialog.Show();
                dialog.DismissEvent += (sender, e) =>
                {
                    this.BtBroadcastReceiver.OnDeviceFounded -= this.OnDeviceFounded;
                    this.BtBroadcastReceiver.OnDiscoveryStatusChanged -= this.OnDiscoveryStatusChanged;
                    this.BtBroadcastReceiver.OnChangeBondStatus -= this.OnChangeBondStatus;
                };
                this.SetGnssSourceOptionValueToDialog(dialog);
            });
        }

        /// <summary>
        /// Fills the option dialog after Show. For Bluetooth sources it resets the device list,
        /// lists the saved device first and checked, subscribes to receiver events and starts a
        /// fresh discovery. For USB serial it selects the saved baud rate, and for TCP it fills
        /// host and port with live validation. Other sources return and leave the dialog as
        /// inflated.
        /// </summary>
        private void SetGnssSourceOptionValueToDialog(AlertDialog dialog)
        {
            switch (this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                case GnssSourceEnum.Gplus:
                case GnssSourceEnum.BluetoothSpp:
                case GnssSourceEnum.GMini:
                case GnssSourceEnum.G2:
                case GnssSourceEnum.GPlusR:
                case GnssSourceEnum.GMiniRSeries:
                {
                    this.BtDevicesRadioGroup = dialog.FindViewById<RadioGroup>(Resource.Id.BtDeviceRadioGroup);
                    this.BtDevicesRadioGroup.Visibility = ViewStates.Visible;
                    this.EmptyState = dialog.FindViewById<TextView>(Resource.Id.GnssBtOptionEmpty);
                    this.EmptyState.Visibility = ViewStates.Visible;
                    this.ScanBtn = dialog.FindViewById<Button>(Resource.Id.GnssBtOptionScan);
                    this.ScanProgress = dialog.FindViewById<ProgressBar>(Resource.Id.GnssBtOptionScanProgress);
                    // Discovery is started further down, so the scan button is hidden and the
                    // spinner shown up front. OnDiscoveryStatusChanged swaps them back when
                    // discovery finishes.
                    this.ScanBtn.Visibility = ViewStates.Gone;
                    this.ScanProgress.Visibility = ViewStates.Visible;
                    // Manual rescan: any running discovery is cancelled first, then a new one is
                    // started.
                    this.ScanBtn.Click += (sender, e) =>
                    {
                        if (this.NaviApplication.NaviService?.BluetoothAdapter?.IsDiscovering == true)
                        {
                            this.NaviApplication.NaviService?.BluetoothAdapter?.CancelDiscovery();
                        }
                        this.NaviApplication.NaviService?.BluetoothAdapter?.StartDiscovery();
                    };
                    this.ListedOnRadioGroup = new List<BluetoothDevice>();
                    string selectedAddress = this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress;
                    // The saved address is resolved with GetRemoteDevice and passes through the
                    // same filters as scanned devices. A device with no name, or with the wrong
                    // prefix for the selected source, is not listed, and the empty-state text
                    // stays visible.
                    if (string.IsNullOrEmpty(selectedAddress) == false)
                    {
                        BluetoothDevice device = this.NaviApplication.NaviService?.BluetoothAdapter?.GetRemoteDevice(selectedAddress);
                        if (this.AddBtDeviceToRadioGroup(device, true))
                        {
                            this.EmptyState.Visibility = ViewStates.Gone;
                        }
                    }
                    this.BtBroadcastReceiver.OnDeviceFounded += this.OnDeviceFounded;
                    this.BtBroadcastReceiver.OnDiscoveryStatusChanged += this.OnDiscoveryStatusChanged;
                    this.BtBroadcastReceiver.OnChangeBondStatus += this.OnChangeBondStatus;
                    if (this.NaviApplication.NaviService?.BluetoothAdapter?.IsDiscovering == true)
                    {
                        this.NaviApplication.NaviService?.BluetoothAdapter?.CancelDiscovery();
                    }
                    this.NaviApplication.NaviService?.BluetoothAdapter?.StartDiscovery();
                    break;
                }
                case GnssSourceEnum.UsbSerial:
                {
                    var adapter = new ArrayAdapter<string>(this.HomeActivity, Resource.Layout.SpinnerLayout, GnssSettingsItem.UsbSerialBaudratesText);
                    this.UsbSerialBaudrateSpinner = dialog.FindViewById<Spinner>(Resource.Id.UsbSerialBaudrateSpinner);
                    this.UsbSerialBaudrateSpinner.Adapter = adapter;
                    int idx = GnssSettingsItem.GetUsbSerialBaudrateIndex(this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.UsbSerialBaudrate);
                    this.UsbSerialBaudrateSpinner.SetSelection(idx);
                    break;
                }
                case GnssSourceEnum.TcpServer:
                {
                    string hostText = string.Format("{0}", this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.TcpHost);
                    this.TcpPortHostEditText = dialog.FindViewById<ExtendedEditText>(Resource.Id.TcpPortHostEditText);
                    this.TcpPortHostEditText?.SetText(hostText, TextView.BufferType.Normal);
                    // Each edit sets Error to null when both checks pass and to an empty string
                    // otherwise. GnssOptionChange re-runs the same checks instead of reading this
                    // state.
                    this.TcpPortHostEditText.AfterTextChanged += (sender, e) =>
                    {
                        this.TcpPortHostEditText.Error = Setting.TcpPortValidateEmpty(this.TcpPortHostEditText) && Setting.TcpPortValidateHost(this.TcpPortHostEditText) ? null : "";
                    };
                    string portText = string.Format("{0}", this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.TcpPortNum);
                    this.TcpPortPortEditText = dialog.FindViewById<ExtendedEditText>(Resource.Id.TcpPortPortEditText);
                    this.TcpPortPortEditText?.SetText(portText, TextView.BufferType.Normal);
                    this.TcpPortPortEditText.AfterTextChanged += (sender, e) =>
                    {
                        this.TcpPortPortEditText.Error = Setting.TcpPortValidateEmpty(this.TcpPortPortEditText) && Setting.TcpPortValidatePort(this.TcpPortPortEditText) ? null : "";
                    };
                    var useLocalhostCheckBox = dialog.FindViewById<CheckBox>(Resource.Id.useLocalhostCheckBox);
                    // A host of exactly localhost ticks the checkbox and disables the host field.
                    // Ticking it later writes localhost into the field, and unticking clears the
                    // field for typing.
                    bool isLocalhost = this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.TcpHost == "localhost";
                    this.TcpPortHostEditText.Enabled = !isLocalhost;
                    this.TcpPortHostEditText.BackgroundTintList = this.Activity?.GetColorStateList(isLocalhost ? Resource.Color.System_EditTextActive : Resource.Color.ActiveBorderColor);
                    useLocalhostCheckBox.Checked = isLocalhost ? true : false;
                    useLocalhostCheckBox.Click += (sender, e) =>
                    {
                        this.TcpPortHostEditText.Enabled = !useLocalhostCheckBox.Checked;
                        this.TcpPortHostEditText.Text = useLocalhostCheckBox.Checked ? "localhost" : "";
                        this.TcpPortHostEditText.BackgroundTintList = this.Activity?.GetColorStateList(useLocalhostCheckBox.Checked ? Resource.Color.System_EditTextActive : Resource.Color.ActiveBorderColor);
                    };
                    break;
                }
                default:
                    return;
            }
        }

        /// <summary>
        /// Returns true only when a button was added. A device is skipped when it has no name or
        /// its address is already listed. For Gplus, G2, GMini and GMiniRSeries it is also skipped
        /// when the name fails that source's prefix check, while BluetoothSpp and GPlusR accept any
        /// named device. The button Id is the group's child count before adding, so the first
        /// device gets 0 and the second 1, matching ListedOnRadioGroup.
        /// </summary>
        private bool AddBtDeviceToRadioGroup(BluetoothDevice device, bool check = false)
        {
            if (string.IsNullOrEmpty(device?.Name))
            {
                return false;
            }
            if (this.ListedOnRadioGroup ?.Where(d => d.Address == device.Address).FirstOrDefault() != null)
            {
                return false;
            }
            switch (this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource )
            {
                case GnssSourceEnum.Gplus:
                    if (Bluetooth.BluetoothPrefix.IsGPlus(device.Name) == false)
                    {
                        return false;
                    }
                    break;
                case GnssSourceEnum.G2:
                    if (Bluetooth.BluetoothPrefix.IsG2(device.Name) == false)
                    {
                        return false;
                    }
                    break;
                case GnssSourceEnum.GMini:
                    if (Bluetooth.BluetoothPrefix.IsGMini(device.Name) == false)
                    {
                        return false;
                    }
                    break;
                case GnssSourceEnum.GMiniRSeries:
                    if (Bluetooth.BluetoothPrefix.IsGMiniRSeries(device.Name) == false)
                    {
                        return false;
                    }
                    break;
            }
            RadioButton item = new RadioButton(this.HomeActivity);
            item.Text = device.Name;
            item.Id = this.BtDevicesRadioGroup?.ChildCount ?? 0;
            item.SetTextColor(Color.White);
            item.ButtonTintList = this.HomeActivity.GetColorStateList(Resource.Color.System_Orange);
            item.SetPadding(10, 40, 0, 40);
            item.Checked = check;
            this.BtDevicesRadioGroup?.AddView(item);
            this.ListedOnRadioGroup?.Add(device);
            return true;
        }

        /// <summary>
        /// Receiver events arrive outside the dialog's flow, so the add is posted to the UI thread.
        /// The empty-state label is hidden once the first device is accepted.
        /// </summary>
        private void OnDeviceFounded(object sender, BluetoothDeviceDiscovery.CustomEventArgs e)
        {
            this.Activity?.RunOnUiThread(() =>
            {
                if (this.AddBtDeviceToRadioGroup(e.Device))
                {
                    this.EmptyState.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Keeps the scan button and spinner in step with discovery. Other status values leave them
        /// unchanged.
        /// </summary>
        private void OnDiscoveryStatusChanged(object sender, BluetoothDeviceDiscovery.CustomEventArgs e)
        {
            this.Activity?.RunOnUiThread(() =>
            {
                switch (e.Status)
                {
                    case BluetoothDeviceDiscovery.CustomEventArgs.DiscoveryStatus.Started:
                        ScanBtn.Visibility = ViewStates.Gone;
                        ScanProgress.Visibility = ViewStates.Visible;
                        break;
                    case BluetoothDeviceDiscovery.CustomEventArgs.DiscoveryStatus.Finished:
                        ScanBtn.Visibility = ViewStates.Visible;
                        ScanProgress.Visibility = ViewStates.Gone;
                        break;
                }
            });
        }

        /// <summary>
        /// Stores the bonded device's address once bonding succeeds. This handler is attached only
        /// while the option dialog is open.
        /// </summary>
        private void OnChangeBondStatus(object sender, BluetoothDeviceDiscovery.CustomEventArgs e)
        {
            if (e.Success == true && e.Device != null)
            {
                if (e.Device?.Address != null)
                {
                    this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress = e.Device.Address;
                }
            }
        }

        /// <summary>
        /// OK handler for all option layouts. The view fields it reads were set by
        /// SetGnssSourceOptionValueToDialog for the same source. The card text is refreshed
        /// afterwards in every case, even when nothing was saved.
        /// </summary>
        private void GnssOptionChange(object sender, DialogClickEventArgs e)
        {
            switch (this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                case GnssSourceEnum.Gplus:
                case GnssSourceEnum.BluetoothSpp:
                case GnssSourceEnum.GMini:
                case GnssSourceEnum.G2:
                case GnssSourceEnum.GPlusR:
                case GnssSourceEnum.GMiniRSeries:
                {
                    // With nothing checked the id is -1, and no device is stored. Otherwise the
                    // checked Id is used directly as the index into ListedOnRadioGroup.
                    if (this.BtDevicesRadioGroup?.CheckedRadioButtonId == null)
                    {
                        return;
                    }
                    if (this.BtDevicesRadioGroup?.CheckedRadioButtonId < 0)
                    {
                        return;
                    }
                    BluetoothDevice selected = this.ListedOnRadioGroup[(int)this.BtDevicesRadioGroup?.CheckedRadioButtonId];
                    if (selected == null || string.IsNullOrEmpty(selected.Address))
                    {
                        return;
                    }
                    // If bonding does not start, the address is saved only when the device is
                    // found among the adapter's bonded devices. If it does start,
                    // OnChangeBondStatus saves the address when bonding succeeds.
                    if (!selected.CreateBond())
                    {
                        BluetoothDevice bonded = this.NaviApplication.NaviService.BluetoothAdapter.BondedDevices?.Where(d => d.Address == selected.Address)?.FirstOrDefault();
                        if (bonded?.Address != null)
                        {
                            this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress = bonded.Address;
                        }
                    }
                    break;
                }
                case GnssSourceEnum.UsbSerial:
                {
                    // A missing or out-of-range position leaves the baud rate unchanged. The index
                    // goes straight into UsbSerialBaudrates, so UsbSerialBaudratesText, which
                    // filled the spinner, must list the same rates in the same order.
                    int idx = this.UsbSerialBaudrateSpinner?.SelectedItemPosition ?? 0;
                    if (0 <= idx && idx < GnssSettingsItem.UsbSerialBaudrates.Length)
                    {
                        int baudrate = GnssSettingsItem.UsbSerialBaudrates[idx];
                        this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.UsbSerialBaudrate = baudrate;
                    }
                    break;
                }
                case GnssSourceEnum.TcpServer:
                {
                    // Host and port are validated separately, so a valid host is saved even when
                    // the port is rejected. One toast covers either failure.
                    bool hasError = false;
                    if (Setting.TcpPortValidateEmpty(this.TcpPortHostEditText) && Setting.TcpPortValidateHost(this.TcpPortHostEditText))
                    {
                        this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.TcpHost = this.TcpPortHostEditText?.Text ?? "localhost";
                    }
                    else
                    {
                        hasError = true;
                    }
                    if (Setting.TcpPortValidateEmpty(this.TcpPortPortEditText) && Setting.TcpPortValidatePort(this.TcpPortPortEditText))
                    {
                        try
                        {
                            // Convert.ToUInt16 throws for non-numeric text or values outside 0 to
                            // 65535, and the empty catch keeps the old port. For example, if the
                            // text 70000 reaches this point, the conversion overflows and the
                            // saved port stays as it was.
                            ushort temp = Convert.ToUInt16(this.TcpPortPortEditText?.Text ?? "51020");
                            this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.TcpPortNum = temp;
                        }
                        catch { }
                    }
                    else
                    {
                        hasError = true;
                    }
                    if (hasError == true)
                    {
                        Toast.MakeText(this.HomeActivity, this.GetString(Resource.String.MessageTextErrorOnTcpPort), ToastLength.Short)?.Show();
                    }
                    break;
                }
            }
            this.SetGnssSourceOptionToCard();
        }

        /// <summary>
        /// Redraws the source card from settings on the UI thread, so it can be called from the
        /// timer thread. A missing settings chain is treated as Internal. The trailing icon is
        /// cleared first and added back only for Bluetooth sources with a valid saved address,
        /// showing connected or disabled from BluetoothSppService.IsConnected.
        /// </summary>
        private void SetGnssSourceOptionToCard()
        {
            this.Activity?.RunOnUiThread(() =>
            {
                var source = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting?.GnssSource ?? GnssSourceEnum.Internal;
                int resId = GnssStatsDetailFragment.GetGnssSourceResId((int)source);
                this.GnssSourceTextVal?.SetText(resId);
                this.GnssSourceTextVal?.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);

                switch (source)
                {
                    case GnssSourceEnum.Internal:
                        this.GnssSourceTextVal2.Visibility = ViewStates.Gone;
                        this.GnssSourceOptionBtn.Visibility = ViewStates.Gone;
                        break;
                    case GnssSourceEnum.Gplus:
                    case GnssSourceEnum.BluetoothSpp:
                    case GnssSourceEnum.GMini:
                    case GnssSourceEnum.G2:
                    case GnssSourceEnum.GPlusR:
                    case GnssSourceEnum.GMiniRSeries:
                    {
                        this.GnssSourceTextVal2.Visibility = ViewStates.Visible;
                        this.GnssSourceOptionBtn.Visibility = ViewStates.Visible;
                        // The fallback text is not a valid address, so CheckBluetoothAddress fails
                        // and the not-set text is shown. A valid address shows the device name, or
                        // the address itself when the name is unknown.
                        string address = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting?.BluetoothDeviceAddress ?? "(not set)";
                        if (BluetoothAdapter.CheckBluetoothAddress(address) == true)
                        {
                            var device = this.NaviApplication.NaviService?.BluetoothAdapter?.GetRemoteDevice(address);
                            this.GnssSourceTextVal2.Text = device?.Name ?? address;
                            this.GnssSourceTextVal2.Text = device?.Name ?? address;
                            bool connected = this.NaviApplication.NaviService?.BluetoothSppService?.IsConnected == true;
                            this.GnssSourceTextVal?.SetCompoundDrawablesWithIntrinsicBounds(0, 0, connected ? Resource.Drawable.ic_round_bluetooth_connected_24 : Resource.Drawable.ic_round_bluetooth_disabled_24, 0);
                        }
                        else
                        {
                            this.GnssSourceTextVal2.Text = this.GetString(Resource.String.GnssSourceTextNotSet);
                        }
                        break;
                    }
                    case GnssSourceEnum.UsbSerial:
                    {
                        this.GnssSourceTextVal2.Visibility = ViewStates.Visible;
                        this.GnssSourceOptionBtn.Visibility = ViewStates.Visible;
                        int? baudrate = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting?.UsbSerialBaudrate;
                        // String interpolation renders a null baud rate, or a null port further
                        // down, as empty text after the label.
                        this.GnssSourceTextVal2.Text = $"Baudrate: {baudrate}";
                        break;
                    }
                    case GnssSourceEnum.TcpServer:
                    {
                        this.GnssSourceTextVal2.Visibility = ViewStates.Visible;
                        this.GnssSourceOptionBtn.Visibility = ViewStates.Visible;
                        string host = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting?.TcpHost ?? "null";
                        int? port = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting?.TcpPortNum;
                        this.GnssSourceTextVal2.Text = $"{host}:{port}";
                        break;
                    }
                }
            });
        }

        /// <summary>
        /// Called on each timer tick to make the running transport match the selected source. The
        /// other transports are stopped, and the selected one is initialised and started again on
        /// every tick while it stays selected. Auto and unlisted sources change nothing. Bluetooth
        /// sources also ask the activity to request Bluetooth enabling on every tick.
        /// </summary>
        private void ManageGnssSourceConnection()
        {
            if (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting == null)
            {
                return;
            }
            switch (this.NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                default:
                    break;
                case GnssSourceEnum.Internal:
                    this.NaviApplication.NaviService.StopBluetoothSpp();
                    this.NaviApplication.NaviService.StopUsbSerial();
                    this.NaviApplication.NaviService.StopTcpServer();
                    break;
                case GnssSourceEnum.Gplus:
                case GnssSourceEnum.BluetoothSpp:
                case GnssSourceEnum.GMini:
                case GnssSourceEnum.G2:
                case GnssSourceEnum.GPlusR:
                case GnssSourceEnum.GMiniRSeries:
                    this.NaviApplication.NaviService.StopUsbSerial();
                    this.NaviApplication.NaviService.StopTcpServer();
                    this.NaviApplication.NaviService.InitBluetoothAdapter();
                    this.NaviApplication.NaviService.StartBluetoothSpp();
                    this.HomeActivity?.RequestEnableBluetooth();
                    break;
                case GnssSourceEnum.UsbSerial:
                    this.NaviApplication.NaviService.StopBluetoothSpp();
                    this.NaviApplication.NaviService.StopTcpServer();
                    this.NaviApplication.NaviService.InitUsbDevices();
                    this.NaviApplication.NaviService.StartUsbSerial();
                    break;
                case GnssSourceEnum.TcpServer:
                    this.NaviApplication.NaviService.StopBluetoothSpp();
                    this.NaviApplication.NaviService.StopUsbSerial();
                    this.NaviApplication.NaviService.StartTcpServer();
                    break;
            }
        }

        /// <summary>
        /// Runs on the timer thread. Only when at least one GNSS status exists does it redraw
        /// nearby fields, compute the display strength, update the strength and sensor texts on the
        /// UI thread, and move the camera with an accuracy circle. The fix-quality icon at the end
        /// is refreshed on every tick either way.
        /// </summary>
        private void UpdateGoogleMapCard()
        {
            if (this.NaviApplication.NaviService?.GnssStatusList?.Count > 0)
            {
                GnssProperties pos = NaviApplication.NaviService.CurrentGnssStatus;
                var internalGnss = NaviApplication.NaviService.GnssStatusList[0].GnssPropertiesSource;
                Task.Run(() =>
                {
                    // When the current position is the zero point, fields are drawn around the
                    // position of the first status entry's source instead.
                    this.GoogleMapController?.DrawAroundFields(pos.LatLonPoint == LatLonPoint.Zero ? internalGnss.LatLonPoint : pos.LatLonPoint);
                });
                // Average signal strength rounded to one decimal, with halves going away from
                // zero: 27.25 becomes 27.3. An inactive position forces 0. Gplus, G2 and
                // GMiniRSeries later replace this value with the device's first antenna figure.
                double strength = Math.Round(pos.SignalStrengthAverage, 1, MidpointRounding.AwayFromZero);
                if (pos.PositionStatus.IsActive == false)
                {
                    strength = 0.0;
                }
                if (this.NaviApplication.NaviService?.AgriBusDevice != null)
                {
                    // The device's periodic task is started on each tick without being awaited.
                    Task.Run(() => this.NaviApplication.NaviService.AgriBusDevice.ExecuteBackgroundTaskEvery5Seconds(this.NaviApplication.NaviService.EnableSatelliteInfoUpdate));
                }
                // Per-antenna averages from the attached device. Missing values count as 0.0,
                // which SetSignalStrengthText shows as unavailable for the two-antenna sources.
                var s1 = this.NaviApplication.NaviService?.AgriBusDevice?.Gnss1AverageCarrerToNoiseRatio;
                var s2 = this.NaviApplication.NaviService?.AgriBusDevice?.Gnss2AverageCarrerToNoiseRatio;
                double strength1 = s1.HasValue ? s1.Value : 0.0;
                double strength2 = s2.HasValue ? s2.Value : 0.0;
                this.Activity?.RunOnUiThread(() => {
                    // The timer can still fire after OnDestroy has cleared the back-reference. The
                    // posted work then returns without touching views.
                    if (this.HomeActivity.HomeFragment == null)
                    {
                        return;
                    }
                    // Gplus and G2 show both antenna values and reveal the second text.
                    // GMiniRSeries shows only the device's first value. Every other source shows
                    // the averaged strength from CurrentGnssStatus.
                    switch (NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting?.GnssSource)
                    {
                        case GnssSourceEnum.Gplus:
                        case GnssSourceEnum.G2:
                            SetSignalStrengthText(MapViewStrengthText, strength1, true);
                            SetSignalStrengthText(MapViewStrengthText2, strength2, true);
                            this.MapViewStrengthText2.Visibility = ViewStates.Visible;
                            break;
                        case GnssSourceEnum.GMiniRSeries:
                            SetSignalStrengthText(MapViewStrengthText, strength1);
                            this.MapViewStrengthText2.Visibility = ViewStates.Gone;
                            break;
                        default:
                            SetSignalStrengthText(MapViewStrengthText, strength);
                            this.MapViewStrengthText2.Visibility = ViewStates.Gone;
                            break;
                    }

                    // Name used by the Bluetooth-based labels; it is unknown when no SPP device is
                    // known.
                    string name = NaviApplication.NaviService.BluetoothSppService?.BluetoothDevice?.Name ?? "unknown";
                    switch (NaviApplication.NaviService.NaviSettings?.CurrentGnssSetting?.GnssSource)
                    {
                        case GnssSourceEnum.Internal:
                        case GnssSourceEnum.GPlusR:
                            string devicemodel = Microsoft.Maui.Devices.DeviceInfo.Model;
                            this.GpsSenserNameText.Text = $"{this.GetString(Resource.String.GnssSourceNearSensor)} {devicemodel}";
                            break;
                        case GnssSourceEnum.Gplus:
                        case GnssSourceEnum.GMini:
                        case GnssSourceEnum.G2:
                        case GnssSourceEnum.GMiniRSeries:
                            this.GpsSenserNameText.Text = $"AgriBus Device: {name}";
                            break;
                        case GnssSourceEnum.BluetoothSpp:
                            this.GpsSenserNameText.Text = $"Bluetooth: {name}";
                            break;
                        case GnssSourceEnum.UsbSerial:
                            string devicename = this.NaviApplication.NaviService.UsbDeviceName ?? this.GetString(Resource.String.MessageNoUsbDevice);
                            this.GpsSenserNameText.Text = $"USB: {devicename}";
                            break;
                        case GnssSourceEnum.TcpServer:
                            string running = this.NaviApplication.NaviService.TcpServerRunning ? this.GetString(Resource.String.GnssSourceRunning) : this.GetString(Resource.String.GnssSourceStopped);
                            this.GpsSenserNameText.Text = $"{this.GetString(Resource.String.GnssSourceNmeaServer)} {running}";
                            break;
                    }
                });
                // For Gplus, G2 and GMiniRSeries the camera math below uses the device's first
                // antenna value and its accuracy figure, not the averaged strength and position
                // HDOP.
                double hdop = 0.0;
                switch (NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting?.GnssSource)
                {
                    case GnssSourceEnum.Gplus:
                    case GnssSourceEnum.G2:
                    case GnssSourceEnum.GMiniRSeries:
                        strength = strength1;
                        hdop = (this.NaviApplication.NaviService?.AgriBusDevice?.GnssAccuracyCentimetre) ?? 0.0;
                        break;
                }
                // Zoom and circle padding come from strength. At 35 or more: zoom 20, padding 0.
                // At 5 or less: zoom 17, padding 30. In between: zoom 17 + (strength - 5) * 0.1
                // and padding 35 - strength. Example: strength 20 gives zoom 18.5 and padding 15.
                if (pos.LatLonPoint != LatLonPoint.Zero)
                {
                    float zoom;
                    double c;
                    if (35 <= strength)
                    {
                        zoom = 20.0f;
                        c = 0;
                    }
                    else if (5 >= strength)
                    {
                        zoom = 17.0f;
                        c = 30.0;
                    }
                    else
                    {
                        double mo = (strength - 5.0) * 0.1;
                        zoom = 17.0f + (float)Math.Round(mo, 1);
                        c = 35.0 - strength;
                    }
                    // Base radius a is the device accuracy divided by 100 when that is positive.
                    // Otherwise it comes from HDOP: below 0.5 gives 3, above 2 gives 18, and in
                    // between 3 + (HDOP - 0.5) * 10. Example: HDOP 1.2 gives a = 10, so with
                    // padding 15 the circle radius is 25; a device accuracy of 150 gives a = 1.5.
                    double a;
                    if (hdop > 0)
                    {
                        a = hdop / 100.0;
                    }
                    else if (0.5 > pos.Hdop)
                    {
                        a = 3;
                    }
                    else if (2 < pos.Hdop)
                    {
                        a = 18;
                    }
                    else
                    {
                        double pahse = (pos.Hdop - 0.5) * 10;
                        a = 3 + Math.Round(pahse, 1);
                    }
                    var latLng = new LatLng(pos.LatLonPoint.Lat, pos.LatLonPoint.Lon);
                    this.GoogleMapController?.MoveCameraToPoint(latLng, zoom);
                    // A strength of exactly 0, including the inactive case for phone-side sources,
                    // removes the circle instead of drawing one.
                    if (strength == 0)
                    {
                        this.GoogleMapController?.RemoveCircle();
                    }
                    else
                    {
                        this.GoogleMapController?.DrawCircle(latLng, a + c);
                    }
                }
            }
            // Maps the fix type to an icon, defaulting to not-fixed when the position is inactive
            // or the status is unlisted. For RTK float and fix, a heading status of None picks the
            // icon variant whose name contains nz.
            this.Activity?.RunOnUiThread(() =>
            {
                int id = Resource.Drawable.ic_twotone_gps_not_fixed_24;
                var gnss = NaviApplication.NaviService?.CurrentGnssStatus;
                if (gnss?.PositionStatus.IsActive == true)
                {
                    switch (gnss?.GnssStatus)
                    {
                        case GnssProperties.GnssStatusEnum.Invalid:
                            id = Resource.Drawable.ic_twotone_gps_not_fixed_24;
                            break;
                        case GnssProperties.GnssStatusEnum.Single:
                            id = Resource.Drawable.ic_twotone_gps_fixed_24;
                            break;
                        case GnssProperties.GnssStatusEnum.Dgps:
                            id = Resource.Drawable.ic_gps_dgps_24;
                            break;
                        case GnssProperties.GnssStatusEnum.Ppp:
                            id = Resource.Drawable.ic_round_gps_fixed_blue_24;
                            break;
                        case GnssProperties.GnssStatusEnum.RtkFloat:
                            GnssMblStatusEnum? mblStatus = NaviApplication.NaviService?.AgriBusDevice?.HeadingStatus;
                            id = mblStatus == GnssMblStatusEnum.None ? Resource.Drawable.ic_gps_float_nz : Resource.Drawable.ic_gps_float_24;
                            break;
                        case GnssProperties.GnssStatusEnum.RtkFix:
                            GnssMblStatusEnum? mblStatus2 = NaviApplication.NaviService?.AgriBusDevice?.HeadingStatus;
                            id = mblStatus2 == GnssMblStatusEnum.None ? Resource.Drawable.ic_round_gps_fixed_green_nz_24 : Resource.Drawable.ic_round_gps_fixed_green_24;
                            break;
                    }
                }
                this.GnssStatusImage.SetImageResource(id);
            });
        }
        /// <summary>
        /// Strength bands: 35 and up is good (blue), 25 up to 35 not bad (green), exactly 0
        /// unavailable or no-GPS depending on g2 (grey). Anything else is bad (grey), which covers
        /// values between 0 and 25 and negative values. The number is printed as given, for example
        /// 27.3 dB followed by the band text.
        /// </summary>
        private void SetSignalStrengthText(TextView textView, double strength, bool g2 = false)
        {
            if (35 <= strength)
            {
                textView?.SetText($"{strength} dB ({this.GetString(Resource.String.MapViewStrenghtGood)})", TextView.BufferType.Normal);
                textView?.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(this.HomeActivity, Resource.Color.System_Blue));
            }
            else if (25 <= strength)
            {
                textView?.SetText($"{strength} dB ({this.GetString(Resource.String.MapViewStrenghtNotBad)})", TextView.BufferType.Normal);
                textView?.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(this.HomeActivity, Resource.Color.System_Green));
            }
            else if (0 == strength)
            {
                textView?.SetText($"{strength} dB ({this.GetString(g2 ? Resource.String.MapViewStrenghtUnavalable : Resource.String.MapViewStrenghtNoGPS)})", TextView.BufferType.Normal);
                textView?.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(this.HomeActivity, Resource.Color.System_Gray));
            }
            else
            {
                textView?.SetText($"{strength} dB ({this.GetString(Resource.String.MapViewStrenghtBad)})", TextView.BufferType.Normal);
                textView?.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(this.HomeActivity, Resource.Color.System_Gray));
            }
        }

        /// <summary>
        /// Shows the current latitude and longitude in read-only black-text fields and, on OK,
        /// copies them to the clipboard as "lat, lon" using default ToString formatting. A zero
        /// position shows a toast instead. The values are captured when the dialog opens, and
        /// clipboard exceptions are swallowed.
        /// </summary>
        private void ShowShareLocationDialog()
        {
            GnssProperties pos = this.NaviApplication.NaviService?.CurrentGnssStatus;
            if (pos.LatLonPoint == LatLonPoint.Zero)
            {
                Toast.MakeText(Activity, GetString(Resource.String.MessageTextLocationInfomationNotAvailabled), ToastLength.Short)?.Show();
                return;
            }

            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(Activity);
            View dialogView = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ShareLocationLayout, null);

            EditText latText = dialogView.FindViewById<EditText>(Resource.Id.latTextView);
            EditText lonText = dialogView.FindViewById<EditText>(Resource.Id.lonTextView);
            latText.Text = GetString(Resource.String.ShareLocationLat) + " " + pos.LatLonPoint.Lat.ToString();
            lonText.Text = GetString(Resource.String.ShareLocationLon) + " " + pos.LatLonPoint.Lon.ToString();
            latText.SetTextColor(Color.Black);
            lonText.SetTextColor(Color.Black);
            latText.Enabled = false;
            lonText.Enabled = false;

            string dialogTitle = "";
            dialogBuilder.SetTitle(dialogTitle);

            dialogBuilder.SetView(dialogView);

            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) =>
            {
                try
                {
                    ClipboardManager clipboard = (ClipboardManager)Context.GetSystemService(Context.ClipboardService);
                    ClipData clip = ClipData.NewPlainText("lat, lon", pos.LatLonPoint.Lat.ToString() + ", " + pos.LatLonPoint.Lon.ToString());
                    clipboard.PrimaryClip = clip;
                }
                catch { }
            });
            dialogBuilder.SetView(dialogView);
            dialogBuilder.Show();
        }

        private TextView NtripStatusText { get; set; }
        private TextView NtripOptionText { get; set; }
        private View NtripOptionBtn { get; set; }
        private RadioGroup NtripRadioGroup { get; set; }
        /// <summary>
        /// The two via-device switches, one in the source selection dialog and one in the
        /// other-type dialog. Their Checked state picks the ViaG2 variant of whichever source is
        /// chosen.
        /// </summary>
        private AndroidX.AppCompat.Widget.SwitchCompat ViaG2_1 { get; set; }
        private RadioGroup OtherTypeRadioGroup { get; set; }
        private AndroidX.AppCompat.Widget.SwitchCompat ViaG2_2 { get; set; }

        /// <summary>
        /// The correction views live inside GnssSourceCard, so this must run after
        /// InflateGnssSourceCard. The change button opens source selection, and the option button
        /// opens the dialog that matches the current source.
        /// </summary>
        private void InflateNtripClientCard()
        {
            this.NtripStatusText = this.GnssSourceCard?.FindViewById<TextView>(Resource.Id.NtripStatusText);
            this.NtripOptionText = this.GnssSourceCard?.FindViewById<TextView>(Resource.Id.NtripOptionText);
            this.NtripOptionBtn = this.GnssSourceCard?.FindViewById(Resource.Id.NtripOptionBtn);
            View ntripChange = this.GnssSourceCard?.FindViewById(Resource.Id.NtripChange);
            ntripChange.Click += (sender, e) =>
            {
                this.ShowGnssCorrectionDataSourceDialog();
            };
            var ntripOption = this.GnssSourceCard?.FindViewById(Resource.Id.NtripOptionBtn);
            ntripOption.Click += (sender, e) =>
            {
                this.ShowGnssCorrectionOptionDialog();
            };
        }

        /// <summary>
        /// Selection dialog for the correction source. Button 00 means none, 01 is hidden unless
        /// IsJapanese is true, 02 covers the other types, 10 an own mount point and 11 a shared
        /// one. GnssDataSourceChange applies the choice. Views are looked up after Show because the
        /// content comes from a layout id.
        /// </summary>
        private void ShowGnssCorrectionDataSourceDialog()
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.Activity);
            dialogBuilder.SetView(Resource.Layout.NtripDataSourceSelectionLayout);
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, this.GnssDataSourceChange);
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) =>
            {
                return;
            });
            this.Activity?.RunOnUiThread(() =>
            {
                var dialog = dialogBuilder.Create();
                dialog.Show();
                this.NtripRadioGroup = dialog.FindViewById<RadioGroup>(Resource.Id.NtripDataSourceRadioGroup);
                var radioButton1 = this.NtripRadioGroup.FindViewById<RadioButton>(Resource.Id.NtripRadioButton00);
                var radioButton2 = this.NtripRadioGroup.FindViewById<RadioButton>(Resource.Id.NtripRadioButton01);
                var radioButton3 = this.NtripRadioGroup.FindViewById<RadioButton>(Resource.Id.NtripRadioButton02);
                var radioButton4 = this.NtripRadioGroup.FindViewById<RadioButton>(Resource.Id.NtripRadioButton10);
                var radioButton5 = this.NtripRadioGroup.FindViewById<RadioButton>(Resource.Id.NtripRadioButton11);
                this.ViaG2_1 = dialog.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.G2SwithcButton);
                if (this.NaviApplication.IsJapanese == false)
                {
                    dialog.FindViewById<RadioButton>(Resource.Id.NtripRadioButton01).Visibility = ViewStates.Gone;
                }
                var upNotify = dialog.FindViewById(Resource.Id.PlanUpNotify);
                var dataSourceGroup = dialog.FindViewById(Resource.Id.NtripDataSourceGroup);
                var nonPlan = dialog.FindViewById(Resource.Id.NonPlan);
                // Plans gate the choices. FreeNoRegist and FreeRegist leave only none usable and
                // show the upgrade notice. CsFree and MfFree allow both mount-point options.
                // CsBasic and MfBasic enable all four and hide the plan group. Other plans keep
                // the layout defaults.
                switch (this.NaviApplication.NaviService?.AccountManager?.MyPlan)
                {
                    case PlanEnum.FreeNoRegist:
                    case PlanEnum.FreeRegist:
                        ChangeRadioButtonStatus(radioButton4, false);
                        ChangeRadioButtonStatus(radioButton5, false);
                        ChangeRadioButtonStatus(radioButton2, false);
                        ChangeRadioButtonStatus(radioButton3, false);
                        upNotify.Visibility = ViewStates.Visible;
                        dataSourceGroup.Visibility = ViewStates.Visible;
                        nonPlan.Visibility = ViewStates.Gone;
                        break;
                    case PlanEnum.CsFree:
                    case PlanEnum.MfFree:
                        ChangeRadioButtonStatus(radioButton4, true);
                        ChangeRadioButtonStatus(radioButton5, true);
                        ChangeRadioButtonStatus(radioButton2, false);
                        ChangeRadioButtonStatus(radioButton3, false);
                        upNotify.Visibility = ViewStates.Gone;
                        dataSourceGroup.Visibility = ViewStates.Visible;
                        nonPlan.Visibility = ViewStates.Visible;
                        break;
                    case PlanEnum.CsBasic:
                    case PlanEnum.MfBasic:
                        ChangeRadioButtonStatus(radioButton4, true);
                        ChangeRadioButtonStatus(radioButton5, true);
                        ChangeRadioButtonStatus(radioButton2, true);
                        ChangeRadioButtonStatus(radioButton3, true);
                        upNotify.Visibility = ViewStates.Gone;
                        dataSourceGroup.Visibility = ViewStates.Gone;
                        nonPlan.Visibility = ViewStates.Gone;
                        break;
                }
                // Pre-checks the current source. The source behind button 01 falls back to none
                // when 01 is hidden, and the LoRa, UserDefined, VRS34 and Virtualport variants all
                // map to button 02.
                switch (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource)
                {
                    case GnssCorrectionDataSourceEnum.None:
                        radioButton1.Checked = true;
                        break;
                    case GnssCorrectionDataSourceEnum.Ntrip:
                    case GnssCorrectionDataSourceEnum.NtripViaG2:
                    {
                        bool isShared = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.UseSharedMountPoint == true;
                        if (isShared)
                        {
                            radioButton5.Checked = true;
                        }
                        else
                        {
                            radioButton4.Checked = true;
                        }
                        break;
                    }
                    case GnssCorrectionDataSourceEnum.Hokuren:
                    case GnssCorrectionDataSourceEnum.HokurenViaG2:
                        if (this.NaviApplication.IsJapanese)
                        {
                            radioButton2.Checked = true;
                        }
                        else
                        {
                            radioButton1.Checked = true;
                        }
                        break;
                    case GnssCorrectionDataSourceEnum.LoRaViaG2:
                    case GnssCorrectionDataSourceEnum.UserDefined:
                    case GnssCorrectionDataSourceEnum.UserDefinedViaG2:
                    case GnssCorrectionDataSourceEnum.VRS34:
                    case GnssCorrectionDataSourceEnum.VRS34ViaG2:
                    case GnssCorrectionDataSourceEnum.Virtualport:
                    case GnssCorrectionDataSourceEnum.VirtualportViaG2:
                        radioButton3.Checked = true;
                        break;
                }
                // The switch is shown only for the G2 source and is never enabled here, so it only
                // reports whether the current source is a ViaG2 variant. GnssDataSourceChange
                // therefore keeps that variant when another button is chosen.
                if (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
                {
                    this.ViaG2_1.Visibility = ViewStates.Visible;
                    this.ViaG2_1.Enabled = false;
                    switch (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource)
                    {
                        case GnssCorrectionDataSourceEnum.LoRaViaG2:
                        case GnssCorrectionDataSourceEnum.NtripViaG2:
                        case GnssCorrectionDataSourceEnum.HokurenViaG2:
                        case GnssCorrectionDataSourceEnum.UserDefinedViaG2:
                        case GnssCorrectionDataSourceEnum.VRS34ViaG2:
                        case GnssCorrectionDataSourceEnum.VirtualportViaG2:
                            this.ViaG2_1.Checked = true;
                            break;
                        default:
                            this.ViaG2_1.Checked = false;
                            break;
                    }
                }
                else
                {
                    this.ViaG2_1.Visibility = ViewStates.Gone;
                    this.ViaG2_1.Enabled = false;
                    this.ViaG2_1.Checked = false;
                }
            });
        }

        /// <summary>
        /// Disables a choice and greys both its button tint and its label; enabled choices get the
        /// orange tint.
        /// </summary>
        private void ChangeRadioButtonStatus(RadioButton radio, bool enabled)
        {
            radio.Enabled = enabled;
            radio.ButtonTintList = this.Activity?.GetColorStateList(enabled ? Resource.Color.System_Orange : Resource.Color.System_LightGray);
            radio.SetTextColor(this.Activity?.GetColorStateList(enabled ? Resource.Color.ActiveBorderColor : Resource.Color.System_LightGray));
        }

        /// <summary>
        /// Turns the selection into a source value. Button 00, or no selection, yields None.
        /// Buttons 10 and 11 yield Ntrip or NtripViaG2 with shared false or true. Button 02 keeps a
        /// current VRS34 or LoRaViaG2 kind and otherwise picks UserDefined. Other buttons leave the
        /// shared flag as it was. Example: current NtripViaG2 with button 11 gives NtripViaG2 with
        /// shared true.
        /// </summary>
        private void GnssDataSourceChange(object sender, DialogClickEventArgs e)
        {
            GnssCorrectionDataSourceEnum newSource = GnssCorrectionDataSourceEnum.None;
            bool newShared = this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.UseSharedMountPoint;
            switch (this.NtripRadioGroup?.CheckedRadioButtonId)
            {
                case Resource.Id.NtripRadioButton10:
                    newSource = this.ViaG2_1.Checked ? GnssCorrectionDataSourceEnum.NtripViaG2 : GnssCorrectionDataSourceEnum.Ntrip;
                    newShared = false;
                    break;
                case Resource.Id.NtripRadioButton11:
                    newSource = this.ViaG2_1.Checked ? GnssCorrectionDataSourceEnum.NtripViaG2 : GnssCorrectionDataSourceEnum.Ntrip;
                    newShared = true;
                    break;
                case Resource.Id.NtripRadioButton01:
                    newSource = this.ViaG2_1.Checked ? GnssCorrectionDataSourceEnum.HokurenViaG2 : GnssCorrectionDataSourceEnum.Hokuren;
                    break;
                case Resource.Id.NtripRadioButton02:
                    switch (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource)
                    {
                        case GnssCorrectionDataSourceEnum.VRS34ViaG2:
                        case GnssCorrectionDataSourceEnum.VRS34:
                            newSource = this.ViaG2_1.Checked ? GnssCorrectionDataSourceEnum.VRS34ViaG2 : GnssCorrectionDataSourceEnum.VRS34;
                            break;
                        case GnssCorrectionDataSourceEnum.LoRaViaG2:
                            newSource = GnssCorrectionDataSourceEnum.LoRaViaG2;
                            break;
                        default:
                            newSource = this.ViaG2_1.Checked ? GnssCorrectionDataSourceEnum.UserDefinedViaG2 : GnssCorrectionDataSourceEnum.UserDefined;
                            break;
                    }
                    break;
            }

            this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource = newSource;
            this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.UseSharedMountPoint = newShared;
            // Settings are pushed to the device without awaiting; SendToG2 posts its own result
            // toast to the UI thread.
            Task.Run(this.SendToG2);

            this.NaviApplication.NaviService?.ManageNtripClientConnection();
            this.SetCardContents();
        }

        /// <summary>
        /// FreeNoRegist and FreeRegist show the not-in-use text, hide the options and stop there.
        /// Otherwise the client status picks the text and colour. A None or ViaG2 source then
        /// overwrites that text, since that switch runs later. The option label names the
        /// configured source kind and is hidden only for None.
        /// </summary>
        private void SetNtripStatusToCard()
        {
            this.Activity?.RunOnUiThread(() =>
            {
                switch (this.NaviApplication.NaviService?.AccountManager?.MyPlan)
                {
                    case PlanEnum.FreeNoRegist:
                    case PlanEnum.FreeRegist:
                        this.NtripStatusText?.SetText(Resource.String.UseNoGlossury);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_EditTextActive));
                        this.NtripOptionText.Visibility = ViewStates.Gone;
                        this.NtripOptionBtn.Visibility = ViewStates.Gone;
                        return;
                }
                switch (this.NaviApplication.NaviService?.GnssCorrectionClient?.Status)
                {
                    case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Connected:
                        this.NtripStatusText?.SetText(Resource.String.NtripStatusConnected);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_Green));
                        break;
                    case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Disconnected:
                        this.NtripStatusText?.SetText(Resource.String.NtripStatusDisConnected);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_Gray));
                        break;
                    case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Idle:
                        this.NtripStatusText?.SetText(Resource.String.NtripStatusNotReady);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_Gray));
                        break;
                    case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Ready:
                        this.NtripStatusText?.SetText(Resource.String.NtripStatusStandby);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_Blue));
                        break;
                    case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.ConnectionError:
                        this.NtripStatusText?.SetText(Resource.String.NtripStatusError);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_Gray));
                        break;
                    case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Connecting:
                    case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.ConnectingWithoutCredential:
                        this.NtripStatusText?.SetText(Resource.String.NtripStatusTryingToConnect);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_Gray));
                        break;
                    case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Timeout:
                        // Timeout is the one status whose text is a literal English string rather
                        // than a resource.
                        this.NtripStatusText?.SetText("Connection timeout", TextView.BufferType.Normal);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_Gray));
                        break;
                    case GnssCorrection.Client.GnssCorrectionClient.ConnectionStatus.Closed:
                        this.NtripStatusText?.SetText(Resource.String.NtripStatusNotReady);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_Gray));
                        break;
                }
                switch (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource)
                {
                    case GnssCorrectionDataSourceEnum.None:
                        this.NtripStatusText?.SetText(Resource.String.UseNoGlossury);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_EditTextActive));
                        break;
                    case GnssCorrectionDataSourceEnum.LoRaViaG2:
                    case GnssCorrectionDataSourceEnum.NtripViaG2:
                    case GnssCorrectionDataSourceEnum.HokurenViaG2:
                    case GnssCorrectionDataSourceEnum.UserDefinedViaG2:
                    case GnssCorrectionDataSourceEnum.VRS34ViaG2:
                    case GnssCorrectionDataSourceEnum.VirtualportViaG2:
                        this.NtripStatusText?.SetText(Resource.String.NtripStatusViaG2);
                        this.NtripStatusText?.SetTextColor(this.HomeActivity.GetColorStateList(Resource.Color.System_EditTextActive));
                        break;
                }
                switch (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource)
                {
                    case GnssCorrectionDataSourceEnum.Ntrip:
                    case GnssCorrectionDataSourceEnum.NtripViaG2:
                        bool shared = NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.UseSharedMountPoint == true;
                        this.NtripOptionText?.SetText(shared ? Resource.String.NtripMountPointShared : Resource.String.NtripMountPointSelf);
                        break;
                    case GnssCorrectionDataSourceEnum.UserDefined:
                    case GnssCorrectionDataSourceEnum.UserDefinedViaG2:
                    case GnssCorrectionDataSourceEnum.Virtualport:
                    case GnssCorrectionDataSourceEnum.VirtualportViaG2:
                        this.NtripOptionText?.SetText(Resource.String.NtripOptionUserDefined);
                        break;
                    case GnssCorrectionDataSourceEnum.Hokuren:
                    case GnssCorrectionDataSourceEnum.HokurenViaG2:
                        this.NtripOptionText?.SetText(Resource.String.NtripDataSourceHokuren);
                        break;
                    case GnssCorrectionDataSourceEnum.VRS34:
                    case GnssCorrectionDataSourceEnum.VRS34ViaG2:
                        this.NtripOptionText?.SetText(Resource.String.NtripOptionVRS34);
                        break;
                    case GnssCorrectionDataSourceEnum.LoRaViaG2:
                        this.NtripOptionText?.SetText(Resource.String.NtripOptionLoRa);
                        break;
                }
                if (NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource == GnssCorrectionDataSourceEnum.None)
                {
                    this.NtripOptionText.Visibility = ViewStates.Gone;
                    this.NtripOptionBtn.Visibility = ViewStates.Gone;
                }
                else
                {
                    this.NtripOptionText.Visibility = ViewStates.Visible;
                    this.NtripOptionBtn.Visibility = ViewStates.Visible;
                }
            });
        }

        /// <summary>
        /// Routes the option button to the dialog for the current source kind; None and unlisted
        /// sources open nothing.
        /// </summary>
        private void ShowGnssCorrectionOptionDialog()
        {
            switch (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource)
            {
                case GnssCorrectionDataSourceEnum.Ntrip:
                case GnssCorrectionDataSourceEnum.NtripViaG2:
                    this.ShowMountPointDialog();
                    break;
                case GnssCorrectionDataSourceEnum.Hokuren:
                case GnssCorrectionDataSourceEnum.HokurenViaG2:
                    this.ShowHokurenDialog();
                    break;
                case GnssCorrectionDataSourceEnum.LoRaViaG2:
                case GnssCorrectionDataSourceEnum.UserDefined:
                case GnssCorrectionDataSourceEnum.UserDefinedViaG2:
                case GnssCorrectionDataSourceEnum.VRS34:
                case GnssCorrectionDataSourceEnum.VRS34ViaG2:
                case GnssCorrectionDataSourceEnum.Virtualport:
                case GnssCorrectionDataSourceEnum.VirtualportViaG2:
                    this.ShowOtherTypeDialog();
                    break;
            }
        }

        /// <summary>
        /// Own mount point: a read-only field filled from the last 8 characters of the signed-in
        /// username, with only a negative button. Shared mount point: editable, valid when exactly
        /// 8 characters long or equal to dev001, and saved on OK. A trailing icon is green when the
        /// text is in the client's source table and grey when it is not; with no table loaded, no
        /// icon is set on opening.
        /// </summary>
        private void ShowMountPointDialog()
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.Activity);
            View dialogView = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.NtripMountPointLayout, null);
            var label = dialogView.FindViewById<TextView>(Resource.Id.ntripMountPointLabel);
            var edittext = dialogView.FindViewById<EditText>(Resource.Id.ntripMountPointText);
            var errortext = dialogView.FindViewById<TextView>(Resource.Id.ntripMountPointError);
            bool isShared = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.UseSharedMountPoint == true;
            edittext.Text = isShared ? this.NaviApplication.NaviService?.NaviSettings.CurrentGnssCorrectionSetting?.SharedMountPoint ?? "" : this.MyBaseStationMountPoint();
            edittext.Enabled = isShared ? true : false;
            edittext.BackgroundTintList = this.HomeActivity?.GetColorStateList(isShared ? Resource.Color.System_EditTextActive : Resource.Color.ActiveBorderColor);
            bool? online = this.MountPointOnline(edittext.Text);
            if (online != null)
            {
                edittext.SetCompoundDrawablesWithIntrinsicBounds(0, 0, (bool)online ? Resource.Drawable.ic_outline_done_24_green : Resource.Drawable.ic_outline_done_24_gray, 0);
            }
            bool isFreeDataServer = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource == GnssCorrectionDataSourceEnum.NtripViaG2;
            // Input length is capped at 39 characters for NtripViaG2 and at 100 otherwise.
            edittext.SetFilters(new[] { new Android.Text.InputFilterLengthFilter(isFreeDataServer ? 39 : 100) });
            edittext.AfterTextChanged += (sender, e) =>
            {
                bool correct = true;
                // Example: abc fails the length check, so the error text and an error icon appear,
                // and OK then refuses to save it and shows a toast.
                if (edittext.Text.Length != 8 && edittext.Text != "dev001")
                {
                    correct = false;
                }
                errortext.Visibility = correct == true ? ViewStates.Gone : ViewStates.Visible;
                if (correct == false)
                {
                    edittext.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_round_error_outline_24, 0);
                    return;
                }
                bool? exist = this.MountPointOnline(edittext.Text);
                edittext.SetCompoundDrawablesWithIntrinsicBounds(0, 0, exist == true ? Resource.Drawable.ic_outline_done_24_green : Resource.Drawable.ic_outline_done_24_gray, 0);
            };
            dialogBuilder.SetTitle(isShared ? Resource.String.NtripMountPointShared : Resource.String.NtripMountPointSelf);
            dialogBuilder.SetView(dialogView);
            if (isShared)
            {
                dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) =>
                {
                    // The error text's visibility serves as the validity flag. Valid text is
                    // saved, pushed to the device, and the client is re-managed.
                    if (errortext.Visibility != ViewStates.Visible)
                    {
                        this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.SharedMountPoint = edittext.Text;
                        Task.Run(this.SendToG2);
                        this.NaviApplication.NaviService?.ManageNtripClientConnection();
                        this.SetNtripStatusToCard();
                    }
                    else
                    {
                        Toast.MakeText(this.HomeActivity, this.GetString(Resource.String.MessageTextErrorOnTcpPort), ToastLength.Short)?.Show();
                    }
                });
            }
            // In own-mount-point mode the negative button carries the try-connect label; its
            // handler, like Cancel's, only closes the dialog.
            dialogBuilder.SetNegativeButton(isShared ? Android.Resource.String.Cancel : Resource.String.GnssCorrectionButtonTryConnect, (dsender, de) =>
            {
                return;
            });
            this.Activity?.RunOnUiThread(() => { dialogBuilder.Create().Show(); });
        }

        /// <summary>
        /// Edits port, user name and password for the source selected with button 01. The stored
        /// password is encrypted with AidCryptoUtility: it is decrypted only for display and
        /// encrypted again on OK, and an empty field stores an empty string. A port that fails to
        /// parse, such as abc or 70000, is reported with Crashes.TrackError and saved as 0.
        /// </summary>
        private void ShowHokurenDialog()
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.Activity);
            View dialogView = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.HokurenLayout, null);
            var portText = dialogView.FindViewById<EditText>(Resource.Id.HokurenPortText);
            var nameText = dialogView.FindViewById<EditText>(Resource.Id.HokurenUserName);
            var passwordText = dialogView.FindViewById<EditText>(Resource.Id.HokurenPasswordText);
            var visibleCheckBox = dialogView.FindViewById<CheckBox>(Resource.Id.HokurenPasswordCheckbox);
            portText.Text = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.HokurenPort.ToString() ?? "";
            nameText.Text = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.HokurenUserName ?? "";
            string password = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.HokurenPassword;
            if (!string.IsNullOrEmpty(password))
            {
                passwordText.Text = AidCryptoUtility.Decrypt(password);
            }
            // Switches between visible and masked password input, then moves the cursor to the end
            // of the text.
            visibleCheckBox.CheckedChange += (sender, e) =>
            {
                passwordText.InputType = visibleCheckBox.Checked ? Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword : Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                passwordText.SetSelection(passwordText.Text.Length);
            };
            dialogBuilder.SetTitle(Resource.String.NtripDataSourceHokuren);
            dialogBuilder.SetView(dialogView);
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) =>
            {
                ushort port = 0;
                if (!string.IsNullOrEmpty(portText.Text))
                {
                    try
                    {
                        port = Convert.ToUInt16(portText.Text);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
                string encryptedpassword = string.IsNullOrEmpty(passwordText.Text) ? "" : AidCryptoUtility.Encrypt(passwordText.Text);
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPort = port;
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenUserName = nameText.Text;
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPassword = encryptedpassword;
                Task.Run(this.SendToG2);
                this.NaviApplication.NaviService?.ManageNtripClientConnection();
                this.SetNtripStatusToCard();
            });
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) =>
            {
                return;
            });
            this.Activity?.RunOnUiThread(() => { dialogBuilder.Create().Show(); });
        }
        
        /// <summary>
        /// Editor for the UserDefined, VRS34, Virtualport and LoRa sources. GetSTURLRadio shows
        /// both setting tables and saves UserDefined; NtripSetRadio hides one table and saves
        /// VRS34; NonRadio hides both and saves LoRaViaG2. Saving here never produces Virtualport:
        /// a Virtualport setting opens on GetSTURLRadio and is saved back as UserDefined or
        /// UserDefinedViaG2.
        /// </summary>
        private void ShowOtherTypeDialog()
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.Activity);
            View dialogView = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.NtripAllSettingsLayout, null);
            var sourceTableURLTableLayout = dialogView.FindViewById(Resource.Id.SourceTableURLTableLayout);
            var ntripSettingTableLayout = dialogView.FindViewById(Resource.Id.NonDemoTableLayout);
            var nonRadio = dialogView.FindViewById<RadioButton>(Resource.Id.NonRadio);
            var hostText = dialogView.FindViewById<EditText>(Resource.Id.NtripSettingHostText);
            var ggaCheckbox = dialogView.FindViewById<CheckBox>(Resource.Id.NtripSettingGgaCheckBox);
            var egCheckbox = dialogView.FindViewById<CheckBox>(Resource.Id.NtripSettingEGCheckBox);
            var portText = dialogView.FindViewById<EditText>(Resource.Id.NtripSettingPortText);
            var mountpointText = dialogView.FindViewById<EditText>(Resource.Id.NtripSettingMountPointText);
            var userText = dialogView.FindViewById<EditText>(Resource.Id.NtripSettingUserNameText);
            var passwordText = dialogView.FindViewById<EditText>(Resource.Id.NtripSettingPasswordText);
            var visibleCheckBox = dialogView.FindViewById<CheckBox>(Resource.Id.NtripSettingDisplayPasswordCheckbox);
            this.OtherTypeRadioGroup = dialogView.FindViewById<RadioGroup>(Resource.Id.NtripSettingRadioGroup);
            this.ViaG2_2 = dialogView.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.G2SwithcButton);
            hostText.Text = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.Host ?? "";
            ggaCheckbox.Checked = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.SendGga == true;
            egCheckbox.Checked = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.EGCast == true;
            portText.Text = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.Port.ToString() ?? "0";
            mountpointText.Text = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.Path ?? "";
            userText.Text = this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.UserName ?? "";
            if (! string.IsNullOrEmpty(this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.NtripPassword))
            {
                passwordText.Text = AidCryptoUtility.Decrypt(this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.NtripPassword ?? "");
            }
            // Attached before the initial Check further down, so the tables already follow the
            // saved kind when the dialog opens.
            this.OtherTypeRadioGroup.CheckedChange += (sender, e) => {
                switch (this.OtherTypeRadioGroup?.CheckedRadioButtonId)
                {
                    case Resource.Id.GetSTURLRadio:
                        sourceTableURLTableLayout.Visibility = ViewStates.Visible;
                        ntripSettingTableLayout.Visibility = ViewStates.Visible;
                        break;
                    case Resource.Id.NtripSetRadio:
                        sourceTableURLTableLayout.Visibility = ViewStates.Visible;
                        ntripSettingTableLayout.Visibility = ViewStates.Gone;
                        break;
                    case Resource.Id.NonRadio:
                        sourceTableURLTableLayout.Visibility = ViewStates.Gone;
                        ntripSettingTableLayout.Visibility = ViewStates.Gone;
                        break;
                }
            };
            // NonRadio and the EG checkbox are usable only while via-device is on. Turning it off
            // moves a NonRadio selection to GetSTURLRadio and unticks EG. The handler runs only
            // when Checked actually changes.
            this.ViaG2_2.CheckedChange += (sender, e) =>
            {
                nonRadio.Enabled = this.ViaG2_2.Checked;
                egCheckbox.Enabled = this.ViaG2_2.Checked;
                if (this.OtherTypeRadioGroup?.CheckedRadioButtonId == Resource.Id.NonRadio && this.ViaG2_2.Checked == false)
                {
                    this.OtherTypeRadioGroup?.Check(Resource.Id.GetSTURLRadio);
                }
                if (this.ViaG2_2.Checked == false)
                {
                    egCheckbox.Checked = false;
                }
            };
            visibleCheckBox.CheckedChange += (sender, e) =>{
                passwordText.InputType = visibleCheckBox.Checked ? Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword : Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                passwordText.SetSelection(passwordText.Text.Length);
            };
            switch (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource)
            {
                case GnssCorrectionDataSourceEnum.UserDefined:
                case GnssCorrectionDataSourceEnum.UserDefinedViaG2:
                case GnssCorrectionDataSourceEnum.Virtualport:
                case GnssCorrectionDataSourceEnum.VirtualportViaG2:
                    this.OtherTypeRadioGroup?.Check(Resource.Id.GetSTURLRadio);
                    break;
                case GnssCorrectionDataSourceEnum.VRS34:
                case GnssCorrectionDataSourceEnum.VRS34ViaG2:
                    this.OtherTypeRadioGroup?.Check(Resource.Id.NtripSetRadio);
                    break;
                case GnssCorrectionDataSourceEnum.LoRaViaG2:
                    this.OtherTypeRadioGroup?.Check(Resource.Id.NonRadio);
                    break;
            }
            // The switch is visible only for the G2 source and enabled only when the device
            // reports cellular. It starts checked for the four ViaG2 kinds this dialog edits, and
            // without cellular it is forced off.
            if (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting.GnssSource == GnssSourceEnum.G2)
            {
                ViaG2_2.Visibility = ViewStates.Visible;
                if (NaviApplication.NaviService?.AgriBusDevice?.HasCellular == true)
                {
                    this.ViaG2_2.Enabled = true;
                    switch (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource)
                    {
                        case GnssCorrectionDataSourceEnum.LoRaViaG2:
                        case GnssCorrectionDataSourceEnum.VRS34ViaG2:
                        case GnssCorrectionDataSourceEnum.UserDefinedViaG2:
                        case GnssCorrectionDataSourceEnum.VirtualportViaG2:
                            this.ViaG2_2.Checked = true;
                            break;
                        default:
                            this.ViaG2_2.Checked = false;
                            break;
                    }
                }
                else
                {
                    this.ViaG2_2.Enabled = false;
                    this.ViaG2_2.Checked = false;
                }
            }
            else
            {
                ViaG2_2.Visibility = ViewStates.Gone;
                this.ViaG2_2.Enabled = false;
                this.ViaG2_2.Checked = false;
            }
            dialogBuilder.SetTitle(Resource.String.GnssCorrectionDataServerInputTitle);
            dialogBuilder.SetView(dialogView);
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) =>
            {
                // UserDefined is the fallback when no radio is checked.
                GnssCorrectionDataSourceEnum newval = GnssCorrectionDataSourceEnum.UserDefined;
                switch (this.OtherTypeRadioGroup?.CheckedRadioButtonId)
                {
                    case Resource.Id.GetSTURLRadio:
                        newval = this.ViaG2_2.Checked ? GnssCorrectionDataSourceEnum.UserDefinedViaG2 : GnssCorrectionDataSourceEnum.UserDefined;
                        break;
                    case Resource.Id.NtripSetRadio:
                        newval = this.ViaG2_2.Checked ? GnssCorrectionDataSourceEnum.VRS34ViaG2 : GnssCorrectionDataSourceEnum.VRS34;
                        break;
                    case Resource.Id.NonRadio:
                        newval = GnssCorrectionDataSourceEnum.LoRaViaG2;
                        break;
                }
                // Port parsing works as in the other dialogs: a failure is reported and 0 is
                // stored.
                ushort newport = 0;
                if (!string.IsNullOrEmpty(portText.Text))
                {
                    try
                    {
                        newport = Convert.ToUInt16(portText.Text);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
                // Every field is written even if unchanged. The settings are then pushed to the
                // device, the client is re-managed and the cards are refreshed.
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource = newval;
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.Host = hostText.Text;
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.SendGga = ggaCheckbox.Checked;
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.EGCast = egCheckbox.Checked;
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.Port = newport;
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.Path = mountpointText.Text;
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.UserName = userText.Text;
                this.NaviApplication.NaviService.NaviSettings.CurrentGnssCorrectionSetting.NtripPassword = string.IsNullOrEmpty(passwordText?.Text) ? "" : AidCryptoUtility.Encrypt(passwordText.Text);
                Task.Run(this.SendToG2);
                this.NaviApplication.NaviService?.ManageNtripClientConnection();
                this.SetCardContents();
            });
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) =>
            {
                return;
            });
            this.Activity?.RunOnUiThread(() => { dialogBuilder.Create().Show(); });
        }

        /// <summary>
        /// Pushes correction settings to the attached device when one exists. A result toast
        /// appears only for ViaG2 sources. With no device, success stays false, so those sources
        /// report failure. It is started with Task.Run, so the toast is posted to the UI thread.
        /// </summary>
        private async Task SendToG2()
        {
            bool success = false;
            if (NaviApplication.NaviService.AgriBusDevice != null)
            {
                success = await NaviApplication.NaviService.AgriBusDevice.SendGnssCorrectionSettings();
            }
            switch (this.NaviApplication.NaviService?.NaviSettings?.CurrentGnssCorrectionSetting?.DataSource)
            {
                case GnssCorrectionDataSourceEnum.LoRaViaG2:
                case GnssCorrectionDataSourceEnum.NtripViaG2:
                case GnssCorrectionDataSourceEnum.HokurenViaG2:
                case GnssCorrectionDataSourceEnum.UserDefinedViaG2:
                case GnssCorrectionDataSourceEnum.VRS34ViaG2:
                case GnssCorrectionDataSourceEnum.VirtualportViaG2:
                    this.Activity?.RunOnUiThread(() =>
                    {
                        Toast.MakeText(this.Activity, success ? Resource.String.G2SettingSendSuccess : Resource.String.G2SettingSendFailed, ToastLength.Short)?.Show();
                    });
                    break;
            }
        }

        /// <summary>
        /// Tri-state result: null when no source table is loaded, otherwise whether any entry's
        /// MountPoint equals the text exactly, with case counted.
        /// </summary>
        private bool? MountPointOnline(string mountPoint)
        {
            var tables = this.NaviApplication.NaviService?.GnssCorrectionClient?.SourceTable;
            if (tables == null || tables.Count == 0)
            {
                return null;
            }
            return tables.Exists((st) => st.MountPoint == mountPoint);
        }

        /// <summary>
        /// startIndex is Length - 8, so a 12-character username yields its characters at indexes 4
        /// to 11. With no username the result is an empty string.
        /// </summary>
        private string MyBaseStationMountPoint()
        {
            string mountpoint = string.Empty;
            string result = this.NaviApplication.NaviService?.ConnectSession?.CurrentUsername;
            if (!string.IsNullOrEmpty(result))
            {
                int length = 8;
                int startIndex = result.Length - length;
                mountpoint = result.Substring(startIndex, length);
            }
            return mountpoint;
        }

        /// <summary>
        /// Settings hold metric values. The edit texts show them converted by
        /// GetWidthAndIntervalFrom, with the unit label, 2 decimals for metric or 3 for imperial,
        /// and a cap at the converted equivalent of 500. Without an implement setting both fields
        /// start at 10. Edits are converted back with GetMetricWidthAndIntervalFrom, and the
        /// setting is written only when the value differs.
        /// </summary>
        private void InflateWidthAndIntervalCard()
        {
            var workWidthLabel = this.GnssSourceCard?.FindViewById<TextView>(Resource.Id.WorkWidthLabel);
            var guidanceIntervalLabel = this.GnssSourceCard?.FindViewById<TextView>(Resource.Id.GuidanceIntervalLabel);
            workWidthLabel.Text = this.GetString(Resource.String.SettingsMessageLabelWorkWidth) + "(*1) : ";
            guidanceIntervalLabel.Text = this.GetString(Resource.String.SettingsMessageLabelGuidanceInterval) + "(*2) : ";

            var workWidthEditText = this.GnssSourceCard?.FindViewById<NumericalEditText>(Resource.Id.WorkWidthEditText);
            var guidanceIntervalEditText = this.GnssSourceCard?.FindViewById<NumericalEditText>(Resource.Id.GuidanceIntervalEditText);

            var wv = this.NaviApplication.NaviService?.NaviSettings?.CurrentImplementSetting != null ?
                MathUtility.ToRound(this.NaviApplication.NaviService.NaviSettings.CurrentImplementSetting.WorkWidth, 3) : 10.0d;
            var gv = this.NaviApplication.NaviService?.NaviSettings?.CurrentImplementSetting != null ?
                MathUtility.ToRound(this.NaviApplication.NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval, 3) : 10.0d;
            workWidthEditText.Value = (float)this.NaviApplication.NaviService.NaviSettings?.GetWidthAndIntervalFrom(wv);
            guidanceIntervalEditText.Value = (float)this.NaviApplication.NaviService.NaviSettings?.GetWidthAndIntervalFrom(gv);

            workWidthEditText.Unit = this.NaviApplication.NaviService.NaviSettings.WidthAndIntervalUnitText;
            guidanceIntervalEditText.Unit = this.NaviApplication.NaviService.NaviSettings.WidthAndIntervalUnitText;
            switch (this.NaviApplication.NaviService.NaviSettings.BasicSettings.Unit)
            {
                case AgriBusNaviFirestoreSettings.UnitEnum.Metric:
                    workWidthEditText.NumberOfDigitsAfterPoint = 2;
                    guidanceIntervalEditText.NumberOfDigitsAfterPoint = 2;
                    break;
                case AgriBusNaviFirestoreSettings.UnitEnum.Imperial:
                    workWidthEditText.NumberOfDigitsAfterPoint = 3;
                    guidanceIntervalEditText.NumberOfDigitsAfterPoint = 3;
                    break;
            }
            workWidthEditText.MaxValue = (float)this.NaviApplication.NaviService.NaviSettings.GetWidthAndIntervalFrom(500.0d);
            guidanceIntervalEditText.MaxValue = (float)this.NaviApplication.NaviService.NaviSettings.GetWidthAndIntervalFrom(500.0d);

            workWidthEditText.OnValueChanged += (sender, e) =>
            {
                float tvmetricw = this.NaviApplication.NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(workWidthEditText.Value);
                // A converted value of 0 is replaced by 10. Example: clearing the field to 0
                // stores 10 as the work width.
                if (tvmetricw == 0)
                {
                    tvmetricw = 10.0f;
                }
                if (this.NaviApplication.NaviService.NaviSettings?.CurrentImplementSetting != null)
                {
                    if (tvmetricw != this.NaviApplication.NaviService.NaviSettings.CurrentImplementSetting.WorkWidth)
                    {
                        this.NaviApplication.NaviService.NaviSettings.CurrentImplementSetting.WorkWidth = tvmetricw;
                    }
                }
            };
            guidanceIntervalEditText.OnValueChanged += (sender, e) =>
            {
                float tvmetricg = this.NaviApplication.NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(guidanceIntervalEditText.Value);
                if (tvmetricg == 0)
                {
                    tvmetricg = 10.0f;
                }
                if (this.NaviApplication.NaviService.NaviSettings?.CurrentImplementSetting != null)
                {
                    if (tvmetricg != this.NaviApplication.NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval)
                    {
                        this.NaviApplication.NaviService.NaviSettings.CurrentImplementSetting.GuidanceInterval = tvmetricg;
                    }
                }
            };
        }

        /// <summary>
        /// Async void click handler: it waits until the navigation service has started and ignores
        /// the tap otherwise. It then swaps the button for the spinner, marks the trip so OnStop
        /// keeps correction data streaming, asks the activity to begin the launch sequence, and
        /// closes the tooltip. On return, OnStart hides the spinner and RefreshViews shows the
        /// button again.
        /// </summary>
        private async void StartNaviFormActivityBtn_Click(object sender, EventArgs e)
        {
            if (this.HomeActivity == null || await this.HomeActivity.HasFinishedStartingNaviService() == false)
            {
                return;
            }
            this.StartNaviFormButtonProgress.Visibility = ViewStates.Visible;
            this.StartNaviFormActivityBtn.Visibility = ViewStates.Invisible;
            this.GoingToNaviFormActivity = true;
            this.HomeActivity.StartBeforeStartNaviFormActivity();
            this.DismissToolTips();
        }

        /// <summary>
        /// Runs ResetAllCache on a background task; that method posts its own view changes.
        /// </summary>
        private void OfflineBarDescTap_Click(object sender, EventArgs e)
        {
            Task.Run(this.ResetAllCache);
        }

        /// <summary>
        /// Clears the cannot-reach-server flag and the cached account data, then shows the
        /// reconnecting text. It reads AccessToken and MyPlan only for what their getters do,
        /// discarding the values. Afterwards the status bar is hidden and the offline bar
        /// recomputed, whatever the outcome.
        /// </summary>
        private void ResetAllCache()
        {
            AgriBusNaviHttpClient.ResetCanNotAccessToServerFlag();
            this.NaviApplication.NaviService?.AccountManager?.ClearCache();
            this.ShowOfflineBar();

            this.HomeActivity?.RunOnUiThread(() =>
            {
                this.StartUpStatusBar.Text = this.GetString(Resource.String.HomeFragmentReconnecting);
                this.StartUpStatusBarRL.Visibility = ViewStates.Visible;
                this.StartNaviFormActivityBtn.Visibility = ViewStates.Invisible;
            });

            _ = this.NaviApplication.NaviService?.ConnectSession?.AccessToken;
            _ = this.NaviApplication.NaviService?.AccountManager.MyPlan;

            this.HomeActivity?.RunOnUiThread(() =>
            {
                this.StartUpStatusBarRL.Visibility = ViewStates.Gone;
                this.StartNaviFormActivityBtn.Visibility = ViewStates.Visible;
            });
            this.ShowOfflineBar();
        }

        private void StartUpStatusBarClose_Click(object sender, EventArgs e)
        {
            this.RefreshViews();
        }

        /// <summary>
        /// With internet access, a Restricted session shows the cannot-reach-site message,
        /// Unauthorized shows the server message plus the tap-to-retry views, and any other status
        /// hides the bar. Without internet, the network-unavailable message is shown.
        /// Connectivity.NetworkAccess supplies the connection state.
        /// </summary>
        public void ShowOfflineBar()
        {
            this.Activity.RunOnUiThread(() =>
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    if (this.NaviApplication.NaviService?.ConnectSession.NetworkStatus == NetworkStatusEnum.Restricted)
                    {
                        this.OfflineBar.Visibility = ViewStates.Visible;
                        this.OfflineBar.Text = this.GetString(Resource.String.OfflineBarTextCanNotAccessToWebSite);
                        this.OfflineBarDesc.Visibility = ViewStates.Gone;
                        this.OfflineBarDescTap.Visibility = ViewStates.Gone;
                    }
                    else if (this.NaviApplication.NaviService?.ConnectSession.NetworkStatus == NetworkStatusEnum.Unauthorized)
                    {
                        this.OfflineBar.Visibility = ViewStates.Visible;
                        this.OfflineBar.Text = this.GetString(Resource.String.OfflineBarTextCanNotAccessToWebServer);
                        this.OfflineBarDesc.Visibility = ViewStates.Visible;
                        this.OfflineBarDescTap.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        this.OfflineBar.Visibility = ViewStates.Gone;
                        this.OfflineBarDesc.Visibility = ViewStates.Gone;
                        this.OfflineBarDescTap.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // To offline
                    this.OfflineBar.Visibility = ViewStates.Visible;
                    this.OfflineBar.Text = this.GetString(Resource.String.OfflineBarTextNetworkUnavailable);
                    this.OfflineBarDesc.Visibility = ViewStates.Gone;
                    this.OfflineBarDescTap.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Shows a token-refresh problem in the offline bar. An exception message exactly equal to
        /// RefreshTokenExpired selects the expired text; any other error gets the generic one. This
        /// method never hides the bar.
        /// </summary>
        public void ShowRefreshErrorBar()
        {
            this.Activity.RunOnUiThread(() =>
            {
                if (this.NaviApplication.NaviService?.ConnectSession?.RefreshError != null)
                {
                    string msg = string.Empty;
                    if (this.NaviApplication.NaviService?.ConnectSession?.RefreshError.Exception != null)
                    {
                        if (this.NaviApplication.NaviService?.ConnectSession?.RefreshError.Exception?.Message == "RefreshTokenExpired")
                        {
                            msg = this.GetString(Resource.String.OfflineBarTextRefreshTokenExpired);
                        }
                    }
                    this.OfflineBar.Visibility = ViewStates.Visible;
                    this.OfflineBar.Text = string.IsNullOrEmpty(msg) ? this.GetString(Resource.String.OfflineBarRefreshErrorMessage) : msg;
                }
            });
        }

        /// <summary>
        /// One-shot: shows the generic error for a failed Firestore document write, then clears
        /// SetDocumentError so it is reported only once.
        /// </summary>
        public void ShowSetDocumentErrorBar()
        {
            this.Activity.RunOnUiThread(() =>
            {
                if (this.NaviApplication.NaviService?.FirestoreService?.SetDocumentError != null)
                {
                    string msg = this.GetString(Resource.String.OfflineBarRefreshErrorMessage);
                    this.OfflineBar.Visibility = ViewStates.Visible;
                    this.OfflineBar.Text = string.IsNullOrEmpty(msg) ? this.GetString(Resource.String.OfflineBarRefreshErrorMessage) : msg;
                    this.NaviApplication.NaviService.FirestoreService.SetDocumentError = null;
                }
            });
        }

        /// <summary>
        /// Shows a switched-user notice in the debug bar, and any deep-link data string in the
        /// offline bar, overwriting what earlier bar methods put there. Neither bar is hidden when
        /// its condition is false.
        /// </summary>
        public void ShowOrHideDebugMessageBar()
        {
            if (this.NaviApplication.NaviService?.ConnectSession?.SwitchedUser() == true)
            {
                this.Activity.RunOnUiThread(() =>
                {
                    this.DebugMessageBar.Text = "Switched User. Dont forget to restore ConnectSettings and rebuild.";
                    this.DebugMessageBar.Visibility = ViewStates.Visible;
                });
            }
            if (!string.IsNullOrEmpty(DeepLinkActivity.DataString))
            {
                this.Activity.RunOnUiThread(() =>
                {
                    this.OfflineBar.Visibility = ViewStates.Visible;
                    this.OfflineBar.Text = DeepLinkActivity.DataString;
                });
            }
        }

        /// <summary>
        /// The DemoAR and OrderGnssSource items set CoachModeView.DemoMode to true or false and
        /// start the navigation form, then hide the clicked item's whole menu group. The NotNoww
        /// item asks for confirmation to hide the how-to card, and OpenBrowserMenuItem opens the
        /// manual; these and unknown items return before any group is hidden.
        /// </summary>
        private void MakePopUpMenu(int resPopUpMenu, View anchor)
        {
            AndroidX.AppCompat.Widget.PopupMenu popUpMenu = new AndroidX.AppCompat.Widget.PopupMenu(this.Activity, anchor);
            popUpMenu.MenuInflater.Inflate(resPopUpMenu, popUpMenu.Menu);

            popUpMenu.MenuItemClick += (sender, e) =>
            {
                switch (e.Item.ItemId)
                {
                    case Resource.Id.DemoAR:

                        CoachModeView.DemoMode = true;
                        this.HomeActivity.StartNaviFormActivity(true, false);
                        break;
                    case Resource.Id.NotNoww:

                        this.HideCardConfirmDialog(this.HowToCard);
                        return;
                    case Resource.Id.OrderGnssSource:

                        CoachModeView.DemoMode = false;
                        this.HomeActivity.StartNaviFormActivity(true, false);
                        break;
                    case Resource.Id.OpenBrowserMenuItem:

                        this.HomeActivity.StartWebViewActivity(HomeActivity.WebViewRequestCodes.OnLineManual);
                        return;
                    default:
                        return;
                }
                popUpMenu.Menu.SetGroupVisible(e.Item.GroupId, false);
            };
            popUpMenu.Show();
        }

        /// <summary>
        /// The force-hide flag is written only when true. GetBoolean in RetrieveInfo returns false
        /// for a missing key, so both cases restore correctly.
        /// </summary>
        private void PreservateInfo(Bundle outState)
        {
            if (this.HomeActivity.HideStartUpStatusBarForce)
            {
                outState.PutBoolean("HideStartUpStatusBarForce", this.HomeActivity.HideStartUpStatusBarForce);
            }
            outState.PutInt("ShownToolTips", this.HomeActivity.ShownToolTips);
            outState.PutBoolean("LoadedAroundFieldData", this.HomeActivity.LoadedAroundFieldData);
        }

        /// <summary>
        /// Restores the three flags onto HomeActivity when a bundle exists; a fresh start keeps the
        /// activity's own values. A pending start-guidance step re-arms the tooltip.
        /// </summary>
        private void RetrieveInfo(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                this.HomeActivity.HideStartUpStatusBarForce = savedInstanceState.GetBoolean("HideStartUpStatusBarForce");
                this.HomeActivity.ShownToolTips = savedInstanceState.GetInt("ShownToolTips");
                this.HomeActivity.LoadedAroundFieldData = savedInstanceState.GetBoolean("LoadedAroundFieldData");
            }
            if (this.HomeActivity.ShownToolTips == (int)ToolTipSteps.StartGuidance)
            {
                this.ShowToolTipsStart();
            }
        }

        /// <summary>
        /// Asks only after startup has finished, when billing has downgraded the account to
        /// FreeNoRegist, and when the user is either signed in or has no device account of the type
        /// passed to GetAccountsByType.
        /// </summary>
        private void ShowCancelBillingDialog()
        {
            if (this.NaviApplication.HasFinisedStartUpSequence == false)
            {
                return;
            }
            if (this.NaviApplication.NaviService?.AccountManager.IsBillingDowngraded == true)
            {
                if (this.NaviApplication.NaviService.AccountManager.MyPlan == PlanEnum.FreeNoRegist)
                {
                    Android.Accounts.Account[] accounts = Android.Accounts.AccountManager.Get(this.NaviApplication).GetAccountsByType("AgriBus-Web");
                    if (this.NaviApplication.NaviService.ConnectSession.IsSignedIn == true || accounts.Length == 0)
                    {
                        this.ShowAskCancelBillingDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Shown only while the application's PreventDoubleShowingDialogAtStartUp flag is unset and
        /// the session network status is PlanError. The flag is set on the UI thread just before
        /// showing, so later calls return early. OK opens the questionnaire web page.
        /// </summary>
        private void ShowAskCancelBillingDialog()
        {
            if (this.NaviApplication.PreventDoubleShowingDialogAtStartUp == true)
            {
                return;
            }
            if (this.NaviApplication.NaviService.ConnectSession.NetworkStatus != NetworkStatusEnum.PlanError)
            {
                return;
            }
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this.HomeActivity);
            dialogBuilder.SetMessage(this.GetString(Resource.String.MessagePlanDowngradedByBillingStatus));
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) =>
            {
                this.NavigateQuestionnairePage();
            });
            this.HomeActivity.RunOnUiThread(() =>
            {
                this.NaviApplication.PreventDoubleShowingDialogAtStartUp = true;
                dialogBuilder.Create().Show();
            });
        }

        private void NavigateQuestionnairePage()
        {
            this.HomeActivity.StartWebViewActivity(HomeActivity.WebViewRequestCodes.Questionnaire);
        }

        /// <summary>
        /// Only records the pending step; the tooltip itself appears when
        /// ShowToolTipOnWindowFocusChanged runs.
        /// </summary>
        public void ShowToolTipsStart()
        {
            this.HomeActivity.ShownToolTips = (int)ToolTipSteps.StartGuidance;
        }

        public void ShowToolTipOnWindowFocusChanged()
        {
            if (this.HomeActivity.ShownToolTips == 0)
            {
                return;
            }
            if (this.StartNaviFormActivityBtn == null)
            {
                return;
            }
            if (this.ToolTipsBackGround.Visibility == ViewStates.Visible)
            {
                return;
            }
            string text = this.HomeActivity.GetString(Resource.String.ToolTipsTextStartGuidanceButton);
            ToolTip.Builder builder = new ToolTip.Builder(this.HomeActivity, this.StartNaviFormActivityBtn, this.HomeActivity.RootView, text, 0);
            this.ToolTipsManager = new ToolTipsManager(this);
            builder.SetAlign(ToolTip.AlignRight);
            builder.SetGravity(ToolTip.GravityCenter);
            builder.SetElevation(120f);
            builder.SetBackgroundColor(this.HomeActivity.GetColor(Resource.Color.ActiveBorderColor));
            builder.SetTextColor(this.HomeActivity.GetColor(Resource.Color.System_EditTextActive));
            builder.SetTextSize(16);
            #pragma warning disable 0612
            this.ToolTipsManager.Show(builder.Build());
            #pragma warning restore 0612
            this.ToolTipsBackGround.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Removes any tooltip anchored on the start button; does nothing when no manager has been
        /// created.
        /// </summary>
        public void DismissToolTips()
        {
            this.ToolTipsManager?.FindAndDismiss(this.StartNaviFormActivityBtn);
        }

        /// <summary>
        /// Library callback: hides the dim background and, when the dismissed tip was anchored on
        /// the start button, clears the pending step so it is not shown again.
        /// </summary>
        public void OnTipDismissed(View p0, int anchorViewId, bool p2)
        {
            this.ToolTipsBackGround.Visibility = ViewStates.Gone;
            if (anchorViewId == Resource.Id.StartNaviFormActivityBtn)
            {
                this.HomeActivity.ShownToolTips = 0;
            }
        }
    }
}
