/*
 * Builds and drives the navigation screen's layout as one part of the activity. InitLayout binds
 * the views, creates the 3D map buffer, loads fonts and toast strings, and wires taps that
 * vibrate, act and log a Firebase event. ShowExternalDialog sets LockGuidanceLayout and
 * ResumeScreenSettings clears it; while it is set, UpdateViewSizeAndPosition does nothing.
 * ChangeViewTo and UpdateViewState switch the view flipper page and start or stop map rendering to
 * match. The button helpers rescale stored reference geometry to the real layout size. Assistant
 * events from the service are re-raised as this activity's events and move the assistant dialog
 * between pages, and the dialog's commands are sent back to the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware.Usb;
using Android.Media;
using Android.OS;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Com.Tomergoldst.Tooltips;
using Aid.AgriBusConnect.DialogController;
using Aid.AgriBusNavi.Views;
using BumpTech.GlideLib;

namespace Aid.AgriBusNavi
{
    public partial class NaviFormActivity : AppCompatActivity, IExtendedActivity, IServiceConnection, ToolTipsManager.ITipListener, IDialogInterfaceOnClickListener, VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener, ValueAnimator.IAnimatorUpdateListener, InfoTrayView.IClickListener
    {
        /// <summary>
        /// Raised from OnVehicleSettingsAssistantStatusChanged and
        /// OnVehicleSettingsAssistantContinueStatusUpdated, so listeners get the assistant's state
        /// from this activity rather than from the service.
        /// </summary>
        public event EventHandler<VehicleSettingsAssistantStatusChangedArgs> VehicleSettingsAssistantStatusChanged;
        public event EventHandler<VehicleSettingsAssistantContinueStatusUpdatedArgs> VehicleSettingsAssistantContinueStatusUpdated;

        /// <summary>
        /// Set by ShowExternalDialog and cleared by ResumeScreenSettings; while true,
        /// UpdateViewSizeAndPosition skips relayout so an open external dialog is not disturbed.
        /// </summary>
        private bool LockGuidanceLayout { get; set; }

        public Setting Setting { get; set; }

        internal ImageView GeneralSettingsLayoutTopBlank { get; set; }

        internal ImageView GeneralSettingsLayoutLeftBlank { get; set; }

        private CompassView CompassView { get; set; }
        public LightBarView LightBarView { get; set; }
        public StatusView StatusView { get; set; }
        public ViewGroup OdoMeterLayout { get; set; }
        public ViewGroup StatusTapArea { get; set; }
        public TextView SpeedIntegerPartView { get; set; }
        public TextView SpeedDecimalPartView { get; set; }
        public TextView SpeedUnitView { get; set; }
        public TextView SatsStateView { get; set; }
        public TextView AccStateView { get; set; }
        public TextView AreaView { get; set; }
        public TextView AreaUnitView { get; set; }
        public TextView OverlappedAreaView { get; set; }
        public TextView OverlappedAreaUnitView { get; set; }
        public TextView DistanceView { get; set; }
        public TextView DistanceUnitView { get; set; }
        public GnssStateView GnssStateView { get; set; }
        public CoachModeView CoachModeView { get; set; }
        public AutoSteerConnectedView AutoSteerConnectedView { get; set; }
        public FieldRegistrationModeView FieldRegistrationModeView { get; set; }
        private View AutoSteerBtnBase { get; set; }
        private View StrokeLine { get; set; }
        private View TriangleMarker { get; set; }

        private ImageView TurningLeftView { get; set; }
        private ImageView TurningRightView { get; set; }

        /// <summary>
        /// Replaced with a new instance every time ShowStatusDialog runs.
        /// </summary>
        private StatusDialogFragment StatusDialogFragment { get; set; }

        /// <summary>
        /// These toast texts are loaded from string resources once in InitLayout, so they must not
        /// be read before InitLayout has run.
        /// </summary>
        private string ToastTextNeedsALongPress { get; set; }
        private string ToastTextGnssNotAvailable { get; set; }
        private string ToastTextStartPointIsNeeded { get; set; }
        private string ToastTextRefPointIsNotModified { get; set; }
        private string ToastTextRefLineNotExists { get; set; }
        private string ToastTextAPointRegistered { get; set; }
        private string ToastTextAPointNotRegistered { get; set; }
        private string ToastTextBPointRegistered { get; set; }
        private string ToastTextBPointNotRegistered { get; set; }
        private string ToastTextBPointCanNotChangeInCurvedRefLine { get; set; }
        private string ToastTextABPointsFound { get; set; }
        private string ToastTextABPointsNotFound { get; set; }
        private string ToastTextWrongDirection { get; set; }
        private string ToastTextOriginalRefPointResumed { get; set; }
        private string ToastTextOriginalRefPointRecalced { get; set; }
        private string ToastTextRefPointUpdated { get; set; }
        private string ToastTextLeft { get; set; }
        private string ToastTextRight { get; set; }
        private string ToastTextSideTrimFormatBase { get; set; }
        private string ToastTextDirTrimFormatBase { get; set; }

        /// <summary>
        /// Can be null; Vibrate checks for null before each use.
        /// </summary>
        private Vibrator Vibrator { get; set; }

        /// <summary>
        /// One Roboto Black typeface is created in InitLayout and shared by the map info text, the
        /// light bar and the status view.
        /// </summary>
        private Typeface Typeface { get; set; }

        private void InitLayout()
        {
            SetFullScreen();

            // GetRealMetrics measures the full display, including areas taken by system bars,
            // which matches the immersive full-screen mode set just above.
            DisplayMetrics dm = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetRealMetrics(dm);

            var height = dm.HeightPixels / dm.Density;
            var width = dm.WidthPixels / dm.Density;
            // The scale factor is the screen height in dp divided by RefDPHeight; for example,
            // 1600 px at density 2.0 gives 800 dp, which is then divided by RefDPHeight.
            DPRatio = height / RefDPHeight;

            Typeface = Typeface.CreateFromAsset(Assets, "Fonts/Roboto-Black.ttf");

            Vibrator = (Vibrator)GetSystemService(VibratorService);

            NaviForm = FindViewById<ViewGroup>(Resource.Id.NaviForm);
            NaviFormViewFlipper = FindViewById<ViewFlipper>(Resource.Id.NaviFormViewFlipper);
            GuidanceForm = FindViewById<ViewGroup>(Resource.Id.GuidanceForm);
            SettingsForm = FindViewById<LinearLayout>(Resource.Id.SettingsForm);
            GeneralSettingsLayoutTopBlank = FindViewById<ImageView>(Resource.Id.GeneralSettingsLayoutTopBlank);
            GeneralSettingsLayoutLeftBlank = FindViewById<ImageView>(Resource.Id.GeneralSettingsLayoutLeftBlank);

            // The ratio is handed to RefLinePainter before the map view and its painter bitmaps
            // are set up below.
            RefLinePainter.DPRatio = DPRatio;
            GuidanceMapView = FindViewById<GuidanceMapView>(Resource.Id.GuidanceMapView);
            GuidanceMapView.RefLinePainter.RefPointAOnMap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.RefPointAOnMap);
            GuidanceMapView.RefLinePainter.RefPointBOnMap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.RefPointBOnMap);
            // The map view needs NaviService, so InitLayout must run after NaviService is
            // available.
            GuidanceMapView.NaviService = NaviService;
            GuidanceMapView.InfoTypeface = Typeface;

            // The off-screen buffer is built with the map's ground color, so the background it
            // draws matches the map view it is assigned to.
            GuidanceMapViewBuffer = new MapViewBuffer3D(PreferedGuidanceMapBitmapSize, GuidanceMapView.GroundColor, this);
            GuidanceMapView.MapViewBuffer = GuidanceMapViewBuffer;

            // The service singleton keeps a reference to this map view's controller, which lets
            // service-side code drive the map shown on this screen.
            AgriBusNaviService.Instance.MapViewController = GuidanceMapView.MapViewController;

            CompassView = FindViewById<CompassView>(Resource.Id.CompassView);
            LightBarView = FindViewById<LightBarView>(Resource.Id.LightBarView);
            // A software layer turns off hardware acceleration for the light bar view only.
            LightBarView.SetLayerType(Android.Views.LayerType.Software, null);
            CoachModeView = FindViewById<CoachModeView>(Resource.Id.CoachModeView);
            // The coach mode, auto-steer and field registration indicators start hidden; other
            // code has to make them visible.
            CoachModeView.Visibility = ViewStates.Gone;
            AutoSteerConnectedView = FindViewById<AutoSteerConnectedView>(Resource.Id.AutoSteerConnectedView);
            AutoSteerConnectedView.Visibility = ViewStates.Gone;
            FieldRegistrationModeView = FindViewById<FieldRegistrationModeView>(Resource.Id.FieldRegistrationModeView);
            FieldRegistrationModeView.Visibility = ViewStates.Gone;

            StatusView = FindViewById<StatusView>(Resource.Id.StatusView);
            OdoMeterLayout = FindViewById<ViewGroup>(Resource.Id.OdoMeterLayout);
            StatusTapArea = FindViewById<ViewGroup>(Resource.Id.StatusTapArea);
            SpeedIntegerPartView = FindViewById<TextView>(Resource.Id.SpeedIntegerPartView);
            SpeedDecimalPartView = FindViewById<TextView>(Resource.Id.SpeedDecimalPartView);
            SpeedUnitView = FindViewById<TextView>(Resource.Id.SpeedUnitView);
            SatsStateView = FindViewById<TextView>(Resource.Id.SatsStateView);
            AccStateView = FindViewById<TextView>(Resource.Id.AccStateView);
            AreaView = FindViewById<TextView>(Resource.Id.AreaView);
            AreaUnitView = FindViewById<TextView>(Resource.Id.AreaUnitView);
            OverlappedAreaView = FindViewById<TextView>(Resource.Id.OverlappedAreaView);
            OverlappedAreaUnitView = FindViewById<TextView>(Resource.Id.OverlappedAreaUnitView);
            DistanceView = FindViewById<TextView>(Resource.Id.DistanceView);
            DistanceUnitView = FindViewById<TextView>(Resource.Id.DistanceUnitView);
            GnssStateView = FindViewById<GnssStateView>(Resource.Id.GnssStateView);

            AutoSteerBtnBase = FindViewById(Resource.Id.GuidanceAutoSteerBtnBase);
            StrokeLine = FindViewById<View>(Resource.Id.StrokeLine);
            TriangleMarker = FindViewById<View>(Resource.Id.TriangleMarker);
            TurningLeftView = FindViewById<ImageView>(Resource.Id.TurningLeftView);
            // Glide loads the turning indicator drawables into their image views, so they are not
            // decoded synchronously here.
            Glide.With(this).Load(Resource.Drawable.img_turning_left).Into(TurningLeftView);
            TurningRightView = FindViewById<ImageView>(Resource.Id.TurningRightView);
            Glide.With(this).Load(Resource.Drawable.img_turning_right).Into(TurningRightView);

            UpdateOverlappedAreaViewState();

            // Setting is built from the application, this activity and the service, and then fills
            // the settings form with its own layout.
            Setting = new Setting(NaviApplication, this, NaviService);
            Setting.InitLayout(this.SettingsForm);

            ToastTextNeedsALongPress = GetString(Resource.String.navi_form_message_NeedsALongPress);
            ToastTextGnssNotAvailable = GetString(Resource.String.navi_form_message_GnssNotAvailable);
            ToastTextStartPointIsNeeded = GetString(Resource.String.navi_form_message_StartPointIsNeeded);
            ToastTextRefPointIsNotModified = GetString(Resource.String.navi_form_message_RefPointIsNotModified);
            ToastTextRefLineNotExists = GetString(Resource.String.navi_form_message_RefLineNotExists);
            ToastTextAPointRegistered = GetString(Resource.String.navi_form_message_APointRegistered);
            ToastTextAPointNotRegistered = GetString(Resource.String.navi_form_message_APointNotRegistered);
            ToastTextBPointRegistered = GetString(Resource.String.navi_form_message_BPointRegistered);
            ToastTextBPointNotRegistered = GetString(Resource.String.navi_form_message_BPointNotRegistered);
            ToastTextBPointCanNotChangeInCurvedRefLine = GetString(Resource.String.navi_form_message_BPointCanNotChangeInCurvedRefLine);
            ToastTextABPointsFound = GetString(Resource.String.navi_form_message_ABPointsFound);
            ToastTextABPointsNotFound = GetString(Resource.String.navi_form_message_ABPointsNotFound);
            ToastTextOriginalRefPointResumed = GetString(Resource.String.navi_form_message_OriginalRefPointResumed);
            ToastTextOriginalRefPointRecalced = GetString(Resource.String.navi_form_message_OriginalRefPointRecalced);
            ToastTextWrongDirection = GetString(Resource.String.navi_form_message_WrongDirection);
            ToastTextRefPointUpdated = GetString(Resource.String.navi_form_message_RefPointUpdated);
            ToastTextLeft = GetString(Resource.String.navi_form_ref_line_trim_format_left);
            ToastTextRight = GetString(Resource.String.navi_form_ref_line_trim_format_right);
            ToastTextSideTrimFormatBase = GetString(Resource.String.navi_form_ref_line_side_trim_format);
            ToastTextDirTrimFormatBase = GetString(Resource.String.navi_form_ref_line_dir_trim_format);

            // The coach mode end control is shown only when the screen was started in coach mode.
            if (StartCoachMode == false)
            {
                FindViewById<ImageView>(Resource.Id.CoachModeEndLayout).Visibility = ViewStates.Gone;
            }

            //コンパスビューがタップされたときの動作
            CompassView.SourceBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.compass);
            // Each tap handler follows the same order: haptic feedback, then the action, then an
            // analytics event naming the control.
            CompassView.Click += (a, b) =>
            {
                Vibrate();
                // Setting the camera rotation to zero turns the map back to its unrotated heading.
                GuidanceMapView.ViewParameter.CameraRotation = 0.0;
                NaviApplication.FirebaseEventLogger.SendCampaignEvent("NaviFormActivity_Button", "Compass");
            };

            //LightBarViewがタップされたときの動作
            LightBarView.SetNaviSettings(NaviService.NaviSettings);
            LightBarView.Typeface = Typeface;
            LightBarView.Click += (a, b) =>
            {
                Vibrate();
                // Resetting the view parameters restores the map camera to its default view.
                GuidanceMapView.ViewParameter.Reset();
                NaviApplication.FirebaseEventLogger.SendCampaignEvent("NaviFormActivity_Button", "LightBar");
            };
            //StatusViewをタップされたときの動作
            StatusTapArea.Click += (a, b) =>
            {
                Vibrate();
                ShowStatusDialog();
                NaviApplication.FirebaseEventLogger.SendCampaignEvent("NaviFormActivity_Button", "StatusDialog");
            };
            //OdoMeterLayoutをタップされたときの動作
            OdoMeterLayout.Click += (a, b) =>
            {
                Vibrate();
                ShowResetWorkedAreaAndDistanceDialog();
                NaviApplication.FirebaseEventLogger.SendCampaignEvent("NaviFormActivity_Button", "OdoMeter");
            };

            // The status view gets the same settings object and typeface as the light bar, so both
            // show the same units and font.
            StatusView.Settings = NaviService.NaviSettings;
            StatusView.Typeface = Typeface;
        }

        /// <summary>
        /// Shows a single status dialog: an old fragment with the "StatusDialog" tag is removed in
        /// the same transaction, and Show commits the transaction with the new one.
        /// </summary>
        public void ShowStatusDialog()
        {
            var transaction = SupportFragmentManager.BeginTransaction();
            var prev = SupportFragmentManager.FindFragmentByTag("StatusDialog");
            if (prev != null)
            {
                transaction.Remove(prev);
            }
            StatusDialogFragment = new StatusDialogFragment();
            StatusDialogFragment.Show(transaction, "StatusDialog");
        }
        /// <summary>
        /// Haptic feedback for taps. From API 26 it plays a one-shot effect of DefaultVibrationTime
        /// at the default amplitude (-1); older versions use the deprecated call with a fixed 30
        /// ms.
        /// </summary>
        public void Vibrate()
        {
            if (Vibrator != null)
            {
                if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
                {
                    Vibrator.Vibrate(Android.OS.VibrationEffect.CreateOneShot(DefaultVibrationTime, -1));
                }
                else
                {
                    Vibrator.Vibrate(30);
                }
            }
        }

        /// <summary>
        /// Turns on immersive sticky mode: the navigation bar is hidden and comes back only briefly
        /// after a swipe. It runs only when AllowFullScreen is exactly true, so a null service or
        /// null settings leaves the screen unchanged.
        /// </summary>
        private void SetFullScreen()
        {
            if (NaviService?.NaviSettings?.BasicSettings?.AllowFullScreen != true) return;
            // The immersive flags were added in API 19, so older devices keep the normal screen.
            if (19 <= (int)Android.OS.Build.VERSION.SdkInt)
            {
                // The change is posted to the UI thread, so it can be called from background
                // callbacks.
                RunOnUiThread(new System.Action(
                () =>
                {
                    var decorView = Window?.DecorView;
                    if (decorView != null)
                    {
                        decorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.HideNavigation | SystemUiFlags.ImmersiveSticky);
                    }
                }));
            }
        }

        /// <summary>
        /// Shows the system bars again, for example so a text input dialog can display the
        /// keyboard. It returns early when full screen is not allowed, because in that case the
        /// bars were never hidden.
        /// </summary>
        private void SetNormalScreen()
        {
            if (NaviService.NaviSettings.BasicSettings.AllowFullScreen == false) return;

            if (19 <= (int)Android.OS.Build.VERSION.SdkInt)
            {
                RunOnUiThread(new System.Action(
                    () =>
                    {
                        Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
                    }));
            }
        }

        /// <summary>
        /// Undoes ShowExternalDialog: it returns to full screen and lets layout updates run again.
        /// </summary>
        public void ResumeScreenSettings()
        {
            SetFullScreen();
            LockGuidanceLayout = false;
        }

        /// <summary>
        /// Shows a dialog owned by another component, unless the activity is finishing. It locks
        /// guidance relayout until ResumeScreenSettings is called and starts the dialog with the
        /// soft keyboard hidden.
        /// </summary>
        public void ShowExternalDialog(Dialog dialog)
        {
            if (!IsFinishing)
            {
                LockGuidanceLayout = true;
                dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
                dialog.Show();
            }
        }
        /// <summary>
        /// Switches to the guidance page and then sets full screen again, which settings pages may
        /// have turned off.
        /// </summary>
        public void ShowNaviForm()
        {
            ChangeViewTo(GuidanceForm);
            SetFullScreen();
        }
        /// <summary>
        /// The flipper has no direct way to select a view, so this calls ShowNext until the target
        /// is current, at most ChildCount times. For example, with three pages at index 0 and the
        /// target at index 2, it advances twice and then stops. If the target is not a child, the
        /// loop makes a full cycle and ends on the page where it started.
        /// </summary>
        public void ChangeViewTo(View layout)
        {
            // The navigation controls are hidden only on the settings page and are visible on
            // every other page.
            if (layout == SettingsForm)
            {
                NaviFormControls.Visibility = ViewStates.Invisible;
            }
            else
            {
                NaviFormControls.Visibility = ViewStates.Visible;
            }
            for (int i = 0; i < NaviFormViewFlipper.ChildCount; i++)
            {
                if (NaviFormViewFlipper.CurrentView == layout)
                {
                    break;
                }
                NaviFormViewFlipper.ShowNext();
            }
        }
        private View CurrentView
        {
            get
            {
                return NaviFormViewFlipper.CurrentView;
            }
        }

        #region Cp

        /// <summary>
        /// Listener for both buttons of the dialog built by Cp. Only which == -1, the positive
        /// button, has an effect; cancel and any other button do nothing.
        /// </summary>
        async void IDialogInterfaceOnClickListener.OnClick(IDialogInterface dialog, int which)
        {
            switch (which)
            {
                case -1:
                    // The text is compared ignoring case. A match toggles AutoDriveEnabled in the
                    // basic settings; any other text is passed to AccountManager.Cp.
                    if (_Pet.Text.ToLower() == "robot") {
                        NaviService.NaviSettings.BasicSettings.AutoDriveEnabled = !NaviService.NaviSettings.BasicSettings.AutoDriveEnabled;
                        break;
                    } else {
                        NaviService.AccountManager.Cp(_Pet.Text);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows a password prompt with an EditText stored in _Pet, which OnClick reads later. This
        /// activity is the listener for both buttons.
        /// </summary>
        private void Cp()
        {
            // The system bars are made visible before the dialog opens, and the DismissEvent
            // handler below restores full screen on every way the dialog can close.
            SetNormalScreen();
            var alert = new Android.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            _Pet = new EditText(alert.Context);
            alert.SetTitle("Password for Debug");
            alert.SetMessage("Please Input Password");
            alert.SetPositiveButton(global::Android.Resource.String.Ok, this);
            alert.SetNegativeButton(global::Android.Resource.String.Cancel, this);

            alert.SetView(_Pet);
            var dlg = alert.Create();
            // StateVisible opens the soft keyboard together with the dialog so the password can be
            // typed at once.
            dlg.Window.SetSoftInputMode(SoftInput.StateVisible);
            dlg.DismissEvent += (sender, e) =>
            {
                SetFullScreen();
            };
            dlg.Show();

        }
        #endregion
        private void UpdateButtonSizeAndPositionByScale(ExtendedView view, float scale, int refLayoutWidth, int refLayoutHeight, int layoutWidth, int layoutHeight,
            int originalLeft, int originalTop, int horozontalAlign, int verticalAlign)
        {
        }

        /// <summary>
        /// Forwards to the eleven-argument overload, using the view's stored original layout width
        /// and height as the size to scale. The returned scale is discarded.
        /// </summary>
        private void UpdateButtonSizeAndPosition(ExtendedView view, int refLayoutWidth, int refLayoutHeight, int layoutWidth, int layoutHeight,
            int originalLeft, int originalTop, int horozontalAlign, int verticalAlign)
        {
            var originalLayoutWidth = view.OriginalLayoutWidth;
            var originalLayoutHeight = view.OriginalLayoutHeight;
            UpdateButtonSizeAndPosition(view, refLayoutWidth, refLayoutHeight, layoutWidth, layoutHeight, originalLayoutWidth, originalLayoutHeight, originalLeft, originalTop, horozontalAlign, verticalAlign);
        }
        /// <summary>
        /// Scales a container's image view from the geometry the container stores, and saves the
        /// resulting scale back on the container so other code can reuse it.
        /// </summary>
        private void UpdateButtonSizeAndPosition(ImageViewContainer view, int refLayoutWidth, int refLayoutHeight, int layoutWidth, int layoutHeight)
        {
            var scale = UpdateButtonSizeAndPosition(view.ImageView, refLayoutWidth, refLayoutHeight, layoutWidth, layoutHeight, view.OriginalWidth, view.OriginalHeight, view.OriginalLeft, view.OriginalTop, view.HorizontalAlign, view.VerticalAlign);
            view.Scale = scale;
        }

        /// <summary>
        /// Maps a view laid out for a reference layout size onto the actual layout size. The view
        /// is resized by the smaller of the two axis ratios, so it keeps its aspect ratio, and then
        /// placed by its alignment codes. It sets Left, Top, Right, Bottom and the layout params,
        /// and returns the scale used.
        /// </summary>
        private float UpdateButtonSizeAndPosition(ImageView view, int refLayoutWidth, int refLayoutHeight, int layoutWidth, int layoutHeight,
            int originalWidth, int originalHeight, int originalLeft, int originalTop, int horizontalAlign, int verticalAlign)
        {
            var ratioHorizontal = (float)layoutWidth / refLayoutWidth;
            var ratioVertical = (float)layoutHeight / refLayoutHeight;
            // Example: reference 1000x600 and actual 2000x900 give ratios 2.0 and 1.5, so scale is
            // 1.5, and a 100x50 view becomes 150x75.
            var scale = Java.Lang.Math.Min(ratioHorizontal, ratioVertical);
            //update size
            int newWidth = (int)(originalWidth * scale);
            int newHeight = (int)(originalHeight * scale);
            //update horizontal position
            int newLeft;
            // Horizontal code 0 anchors to the left edge, code 1 anchors to the right edge, and
            // any other value centers the view.
            switch (horizontalAlign)
            {
                case 0:
                    // Left anchoring: originalLeft 200 at scale 1.5 gives 300.
                    newLeft = (int)(originalLeft * scale);
                    break;

                case 1:
                    // Right anchoring keeps the scaled distance to the right edge: 1000 - 200 =
                    // 800, then 2000 - 1200 = 800.
                    var distFromRight = refLayoutWidth - originalLeft;
                    newLeft = layoutWidth - (int)(distFromRight * scale);
                    break;

                default:
                    // Centering: the integer halves are stretched by the horizontal ratio (500*2 -
                    // 50*2 = 900). Because the width only grew by scale, half of the extra width
                    // is added back: 50*(2.0-1.5) = 25, giving 925. The offset of the original
                    // center (200+50-500 = -250, scaled to -375) then gives 550, which puts the
                    // view's center at 625. Odd widths are truncated by the integer halving.
                    var centeringHorizontalMargin = (int)(refLayoutWidth / 2 * ratioHorizontal) - (int)(originalWidth / 2 * ratioHorizontal);
                    if (ratioHorizontal > ratioVertical)
                    {
                        float wider = (originalWidth / 2) * (ratioHorizontal - ratioVertical);
                        centeringHorizontalMargin += (int)wider;
                    }
                    var horizontalCenter = originalLeft + originalWidth / 2 - refLayoutWidth / 2;
                    newLeft = centeringHorizontalMargin + (int)(horizontalCenter * scale);
                    break;
            }
            view.Left = newLeft;
            //update vertical position
            int newTop;
            // Vertical code 0 anchors to the top, and any other value anchors to the bottom by
            // keeping the scaled distance to the bottom edge.
            switch (verticalAlign)
            {
                case 0:
                    newTop = (int)(originalTop * scale);
                    break;

                default:
                    var distFromBottom = refLayoutHeight - originalTop;
                    newTop = layoutHeight - (int)(distFromBottom * scale);
                    break;
            }
            view.Top = newTop;
            //update size
            view.Right = view.Left + newWidth;
            view.Bottom = view.Top + newHeight;
            view.LayoutParameters.Width = newWidth;
            view.LayoutParameters.Height = newHeight;
            return scale;
        }


        /// <summary>
        /// Skipped while LockGuidanceLayout is set. Otherwise the view and widget relayout passes
        /// are posted to the UI thread, in that order.
        /// </summary>
        private void UpdateViewSizeAndPosition()
        {
            if (!LockGuidanceLayout)
            {
                RunOnUiThread(new System.Action(
                    () =>
                    {
                        UpdateViewSizeAndPositionRaw();
                        UpdateWidgetSizeAndPositionRaw();
                    }));
            }
        }
        private void UpdateViewSizeAndPositionRaw()
        {
        }

        #region Event

        /// <summary>
        /// Renders the map only while the guidance page is showing. The IsRunning checks make
        /// repeated calls harmless, so the map is never started or stopped twice.
        /// </summary>
        private void UpdateViewState()
        {
            if (CurrentView == GuidanceForm)
            {
                if (!GuidanceMapView.IsRunning)
                {
                    GuidanceMapView.StartMapView();
                }
            }
            else
            {
                if (GuidanceMapView.IsRunning)
                {
                    GuidanceMapView.StopMapView();
                }
            }
        }

        #endregion


        /// <summary>
        /// Calling this more than once would double every handler. The service outlives this
        /// screen, so OnDestroy removes the three handlers that reach the screen.
        /// </summary>
        private void InitVehicleSettingsAssistant()
        {
            //event handlers
            NaviService.GuidanceController.VehicleSettingsAssistant.StatusChanged += OnVehicleSettingsAssistantStatusChanged;
            // The three named handlers re-raise assistant events on this activity or pass them to
            // AssistantDialog.
            NaviService.GuidanceController.VehicleSettingsAssistant.ContinueAvailableUpdated += OnVehicleSettingsAssistantContinueStatusUpdated;
            NaviService.GuidanceController.VehicleSettingsAssistant.MessageRaised += OnVehicleSettingsAssistantMessageRaised;
            NaviService.GuidanceController.VehicleSettingsAssistant.Cancelled += (a, b) => {  };
            NaviService.GuidanceController.VehicleSettingsAssistant.Finished += (a, b) => {  };
        }


        #region vehicle settings assistant dialog

        /// <summary>
        /// These values are read by OnFragmentInteraction on the "start" command, which replaces
        /// the current vehicle's antenna Y and Z with them.
        /// </summary>
        public float AntennaPositionY { get; set; }
        public float AntennaPositionZ { get; set; }

        /// <summary>
        /// Commands from the assistant dialog steps. "start" first overwrites the antenna Y and Z
        /// from the fields entered here, keeping the current X, and only then starts the assistant
        /// with that vehicle setting. "cancel" stops the assistant; both "cancel" and "ok" finish
        /// the whole activity.
        /// </summary>
        public void OnFragmentInteraction(object data)
        {
            // The data must be a string, or the cast throws. A null value or an unknown command
            // matches no case and is ignored.
            string str = (string)data;
            switch (str)
            {
                case "start":
                    NaviService.NaviSettings.CurrentVehicleSetting.SetGnssAntennaPosition(new Geometry.Vector3(
                        NaviService.NaviSettings.CurrentVehicleSetting.GnssAntennaPosition.X, AntennaPositionY, AntennaPositionZ));
                    NaviService.GuidanceController.VehicleSettingsAssistant.Start(NaviService.NaviSettings.CurrentVehicleSetting, NaviService.NaviSettings.CurrentImuSetting);
                    AssistantDialog.Next();
                    break;
                // The assistant continues to its next stage in the service, then the dialog moves
                // to its next page.
                case "continue":
                    NaviService.GuidanceController.VehicleSettingsAssistant.Continue();
                    AssistantDialog.Next();
                    break;
                // "next" and "prev" only change the dialog page and do not touch the assistant.
                case "next":
                    AssistantDialog.Next();
                    break;
                case "prev":
                    AssistantDialog.Prev();
                    break;
                case "cancel":
                    NaviService.GuidanceController.VehicleSettingsAssistant.Cancel();
                    Finish();
                    break;
                case "ok":
                    Finish();
                    break;
            }

        }
        /// <summary>
        /// Read live from the service on each access, so it always reflects the assistant's current
        /// status and is never cached here.
        /// </summary>
        public VehicleSettingsAssistant.VehicleSettingsStatusEnum CurrentVehicleSettingsAssistantState
        {
            get
            {
                return NaviService.GuidanceController.VehicleSettingsAssistant.CurrentStatus;
            }
        }
        #endregion

        #region VehicleSettingsAssistant イベントハンドラ
        /// <summary>
        /// Gets the service's current status, logs it, re-raises it as
        /// VehicleSettingsAssistantStatusChanged, and advances the dialog one page for the four
        /// trip stages listed. Any other status leaves the page where it is.
        /// </summary>
        private void OnVehicleSettingsAssistantStatusChanged(object sender, EventArgs e)
        {
            var state = NaviService.GuidanceController.VehicleSettingsAssistant.CurrentStatus;

            Log.Debug("VehicleSettingsAssistant", $"CurrentStatus: {state}");
            VehicleSettingsAssistantStatusChanged?.Invoke(this, new VehicleSettingsAssistantStatusChangedArgs { Status = state });

            switch (state)
            {
                case VehicleSettingsAssistant.VehicleSettingsStatusEnum.StopOutwardTrip:
                    AssistantDialog.Next();
                    break;
                case VehicleSettingsAssistant.VehicleSettingsStatusEnum.MakeUTurn:
                    AssistantDialog.Next();
                    break;
                case VehicleSettingsAssistant.VehicleSettingsStatusEnum.BackwardTrip:
                    AssistantDialog.Next();
                    break;
                case VehicleSettingsAssistant.VehicleSettingsStatusEnum.StopBackwardTrip:
                    AssistantDialog.Next();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Passes the service's ContinueAvailable flag on to this activity's listeners, so the
        /// dialog can enable or disable its continue step.
        /// </summary>
        private void OnVehicleSettingsAssistantContinueStatusUpdated(object sender, EventArgs e)
        {
            var continueAvailable = NaviService.GuidanceController.VehicleSettingsAssistant.ContinueAvailable;
            Log.Debug("VehicleSettingsAssistant", $"ContinueAvailable: {continueAvailable}");
            VehicleSettingsAssistantContinueStatusUpdated?.Invoke(this, new VehicleSettingsAssistantContinueStatusUpdatedArgs { ContinueAvailable = continueAvailable });
        }
        /// <summary>
        /// A message is forwarded only while an assistant dialog exists; a message raised without
        /// one is dropped.
        /// </summary>
        private void OnVehicleSettingsAssistantMessageRaised(object sender, EventArgs e)
        {
            if (AssistantDialog != null)
            {
                AssistantDialog.MessageRaised(NaviService.GuidanceController.VehicleSettingsAssistant.CurrentMessage);
            }

        }

        #endregion
    }


    public partial class NaviFormActivity : AppCompatActivity, IExtendedActivity, IServiceConnection, ToolTipsManager.ITipListener, IDialogInterfaceOnClickListener, VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener, ValueAnimator.IAnimatorUpdateListener, InfoTrayView.IClickListener
    {
        /// <summary>
        /// Containers carry each button's reference geometry and alignment, which the
        /// ImageViewContainer overload of UpdateButtonSizeAndPosition scales to the current layout.
        /// </summary>
        internal List<ImageViewContainer> NaviFormButtons { get; set; }
        internal List<ImageViewContainer> GuidanceFormButtons { get; set; }

        public ImageButtonHandler ChangeToGuidanceViewButtonHandler { get; set; }
        public ImageButtonHandler ChangeToHomeButtonHandler { get; set; }
        public ImageButtonHandler ChangeToInfoTrayButtonHandler { get; set; }
        public ImageButtonHandler ChangeToSettingsViewButtonHandler { get; set; }

        public ImageButtonHandler RefLineListButtonHandler { get; set; }

        public ImageButtonHandler GuidanceSetPointAButtonHandler { get; set; }
        public ImageButtonHandler GuidanceSetPointBButtonHandler { get; set; }
        public ImageButtonHandler GuidanceSetPointABButtonHandler { get; set; }

        public ImageButtonHandler GuidanceAutoSteerButtonHandler { get; set; }

        private ImageButtonHandler RefLineTrimLeftButtonHandler { get; set; }
        private ImageButtonHandler RefLineTrimRightButtonHandler { get; set; }
        private ImageButtonHandler RefLineSetCurrentPositionButtonHandler { get; set; }
        private ImageButtonHandler RefLineResetErrorButtonHandler { get; set; }

        private ImageButtonHandler SetSteeringCenterButtonHandler { get; set; }
        private ImageButtonHandler TurnLeftButtonHandler { get; set; }
        private ImageButtonHandler TurnRightButtonHandler { get; set; }

        public ImageButtonHandler LocusFillButtonHandler { get; set; }
        public ImageButtonHandler AdjustOverwrapBalanceHandler { get; set; }
        private ImageView LocusFillCurrentColorButton { get; set; }
        private ImageView LocusFillButtonLayoutBackground { get; set; }
        private bool IsLocusFillColorButtonShown { get; set; }
        private ColorFilter LocusFillGrayColorFilter { get; set; }

        private int RefLineContorollerDisplayCount { get; set; }

        private bool AutoSteerSafeUseNoticed { get; set; }

        public InfoTrayView GuidanceFormInfoTrayView { get; set; }
        private ImageViewContainer GuidanceFormInfoTrayViewContainer { get; set; }

        private InfoTrayLayoutHandler InfoTrayLayoutHandler { get; set; }

        private SectionGuidanceView GuidanceFormSectionGuidanceView { get; set; }
        private ImageViewContainer GuidanceFormSectionGuidanceViewContainer { get; set; }
        private ViewGroup BottomCenterPanels { get; set; }

        public Button CoachModeStartButton { get; set; } 
        public Button CoachModeCompleteButton { get; set; }
        public Button CoachModeFinishButton { get; set; }
        public Button CoachModeNextButton { get; set; }

        /// <summary>
        /// Hidden by ChangeViewTo while the settings form is showing and visible on every other
        /// page.
        /// </summary>
        private ViewGroup NaviFormControls { get; set; }
        private RefLineListDialogFragment RefLineListDialogFragment { get; set; }
        /// <summary>
        /// Filter state kept on the activity rather than on RefLineListDialogFragment, which can be
        /// recreated.
        /// </summary>
        public RefLineListDialogFragment.FilteredRefLineType SavedFilteredRefLineType { get; set; }
        public bool SavedIsNamed { get; set; }
        public bool SavedInSideField { get; set; }

        private int ChangeToGuidanceViewButtonHandlerClickCounter { get; set; }

        private ViewGroup LeftButtonArea { get; set; }

        private ViewGroup InformationLayout { get; set; }
    }
}
