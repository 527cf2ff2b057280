/*
 * Runs the app's main screen: one activity that swaps fragments into a single frame, launches the
 * app's other activities by request code, and reacts to account session events raised by the
 * navigation service. Session handlers are attached once the service exists, either in OnCreate or
 * after OnStart has started the service on a background task, and they are detached in OnDestroy.
 * Each launched activity's result comes back through OnActivityResult, which routes it by request
 * code to a return handler. Some handlers start the next screen, so a run chains from the
 * pre-start screen to the navigation form, then the after-finish summary, then the rating prompt.
 * Tutorial progress is kept in shared preferences and gates the tutorial launch, permission
 * requests and GPS checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using Com.Google.Android.Play.Core.Appupdate;
using Google.Android.Material.Navigation;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// SingleTask keeps one instance, so a relaunch reuses the existing home. Keyboard-hidden
	/// changes are declared handled, so they do not recreate the activity.
	/// </summary>
	[Activity(Label = "AgriBus-NAVI",
		LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
		MainLauncher = true,
		Icon = "@mipmap/icon",
		Theme = "@style/Aid.Theme.Home",
		ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class HomeActivity : AppCompatActivity
	{
		/// <summary>
		/// Title for most account dialogs raised by session events; the sign-in and sign-up failure
		/// dialogs pass an empty title instead, which ShowAlartDialog shows with no title.
		/// </summary>
		public const string ConnectDialogTitie = "AgriBus-Web";

		/// <summary>
		/// Created in OnCreate only when null and enabled with this activity; OnDestroy disables
		/// it, so enable and disable pair over one activity lifetime.
		/// </summary>
		public ConnectionStateMonitor ConnectionStateMonitor { get; set; } = null;

		/// <summary>
		/// Returns quietly while the service is not running, which is why OnStart calls this again
		/// after starting it. Every handler here has a matching removal below, so the two lists
		/// must change together.
		/// </summary>
		private void SetEventListenersForConnectSessions()
		{
			if (NaviApplication.NaviService == null)
				return;
			var connectSession = NaviApplication.NaviService.ConnectSession;
			connectSession.OnSignInSuccess += OnSignInSuccessAsync;
			connectSession.OnSignInFailed += OnSignInFailed;
			connectSession.OnSignOutSuccess += OnSignOutSuccess;
			connectSession.OnSignOutFailed += OnSignOutFailed;
			connectSession.OnSignUpSuccess += OnSignUpSuccess;
			connectSession.OnSignUpFailed += OnSignUpFailed;
			connectSession.OnRefreshTokenSuccess += OnRefreshTokenSuccess;
			connectSession.OnRefreshTokenFailed += OnRefreshTokenFailed;
			connectSession.NetworkStatusChanged += OnNetworkStatusChanged;
		}

		/// <summary>
		/// The service outlives a closed home screen, so its session events are let go when this
		/// home is destroyed.
		/// </summary>
		private void RemoveEventListenersForConnectSessions()
		{
			if (NaviApplication.NaviService == null)
				return;
			var connectSession = NaviApplication.NaviService.ConnectSession;
			connectSession.OnSignInSuccess -= OnSignInSuccessAsync;
			connectSession.OnSignInFailed -= OnSignInFailed;
			connectSession.OnSignOutSuccess -= OnSignOutSuccess;
			connectSession.OnSignOutFailed -= OnSignOutFailed;
			connectSession.OnSignUpSuccess -= OnSignUpSuccess;
			connectSession.OnSignUpFailed -= OnSignUpFailed;
			connectSession.OnRefreshTokenSuccess -= OnRefreshTokenSuccess;
			connectSession.OnRefreshTokenFailed -= OnRefreshTokenFailed;
			connectSession.NetworkStatusChanged -= OnNetworkStatusChanged;
		}

		/// <summary>
		/// SyncIapStatus(true) picks the path: a true result asks whether to move the store
		/// purchase to this account, otherwise a greeting with the account email is shown and the
		/// post-sign-in work runs.
		/// </summary>
		private void OnSignInSuccessAsync(object sender, EventArgs e)
		{
			HideKeyboard();
			if (NaviApplication.NaviService.AccountManager.SyncIapStatus(true))
			{
				ShowReplaceConfirmDialog();
			}
			else
			{
				ShowAlartDialog(ConnectDialogTitie, GetString(Resource.String.signin_hi, new Java.Lang.Object[] { NaviApplication.NaviService.ConnectSession.GetUserAndTokenInfo().Email }), false);
				DoAfterSignUp();
			}
		}

		/// <summary>
		/// Runs on a pool thread so the event handler returns at once. It tags analytics with the
		/// current user name, then calls the Firestore service's custom-token sign-in with that
		/// name. Called after sign-in, sign-up, an accepted purchase replacement, and a token
		/// refresh that switched users.
		/// </summary>
		private void DoAfterSignUp()
		{
			Task.Run(() =>
			{
				NaviApplication.FirebaseEventLogger.SetUserIdToUserProperty(NaviApplication.NaviService.ConnectSession.CurrentUsername);
				NaviApplication.NaviService.FirestoreService.SignInToFirebaseWithCustomToken(NaviApplication.NaviService.ConnectSession.CurrentUsername);
			});
		}

		private void OnSignInFailed(object sender, ApiErrorEventArgs e)
		{
			HideKeyboard();
			string statusMsg = string.Empty;
			// The inner exception is read when present, otherwise the outer one. Either can be
			// null, and the catch below covers that.
			var thrown = e.ApiError?.Exception?.InnerException ?? e.ApiError?.Exception;
			try
			{
				// Takes the text after the marker. For example "Response status code: NotFound"
				// splits into "Response" and "NotFound" once entries are trimmed, which selects
				// the not-found message. A message without the marker throws on index 1, and so
				// does a null exception; both land in the catch.
				string statusCode = thrown.Message.Split("status code:", StringSplitOptions.TrimEntries)[1];
				switch (statusCode)
				{
					case "Unauthorized":
					case "NotAcceptable":
						statusMsg = GetString(Resource.String.signin_account_failed);
						break;
					case "NotFound":
						statusMsg = GetString(Resource.String.signin_account_notfound);
						break;
					case "Forbidden":
						statusMsg = GetString(Resource.String.signin_account_forbidden);
						break;
					// Codes without a mapped message are shown as the raw text, for example
					// "BadRequest".
					default:
						statusMsg = statusCode;
						break;
				}
			}
			catch
			{
				// Fallback when no status code can be read: the API error's own message, or an
				// empty string.
				statusMsg = e.ApiError?.Message ?? "";
			}
			// The chosen text fills the sign-in help string, shown with no title.
			ShowAlartDialog(string.Empty, GetString(Resource.String.signin_help, new Java.Lang.Object[] { statusMsg }), false);
		}

		/// <summary>
		/// When billing was downgraded, paid functions are turned off, and if the plan is then Free
		/// a dialog offers sign-in again. Otherwise the plain sign-out dialog appears only while no
		/// Firestore document error is pending. A pending error shows an error bar instead.
		/// Firebase sign-out runs on every path.
		/// </summary>
		private void OnSignOutSuccess(object sender, EventArgs e)
		{
			if (NaviApplication.NaviService.AccountManager.IsBillingDowngraded)
			{
				NaviApplication.NaviService.OptOutPaidFunctions();
				if (NaviApplication.NaviService.AccountManager.MyPlan == PlanEnum.Free)
				{
					var dialogBuilder = new AlertDialog.Builder(this);
					dialogBuilder.SetMessage(GetString(Resource.String.signout_dialog_billingdowngraded));
					dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (a, b) =>
					{
						// Goes through the application's registered home, so the instance current
						// when OK is pressed gets the call.
						NaviApplication.HomeActivity.StartSignInActivity();
					});
					RunOnUiThread(new Action(() =>
					{
						dialogBuilder.Create().Show();
					}));
					// Set as soon as the dialog is queued to the UI thread, before it is actually
					// shown.
					NaviApplication.PreventDoubleShowingDialogAtStartUp = true;
				}
			}
			else if (NaviApplication.NaviService.FirestoreService?.SetDocumentError == null)
			{
				ShowAlartDialog(ConnectDialogTitie, GetString(Resource.String.signout_dialog), false);
			}

			// Checked apart from the branches above, so a downgraded sign-out with a pending
			// document error also shows the bar.
			if (NaviApplication.NaviService.FirestoreService?.SetDocumentError != null)
			{
				HomeFragment?.ShowSetDocumentErrorBar();
			};
			AgriBusNaviFirestoreUtility.SignOutFirebase();
		}

		private void OnSignOutFailed(object sender, EventArgs e)
		{
			ShowAlartDialog(ConnectDialogTitie, GetString(Resource.String.signout_dialog_error), false);
		}

		/// <summary>
		/// Same branching as sign-in, but the greeting dialog carries a news opt-in switch.
		/// </summary>
		private void OnSignUpSuccess(object sender, ConnectSignUpEventArgs e)
		{
			HideKeyboard();

			if (NaviApplication.NaviService.AccountManager.SyncIapStatus(true))
			{
				ShowReplaceConfirmDialog();
			}
			else
			{
				ShowSendMeNewsDialog(ConnectDialogTitie, GetString(Resource.String.signin_hi, new Java.Lang.Object[] { NaviApplication.NaviService.ConnectSession.GetUserAndTokenInfo().Email }));
				DoAfterSignUp();
			}
		}

		/// <summary>
		/// Unlike sign-in failure, the status text is shown as it is, with no mapping to friendlier
		/// messages; the fallback is the same.
		/// </summary>
		private void OnSignUpFailed(object sender, ApiErrorEventArgs e)
		{
			HideKeyboard();
			string statusMsg = string.Empty;
			var thrown = e.ApiError?.Exception?.InnerException ?? e.ApiError?.Exception;
			try
			{
				string statusCode = thrown.Message.Split("status code:", StringSplitOptions.TrimEntries)[1];
				statusMsg = statusCode;
			}
			catch
			{
				statusMsg = e.ApiError?.Message ?? "";
			}
			ShowAlartDialog(string.Empty, GetString(Resource.String.signin_help, new Java.Lang.Object[] { statusMsg }), false);
		}

		/// <summary>
		/// Analytics are re-tagged on every refresh. The Firebase sign-in work runs again only when
		/// SwitchedUser reports that a different user now holds the session.
		/// </summary>
		private void OnRefreshTokenSuccess(object sender, EventArgs e)
		{
			NaviApplication.FirebaseEventLogger.SetUserIdToUserProperty(NaviApplication.NaviService.ConnectSession.CurrentUsername);
			if (NaviApplication.NaviService.ConnectSession.SwitchedUser())
			{
				DoAfterSignUp();
			}
		}

		/// <summary>
		/// Session events can arrive off the UI thread, so the bar update is posted to it. With no
		/// home fragment registered, nothing is shown.
		/// </summary>
		private void OnRefreshTokenFailed(object sender, ApiErrorEventArgs e)
		{
			this.RunOnUiThread(new Action(() =>
			{
				HomeFragment?.ShowRefreshErrorBar();
			}));
		}

		/// <summary>
		/// Every network status change calls ShowOfflineBar; the new state is not checked here.
		/// </summary>
		private void OnNetworkStatusChanged(object sender, EventArgs e)
		{
			this.RunOnUiThread(new Action(() =>
			{
				HomeFragment?.ShowOfflineBar();
			}));
		}

		/// <summary>
		/// Shows a messaging event's text under the account title. The tutorial hold in
		/// ShowExternalDialog still applies.
		/// </summary>
		private void ShowConnectDialog(object sender, MessagingEventArgs e)
		{
			ShowAlartDialog(ConnectDialogTitie, e.Message, false);
		}

		/// <summary>
		/// The switch state is sent only when OK is pressed; closing the dialog any other way sends
		/// nothing. The send runs on a pool thread through UpdateSendMeNewsAsync.
		/// </summary>
		public void ShowSendMeNewsDialog(string title, string message)
		{
			View view = ((LayoutInflater)GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.layout_message_dialog, null);
			var text = view.FindViewById<TextView>(Resource.Id.message_dialog_text);
			var switchCompat = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.message_dialog_switchCompat);
			text.Text = message;
			switchCompat.SetText(Resource.String.signin_my_plan_send_me_news);
			var dialogBuilder = new AlertDialog.Builder(this);
			dialogBuilder.SetTitle(title);
			dialogBuilder.SetView(view);
			dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, async (sender, e) =>
			{
				await UpdateSendMeNewsAsync(switchCompat.Checked);
			});
			RunOnUiThread(new Action(() =>
			{
				var dialog = dialogBuilder.Create();
				dialog.DismissEvent += (sender, e) =>
				{ };
				ShowExternalDialog(dialog);
			}));
		}

		/// <summary>
		/// The session is read before Task.Run, so the background update uses the session that is
		/// current at call time.
		/// </summary>
		private Task UpdateSendMeNewsAsync(bool sendMeNews)
		{
			var session = NaviApplication.NaviService.ConnectSession;
			return Task.Run(() =>
			{
				session.UpdateSendMeNews(sendMeNews);
			});
		}

		/// <summary>
		/// Tells the dismiss handler whether OK was pressed. It is reset each time the dialog is
		/// built, because dismiss also follows a button press and would otherwise sign out after
		/// OK.
		/// </summary>
		private bool WillReplacedAndroidPurchase { get; set; } = false;

		/// <summary>
		/// OK moves the store purchase info to the signed-in account and runs the post-sign-in
		/// work. Cancel, back or an outside tap reach dismiss with the flag still false, which
		/// signs out again, so the user stays signed in only by accepting.
		/// </summary>
		private void ShowReplaceConfirmDialog()
		{
			this.WillReplacedAndroidPurchase = false;
			var dialogBuilder = new AlertDialog.Builder(this);
			dialogBuilder.SetMessage(Resource.String.iap_replace_purchase_s2_message);
			dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (sender, e) =>
			{
				this.WillReplacedAndroidPurchase = true;
				NaviApplication.NaviService.ConnectSession.ReplaceAndroidPurchases(NaviApplication.NaviService.AccountManager.IapPurchaseInfo);
				DoAfterSignUp();
			});
			dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (sender, e) =>
			{
				// NOP
			});
			RunOnUiThread(new Action(() =>
			{
				var dialog = dialogBuilder.Create();
				// Android runs the button's click handler before dismissing, so by the time this
				// runs OK has already set the flag.
				dialog.DismissEvent += (sender, e) =>
				{
					if (!WillReplacedAndroidPurchase)
					{
						NaviApplication.NaviService.ConnectSession.SignOut();
					}
				};
				ShowExternalDialog(dialog);
			}));
		}

		/// <summary>
		/// When nothing has focus, a new unattached View supplies the window token for the hide
		/// call.
		/// </summary>
		public void HideKeyboard()
		{
			var imm = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
			View view = CurrentFocus ?? new View(this);
			imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
		}


		#region Binding Variables

		/// <summary>
		/// Set at the start of OnCreate from Application. Nearly every member dereferences it, so
		/// none of them may run before OnCreate.
		/// </summary>
		private AgriBusNaviApplication NaviApplication { get; set; }

		/// <summary>
		/// This class only reads these. Null means that screen is not registered, and that decides
		/// back navigation and whether a drawer item starts a new fragment.
		/// </summary>
		public HomeFragment HomeFragment { get; set; } = null;
		public MapEditFragment MapEditFragment { get; set; } = null;
		public DeviceFragment DeviceFragment { get; set; } = null;
		public AccountFragment AccountFragment { get; set; } = null;
		public TaskRecordFragment TaskRecordFragment { get; set; } = null;

		/// <summary>
		/// Non-null from OnSaveInstanceState until the next OnRestart. OnDestroy treats null as a
		/// final close and stops logging; a saved state means the system may recreate the activity.
		/// </summary>
		private Bundle OutState { get; set; } = null;

		public ViewGroup RootView { get; set; } = null;

		/// <summary>
		/// A fragment and its arguments queued by a result handler and started at the next
		/// OnResume. Activity results arrive before resume, so the fragment change is deferred
		/// until then. A pair with a null key means nothing is pending.
		/// </summary>
		private KeyValuePair<Fragment, Bundle> SwitchAfterOnResume { get; set; } = new KeyValuePair<Fragment, Bundle>();

		public bool HideStartUpStatusBarForce { get; set; } = false;

		public int ShownToolTips { get; set; }
		public bool LoadedAroundFieldData { get; set; } = false;
		public Android.Graphics.Bitmap UserIconBitmap { get; set; } = null;
		public string NickName { get; set; } = null;
		public string UserEmail { get; set; } = null;
		public string PlanStartedAt { get; set; } = null;
		public string PlanStatus { get; set; } = null;

		public DrawerLayout DrawerLayout { get; set; } = null;

		public Android.Gms.Ads.Interstitial.InterstitialAd NaviInterstitialAd { get; set; } = null;

		#endregion

		#region Activity life cycle events

		/// <summary>
		/// Order matters: the application handle must be set before listeners are attached and the
		/// tutorial check runs, and the layout must be set before the root view and drawer lookups.
		/// The tutorial launch itself comes before SetContentView.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;
			PreventLinkerFromStrippingCommonLocalizationReferences();
			NaviApplication = (AgriBusNaviApplication)Application;
			NaviApplication.HomeActivity = this;
			// A start after home was closed finds the service running (OnStart starts it only
			// once), so its session events are taken here.
			SetEventListenersForConnectSessions();
			AndroidX.Core.App.AppLaunchChecker.OnActivityCreate(this);
			StartTutorialActivity(false);
			SetContentView(Resource.Layout.layout_home);
			RootView = FindViewById<ViewGroup>(Resource.Id.home_root);
			// On a device that fails the check, a warning is shown and App Center and Firebase
			// event logging are switched off.
			if (!IsDeviceVerdict())
			{
				var messageStringId1 = Resource.String.common_device_notverified;
				var messageStringId2 = Resource.String.common_device_notverified2;
				string message = GetString(messageStringId1) + GetString(messageStringId2);
				ShowAlartDialog(string.Empty, message, false);
				Microsoft.AppCenter.AppCenter.SetEnabledAsync(false);
				NaviApplication.FirebaseEventLogger.OptOutEventLogger();
			}

			DrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
			var navigationView = FindViewById<NavigationView>(Resource.Id.navigationView);
			SetUpNavigationDrawer(navigationView);

			// A fresh start adds the home fragment and runs the update check. On recreation the
			// fragment manager restores the earlier fragments, and the drawer is enabled right
			// away instead of waiting for SetDrawerEnabled.
			if (savedInstanceState == null)
			{
				StartFragment(new HomeFragment(), null);
				CheckAppVersionCode();
			}
			else
			{
				DrawerEnabled = true;
			}

			if (ConnectionStateMonitor == null)
			{
				ConnectionStateMonitor = new ConnectionStateMonitor();
			}
			ConnectionStateMonitor.Enable(this);

			// Permissions are requested only once the tutorial has been completed, that is when
			// the stored page count is at least 1.
			if (ShownPageOfTutrialPage >= 1)
			{
				NaviApplication.RequestMultiPermissions(this);
			}
		}

		protected override void OnStart()
		{
			base.OnStart();
			// The service is started only when it is not running and no tutorial is open.
			if (NaviApplication.NaviService == null && NaviApplication.TutorialActivity == null)
			{
				// Steps run in order on a background task: start the service, attach the session
				// handlers, apply the remote maintenance flag, load the cached access token, then
				// start in-app purchase.
				Task.Run(async () =>
				{
					await StartNaviServiceAsync();
					SetEventListenersForConnectSessions();
					// Config by Remote Settings
					bool isUnderMaintenance = NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.connect_server_maintenance);
					NaviApplication.NaviService?.ConnectSession.SetConnectServerMaintenance(isUnderMaintenance);
					await NaviApplication.NaviService.ConnectSession.SetAccessTokenCacheAsync();
					// InAppPurchase settings should Re-Called finishing NaviServices and some other tasks
					await NaviApplication.NaviService.AccountManager.StartInAppPurchaseAsync();
				});
			}
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				HomeFragment?.ShowToolTipOnWindowFocusChanged();
			}
		}

		private Task StartNaviServiceAsync()
		{
			return Task.Run(() =>
			{
				NaviApplication.StartNaviService();
			});
		}

		/// <summary>
		/// Clearing the saved state here means an earlier save does not keep a later OnDestroy from
		/// stopping logging.
		/// </summary>
		protected override void OnRestart()
		{
			OutState = null;
			base.OnRestart();
		}

		protected override void OnResume()
		{
			base.OnResume();
			Microsoft.Maui.ApplicationModel.Platform.OnResume();
			if (ShownPageOfTutrialPage >= 1)
			{
				NaviApplication.CheckGPSEnable(this);
			}

			// A queued switch is run once and then cleared.
			if (SwitchAfterOnResume.Key != null)
			{
				StartFragment(SwitchAfterOnResume.Key, SwitchAfterOnResume.Value);
				SwitchAfterOnResume = new KeyValuePair<Fragment, Bundle>();
			}

			// Clears the notification posted with id 1 each time home resumes.
			var notificationManager = (NotificationManager)GetSystemService(NotificationService);
			notificationManager.Cancel(1);
		}

		protected override void OnPause()
		{
			// Saves the plan and campaign state before the activity can be killed; the plan is
			// saved only while the service runs.
			NaviApplication.NaviService?.AccountManager.UpdatePlanAtLastLaunch();
			NaviApplication.CampaignController.Save();
			base.OnPause();
		}

		protected override void OnStop()
		{
			base.OnStop();
		}

		protected override void OnDestroy()
		{
			// Logging stops only when no state was saved. Listeners are removed and the
			// application's home reference is cleared, so service events no longer reach this
			// destroyed instance.
			ConnectionStateMonitor.Disable();
			if (OutState == null)
			{
				System.Console.WriteLine("__ 強制終了");
				NaviApplication.NaviService?.StorageManager.StopLogging();
			}
			RemoveEventListenersForConnectSessions();
			NaviApplication.HomeActivity = null;
			base.OnDestroy();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			OutState = outState;
			base.OnSaveInstanceState(outState);
		}

		/// <summary>
		/// In map editing the fragment handles back. From the task record, device or account
		/// screens, back returns to home. Only otherwise does the default close run.
		/// </summary>
		public override void OnBackPressed()
		{
			if (MapEditFragment != null)
			{
				MapEditFragment.OnBackPressedFromActivity();
				return;
			}
			if (TaskRecordFragment != null || DeviceFragment != null || AccountFragment != null)
			{
				StartFragment(new HomeFragment());
				return;
			}
			base.OnBackPressed();
		}

		/// <summary>
		/// While map editing is registered, each Up or Move touch is reported to it before normal
		/// dispatch. The event is never consumed here.
		/// </summary>
		public override bool DispatchTouchEvent(MotionEvent e)
		{
			if (MapEditFragment != null)
			{
				switch (e.ActionMasked)
				{
					case MotionEventActions.Up:
					case MotionEventActions.Move:
						MapEditFragment.OnTouchScreen();
						break;
				}
			}
			return base.DispatchTouchEvent(e);
		}

		#endregion

		#region Handling onActivityResults

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			switch (requestCode)
			{
				case REQUEST_CODE_NAVIFORM_ACTIVITY:
					OnReturnFromNaviFormActivity(requestCode, resultCode, data);
					break;
				case REQUEST_CODE_BEFORE_START_NAVIFORM_ACTIVITY:
					OnReturnFromBeforeStartNaviFormActivity(requestCode, resultCode, data);
					break;
				case REQUEST_CODE_AFTER_FINISH_NAVIFORM_ACTIVITY:
					OnReturnFromAfterFinishNaviFormActivity(requestCode, resultCode, data);
					break;
				case REQUEST_CODE_TUTORIAL_WALKTHROUGH:
					OnReturnFromTutorialActivity(requestCode, resultCode, data);
					break;
				// Matches the Bluetooth enable request in RequestEnableBluetooth; clearing the
				// pending flag allows another prompt later.
				case 2:
					RequestBluetoothOn = false;
					if (resultCode == Result.Ok)
					{
						NaviApplication.NaviService.IsBluetoothAvailable = true;
					}
					break;
				// 意味無し
				case REQUEST_CODE_WEBVIEW_ACTIVITY:
				case REQUEST_CODE_SETTINGS_ACTIVITY:
				case REQUEST_CODE_SIGNIN_ACTIVITY:
				case REQUEST_CODE_ENCOURAGE_APP_RATING_ACTIVITY:
				case REQUEST_CODE_YOUTUBE_HELP_ACTIVITY:
				case REQUEST_CODE_WORK_REPORT_ACTIVITY:
				case REQUEST_CODE_BEFORE_CANCEL_SUBSCRIPTION_ACTIVITY:
				case REQUEST_CODE_IN_APP_UPDATE:
				default:
					break;
			}
		}

		/// <summary>
		/// On OK, the companion tool may be launched and, outside coach mode, the after-finish
		/// summary follows. On cancel, a user-left flag relaunches the form; otherwise a
		/// service-missing reason produces a message.
		/// </summary>
		private void OnReturnFromNaviFormActivity(int requestCode, Result resultCode, Intent data)
		{
			RootView.Visibility = ViewStates.Visible;

			var naviApplication = AgriBusNaviApplication.Instance;
			if (resultCode == Result.Ok)
			{
				// 一度絶対起動にさせる
				if (data?.Extras?.GetBoolean("StartGTools", false) ?? false)
				{
					StartGtools(NaviApplication.NaviService.AccountManager.MyPlan.ToString());
				}
				// Coach Mode でない時は終了後
				if (!(data?.Extras?.GetBoolean("coachmode", false) ?? false) && naviApplication.NaviFormActivity != null)
				{
					StartAfterFinishNaviFormActivity();
				}
			}
			else if (resultCode == Result.Canceled)
			{
				if (naviApplication.IsNaviFormActivityUserLeaved)
				{
					StartNaviFormActivity(false, false);
				}
				else
				{
					if (data?.Extras?.GetString("reason") == "NaviService_null")
					{
						ShowAlartDialog("", GetString(Resource.String.navigation_cancel_for_service_null_message));
					}
				}
			}
		}

		/// <summary>
		/// OK starts the navigation form. For plan value 0 with interstitials enabled, an ad is
		/// shown while online and the next one is loaded with reload set, so the ads SDK is not
		/// initialised again. Offline launches are counted instead. FirstUser queues the account
		/// fragment, opened with displayonstart 1, for the next resume.
		/// </summary>
		private void OnReturnFromBeforeStartNaviFormActivity(int requestCode, Result resultCode, Intent data)
		{
			if (resultCode == Result.Ok)
			{
				StartNaviFormActivity();
				bool adsIntEnabled = NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.ads_interstitial_ad_enabled);
				if (NaviApplication.NaviService.AccountManager.MyPlan == 0 && adsIntEnabled)
				{

					if (Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet)
					{
						NaviInterstitialAd?.Show(this);
						LoadAds(true);
					}
					else
					{
						NaviApplication.CampaignController.OnLaunchCountWithoutAds();
					}
				}
			}
			else if (resultCode == Result.FirstUser)
			{
				var bundle = new Bundle();
				bundle.PutInt("displayonstart", 1);
				SwitchAfterOnResume = new KeyValuePair<Fragment, Bundle>(new AccountFragment(), bundle);
			}
		}

		/// <summary>
		/// Every return runs the rating check, whatever the result code.
		/// </summary>
		private void OnReturnFromAfterFinishNaviFormActivity(int requestCode, Result resultCode, Intent data)
		{
			StartEncourageAppRatingActivity();
		}

		/// <summary>
		/// OK stores tutorial page 1, which enables the permission and GPS checks. The
		/// language-specific notice passes ignore as true, so it shows even while a tutorial
		/// activity is still registered. Canceled relaunches the tutorial when the stored page is
		/// still below 1, and FirstUser closes home.
		/// </summary>
		private void OnReturnFromTutorialActivity(int requestCode, Result resultCode, Intent data)
		{
			if (resultCode == Result.Ok)
			{
				ShownPageOfTutrialPage = 1;
				var isJapanese = AgriBusNaviApplication.Instance.IsJapanese;
				var isEnglish = AgriBusNaviApplication.Instance.IsEnglish;
				// SamsungかつJP以外かつEN以外の場合、アラートを表示
				if ((String.Compare(Build.Manufacturer ?? "", "Samsung", true) == 0) && (!isJapanese && !isEnglish))
				{
					ShowAlartDialog("", GetString(Resource.String.common_samsung_tutorial_message), true);
				}
				HomeFragment?.ShowToolTipsStart();
			}
			else if (resultCode == Result.Canceled)
			{
				StartTutorialActivity(false);
			}
			else if (resultCode == Result.FirstUser)
			{
				this.Finish();
			}
		}

		#endregion


		#region Permission Requests

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			// Forwarded so permission requests made through MAUI complete. Request 1 returning
			// without all permissions granted makes the application check again.
			Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			// Location Only
			if (requestCode == 1 && !NaviApplication.IsGrantedAllPermission)
			{
				NaviApplication.CheckPermissionsGranted(this);
			}
		}

		#endregion


		#region Handling AdMob

		/// <summary>
		/// Ads load only for plan value 0, after remote config is ready and interstitials are
		/// enabled there. Before the config is ready the call does nothing and must be repeated.
		/// </summary>
		public void DoAfterPlanFixed()
		{
			// 広告あり版だけ
			if (NaviApplication.NaviService.AccountManager.MyPlan == 0)
			{
				// ある程度リモート設定サーバを受信していないとここからの処理失敗
				if (NaviApplication.RemoteConfig.IsReady == false)
				{
					return;
				}
				bool enabled = NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.ads_interstitial_ad_enabled);
				if (enabled == false)
				{
					return;
				}
				LoadAds();
			}
		}


		/// <summary>
		/// A first load initialises the Mobile Ads SDK and reloads skip that. One callback instance
		/// is created and reused for every load, and the load call is posted to the UI thread.
		/// </summary>
		public void LoadAds(bool reload = false)
		{
			if (reload == false)
			{
				Android.Gms.Ads.MobileAds.Initialize(this);
			}

			if (AdLoadCallback == null)
			{
				AdLoadCallback = new NaviInterstitialCallback();
			}

			var adRequest = new Android.Gms.Ads.AdRequest.Builder().Build();
			RunOnUiThread(new Action(() =>
			{
				Android.Gms.Ads.Interstitial.InterstitialAd.Load(this, GetString(Resource.String.common_navi_interstitial_ad_unitid), adRequest, AdLoadCallback);
			}));
		}

		private NaviInterstitialCallback AdLoadCallback;

		#endregion

		#region Start Activity and Fragment

		/// <summary>
		/// False for one manufacturer, for model names containing a given word, and for any Google
		/// Play services state other than Success, for example a pending update.
		/// </summary>
		private bool IsDeviceVerdict()
		{
			if (Build.Manufacturer == "Amazon")
			{
				return false;
			}
			if (Build.Model.Contains("Chromebook"))
			{
				return false;
			}
			if (Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) != Android.Gms.Common.ConnectionResult.Success)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Google Play の更新情報を取得
		/// </summary>
		public void CheckAppVersionCode()
		{
			// Fetches update info asynchronously; the listener decides whether to force an
			// immediate update.
			AppUpdateManagerFactory.Create(this).AppUpdateInfo.AddOnSuccessListener(new AppUpdateInfoTaskOnSuccessListerner(this));
		}

		/// <summary>
		/// Keeps the activity that asked. For example, with version code 40, remote minimum 42, an
		/// available update and immediate type allowed, the immediate flow starts. With remote
		/// config not ready the minimum stays 0, no version code is below it, and only an update
		/// already in progress is resumed.
		/// </summary>
		public class AppUpdateInfoTaskOnSuccessListerner : Java.Lang.Object, Com.Google.Android.Play.Core.Tasks.IOnSuccessListener
		{
			private HomeActivity HomeActivity { get; set; } = null;

			public AppUpdateInfoTaskOnSuccessListerner(HomeActivity activity)
			{
				this.HomeActivity = activity;
			}

			public void OnSuccess(Java.Lang.Object p0)
			{
				var activity = this.HomeActivity;
				var appUpdateManager = AppUpdateManagerFactory.Create(activity);
				var appUpdateInfo = (AppUpdateInfo)p0;

				// アップデート可能かどうか
				var availability = appUpdateInfo?.UpdateAvailability();

				// 強制的に最新版にするバージョン
				int minValid = 0;

				// Remote Server の初期設定が済んでいる場合
				if (activity.NaviApplication?.RemoteConfig?.IsReady == true)
				{
					// FirebaseRemoteConfig から現在のアプリの推奨バージョンを取得.
					double priority = activity.NaviApplication?.RemoteConfig?.GetDouble(RemoteConfigSettings.ConfigKeys.app_update_priority) ?? 0;
					// The cast truncates, so a remote value of 42.9 gives 42.
					minValid = (int)(activity.NaviApplication?.RemoteConfig?.GetDouble(RemoteConfigSettings.ConfigKeys.app_version_min));
				}

				// バージョンチェック
				if (availability == Com.Google.Android.Play.Core.Install.Model.UpdateAvailability.UpdateAvailable)
				{
					// 強制的に最新版にするバージョンより小さいバージョンであるとき
					if (activity.NaviApplication?.VersionCode < minValid)
					{
						if (appUpdateInfo?.IsUpdateTypeAllowed(Com.Google.Android.Play.Core.Install.Model.AppUpdateType.Immediate) == true)
						{
							// immediateメソッドで更新処理を強制
							// なぜか結構厳しい判定らしく、次のバージョンがあっても pass されるときもあり。
							appUpdateManager?.StartUpdateFlowForResult(
									appUpdateInfo,
									Com.Google.Android.Play.Core.Install.Model.AppUpdateType.Immediate,
									activity,
									HomeActivity.REQUEST_CODE_IN_APP_UPDATE);

						}
					}
				}
				else if (availability == Com.Google.Android.Play.Core.Install.Model.UpdateAvailability.DeveloperTriggeredUpdateInProgress)
				{
					// アップデートメソッド再チャレンジ処理
					appUpdateManager?.StartUpdateFlowForResult(
							appUpdateInfo,
							Com.Google.Android.Play.Core.Install.Model.AppUpdateType.Immediate,
							activity,
							HomeActivity.REQUEST_CODE_IN_APP_UPDATE);
				}
			}
		}


		/// <summary>
		/// With force the tutorial always opens; otherwise it opens only while the stored page is
		/// below 1. Both paths use the walkthrough code, so results reach
		/// OnReturnFromTutorialActivity.
		/// </summary>
		public void StartTutorialActivity(bool force = false)
		{
			if (force)
			{
				var intent = new Intent(this, typeof(TutorialActivity));
				StartActivityForResult(intent, REQUEST_CODE_TUTORIAL_WALKTHROUGH);
			}
			else
			{
				if (ShownPageOfTutrialPage < 1)
				{
					var intent = new Intent(this, typeof(TutorialActivity));
					StartActivityForResult(intent, REQUEST_CODE_TUTORIAL_WALKTHROUGH);
				}
			}
		}

		public void StartVehicleConfigurationAssistant()
		{
			StartNaviFormActivity(false, true);
		}

		/// <summary>
		/// The int is turned into the enum only for the analytics value; a number with no named
		/// member is logged as its digits.
		/// </summary>
		public void StartWebViewActivity(int openPageType)
		{
			var intent = new Intent(this, typeof(WebViewActivity));
			intent.PutExtra("openpagetype", openPageType);
			StartActivityForResult(intent, REQUEST_CODE_WEBVIEW_ACTIVITY);
			WebViewActivity.OpenPageType enumPageType = (WebViewActivity.OpenPageType)Enum.ToObject(typeof(WebViewActivity.OpenPageType), openPageType);
			NaviApplication.FirebaseEventLogger.SendCampaignEvent("WebViewActivity_Page", enumPageType.ToString());
		}

		public void StartWorkReportActivity()
		{
			var intent = new Intent(this, typeof(WorkReportActivity));
			StartActivityForResult(intent, REQUEST_CODE_WORK_REPORT_ACTIVITY);
		}

		/// <summary>
		/// Waits up to about two seconds for the service and returns silently if startup has not
		/// finished.
		/// </summary>
		public async Task StartSettingsActivity()
		{
			if (await HasFinishedStartingNaviService() == false)
			{
				return;
			}
			var intent = new Intent(this, typeof(SettingsActivity));
			StartActivityForResult(intent, REQUEST_CODE_SETTINGS_ACTIVITY);
		}

		public void StartSignInActivity()
		{
			var intent = new Intent(this, typeof(SignInActivity));
			// The same caller extra is sent whoever calls, including the downgrade dialog.
			intent.PutExtra("caller", "AccountFragment");
			StartActivityForResult(intent, REQUEST_CODE_SIGNIN_ACTIVITY);
		}

		public void StartBeforeStartNaviFormActivity()
		{
			var intent = new Intent(this, typeof(BeforeStartNaviFormActivity));
			StartActivityForResult(intent, REQUEST_CODE_BEFORE_START_NAVIFORM_ACTIVITY);
		}

		/// <summary>
		/// No summary opens without the service. For example records of 0.4 and 0.5 sum to 0.9 and
		/// nothing opens; an empty list sums to 0.
		/// </summary>
		public void StartAfterFinishNaviFormActivity()
		{
			if (NaviApplication == null || NaviApplication.NaviService == null)
			{
				return;
			}
			// 合計距離が 1 未満の作業記録は見るに値しないので出さない。
			if (NaviApplication.NaviService.AddedTaskRecords.Sum(t => t.Distance) < 1)
			{
				return;
			}
			var intent = new Intent(this, typeof(AfterFinishNaviFormActivity));
			StartActivityForResult(intent, REQUEST_CODE_AFTER_FINISH_NAVIFORM_ACTIVITY);
		}

		/// <summary>
		/// Without force, all of these are needed: campaign settings, internet access, neither
		/// refusal nor approval recorded, and more than 10 startups, so 11 or more.
		/// </summary>
		public void StartEncourageAppRatingActivity(bool force = false)
		{
			if (force)
			{
				var intent = new Intent(this, typeof(EncourageAppRatingActivity));
				StartActivityForResult(intent, REQUEST_CODE_ENCOURAGE_APP_RATING_ACTIVITY);
			}
			else
			{
				var settings = NaviApplication.CampaignController.CampaignSettings;
				if (settings == null)
				{
					return;
				}
				if (Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet)
				{
					if (!settings.AppRatingRefused && !settings.AppRatingApproved && settings.StartupCount > 10)
					{
						var intent = new Intent(this, typeof(EncourageAppRatingActivity));
						StartActivityForResult(intent, REQUEST_CODE_ENCOURAGE_APP_RATING_ACTIVITY);
					}
				}
			}
		}

		public void StartBeforeCancelSubscriptionActivity()
		{
			var intent = new Intent(this, typeof(BeforeCancelSubscriptionActivity));
			StartActivityForResult(intent, REQUEST_CODE_BEFORE_CANCEL_SUBSCRIPTION_ACTIVITY);
		}

		/// <summary>
		/// Does nothing without the service. The start time drops sub-second ticks from the current
		/// record's start, so 10:15:30.750 becomes 10:15:30.000. With no current record the present
		/// time is used without rounding.
		/// </summary>
		public void StartNaviFormActivity(bool forDemo = false, bool forVehicleSettingAssistant = false)
		{
			if (NaviApplication.NaviService == null)
			{
				return;
			}

			// 開始時刻の秒未満を切り捨てておく
			NaviApplication.NaviService.GuidanceStartedTime =
				NaviApplication.NaviService.CurrentTaskRecord != null
				? NaviApplication.NaviService.CurrentTaskRecord.StartTime.AddTicks(-(NaviApplication.NaviService.CurrentTaskRecord.StartTime.Ticks % TimeSpan.TicksPerSecond))
				: DateTime.Now;
			var intent = new Intent(this, typeof(NaviFormActivity));
			intent.PutExtra("ExtraDataForDemo", forDemo);
			intent.PutExtra("ExtraDataForVeihcleSettingsAssistant", forVehicleSettingAssistant);
			intent.PutExtra("ExtraDataForVeihcleSettingAssistant", forVehicleSettingAssistant);
			StartActivityForResult(intent, REQUEST_CODE_NAVIFORM_ACTIVITY);
		}

		public void StartGtools(string url,
								string deviceName = null,
								string deviceAddress = null)
		{
			// トークンを取得
			var token = string.Empty;
			// Passes the first stored account's token on to the companion tool when it is signed with
			// this app's signature; with no account, or another app under its name, an empty token is
			// sent.
			Android.Accounts.AccountManager accountManager = Android.Accounts.AccountManager.Get(this);
			var accounts = accountManager.GetAccountsByType("AgriBus-Web");
			// A result of 0 is the platform's signature-match value.
			if (accounts.Length > 0 && PackageManager.CheckSignatures(PackageName, "com.galridor.AgriBusGTools") == 0)
			{
				token = accountManager.PeekAuthToken(accounts[0], "Aid.AgriBusConnect.UserAndTokenInfo");
			}

			// When no activity handles the intent, the start call throws and the tool's store page
			// opens instead.
			try
			{
				Intent intent;
				// URLのプロトコル名を「gtools」に変更（GTools画面を開く）
				intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("gtools://" + url));
				intent.SetPackage("com.galridor.AgriBusGTools");
				intent.PutExtra("DeviceName", deviceName);
				intent.PutExtra("DeviceAddress", deviceAddress);
				intent.PutExtra("RefreshToken", token);
				StartActivityForResult(intent, REQUEST_CODE_GTOOL);
			}
			catch
			{
				OpenGtoolsPlayStore();
			}
		}

		public void OpenLineApp()
		{
			var uri = Android.Net.Uri.Parse("https://lin.ee/example");
			var intent = new Intent(Intent.ActionView, uri);
			StartActivity(intent);
		}
		public void OpenNaviPlayStore()
		{
			// Builds the store page from this app's own package name.
			var packageName = NaviApplication.PackageName;
			var uri = Android.Net.Uri.Parse($"https://play.google.com/store/apps/details?id={packageName}");
			var intent = new Intent(Intent.ActionView, uri);
			StartActivity(intent);
		}

		public void OpenGtoolsPlayStore()
		{
			var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.galridor.AgriBusGTools");
			var intent = new Intent(Intent.ActionView, uri);
			StartActivity(intent);
		}


		/// <summary>
		/// Removes one leading slash only: "/fields/12" becomes "fields/12" and "//a" becomes "/a".
		/// Null becomes empty. The permalink is static and is set before the web view starts.
		/// </summary>
		public void GoToAgriBusWebPage(string pass = null)
		{
			if (pass?.StartsWith("/") == true)
			{
				pass = pass.Remove(0, 1);
			}
			WebViewActivity.AgriBusWebPermalink = pass ?? "";
			StartWebViewActivity((int)WebViewActivity.OpenPageType.AgriBusWeb);
		}

		/// <summary>
		/// Every registered fragment is removed, each in its own committed transaction, and map
		/// views are hidden before the frame is replaced. A failure there is only logged and the
		/// replace still happens. Arguments are set only when given, so an instance keeps its
		/// existing ones otherwise.
		/// </summary>
		public void StartFragment(Fragment fragment, Bundle arguments = null)
		{
			try
			{
				StopFragment(HomeFragment);
				StopFragment(MapEditFragment);
				StopFragment(DeviceFragment);
				StopFragment(AccountFragment);
				StopFragment(TaskRecordFragment);
				HomeFragment?.HideMapView();
				MapEditFragment?.HideMapView();
				TaskRecordFragment?.HideMapView();
			}
			catch (Exception ex)
			{
				Android.Util.Log.Debug("StopFragment", ex.Message);
			}

			if (arguments != null)
			{
				fragment.Arguments = arguments;
			}
			var transaction = SupportFragmentManager.BeginTransaction();
			// Tagged with the type name, so each screen type has one tag.
			transaction.Replace(Resource.Id.home_frameLayout, fragment, fragment.GetType().Name);
			transaction.Commit();
		}

		public async Task<bool> HasFinishedStartingNaviService()
		{
			// Checks before each 100 ms wait and stops when the service appears or the 2000 ms
			// source has cancelled, about 20 checks at most.
			using (var timeoutCts = new CancellationTokenSource(2000))
			{
				while (NaviApplication.NaviService == null && !timeoutCts.IsCancellationRequested)
				{
					try
					{
						await Task.Delay(100);
					}
					catch (OperationCanceledException)
					{
						if (NaviApplication.NaviService == null)
						{
							return false;
						}
					}
				}
			}
			// NaviService以外の残りのサービスの初期化が終わっていないうちに画面遷移させない
			if (!NaviApplication.StartUpFinished.HasFlag(AgriBusNaviApplication.StartUpSequence.InitSettings))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Null fragments are skipped, so unregistered screens cost nothing.
		/// </summary>
		private void StopFragment(Fragment fragment)
		{
			if (fragment != null)
			{
				var transaction = SupportFragmentManager.BeginTransaction();
				transaction.Remove(fragment);
				transaction.Commit();
			}
		}

		/// <summary>
		/// Replaces the frame with a new map editor without the removal and map hiding that
		/// StartFragment does.
		/// </summary>
		private void RestartMapEditFragment()
		{
			var fragment = new MapEditFragment();
			var transaction = SupportFragmentManager.BeginTransaction();
			transaction.Replace(Resource.Id.home_frameLayout, fragment, fragment.GetType().Name);
			transaction.Commit();
		}

		/// <summary>
		/// Only an exactly empty title skips SetTitle. The builder is set up on the caller's
		/// thread, and the dialog is created and shown on the UI thread. ignore passes through to
		/// the tutorial hold.
		/// </summary>
		public void ShowAlartDialog(string title, string message, bool ignore = false)
		{
			var dialogBuilder = new AlertDialog.Builder(this);
			if (title != string.Empty)
			{
				dialogBuilder.SetTitle(title);
			}
			dialogBuilder.SetMessage(message);
			dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (s, e) => { });
			RunOnUiThread(new Action(() =>
			{
				var dialog = dialogBuilder.Create();
				dialog.DismissEvent += (s, e) => { };
				ShowExternalDialog(dialog, ignore);
			}));
		}

		/// <summary>
		/// チュートリアル表示中は ignore 指定時のみ表示する
		/// </summary>
		/// <param name="dialog"></param>
		public void ShowExternalDialog(Android.App.Dialog dialog, bool ignore = false)
		{
			if (NaviApplication.TutorialActivity != null && !ignore)
			{
				return;
			}
			// Skipped while the activity is finishing. The soft keyboard starts hidden when the
			// dialog opens.
			if (this.IsFinishing == false)
			{
				dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
				dialog.Show();
			}
		}

		#endregion

		#region Handle DrawerLayout

		/// <summary>
		/// False until SetDrawerEnabled runs or the activity is recreated. While false, any menu
		/// item closes the drawer and shows a toast.
		/// </summary>
		private bool DrawerEnabled { get; set; } = false;

		public void SetDrawerEnabled()
		{
			this.DrawerEnabled = true;
		}

		/// <summary>
		/// Each screen item starts its fragment only when that screen is not registered, so picking
		/// the current one just closes the drawer. Both plan items restart the account fragment
		/// unless it shows the subscription tab, and change plan opens it with displayonstart 1.
		/// The settings item awaits the readiness check before the drawer closes.
		/// </summary>
		private void SetUpNavigationDrawer(NavigationView navigationView)
		{
			navigationView.NavigationItemSelected += async (sender, e) =>
			{
				if (!DrawerEnabled)
				{
					DrawerLayout?.Close();
					Android.Widget.Toast.MakeText(this, GetString(Resource.String.common_please_ready_again), Android.Widget.ToastLength.Short)?.Show();
					return;
				}

				switch (e.MenuItem.ItemId)
				{
					case Resource.Id.drawermenu_home:
						if (HomeFragment == null)
						{
							StartFragment(new HomeFragment(), null);
						}
						DrawerLayout?.Close();
						break;
					case Resource.Id.drawermenu_tasklist:
						if (TaskRecordFragment == null)
						{
							StartFragment(new TaskRecordFragment());
						}
						DrawerLayout?.Close();
						break;
					case Resource.Id.drawermenu_task:
						if (MapEditFragment == null)
						{
							StartFragment(new MapEditFragment());
						}
						DrawerLayout?.Close();
						break;
					case Resource.Id.drawermenu_myplan:
						if (AccountFragment == null || AccountFragment.DisplayScreen != AccountFragment.Tabs.Subscription)
						{
							StartFragment(new AccountFragment());
						}
						DrawerLayout?.Close();
						break;
					case Resource.Id.drawermenu_changeplan:
						if (AccountFragment == null || AccountFragment.DisplayScreen != AccountFragment.Tabs.Subscription)
						{
							var bundle = new Bundle();
							bundle.PutInt("displayonstart", 1);
							StartFragment(new AccountFragment(), bundle);
						}
						DrawerLayout?.Close();
						break;
					case Resource.Id.drawermenu_device:
						if (DeviceFragment == null)
						{
							StartFragment(new DeviceFragment());
						}
						DrawerLayout?.Close();
						break;
					case Resource.Id.drawermenu_userguide:
						StartWebViewActivity((int)WebViewActivity.OpenPageType.HowToUse);
						DrawerLayout?.Close();
						break;
					case Resource.Id.drawermenu_customersupport:
						StartWebViewActivity((int)WebViewActivity.OpenPageType.CustomerSupportPage);
						DrawerLayout?.Close();
						break;
					case Resource.Id.drawermenu_customersite:
						StartWebViewActivity((int)WebViewActivity.OpenPageType.HomePage);
						DrawerLayout?.Close();
						break;
					case Resource.Id.drawermenu_settings:
						await StartSettingsActivity();
						DrawerLayout?.Close();
						break;
					// 意味無し
					case Resource.Id.drawermenu_regcard:
					case Resource.Id.drawermenu_synccard:
					case Resource.Id.drawermenu_saving:
					case Resource.Id.drawermenu_gcquest:
					case Resource.Id.drawermenu_referall:
					case Resource.Id.drawermenu_licences:
					case Resource.Id.drawermenu_reselrcard:
					case Resource.Id.drawermenu_signin:
					default:
						break;
				}
			};
		}

		#endregion



		#region Tutorial Method

		/// <summary>
		/// ウォークスルーの完了ステータス
		/// </summary>
		public int ShownPageOfTutrialPage
		{
			// Read from private shared preferences on every access; 0 when never written.
			get
			{
				return NaviApplication.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private)
					.GetInt(KeyShownPageOfTutrialPage, 0);
			}
			// Apply writes to disk asynchronously, but the in-memory value updates at once, so an
			// immediate read sees the new page.
			set
			{
				NaviApplication.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private).Edit()
					.PutInt(KeyShownPageOfTutrialPage, value)
					.Apply();
			}
		}

		private const string SharedPreferencesName = "com.galridor.AgriBusNavi_on_boarding";
		private const string KeyShownPageOfTutrialPage = "shownpageoftutrialpage";

		#endregion

		/// <summary>
		/// Each code must be distinct and match its case in OnActivityResult. The Bluetooth prompt
		/// uses 2, so these must not reuse it.
		/// </summary>
		public const int REQUEST_CODE_NAVIFORM_ACTIVITY = 101;
		public const int REQUEST_CODE_WEBVIEW_ACTIVITY = 102;
		public const int REQUEST_CODE_SETTINGS_ACTIVITY = 103;
		public const int REQUEST_CODE_SIGNIN_ACTIVITY = 104;
		public const int REQUEST_CODE_BEFORE_START_NAVIFORM_ACTIVITY = 105;
		public const int REQUEST_CODE_ENCOURAGE_APP_RATING_ACTIVITY = 106;
		public const int REQUEST_CODE_YOUTUBE_HELP_ACTIVITY = 107;
		public const int REQUEST_CODE_WORK_REPORT_ACTIVITY = 108;
		public const int REQUEST_CODE_BEFORE_CANCEL_SUBSCRIPTION_ACTIVITY = 109;
		public const int REQUEST_CODE_AFTER_FINISH_NAVIFORM_ACTIVITY = 110;

		public const int REQUEST_CODE_TUTORIAL_WALKTHROUGH = 200;
		public const int REQUEST_CODE_IN_APP_UPDATE = 300;

		public const int REQUEST_CODE_GTOOL = 900;

		/// <summary>
		/// StartWebViewActivityに渡すWebViewActivityのページ
		/// </summary>
		public static class WebViewRequestCodes
		{
			/// <summary>
			/// Enum members exposed as ints for StartWebViewActivity.
			/// </summary>
			public const int OnLineManual = (int)WebViewActivity.OpenPageType.HowToUse;
			public const int OffDevice = (int)WebViewActivity.OpenPageType.ImportantNotice;
			public const int Questionnaire = (int)WebViewActivity.OpenPageType.Questionnaire;
		}

		/// <summary>
		/// Blocks a second enable prompt while one is pending; cleared when result 2 returns.
		/// </summary>
		private bool RequestBluetoothOn { get; set; } = false;
		/// <summary>
		/// Only the listed GNSS sources with an adapter take part: an adapter that is off gets the
		/// system enable prompt, one that is on marks Bluetooth available. Any other source, a
		/// missing adapter or a missing setting does nothing.
		/// </summary>
		public void RequestEnableBluetooth()
		{
			if (NaviApplication.NaviService?.NaviSettings?.CurrentGnssSetting == null || RequestBluetoothOn)
			{
				return;
			}

			switch (NaviApplication.NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
			{
				case GnssSourceEnum.Bluetooth:
				case GnssSourceEnum.BlueG3Mini:
				case GnssSourceEnum.BlueNmeaList:
				case GnssSourceEnum.Mobet:
				case GnssSourceEnum.Yanmar:
				case GnssSourceEnum.Efix:
				case GnssSourceEnum.Geonics:
					if (NaviApplication.NaviService.BluetoothAdapter != null)
					{
						if (!NaviApplication.NaviService.BluetoothAdapter.IsEnabled)
						{
							Intent enableBtIntent = new Intent(Android.Bluetooth.BluetoothAdapter.ActionRequestEnable);
							StartActivityForResult(enableBtIntent, 2);
							RequestBluetoothOn = true;
						}
						else
						{
							NaviApplication.NaviService.IsBluetoothAvailable = true;
						}
					}
					break;
			}
		}


		private void PreventLinkerFromStrippingCommonLocalizationReferences()
		{
			// Builds one instance of each listed calendar and discards it; the constructor calls
			// are what reference these types.
			var dmy1 = new System.Globalization.ChineseLunisolarCalendar();
			var dmy2 = new System.Globalization.GregorianCalendar();
			var dmy3 = new System.Globalization.HebrewCalendar();
			var dmy4 = new System.Globalization.HijriCalendar();
			var dmy5 = new System.Globalization.JapaneseCalendar();
			var dmy6 = new System.Globalization.JapaneseLunisolarCalendar();
			var dmy7 = new System.Globalization.JulianCalendar();
			var dmy8 = new System.Globalization.KoreanCalendar();
			var dmy9 = new System.Globalization.KoreanLunisolarCalendar();
			var dmy10 = new System.Globalization.PersianCalendar();
			var dmy11 = new System.Globalization.TaiwanCalendar();
			var dmy12 = new System.Globalization.TaiwanLunisolarCalendar();
			var dmy13 = new System.Globalization.ThaiBuddhistCalendar();
			var dmy14 = new System.Globalization.UmAlQuraCalendar();
		}
	}
}
