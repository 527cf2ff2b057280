/*
 * Shows a dialog for reference-line preferences: the default line type, guidance line color style,
 * straight-ahead marker, automatic optimal-line suggestion, and a direction entry that creates a
 * new reference line. OnCreateDialog inflates the layout and attaches a change handler to each
 * control. It then checks the control that matches the stored BasicSettings value. Each handler
 * refreshes its preview image and, once ViewCreated is true, writes a changed choice back to
 * NaviService.NaviSettings.BasicSettings. The Wgs84Switch chooses whether the direction is entered
 * in UTM terms (-180 to 180) or WGS84 terms (0 to 360), which changes the field's bounds, its
 * label and the conversion used when the line is built. Entering a direction builds a line at the
 * current or first position, hands it to the service and closes the dialog.
 */
using Aid.AgriBusConnect;
using Aid.Utility;
using AndroidX.AppCompat.Widget;
using System;
using AndroidX.Fragment.App;
using Aid.GeoInfo;
using Android.OS;
using Android.Views;
using Android.Widget;
using Firebase.Firestore;
using Android.Graphics;
using Android.App;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Keeps only view references, a creation flag and the active geodetic system. Every persisted
    /// value is read from NaviService.NaviSettings.BasicSettings each time the dialog is created.
    /// </summary>
    public class RefLineSettingDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        private AgriBusNaviService NaviService { get; set; }

        private DocumentReference BasicSettingDocumentRef { get; set; }

        /// <summary>
        /// Set to true only in OnCreateView, which DialogFragment runs after OnCreateDialog. Until
        /// then the handlers still update preview images but skip writing settings, so restoring
        /// stored values into the controls does not write those values back.
        /// </summary>
        private bool ViewCreated { get; set; }

        private ImageView DefaultRefLineTypeImage { get; set; }
        private RadioGroup DefaultRefLineTypeRadioGroup { get; set; }
        private RadioButton RefLineTypeStraight { get; set; }
        private RadioButton RefLineTypeCurved { get; set; }
        private TextView RefLineTypeNeedPurchaseText { get; set; }

        private ImageView RefLineColorImage { get; set; }
        private RadioGroup RefLineColorRadioGroup { get; set; }
        private RadioButton RefLineColorRedBlue { get; set; }
        private RadioButton RefLineColorRed { get; set; }
        private RadioButton RefLineColorBlackWhite { get; set; }
        private RadioButton RefLineColorBlack { get; set; }

        private ImageView RefLineSettingDialogRefDirectionImage { get; set; }
        private TextView RefLineSettingDialogRefDirectionDesc { get; set; }
        private NumericalEditText RefLineDirectionEditText { get; set; }
        private SwitchCompat Wgs84Switch { get; set; }
        /// <summary>
        /// Bounds for direction entry in UTM mode. The same pair is also the fallback range when
        /// the geodetic system matches neither case.
        /// </summary>
        const float MaxDirection = 180;  // UTM最大値(180)     WGS84の最大値(360)
        const float MinDirection = -180; // UTM最小値(-180)    WGS84の最小値(0)
        /// <summary>
        /// Bounds applied by UpdateRefLineDirectionMinMaxValues when CurrentGeodeticSystem is
        /// wgs84.
        /// </summary>
        const float MaxDirectionWgs84 = 360; // WGS84最大値(360)
        const float MinDirectionWgs84 = 0; // WGS84最小値(0)
        const float MaxLatLon = 180;   // 緯度・経度の最大値
        const float MinLatLon = -180;  // 緯度・経度の最小値
        /// <summary>
        /// Geodetic system the direction field is currently interpreted in; it drives the prefill,
        /// the field bounds and the conversion in CreateRefLineFromDirection. OnCreateDialog
        /// assigns it from the stored setting only after the direction prefill has already read it.
        /// </summary>
        private AgriBusNaviFirestoreSettings.GeodeticSystemEnum CurrentGeodeticSystem { get; set; }

        private ImageView StraightAheadMarkerImage { get; set; }
        private RadioGroup StraightAheadMarkerRadioGroup { get; set; }
        private RadioButton StraightAheadMarkerNone { get; set; }
        private RadioButton StraightAheadMarkerStroke { get; set; }
        private RadioButton StraightAheadMarkerTriangle { get; set; }
        private TextView StraightAheadMarkerNeedPurchaseText { get; set; }

        private SwitchCompat ApplyAutomaticSwitch { get; set; }
        private TextView ApplyAutomaticNeedPurchaseText { get; set; }

        /// <summary>
        /// Public parameterless constructor, as Android needs to recreate fragments; options arrive
        /// through Arguments instead.
        /// </summary>
        public RefLineSettingDialogFragment()
        {
        }

        /// <summary>
        /// The bundle parameter is not read: all initial state comes from the service and the
        /// stored settings. The inflated view is wrapped in an AlertDialog, which replaces the
        /// default dialog.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle bundle)
        {
            // Inflated without a parent because the view is handed to the AlertDialog builder
            // rather than attached to a container.
            View inflatedView = ((LayoutInflater)Activity.GetSystemService("layout_inflater")).Inflate(
                Resource.Layout.fragment_ref_line_setting_dialog, null);

            // Every handler below reads and writes through this service instance, so it is set
            // before any handler can fire.
            NaviService = AgriBusNaviService.Instance;
            BasicSettingDocumentRef = NaviService.NaviSettings.GetBasicSettingDocumentReference("v1");

            Wgs84Switch = inflatedView.FindViewById<SwitchCompat>(Resource.Id.RefLineSettingDialogGeodeticSystemSwitch);
            RefLineSettingDialogRefDirectionImage = inflatedView.FindViewById<ImageView>(Resource.Id.RefLineSettingDialogRefDirectionImage);
            RefLineSettingDialogRefDirectionDesc = inflatedView.FindViewById<TextView>(Resource.Id.RefLineSettingDialogRefDirectionDesc);
            RefLineDirectionEditText = inflatedView.FindViewById<NumericalEditText>(Resource.Id.RefLineSettingDialogRefDirection);

            DefaultRefLineTypeImage = inflatedView.FindViewById<ImageView>(Resource.Id.RefLineSettingDialogRefLineTypeImage);
            RefLineTypeStraight = inflatedView.FindViewById<RadioButton>(Resource.Id.RefLineSettingDialogRefLineTypeStraightRadioButton);
            RefLineTypeCurved = inflatedView.FindViewById<RadioButton>(Resource.Id.RefLineSettingDialogRefLineTypeCurvedRadioButton);
            DefaultRefLineTypeRadioGroup = inflatedView.FindViewById<RadioGroup>(Resource.Id.RefLineSettingDialogRefLineTypeRadioGroup);
            RefLineTypeNeedPurchaseText = inflatedView.FindViewById<TextView>(Resource.Id.RefLineSettingDialogRefLineTypeNeedPurchaseText);

            RefLineColorImage = inflatedView.FindViewById<ImageView>(Resource.Id.RefLineSettingDialogColorTypeImage);
            RefLineColorRedBlue = inflatedView.FindViewById<RadioButton>(
                Resource.Id.RefLineSettingDialogColorTypeRedBlueRadioButton);
            RefLineColorRed = inflatedView.FindViewById<RadioButton>(
                Resource.Id.RefLineSettingDialogColorTypeRedRadioButton);
            RefLineColorBlackWhite = inflatedView.FindViewById<RadioButton>(
                Resource.Id.RefLineSettingDialogColorTypeBlackWhiteRadioButton);
            RefLineColorBlack = inflatedView.FindViewById<RadioButton>(
                Resource.Id.RefLineSettingDialogColorTypeBlackRadioButton);
            RefLineColorRadioGroup = inflatedView.FindViewById<RadioGroup>(
                Resource.Id.RefLineSettingDialogColorTypeRadioGroup);

            StraightAheadMarkerImage = inflatedView.FindViewById<ImageView>(
                Resource.Id.RefLineSettingDialogStraightAheadMarkerImage);
            StraightAheadMarkerRadioGroup = inflatedView.FindViewById<RadioGroup>(
                Resource.Id.RefLineSettingDialogStraightMarkerRadioGroup);
            StraightAheadMarkerNone = inflatedView.FindViewById<RadioButton>(
                Resource.Id.RefLineSettingDialogStraightMarkerNoneButton);
            StraightAheadMarkerStroke = inflatedView.FindViewById<RadioButton>(
                Resource.Id.RefLineSettingDialogStraightMarkerStrokeButton);
            StraightAheadMarkerTriangle = inflatedView.FindViewById<RadioButton>(
                Resource.Id.RefLineSettingDialogStraightMarkerTriangleButton);
            StraightAheadMarkerNeedPurchaseText = inflatedView.FindViewById<TextView>(
                Resource.Id.RefLineSettingDialogStraightMarkerNeedPurchaseText);

            ApplyAutomaticSwitch = inflatedView.FindViewById<SwitchCompat>(Resource.Id.RefLineSettingDialogApplyAutomaticSwitch);
            ApplyAutomaticNeedPurchaseText = inflatedView.FindViewById<TextView>(Resource.Id.RefLineSettingDialogApplyAutomaticNeedPurchaseText);

            ImageView RefLineSettingDialogXImage = inflatedView.FindViewById<ImageView>(Resource.Id.RefLineSettingDialogXImage);

            // Missing Arguments and a missing key both count as false. In that case the
            // latest-direction description row is removed from the layout.
            bool launchFromListDialog = Arguments?.GetBoolean("launch_from_list_dialog") ?? false;
            if (!launchFromListDialog)
            {
                LinearLayout RefLineSettingDialogLatestRefLineDirectionDescLayout =
                    inflatedView.FindViewById<LinearLayout>(Resource.Id.RefLineSettingDialogLatestRefLineDirectionDescLayout);
                RefLineSettingDialogLatestRefLineDirectionDescLayout.Visibility = ViewStates.Gone;
            }

            // Closing only dismisses. Choices made with the other controls have already been
            // written by their own handlers.
            RefLineSettingDialogXImage.Click += (sender, e) =>
            {
                Dismiss();
            };

            // The handler is attached before Checked is restored, so the restore also raises it
            // when it changes the switch. ViewCreated keeps that restore from being written as a
            // user edit.
            ApplyAutomaticSwitch.CheckedChange += (sender, e) =>
            {
                if (ViewCreated)
                {
                    bool value = ApplyAutomaticSwitch.Checked;
                    if (value != NaviService.NaviSettings.BasicSettings.IsEnabledToSuggestOptimalRefLine)
                    {
                        NaviService.NaviSettings.BasicSettings.IsEnabledToSuggestOptimalRefLine = value;
                    }
                }
            };
            ApplyAutomaticSwitch.Checked = NaviService.NaviSettings.BasicSettings.
                IsEnabledToSuggestOptimalRefLine;
            // On Free and Omotenashi plans the switch shows the stored value but is disabled, and
            // the purchase note is shown. The note's text is read from the freshly inflated view,
            // so the parentheses are added once per dialog creation.
            if (NaviService.AccountManager.MyPlan == AgriBusConnect.PlanEnum.Omotenashi ||
                NaviService.AccountManager.MyPlan == AgriBusConnect.PlanEnum.Free)
            {
                ApplyAutomaticNeedPurchaseText.Visibility = ViewStates.Visible;
                ApplyAutomaticNeedPurchaseText.Text = "(" + ApplyAutomaticNeedPurchaseText.Text + ")";
                ApplyAutomaticSwitch.Enabled = false;
            }
            else
            {
                ApplyAutomaticNeedPurchaseText.Visibility = ViewStates.Gone;
                ApplyAutomaticSwitch.Enabled = true;
            }

            // The preview image always follows the checked button. The type is written only after
            // ViewCreated, and it goes to both the auto-drive module and the stored default.
            DefaultRefLineTypeRadioGroup.CheckedChange += (sender, e) =>
            {
                switch (DefaultRefLineTypeRadioGroup.CheckedRadioButtonId)
                {
                    case Resource.Id.RefLineSettingDialogRefLineTypeCurvedRadioButton:
                        DefaultRefLineTypeImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_curved);
                        break;
                    case Resource.Id.RefLineSettingDialogRefLineTypeStraightRadioButton:
                        DefaultRefLineTypeImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_straight);
                        break;
                }

                if (ViewCreated)
                {
                    // Starts at the enum's zero value, which is kept only if the checked id
                    // matches neither button, for example when the group has no selection.
                    RefLineItem.RefLineTypeEnum value = 0;
                    switch (DefaultRefLineTypeRadioGroup.CheckedRadioButtonId)
                    {
                        case Resource.Id.RefLineSettingDialogRefLineTypeCurvedRadioButton:
                            value = RefLineItem.RefLineTypeEnum.Curved;
                            break;
                        case Resource.Id.RefLineSettingDialogRefLineTypeStraightRadioButton:
                            value = RefLineItem.RefLineTypeEnum.Straight;
                            break;
                    }
                    // Compared against the module's live type, not the stored default. When they
                    // differ, both are updated together.
                    if (value != NaviService.GuidanceController.AutoDriveModule.RefLineType)
                    {
                        NaviService.GuidanceController.AutoDriveModule.RefLineType = value;
                        NaviService.NaviSettings.BasicSettings.DefaultRefLineType = value;
                    }
                }
                // Runs on every change, including those raised during setup, so the main screen's
                // AB button follows the selection even before ViewCreated.
                AgriBusNaviApplication.Instance.NaviFormActivity?.UpdateABButtonImage();
            };
            // Restores the stored default. A value matching neither case leaves the buttons and
            // the image as inflated.
            switch (NaviService.NaviSettings.BasicSettings.DefaultRefLineType)
            {
                case RefLineItem.RefLineTypeEnum.Curved:
                    RefLineTypeCurved.Checked = true;
                    DefaultRefLineTypeImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_curved);
                    break;
                case RefLineItem.RefLineTypeEnum.Straight:
                    RefLineTypeStraight.Checked = true;
                    DefaultRefLineTypeImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_straight);
                    break;
            }
            // On Free and Omotenashi plans Straight is forced on and both buttons are disabled.
            // This runs before ViewCreated, so the forced choice changes only the display and the
            // AB button image; the stored default is not overwritten.
            if (NaviService.AccountManager.MyPlan == AgriBusConnect.PlanEnum.Omotenashi ||
                NaviService.AccountManager.MyPlan == AgriBusConnect.PlanEnum.Free)
            {
                RefLineTypeStraight.Checked = true;
                RefLineTypeNeedPurchaseText.Text = "(" + RefLineTypeNeedPurchaseText.Text + ")";
                RefLineTypeNeedPurchaseText.Visibility = ViewStates.Visible;
                RefLineTypeStraight.Enabled = false;
                RefLineTypeCurved.Enabled = false;
            }
            else
            {
                RefLineTypeNeedPurchaseText.Visibility = ViewStates.Gone;
                RefLineTypeStraight.Enabled = true;
                RefLineTypeCurved.Enabled = true;
            }

            // Same two-step pattern as the line type: the preview image always updates, and the
            // setting is written only after ViewCreated and only when it changed.
            RefLineColorRadioGroup.CheckedChange += (sender, e) =>
            {
                switch (RefLineColorRadioGroup.CheckedRadioButtonId)
                {
                    case Resource.Id.RefLineSettingDialogColorTypeRedBlueRadioButton:
                        RefLineColorImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_red_blue);
                        break;
                    case Resource.Id.RefLineSettingDialogColorTypeRedRadioButton:
                        RefLineColorImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_red);
                        break;
                    case Resource.Id.RefLineSettingDialogColorTypeBlackWhiteRadioButton:
                        RefLineColorImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_black_white);
                        break;
                    case Resource.Id.RefLineSettingDialogColorTypeBlackRadioButton:
                        RefLineColorImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_black);
                        break;
                }
                if (ViewCreated)
                {
                    // RedBlue is the fallback when no color button is checked, matching the first
                    // case.
                    AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum value = AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue;
                    switch (RefLineColorRadioGroup.CheckedRadioButtonId)
                    {
                        case Resource.Id.RefLineSettingDialogColorTypeRedBlueRadioButton:
                            value = AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue;
                            break;
                        case Resource.Id.RefLineSettingDialogColorTypeRedRadioButton:
                            value = AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Red;
                            break;
                        case Resource.Id.RefLineSettingDialogColorTypeBlackWhiteRadioButton:
                            value = AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.BlackWhite;
                            break;
                        case Resource.Id.RefLineSettingDialogColorTypeBlackRadioButton:
                            value = AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Black;
                            break;
                    }
                    if (value != NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle)
                    {
                        NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle = value;
                    }
                }
            };
            // Restoring the stored style checks one button and also sets the image directly, so
            // the preview is right even when the check does not change the group's state.
            switch (NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle)
            {
                case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue:
                    RefLineColorRedBlue.Checked = true;
                    RefLineColorImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_red_blue);
                    break;
                case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Red:
                    RefLineColorRed.Checked = true;
                    RefLineColorImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_red);
                    break;
                case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.BlackWhite:
                    RefLineColorBlackWhite.Checked = true;
                    RefLineColorImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_black_white);
                    break;
                case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Black:
                    RefLineColorBlack.Checked = true;
                    RefLineColorImage.SetImageResource(
                        Resource.Drawable.ic_ref_line_setting_dialog_black);
                    break;
            }

            // Follows the same pattern as the other groups, with None as the fallback value when
            // no marker button matches.
            StraightAheadMarkerRadioGroup.CheckedChange += (sender, e) =>
            {
                switch (this.StraightAheadMarkerRadioGroup.CheckedRadioButtonId)
                {
                    case Resource.Id.RefLineSettingDialogStraightMarkerNoneButton:
                        this.StraightAheadMarkerImage.SetImageResource(
                            Resource.Drawable.ic_ref_line_setting_dialog_marker_none);
                        break;
                    case Resource.Id.RefLineSettingDialogStraightMarkerStrokeButton:
                        this.StraightAheadMarkerImage.SetImageResource(
                            Resource.Drawable.ic_ref_line_setting_dialog_marker_stroke);
                        break;
                    case Resource.Id.RefLineSettingDialogStraightMarkerTriangleButton:
                        this.StraightAheadMarkerImage.SetImageResource(
                            Resource.Drawable.ic_ref_line_setting_dialog_marker_triangle);
                        break;
                }
                if (ViewCreated)
                {
                    NaviFormActivity.StraightAheadMarkerTypeEnum value = NaviFormActivity.StraightAheadMarkerTypeEnum.None;
                    switch (this.StraightAheadMarkerRadioGroup.CheckedRadioButtonId)
                    {
                        case Resource.Id.RefLineSettingDialogStraightMarkerNoneButton:
                            value = NaviFormActivity.StraightAheadMarkerTypeEnum.None;
                            break;
                        case Resource.Id.RefLineSettingDialogStraightMarkerStrokeButton:
                            value = NaviFormActivity.StraightAheadMarkerTypeEnum.Stroke;
                            break;
                        case Resource.Id.RefLineSettingDialogStraightMarkerTriangleButton:
                            value = NaviFormActivity.StraightAheadMarkerTypeEnum.Triangle;
                            break;
                    }
                    if (value != NaviService.NaviSettings.BasicSettings.StraightAheadMarkerType)
                    {
                        NaviService.NaviSettings.BasicSettings.StraightAheadMarkerType = value;
                    }
                }
            };
            // Unlike the line type and color restores, this sets only the button. The marker image
            // is set by the handler, and only if the check changes the selection.
            switch (NaviService.NaviSettings.BasicSettings.StraightAheadMarkerType)
            {
                case NaviFormActivity.StraightAheadMarkerTypeEnum.None:
                    StraightAheadMarkerNone.Checked = true;
                    break;
                case NaviFormActivity.StraightAheadMarkerTypeEnum.Stroke:
                    StraightAheadMarkerStroke.Checked = true;
                    break;
                case NaviFormActivity.StraightAheadMarkerTypeEnum.Triangle:
                    StraightAheadMarkerTriangle.Checked = true;
                    break;
            }
            // Free and Omotenashi plans see the stored marker but cannot change it.
            if (NaviService.AccountManager.MyPlan == PlanEnum.Omotenashi ||
                NaviService.AccountManager.MyPlan == PlanEnum.Free)
            {
                StraightAheadMarkerNeedPurchaseText.Visibility = ViewStates.Visible;
                StraightAheadMarkerNeedPurchaseText.Text = "(" + StraightAheadMarkerNeedPurchaseText.Text + ")";
                StraightAheadMarkerNone.Enabled = false;
                StraightAheadMarkerStroke.Enabled = false;
                StraightAheadMarkerTriangle.Enabled = false;
            }
            else
            {
                StraightAheadMarkerNeedPurchaseText.Visibility = ViewStates.Gone;
                StraightAheadMarkerNone.Enabled = true;
                StraightAheadMarkerStroke.Enabled = true;
                StraightAheadMarkerTriangle.Enabled = true;
            }
            RefLineDirectionEditText.ShowAdd90Button = true;
            // After ViewCreated, a new value builds a reference line from the entered direction at
            // once. The line is passed to NaviService.OnRefLineCreated, the AB button is refreshed
            // and the dialog closes, so one entry yields one new line.
            RefLineDirectionEditText.OnValueChanged += (sender, e) =>
            {
                if (ViewCreated)
                {
                    RefLineItem refLine = CreateRefLineFromDirection();
                    NaviService.OnRefLineCreated(refLine, null, false);
                    AgriBusNaviApplication.Instance.NaviFormActivity?.UpdateABButtonImage();
                    Dismiss();
                }
            };

            // The label and image follow the stored setting here. Wgs84Switch_CheckedChange
            // applies the same pairs later: mag_north with UTM and true_north with WGS84.
            switch (NaviService.NaviSettings.BasicSettings.GeodeticSystem)
            {
                case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
                    RefLineSettingDialogRefDirectionDesc.Text = GetString(Resource.String.mag_north);
                    RefLineSettingDialogRefDirectionImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_ref_direction);
                    break;
                case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
                    RefLineSettingDialogRefDirectionDesc.Text = GetString(Resource.String.true_north);
                    RefLineSettingDialogRefDirectionImage.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_ref_direction_wgs84);
                    break;
            }

            // A direction is prefilled only for a Straight reference line. A curved line leaves the
            // field untouched, and only the no-line case sets it to 0.
            if (NaviService.CurrentRefLine != null && NaviService.CurrentRefLine.Module != null)
            {
                // UTM mode shows the line's TrimmedRefDirection as it is, and WGS84 mode converts
                // the line with DirectionUtility.CalDirectionWgs84.
                if (NaviService.CurrentRefLine.RefLineType == RefLineItem.RefLineTypeEnum.Straight)　//直線ABの場合は直線に変換（曲線ABは入力不可）
                {
                    switch (CurrentGeodeticSystem)
                    {
                        case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
                            RefLineDirectionEditText.Value = NaviService.CurrentRefLine.TrimmedRefDirection;
                            break;
                        case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
                            RefLineDirectionEditText.Value = (float)DirectionUtility.CalDirectionWgs84(NaviService.CurrentRefLine);
                            break;
                    }
                }
            }
            else
            {
                // With no current line, or a line without a module, the field starts at 0, which
                // lies inside both the UTM range (-180 to 180) and the WGS84 range (0 to 360).
                RefLineDirectionEditText.Value = 0;
            }

            // The handler is attached before Checked is set. If the assignment changes the switch
            // state, the handler also runs and applies the label, bounds and WGS84 prefill;
            // ViewCreated is still false, so nothing is written. The explicit
            // CurrentGeodeticSystem assignments cover the case where no change event is raised.
            Wgs84Switch.CheckedChange += Wgs84Switch_CheckedChange;
            switch (NaviService.NaviSettings.BasicSettings.GeodeticSystem)
            {
                case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
                    Wgs84Switch.Checked = false;
                    CurrentGeodeticSystem = AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm;
                    break;
                case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
                    Wgs84Switch.Checked = true;
                    CurrentGeodeticSystem = AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84;
                    break;
            }

            // Called once CurrentGeodeticSystem is final, so the bounds match the restored system.
            // For example, wgs84 gives 0 to 360.
            UpdateRefLineDirectionMinMaxValues();

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.NotSetBackGroundNoTitleDlogTheme);
            builder.SetView(inflatedView);

            return builder.Create();
        }

        /// <summary>
        /// Only marks the view as created and returns the base result, leaving the layout to the
        /// dialog built in OnCreateDialog. From this point on, control changes are written to the
        /// settings.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ViewCreated = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// Pushes the bounds for CurrentGeodeticSystem into the direction field. It is called after
        /// the system is restored in OnCreateDialog and again on every switch change.
        /// </summary>
        private void UpdateRefLineDirectionMinMaxValues()
        {
            switch (CurrentGeodeticSystem)
            {
                case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
                    RefLineDirectionEditText.MinValue = MinDirection;
                    RefLineDirectionEditText.MaxValue = MaxDirection;
                    break;
                case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
                    RefLineDirectionEditText.MinValue = MinDirectionWgs84;
                    RefLineDirectionEditText.MaxValue = MaxDirectionWgs84;
                    break;
                // Any other value falls back to the UTM bounds of -180 to 180.
                default:
                    // デフォルトはUTM
                    RefLineDirectionEditText.MinValue = MinDirection;
                    RefLineDirectionEditText.MaxValue = MaxDirection;
                    break;
            }
        }

        /// <summary>
        /// In UTM mode the entered value goes to the auto-drive module unchanged. In WGS84 mode it
        /// is first converted with DirectionUtility.CalDirectionUtm, using the same base point the
        /// line is built at. Returns null when CurrentGeodeticSystem matches neither case.
        /// </summary>
        private RefLineItem CreateRefLineFromDirection()
        {
            RefLineItem refLine = null;
            // Holds the value read from the direction field, in the terms of
            // CurrentGeodeticSystem.
            var accuracy = RefLineDirectionEditText.Value;
            // When the current GNSS LatLonPoint equals LatLonPoint.Zero, NaviService.FirstLocation
            // becomes the base point instead of the current UtmPoint.
            var point = NaviService.CurrentGnssStatus.LatLonPoint == LatLonPoint.Zero ? NaviService.FirstLocation : NaviService.CurrentGnssStatus.UtmPoint;
            switch (CurrentGeodeticSystem)
            {
                case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
                    refLine = NaviService.GuidanceController.AutoDriveModule.CreateRefLineFromDirection(accuracy, point);
                    break;
                case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
                    refLine = NaviService.GuidanceController.AutoDriveModule.CreateRefLineFromDirection((float)DirectionUtility.CalDirectionUtm(accuracy, point), point);
                    break;
            }
            return refLine;
        }

        /// <summary>
        /// Keeps the dialog consistent with the switch: it sets CurrentGeodeticSystem, swaps the
        /// label and image, and resets the bounds. It refills the direction for a straight current
        /// line and, once ViewCreated is true, stores the choice.
        /// </summary>
        private void Wgs84Switch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (Wgs84Switch.Checked == false)
            {
                CurrentGeodeticSystem = AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm;
                RefLineSettingDialogRefDirectionDesc?.SetText(Resource.String.mag_north);
                RefLineSettingDialogRefDirectionImage?.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_ref_direction);
            }
            else
            {
                CurrentGeodeticSystem = AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84;
                RefLineSettingDialogRefDirectionDesc?.SetText(Resource.String.true_north);
                RefLineSettingDialogRefDirectionImage?.SetImageResource(Resource.Drawable.ic_ref_line_setting_dialog_ref_direction_wgs84);
            }
            // Bounds change before the value is refilled, so the refilled value is set against the
            // new system's range rather than the old one.
            UpdateRefLineDirectionMinMaxValues();

            // With no current line the null-conditional skips the refill, as it does for curved
            // lines. Unlike the prefill in OnCreateDialog, Module is not checked here, and the
            // field keeps its value whenever no refill happens.
            if (NaviService.CurrentRefLine?.RefLineType == RefLineItem.RefLineTypeEnum.Straight)　//直線ABの場合は直線に変換（曲線ABは入力不可）
            {
                switch (CurrentGeodeticSystem)
                {
                    case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
                        RefLineDirectionEditText.Value = NaviService.CurrentRefLine.TrimmedRefDirection;
                        break;
                    case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
                        RefLineDirectionEditText.Value = (float)DirectionUtility.CalDirectionWgs84(NaviService.CurrentRefLine);
                        break;
                }
            }

            // Reads the switch again rather than CurrentGeodeticSystem; both agree after the
            // branch above. The setting is written only when it differs from the stored value, and
            // never during setup before ViewCreated.
            if (ViewCreated)
            {
                AgriBusNaviFirestoreSettings.GeodeticSystemEnum value = Wgs84Switch.Checked ?
                    AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84 :
                    AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm;
                if (value != NaviService.NaviSettings.BasicSettings.GeodeticSystem)
                {
                    NaviService.NaviSettings.BasicSettings.GeodeticSystem = value;
                }
            }
        }

    }
}
