/*
 * Runs the navigation activity's lifecycle, hardware-key handling and dialogs. OnResume starts a
 * background loop that calls DoTimerProcessing until OnPause clears TimerProcessing. It also plays
 * the one-time startup progress animation and acts on a finish request recorded by OnNewIntent.
 * Leaving guidance always goes through StopNaviServices, which stops the foreground service, logs
 * analytics, keeps or deletes the current task record, saves storage and clears session state
 * before GoBackToHomeActivity returns a result and finishes. DispatchKeyEvent sends headset-hook
 * and media keys to handlers that, depending on the HeadsetHookButtonUsage setting, change the
 * implement's working state or switch auto-steer.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Content.Res;
using Android.Views.InputMethods;
using Android.Runtime;
using Android.Graphics;
using Newtonsoft.Json;

using AndroidX.AppCompat.App;
using AndroidX.ViewPager2.Widget;

using Com.Tomergoldst.Tooltips;
using Aid.AgriBusConnect.DialogController;

using Firebase.Firestore;
using Android.Animation;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using Android;
using Aid.AgriBusCore;

namespace Aid.AgriBusNavi
{
    public partial class NaviFormActivity : AppCompatActivity, IExtendedActivity, IServiceConnection, ToolTipsManager.ITipListener, IDialogInterfaceOnClickListener, VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener, ValueAnimator.IAnimatorUpdateListener, InfoTrayView.IClickListener
    {
        /// <summary>
        /// Only records the request here; Android calls OnResume after OnNewIntent when the
        /// activity returns to the front, and the flag is acted on there. A missing extra reads as
        /// false, so ordinary intents clear any earlier request.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            FinishNaviFormActivityFromNotification = intent.GetBooleanExtra(FinishNaviFormActivityIntent, false);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The flag is cleared before acting, so a later resume does not repeat the finish. In
            // coach mode the activity returns home at once; otherwise the user must confirm in the
            // finish dialog.
            if (FinishNaviFormActivityFromNotification == true)
            {
                FinishNaviFormActivityFromNotification = false;

                if (StartCoachMode == true)
                {
                    GoBackToHomeActivity();
                }
                else
                {
                    ShowFinishGuidanceViewDialog();
                }
            }

            // Resets the marker that OnUserLeaveHint sets when the user leaves guidance, so other
            // code sees that the activity is back in front.
            NaviApplication.IsNaviFormActivityUserLeaved = false;

            SetFullScreen();

            // TimerProcessing is the loop's only exit condition. OnPause sets it false, and the
            // loop stops after its current call and delay. The interval is reread on each pass, so
            // toggling the high-rate setting takes effect on the next tick. DoTimerProcessing runs
            // on a thread-pool thread here, not on the UI thread.
            TimerProcessing = true;
            _ = Task.Run(async () =>
            {
                while (TimerProcessing == true)
                {
                    DoTimerProcessing();

                    await Task.Delay(NaviService.NaviSettings.BasicSettings.AndroidGameViewUpdateHighRate ? ProcessingTimerIntervalHigh : ProcessingTimerIntervalNormal);
                }
            });

            // Startup animation. The bar steps from 0 to 100 with a 25 ms delay per step, about
            // 2.5 seconds in all. It is then hidden on the UI thread. ProgressBarAtStartup is
            // cleared so later resumes skip it. The animation is not restarted if the bar is
            // already visible.
            if (ProgressBarAtStartup == true)
            {
                if (ProgressBar.Visibility != ViewStates.Visible)
                {
                    ProgressBar.Show();
                    _ = Task.Run(async () =>
                    {
                        ProgressBar.ProgressPercentage = 0;
                        while (ProgressBar.ProgressPercentage < 100)
                        {
                            ProgressBar.ProgressPercentage++;
                            await Task.Delay(25);
                        }
                        RunOnUiThread(() =>
                        {
                            ProgressBar.Hide();
                        });
                        ProgressBarAtStartup = false;
                    });
                }
            }

            if (StartCoachMode == true)
            {
                CoachModeView?.Start(NaviApplication);
            }

            // Forces the vehicle sprite to redraw after resuming.
            var VehicleView = FindViewById<View>(Resource.Id.VehicleSprite);
            VehicleView.Invalidate();
        }

        /// <summary>
        /// Clears the loop flag first so the background timer loop stops once its current delay
        /// ends.
        /// </summary>
        protected override void OnPause()
        {
            TimerProcessing = false;

            base.OnPause();
        }

        /// <summary>
        /// PreservateInfo writes into OutState, not into a parameter, so the bundle must be stored
        /// before the call.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            OutState = outState;
            PreservateInfo();
            base.OnSaveInstanceState(outState);
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            // Drops the application's reference to this activity and unhooks the field and
            // assistant events so the destroyed activity is not kept alive or called back.
            if (NaviApplication != null)
            {
                NaviApplication.NaviFormActivity = null;
            }

            if (NaviService != null)
            {
                NaviService.FieldChanging -= FieldChangingEventHandler;
                NaviService.GuidanceController.VehicleSettingsAssistant.StatusChanged -= OnVehicleSettingsAssistantStatusChanged;
                NaviService.GuidanceController.VehicleSettingsAssistant.ContinueAvailableUpdated -= OnVehicleSettingsAssistantContinueStatusUpdated;
                NaviService.GuidanceController.VehicleSettingsAssistant.MessageRaised -= OnVehicleSettingsAssistantMessageRaised;
            }

            // Unbinds only when this activity bound the service, and resets the flag so a second
            // call does nothing.
            if (IsBindedForegroundService == true)
            {
                UnbindService(this);
                IsBindedForegroundService = false;
            }

            GuidanceMapViewBuffer?.Release();

            base.OnDestroy();
        }

        /// <summary>
        /// Tears down a guidance session. Everything is guarded by IsRunning, so when the service
        /// is not running nothing is stopped, saved or cleared. The order matters: analytics read
        /// the connection and settings before the service stops, and the task record is kept or
        /// deleted and storage saved before CurrentTaskRecord and the field references are set to
        /// null.
        /// </summary>
        private void StopNaviServices()
        {
            if (NaviService?.IsRunning == true)
            {
                Intent serviceIntent = new Intent(this, typeof(AgriBusNaviForegroundService));
                StopService(serviceIntent);

                if (StartCoachMode == false)
                {
                    // Analytics are sent only outside coach mode. The Bluetooth device name is
                    // logged only when a connected device exists, and a null name is sent as
                    // "unknown".
                    NaviApplication.FirebaseEventLogger.SendStopGuidanceEvent();

                    if (NaviService.BluetoothSppService != null)
                    {
                        if (NaviService.BluetoothSppService.IsConnected == true)
                        {
                            if (NaviService.BluetoothSppService.BluetoothDevice != null)
                            {
                                string bluetoothDeviceName = NaviService.BluetoothSppService.BluetoothDevice.Name ?? "unknown";
                                NaviApplication.FirebaseEventLogger.SendBtDeviceName(bluetoothDeviceName);
                            }
                        }
                    }
                    // The correction host is reported only when a GNSS correction source other
                    // than None is configured.
                    if (NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource != GnssCorrectionDataSourceEnum.None)
                    {
                        NaviApplication.FirebaseEventLogger.SendCorrectionHost();
                    }
                }

                NaviService.Stop();
                NaviService.StopNavigationServices();
                NaviService.ClearStatus();

                if (NaviService.CurrentTaskRecord != null)
                {
                    // A record whose Distance is below 1 is removed before SaveAll, so the save no
                    // longer contains it. For example, 0.4 is deleted, while 1.0 is kept and
                    // marked modified so the save writes it.
                    if (NaviService.CurrentTaskRecord.Distance < 1d)
                    {
                        NaviService.StorageManager.TaskRecordItemHandler.List.Remove(NaviService.CurrentTaskRecord, true);

                        Android.Util.Log.Debug("____Current TaskRecord has been deleted due to short distance", NaviService.CurrentTaskRecord.DistanceOnEnded.ToString() + " - " + NaviService.CurrentTaskRecord.DistanceOnStarted.ToString());
                    }
                    else
                    {
                        NaviService.CurrentTaskRecord.SetModified();
                    }
                }

                // Saving must come after the keep-or-delete decision and before the current record
                // and field references are set to null just below.
                NaviService.StorageManager.SaveAll();
                NaviService.SaveAreaAndDistanceToFire();

                // Clears the per-session references, restart document IDs and field-registration
                // state so the next guidance starts empty.
                NaviService.CurrentTaskRecord = null;
                NaviService.LastTaskRecord = null;

                NaviService.CurrentField = null;
                NaviService.LastField = null;

                NaviService.RestartingTaskGroupDocumentId = string.Empty;
                NaviService.RestartingRefLineDocumentId = string.Empty;

                NaviService.FieldRegistrationMode = false;
                NaviService.FieldRegistrationModeFieldItem = null;

                // Leaves the session in Normal guidance mode with auto-steer commanded off.
                NaviService.NaviSettings.SetGuidanceMode(AgriBusNaviFirestoreSettings.GuidanceModeEnum.Normal);
                NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);

                NaviService.ClearTrackModule();
            }
        }

        /// <summary>
        /// Stops and saves the session first, then finishes with an OK result. The result's
        /// "coachmode" extra tells the caller whether this was a coach-mode run.
        /// </summary>
        private void GoBackToHomeActivity()
        {
            StopNaviServices();

            Intent intent = new Intent();
            Bundle bundle = new Bundle();
            bundle.PutBoolean("coachmode", StartCoachMode);
            intent.PutExtras(bundle);
            SetResult(Result.Ok, intent);
            Finish();
        }

        /// <summary>
        /// Same teardown as GoBackToHomeActivity, but the result carries "StartGTools" set to true
        /// so the caller can tell the two exits apart.
        /// </summary>
        private void GoBackToHomeActivityForStartGTools()
        {
            StopNaviServices();

            Intent intent = new Intent();
            Bundle bundle = new Bundle();
            bundle.PutBoolean("StartGTools", true);
            intent.PutExtras(bundle);
            SetResult(Result.Ok, intent);
            Finish();
        }

        /// <summary>
        /// From settings, back returns to the navigation form with a vibration. From guidance, it
        /// never finishes directly. Normal mode asks for confirmation, and other guidance modes
        /// reuse the coach-mode finish button's click handler. Every other view falls through to
        /// the default back behavior.
        /// </summary>
        public override void OnBackPressed()
        {
            if (CurrentView == SettingsForm)
            {
                Vibrate();
                ShowNaviForm();
                return;
            }
            if (CurrentView == GuidanceForm)
            {
                if (NaviService.NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.Normal)
                {
                    ShowFinishGuidanceViewDialog();
                }
                else
                {
                    CoachModeFinishButton.CallOnClick();
                }
                return;
            }
            base.OnBackPressed();
        }

        /// <summary>
        /// Marks that the user left the app, outside coach mode only. OnResume clears this marker
        /// again.
        /// </summary>
        protected override void OnUserLeaveHint()
        {
            if (StartCoachMode == false)
            {
                NaviApplication.IsNaviFormActivityUserLeaved = true;
            }

            base.OnUserLeaveHint();
        }

        /// <summary>
        /// For request code 1, if the permissions are still not all granted, the check runs again
        /// with this activity as context.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == 1 && NaviApplication.IsGrantedAllPermission == false)
            {
                NaviApplication.CheckPermissionsGranted(this);
            }
        }

        /// <summary>
        /// When a handler returns true, the event is consumed and never reaches base. As a result,
        /// volume and track keys stop working normally whenever any usage other than None is set.
        /// For example, with ToggleWorkState, a headset-hook press is swallowed on Down and toggles
        /// once on Up. Keys and actions not listed here always fall through to the base dispatcher.
        /// </summary>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            bool eventHandled = false;

            switch (e.Action)
            {
                case KeyEventActions.Down:
                    switch (e.KeyCode)
                    {
                        case Keycode.Headsethook:
                            eventHandled = HookKeyEventDownForWired();
                            break;

                        case Keycode.VolumeUp:
                            eventHandled = IgnoreKeyEvent();
                            break;

                        case Keycode.VolumeDown:
                            eventHandled = IgnoreKeyEvent();
                            break;

                        case Keycode.MediaPlayPause:
                            eventHandled = HookKeyEventDownForWireless();
                            break;

                        case Keycode.MediaPlay:
                            eventHandled = HookKeyEventDownForWireless();
                            break;

                        case Keycode.MediaPause:
                            eventHandled = HookKeyEventDownForWireless();
                            break;

                        case Keycode.MediaNext:
                            eventHandled = IgnoreKeyEvent();
                            break;

                        case Keycode.MediaPrevious:
                            eventHandled = IgnoreKeyEvent();
                            break;
                    }
                    break;
                case KeyEventActions.Up:
                    switch (e.KeyCode)
                    {
                        case Keycode.Headsethook:
                            eventHandled = HookKeyEventUpForWired();
                            break;

                        case Keycode.VolumeUp:
                            eventHandled = IgnoreKeyEvent();
                            break;

                        case Keycode.VolumeDown:
                            eventHandled = IgnoreKeyEvent();
                            break;

                        case Keycode.MediaPlayPause:
                            eventHandled = HookKeyEventUpForWireless();
                            break;

                        case Keycode.MediaPlay:
                            eventHandled = HookKeyEventUpForWireless();
                            break;

                        case Keycode.MediaPause:
                            eventHandled = HookKeyEventUpForWireless();
                            break;

                        case Keycode.MediaNext:
                            eventHandled = IgnoreKeyEvent();
                            break;

                        case Keycode.MediaPrevious:
                            eventHandled = IgnoreKeyEvent();
                            break;
                    }
                    break;
                case KeyEventActions.Multiple:
                    switch (e.KeyCode)
                    {
                        case Keycode.Headsethook:
                            eventHandled = HookKeyEventMultipleForWired();
                            break;

                        case Keycode.VolumeUp:
                            eventHandled = IgnoreKeyEvent();
                            break;

                        case Keycode.VolumeDown:
                            eventHandled = IgnoreKeyEvent();
                            break;

                        case Keycode.MediaPlayPause:
                            eventHandled = HookKeyEventMultipleForWireless();
                            break;

                        case Keycode.MediaPlay:
                            eventHandled = HookKeyEventMultipleForWireless();
                            break;

                        case Keycode.MediaPause:
                            eventHandled = HookKeyEventMultipleForWireless();
                            break;

                        case Keycode.MediaNext:
                            eventHandled = IgnoreKeyEvent();
                            break;

                        case Keycode.MediaPrevious:
                            eventHandled = IgnoreKeyEvent();
                            break;
                    }
                    break;
            }

            // A consumed event returns true without calling base, so the system never acts on it.
            if (eventHandled == true)
            {
                return eventHandled;
            }

            return base.DispatchKeyEvent(e);
        }

        /// <summary>
        /// Reapplies the screen settings whenever the window regains focus, for example after a
        /// dialog or another app covered it.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            if (hasFocus == true)
            {
                ResumeScreenSettings();
            }
        }

        /// <summary>
        /// Writes the coach demo flag and the assistant's current page into the saved bundle. The
        /// keys must match the ones RetrieveInfo reads. A null OutState leaves the bundle
        /// unchanged.
        /// </summary>
        private void PreservateInfo()
        {
            if (OutState == null)
            {
                return;
            }

            if (StartCoachMode == true)
            {
                OutState.PutBoolean(nameof(CoachModeView.DemoMode), CoachModeView.DemoMode);
            }
            if (StartVehicleSettingsAssistantMode == true)
            {
                OutState.PutInt("VSWACurrentPage", AssistantDialog.CurrentPage);
            }
        }

        /// <summary>
        /// Reverse of PreservateInfo. StartCoachMode and StartVehicleSettingsAssistantMode must
        /// already be set, and CoachModeView or AssistantDialog must exist, before this runs. An
        /// absent demo flag reads as false, and an absent page reads as 0.
        /// </summary>
        private void RetrieveInfo(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                return;
            }

            if (StartCoachMode == true)
            {
                CoachModeView.DemoMode = savedInstanceState.GetBoolean(nameof(CoachModeView.DemoMode), false);
            }
            if (StartVehicleSettingsAssistantMode == true)
            {
                AssistantDialog.CurrentPage = savedInstanceState.GetInt("VSWACurrentPage");
            }
        }

        /// <summary>
        /// Swallows volume and track keys whenever any usage other than None is set, so they cannot
        /// change volume or playback during guidance. With None, or any value not listed, it
        /// returns false and the key goes to the system.
        /// </summary>
        private bool IgnoreKeyEvent()
        {
            bool eventHandled = false;

            switch (NaviService.NaviSettings.BasicSettings.HeadsetHookButtonUsage)
            {
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.ToggleWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.TurnWorkStateOnWhilePushing:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.TurnWorkStateOffWhilePushing:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffNotLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None:
                    break;
            }

            return eventHandled;
        }

        /// <summary>
        /// On press, the momentary modes act immediately: on-while-pushing turns work on, and
        /// off-while-pushing turns it off. The toggle and auto-steer modes only consume the press
        /// and act on release, so one press causes one change.
        /// </summary>
        private bool HookKeyEventDownForWired()
        {
            bool eventHandled = false;

            switch (NaviService.NaviSettings.BasicSettings.HeadsetHookButtonUsage)
            {
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.ToggleWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.TurnWorkStateOnWhilePushing:
                    SetWorkStateOn();
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.TurnWorkStateOffWhilePushing:
                    SetWorkStateOff();
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffNotLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None:
                    break;
            }

            return eventHandled;
        }

        /// <summary>
        /// On release, toggle mode flips the work state, and the momentary modes undo what Down
        /// set. The auto-steer modes flip the steer command only while the controller is Connected,
        /// but still consume the key when disconnected. In linked mode, the work state then follows
        /// the value AutoDriveSteerControl reports after the set call: On gives work on, anything
        /// else gives work off.
        /// </summary>
        private bool HookKeyEventUpForWired()
        {
            bool eventHandled = false;

            switch (NaviService.NaviSettings.BasicSettings.HeadsetHookButtonUsage)
            {
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.ToggleWorkState:
                    ToggleWorkState();
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.TurnWorkStateOnWhilePushing:
                    SetWorkStateOff();
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.TurnWorkStateOffWhilePushing:
                    SetWorkStateOn();
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffLinkedWorkState:
                    if (NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
                    {
                        if (NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
                        {
                            NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
                        }
                        else
                        {
                            NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.On);
                        }
                        if (NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
                        {
                            SetWorkStateOn();
                        }
                        else
                        {
                            SetWorkStateOff();
                        }
                    }
                    eventHandled = true;
                    break;

                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffNotLinkedWorkState:
                    if (NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
                    {
                        if (NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
                        {
                            NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
                        }
                        else
                        {
                            NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.On);
                        }
                    }
                    eventHandled = true;
                    break;

                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None:
                    break;
            }

            return eventHandled;
        }

        /// <summary>
        /// Multiple-action events repeat the press behavior of the momentary modes: work on for
        /// on-while-pushing, work off for off-while-pushing. The other modes consume the event with
        /// no effect.
        /// </summary>
        private bool HookKeyEventMultipleForWired()
        {
            bool eventHandled = false;

            switch (NaviService.NaviSettings.BasicSettings.HeadsetHookButtonUsage)
            {
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.ToggleWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.TurnWorkStateOnWhilePushing:
                    SetWorkStateOn();
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.TurnWorkStateOffWhilePushing:
                    SetWorkStateOff();
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffNotLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None:
                    break;
            }

            return eventHandled;
        }

        /// <summary>
        /// Wireless media keys list no momentary modes. With on-while-pushing or off-while-pushing
        /// set, these keys return false and reach the system unchanged, so only toggle and
        /// auto-steer modes act on them.
        /// </summary>
        private bool HookKeyEventDownForWireless()
        {
            bool eventHandled = false;

            switch (NaviService.NaviSettings.BasicSettings.HeadsetHookButtonUsage)
            {
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.ToggleWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffNotLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None:
                    break;
            }

            return eventHandled;
        }

        /// <summary>
        /// Same release behavior as the wired handler for toggle and both auto-steer modes,
        /// including the Connected check and the linked work-state follow-up. The momentary modes
        /// are not handled, so wireless releases in those modes pass through.
        /// </summary>
        private bool HookKeyEventUpForWireless()
        {
            bool eventHandled = false;

            switch (NaviService.NaviSettings.BasicSettings.HeadsetHookButtonUsage)
            {
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.ToggleWorkState:
                    ToggleWorkState();
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffLinkedWorkState:
                    if (NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
                    {
                        if (NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
                        {
                            NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
                        }
                        else
                        {
                            NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.On);
                        }
                        if (NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
                        {
                            SetWorkStateOn();
                        }
                        else
                        {
                            SetWorkStateOff();
                        }
                    }
                    eventHandled = true;
                    break;

                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffNotLinkedWorkState:
                    if (NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
                    {
                        if (NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
                        {
                            NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
                        }
                        else
                        {
                            NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.On);
                        }
                    }
                    eventHandled = true;
                    break;

                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None:
                    break;
            }

            return eventHandled;
        }

        /// <summary>
        /// Consumes repeat events for the modes that act on release, so they cause no extra change.
        /// The momentary modes and None pass through.
        /// </summary>
        private bool HookKeyEventMultipleForWireless()
        {
            bool eventHandled = false;

            switch (NaviService.NaviSettings.BasicSettings.HeadsetHookButtonUsage)
            {
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.ToggleWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.AutoSteerOnOffNotLinkedWorkState:
                    eventHandled = true;
                    break;
                case AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None:
                    break;
            }

            return eventHandled;
        }

        /// <summary>
        /// Each work-state helper changes IsWorking and then calls SetLocusFillColor, so the drawn
        /// track color matches the new state.
        /// </summary>
        private void ToggleWorkState()
        {
            NaviService.GuidanceController.ImplementModule.IsWorking = !NaviService.GuidanceController.ImplementModule.IsWorking;

            SetLocusFillColor();
        }

        private void SetWorkStateOn()
        {
            NaviService.GuidanceController.ImplementModule.IsWorking = true;

            SetLocusFillColor();
        }

        private void SetWorkStateOff()
        {
            NaviService.GuidanceController.ImplementModule.IsWorking = false;

            SetLocusFillColor();
        }

        /// <summary>
        /// Explicit interface members forward the Java handle and disposal to the activity's base
        /// object for the implemented listener interfaces.
        /// </summary>
        IntPtr Android.Runtime.IJavaObject.Handle => base.Handle;

        void IDisposable.Dispose()
        {
            base.Dispose();
        }

        // <summary>
        // 画面下部に情報ビューを表示します。
        // </summary>
        // <param name="message">情報テキストを指定してください。</param>
        public void ShowSnackBar(string message)
        {
            // Shows the message as a toast through the navigation service rather than as a view in
            // this activity. HideSnackBar has nothing to remove and does nothing.
            NaviService.ShowToastMsg(message);
        }

        // <summary>
        // 画面下部に表示されている情報ビューを非表示にします。
        // </summary>
        public void HideSnackBar()
        {
        }

        /// <summary>
        /// Created lazily on the first tooltip, so DismissAllToolTips does nothing until one has
        /// been shown.
        /// </summary>
        ToolTipsManager ToolTipsManager { get; set; }
        /// <summary>
        /// The builder is made at once and placed left of the anchor inside NaviForm. Styling and
        /// showing are posted to the main looper 100 ms later, so this can be called from any
        /// thread and the manager is always created on the UI thread.
        /// </summary>
        private void ShowToolTip(View anchorView, string text)
        {
            var builder = new ToolTip.Builder(this, anchorView, NaviForm, text, ToolTip.PositionLeftTo);
            var handler = new Android.OS.Handler(Looper.MainLooper);
            Action action = () =>
            {
                if (ToolTipsManager == null)
                {
                    ToolTipsManager = new ToolTipsManager(this);
                }

                builder.SetAlign(ToolTip.AlignCenter);
                builder.SetGravity(ToolTip.GravityCenter);

                builder.SetBackgroundColor(GetColor(Resource.Color.Coppery));
                builder.SetTextColor(GetColor(Resource.Color.Black));
                builder.SetTextSize(16);

                ToolTipsManager.Show(builder.Build());
            };
            handler.PostDelayed(action, 100);
        }

        /// <summary>
        /// Dismisses only the tooltips anchored to the A, B and AB set-point buttons. Calls are
        /// null-safe when no manager exists yet.
        /// </summary>
        public void DismissAllToolTips()
        {
            ToolTipsManager?.FindAndDismiss(GuidanceSetPointAButtonHandler.ImageButton);
            ToolTipsManager?.FindAndDismiss(GuidanceSetPointBButtonHandler.ImageButton);
            ToolTipsManager?.FindAndDismiss(GuidanceSetPointABButtonHandler.ImageButton);
        }

        /// <summary>
        /// An empty title leaves the dialog untitled. Creation and display run on the UI thread, so
        /// background code may call this. Dismissing the dialog restores the screen settings.
        /// </summary>
        public void ShowAlartDialog(string title, string message)
        {
            var dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

            if (title != string.Empty)
            {
                dialogBuilder.SetTitle(title);
            }
            dialogBuilder.SetMessage(message);
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (sender, e) => { });

            RunOnUiThread(() =>
            {
                var dialogAlert = dialogBuilder.Create();
                dialogAlert.DismissEvent += (object sender, EventArgs e) =>
                {
                    ResumeScreenSettings();
                };
                ShowExternalDialog(dialogAlert);
            });
        }

        /// <summary>
        /// Set while the finish dialog is open, so repeated back presses or notification finishes
        /// do not stack copies.
        /// </summary>
        private bool IsShowFinishGuidanceViewDialog { get; set; } = false;
        public VehicleSettingsAssistantDialogFragment AssistantDialog
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns early if the dialog is already showing. The flag is set on the UI thread after
        /// the dialog is shown and cleared in the dismiss handler, which also runs after OK. OK
        /// leads to GoBackToHomeActivity, and Cancel only closes the dialog.
        /// </summary>
        public void ShowFinishGuidanceViewDialog()
        {
            if (IsShowFinishGuidanceViewDialog == true)
            {
                return;
            }

            var dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

            dialogBuilder.SetTitle(GetString(Resource.String.finishguidance_view_dialog_title));
            dialogBuilder.SetMessage(GetString(Resource.String.finishguidance_view_dialog_message));
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (senderAlert, args) =>
            {
                GoBackToHomeActivity();
            });
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (senderAlert, args) => { });

            RunOnUiThread(() =>
            {
                var dialogAlert = dialogBuilder.Create();
                dialogAlert.DismissEvent += (object sender, EventArgs e) =>
                {
                    ResumeScreenSettings();
                    IsShowFinishGuidanceViewDialog = false;
                };
                ShowExternalDialog(dialogAlert);
                IsShowFinishGuidanceViewDialog = true;
            });
        }

        /// <summary>
        /// The message lists each current value beside the zero it will become, for worked area,
        /// distance and overlapped area. OK resets all three and saves them through the service.
        /// Cancel changes nothing.
        /// </summary>
        public void ShowResetWorkedAreaAndDistanceDialog()
        {
            string workedAreaText = GetText(Resource.String.titles_of_core_info_laber_area) + ": " + NaviService.NaviSettings.GetAreaTextFrom(NaviService.GuidanceController.ImplementModule.WorkedArea) +
                "  -> 0.00 " + NaviService.NaviSettings.AreaUnitText;
            string distanceText = GetText(Resource.String.titles_of_core_info_distance) + ": " + NaviService.NaviSettings.GetDistanceTextFrom(NaviService.GuidanceController.ImplementModule.Distance) +
               "  -> 0 " + NaviService.NaviSettings.GetDistanceUnitText(0.1f);
            string overlappedAreaText = GetText(Resource.String.titles_of_core_info_overlapped_area) + ": " + NaviService.NaviSettings.GetAreaTextFrom(NaviService.GuidanceController.ImplementModule.OverlappedArea) +
                "  -> 0.00 " + NaviService.NaviSettings.AreaUnitText;

            var dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

            dialogBuilder.SetTitle(GetString(Resource.String.reset_workedarea_and_distance_dialog_title));
            dialogBuilder.SetMessage($"{workedAreaText}\n{distanceText}\n{overlappedAreaText}");
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (senderAlert, args) =>
            {
                NaviService.GuidanceController.ImplementModule.Distance = 0;
                NaviService.GuidanceController.ImplementModule.WorkedArea = 0;
                NaviService.GuidanceController.ImplementModule.OverlappedArea = 0;
                NaviService.SaveAreaAndDistanceToFire();
            });
            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (senderAlert, args) => { });

            RunOnUiThread(() =>
            {
                var dialogAlert = dialogBuilder.Create();
                dialogAlert.DismissEvent += (object sender, EventArgs e) =>
                {
                    ResumeScreenSettings();
                };
                ShowExternalDialog(dialogAlert);
            });
        }

        public void ShowAboutStandardPlanDialog()
        {
            ShowAlartDialog(string.Empty, GetString(Resource.String.about_standard_plan_infomation_message));
        }

        /// <summary>
        /// Both info pages open WebViewActivity with a page type (1 for GNSS devices, 2 for
        /// auto-steer) and share request code 102, so a result handler cannot tell them apart by
        /// code.
        /// </summary>
        public void ShowAboutGnssDevicesDialog()
        {
            Intent intent = new Intent(this, typeof(WebViewActivity));
            intent.PutExtra("openpagetype", 1);
            StartActivityForResult(intent, 102);
        }

        public void ShowAboutAutoSteerDialog()
        {
            Intent intent = new Intent(this, typeof(WebViewActivity));
            intent.PutExtra("openpagetype", 2);
            StartActivityForResult(intent, 102); // 流用
        }

        /// <summary>
        /// The guidance bitmap size is the smaller of two powers of two: the display's longer side
        /// and a memory-based cap, each rounded down. If real metrics throw, default raw sizes are
        /// used instead. For example, a 2400x1080 display gives 2048. A 268435456-byte heap gives
        /// 268435456/48 = 5592405, whose square root is 2364, which rounds down to 2048. The result
        /// is 2048.
        /// </summary>
        private void SetPreferedBitmapSize()
        {
            int displayWidth, displayHeight;

            try
            {
                var metrics = new Android.Util.DisplayMetrics();
                WindowManager.DefaultDisplay.GetRealMetrics(metrics);
                displayWidth = metrics.WidthPixels;
                displayHeight = metrics.HeightPixels;
            }
            catch
            {
                displayWidth = DefaultDisplayRawWidth;
                displayHeight = DefaultDisplayRawHeight;
            }

            int maxSize = Math.Max(displayWidth, displayHeight);

            // Floor of log base 2 rounds down to a power of two. For example, 2400 gives log2 ≈
            // 11.23, floored to 11, giving 2048. An exact power such as 1024 stays unchanged.
            maxSize = (int)Math.Pow(2, Math.Floor(Math.Log(maxSize, 2)));

            // The heap size divided by 48 using integer division is treated as a pixel budget, and
            // its square root is the side of a square bitmap within that budget.
            int deviceMemoryMaxSize = (int)Math.Sqrt(Java.Lang.Runtime.GetRuntime().MaxMemory() / 3 / 4 / 4); // できるだけOutOfMemoryを引き起こさない画像サイズ
            deviceMemoryMaxSize = (int)Math.Pow(2, Math.Floor(Math.Log(deviceMemoryMaxSize, 2)));

            PreferedGuidanceMapBitmapSize = Math.Min(maxSize, deviceMemoryMaxSize);

            // The document-form map size is the display's shorter side times √2, not rounded to a
            // power of two. For example, 1080 × 1.414 ≈ 1527.
            int docFormMapSize = (int)(Math.Min(displayWidth, displayHeight) * Math.Sqrt(2));

            PreferedDocFormMapBitmapSize = docFormMapSize;
        }
    }
}
