/*
 * Keeps the auto-steer section of the Setting screen in step with
 * NaviService.NaviSettings.CurrentAutoSteerSetting. SaveAutoSteerValue reads the widgets, converts
 * and rounds their values and writes those that differ from the stored setting; every switch,
 * spinner and radio-group handler here calls it, so each edit is saved at once.
 * SetAutoSteerDefaultValue refills the widgets from one of four presets picked in a dialog, and
 * SetAutoSteerVisibility shows or hides rows by steer type, a remote-config flag and the GNSS
 * source. The module-version handler copies property values between two guidance modules before
 * saving, and three buttons open help dialogs with only an OK button.
 */
using AndroidX.AppCompat.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using static Android.Widget.RadioGroup;
using static Android.Widget.AdapterView;
using System;
using System.Reflection;
using System.Net.NetworkInformation;

using static Android.App.AlertDialog;
using Android.Provider;
using static AndroidX.AppCompat.App.AppCompatDelegate;
using Aid.AgriBusCore;
using Aid.Utility;

namespace Aid.AgriBusNavi
{
    public partial class Setting
    {
        /// <summary>
        /// Copies every auto-steer widget value into CurrentAutoSteerSetting. Each value is first
        /// brought into the stored form (unit conversion, rounding, int truncation or float
        /// parsing) and then compared with the stored one. Only differing values are assigned,
        /// except the gain group, which is written as a whole when any member differs. The method
        /// contains no await, so it runs to the end before the calling handler returns.
        /// </summary>
        private async void SaveAutoSteerValue()
        {

            AutoDriveModuleVersionEnum autoDriveModuleVersion = CurrentAutoDriveModuleVersion;
            if (autoDriveModuleVersion != NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveModuleVersion)
            {
                NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveModuleVersion = autoDriveModuleVersion;
            }

            AutoDriveSteerTypeEnum autoDriveType = CurrentAutoDriveType;
            AutoDriveSteerControlTypeEnum autoSteerControlType = CurrentSteerContolType;
            // Steer type and control type are treated as a pair: if either differs, both are
            // assigned together.
            if (autoDriveType != NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveType || autoSteerControlType != NaviService.NaviSettings.CurrentAutoSteerSetting.ControlType)
            {
                NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveType = autoDriveType;
                NaviService.NaviSettings.CurrentAutoSteerSetting.ControlType = autoSteerControlType;
            }

            AutoDriveRefPointTypeEnum autoSteerRefPointType = CurrentAutoDriveRefPointType;
            if (autoSteerRefPointType != NaviService.NaviSettings.CurrentAutoSteerSetting.RefPointType)
                NaviService.NaviSettings.CurrentAutoSteerSetting.RefPointType = autoSteerRefPointType;

            // The field value is converted with GetMetricWidthAndIntervalFrom and then rounded to
            // 2 places before the comparison. If ToRound yields 2.5 and 2.5 is already stored,
            // nothing is assigned. Sight point offset and turning radius below follow the same
            // path.
            double wheelBase = MathUtility.ToRound(NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(AutoSteerWheelBaseEditText.Value), 2);
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.WheelBase != wheelBase)
                NaviService.NaviSettings.CurrentAutoSteerSetting.WheelBase = wheelBase;

            double autoSteerSightPointOffset = MathUtility.ToRound(NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(AutoSteerSightPointOffsetEditText.Value), 2);
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.SightPointOffset != autoSteerSightPointOffset)
                NaviService.NaviSettings.CurrentAutoSteerSetting.SightPointOffset = autoSteerSightPointOffset;

            // Max steering angle, forecasting time and dead zone are not unit-converted. They are
            // only rounded, to 3 places rather than 2.
            double autoSteerMaxSteeringAngleOnWorking = MathUtility.ToRound(AutoSteerMaxSteeringAngleOnWorkingEditText.Value, 3);
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.MaxSteeringAngleOnWorking != autoSteerMaxSteeringAngleOnWorking)
                NaviService.NaviSettings.CurrentAutoSteerSetting.MaxSteeringAngleOnWorking = autoSteerMaxSteeringAngleOnWorking;

            double autoSteerForecastingTime = MathUtility.ToRound(AutoSteerForecastingTimeEditText.Value, 3);
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.ForecastingTime != autoSteerForecastingTime)
                NaviService.NaviSettings.CurrentAutoSteerSetting.ForecastingTime = autoSteerForecastingTime;

            double autoSteerDeadZone = MathUtility.ToRound(AutoSteerDeadZoneEditText.Value, 3);
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.DeadZone != autoSteerDeadZone)
                NaviService.NaviSettings.CurrentAutoSteerSetting.DeadZone = autoSteerDeadZone;

            // The center offset is read from the text, not from a numeric Value. It is parsed only
            // while the field shows no error, so invalid text leaves the stored offset unchanged
            // instead of being parsed.
            if (AutoSteerCenterOffsetEditText.Error == null)
            {
                float autoSteerCenterOffset = I18NUtility.ParseAsFloat(AutoSteerCenterOffsetEditText.Text);
                if (NaviService.NaviSettings.CurrentAutoSteerSetting.CenterOffset != autoSteerCenterOffset)
                    NaviService.NaviSettings.CurrentAutoSteerSetting.CenterOffset = autoSteerCenterOffset;
            }

            // The motor-gain choice is read through CurrentHxgnMotorGainType, so it is saved both
            // from here and from the radio-group handler at the end of this file.
            if (CurrentHxgnMotorGainType != NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnMotorGain)
                NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnMotorGain = CurrentHxgnMotorGainType;

            double autoSteerTurningRadius = MathUtility.ToRound(NaviService.NaviSettings.GetMetricWidthAndIntervalFrom(AutoSteerTurningRadiusEditText.Value), 2);
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.TurningRadius != autoSteerTurningRadius)
                NaviService.NaviSettings.CurrentAutoSteerSetting.TurningRadius = autoSteerTurningRadius;

            // The cast truncates toward zero, so a field value of 2.9 is stored as 2.
            int autoSteerTurningSkipPath = (int)AutoSteerTurningSkipPathEditText.Value;
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.TurningSkipPath != autoSteerTurningSkipPath)
                NaviService.NaviSettings.CurrentAutoSteerSetting.TurningSkipPath = autoSteerTurningSkipPath;

            double[] autoSteerSeekbarValues = AutoSteerCalculateSeekbarValue(
                AutoSteerPGainHighSeekbar.Progress,
                AutoSteerPGainSeekbar.Progress,
                AutoSteerIGainHighSeekbar.Progress,
                AutoSteerIGainSeekbar.Progress,
                AutoSteerDGainSeekbar.Progress,
                AutoSteerKeyaOverrideThresholdSeekbar.Progress,
                AutoSteerHxgnOverrideThresholdSeekbar.Progress,
                AutoSteerTurningGainSeekbar.Progress);

            // The gains and the turning gain are rounded to 2 places. The two override thresholds
            // at indices 5 and 6 are compared and stored exactly as returned.
            double autoSteerParamPGainHigh = MathUtility.ToRound(autoSteerSeekbarValues[0], 2);
            double autoSteerParamPGain = MathUtility.ToRound(autoSteerSeekbarValues[1], 2);
            double autoSteerParamIGainHigh = MathUtility.ToRound(autoSteerSeekbarValues[2], 2);
            double autoSteerParamIGain = MathUtility.ToRound(autoSteerSeekbarValues[3], 2);
            double autoSteerParamDGain = MathUtility.ToRound(autoSteerSeekbarValues[4], 2);
            double autoSteerTurningGain = MathUtility.ToRound(autoSteerSeekbarValues[7], 2);
            // All eight values are tested as one group. A change in any single one rewrites all of
            // them, so the group is always stored as a consistent set.
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.ParamPGainHigh != autoSteerParamPGainHigh
                || NaviService.NaviSettings.CurrentAutoSteerSetting.ParamPGain != autoSteerParamPGain
                || NaviService.NaviSettings.CurrentAutoSteerSetting.ParamIGainHigh != autoSteerParamIGainHigh
                || NaviService.NaviSettings.CurrentAutoSteerSetting.ParamIGain != autoSteerParamIGain
                || NaviService.NaviSettings.CurrentAutoSteerSetting.ParamDGain != autoSteerParamDGain
                || NaviService.NaviSettings.CurrentAutoSteerSetting.KeyaOverrideThreshold != autoSteerSeekbarValues[5]
                || NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnOverrideThreshold != autoSteerSeekbarValues[6]
                || NaviService.NaviSettings.CurrentAutoSteerSetting.TurningGain != autoSteerTurningGain)
            {
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamPGainHigh = autoSteerParamPGainHigh;
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamPGain = autoSteerParamPGain;
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamIGainHigh = autoSteerParamIGainHigh;
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamIGain = autoSteerParamIGain;
                NaviService.NaviSettings.CurrentAutoSteerSetting.ParamDGain = autoSteerParamDGain;
                NaviService.NaviSettings.CurrentAutoSteerSetting.KeyaOverrideThreshold = autoSteerSeekbarValues[5];
                NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnOverrideThreshold = autoSteerSeekbarValues[6];
                NaviService.NaviSettings.CurrentAutoSteerSetting.TurningGain = autoSteerTurningGain;

                // This flag on the device is cleared only when the gain group changed. A save that
                // leaves all eight values equal keeps the flag as it was.
                NaviService.AgriBusDevice.IsSendedHxgnOverrideGainMessage = false;
            }

            // The four switches are saved by direct comparison of their Checked state, with no
            // conversion.
            bool autoSteerVariableRateParams = AutoSteerVariableRateParamsSwitch.Checked;
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.VariableRateParams != autoSteerVariableRateParams)
                NaviService.NaviSettings.CurrentAutoSteerSetting.VariableRateParams = autoSteerVariableRateParams;

            bool autoSteerCenterAutoSetAtStarted = AutoSteerCenterAutoSetAtStarted.Checked;
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.CenterAutoSetAtStarted != autoSteerCenterAutoSetAtStarted)
                NaviService.NaviSettings.CurrentAutoSteerSetting.CenterAutoSetAtStarted = autoSteerCenterAutoSetAtStarted;

            bool autoSteerCenterAutoAdjustment = AutoSteerCenterAutoAdjustmentSwitch.Checked;
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.CenterAutoAdjustment != autoSteerCenterAutoAdjustment)
                NaviService.NaviSettings.CurrentAutoSteerSetting.CenterAutoAdjustment = autoSteerCenterAutoAdjustment;

            bool autoSteerMaxSteeringAngleAutoAdjustment = AutoSteerMaxSteeringAngleAutoAdjustment.Checked;
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.MaxSteeringAngleAutoAdjustment != autoSteerMaxSteeringAngleAutoAdjustment)
                NaviService.NaviSettings.CurrentAutoSteerSetting.MaxSteeringAngleAutoAdjustment = autoSteerMaxSteeringAngleAutoAdjustment;

        }

        /// <summary>
        /// Builds the tuning-tips dialog from its layout, numbers the seven tip titles 1 to 7, and
        /// shows the dialog on the UI thread. It reads settings but changes none.
        /// </summary>
        private void AutoSteer_TuningTipsButton_Click(object sender, EventArgs e)
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(NaviFormActivity, Resource.Style.DialogTheme);
            View view = ((LayoutInflater)NaviFormActivity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.dialog_setting_tuning_tips, null);

            RelativeLayout autoSteerControlType = view.FindViewById<RelativeLayout>(Resource.Id.setting_tuning_tips_keya_control_wheel_angle_area);
            RelativeLayout autoSteerWheelBase = view.FindViewById<RelativeLayout>(Resource.Id.setting_tuning_tips_wheel_base_area);
            RelativeLayout autoSteerSightPointOffset = view.FindViewById<RelativeLayout>(Resource.Id.setting_tuning_tips_sight_point_area);
            RelativeLayout autoSteerPGain = view.FindViewById<RelativeLayout>(Resource.Id.setting_tuning_tips_pgain_area);
            RelativeLayout autoSteerIGain = view.FindViewById<RelativeLayout>(Resource.Id.setting_tuning_tips_igain_area);
            RelativeLayout autoSteerDGain = view.FindViewById<RelativeLayout>(Resource.Id.setting_tuning_tips_dgain_area);
            RelativeLayout autoSteerMaxSteeringAngle = view.FindViewById<RelativeLayout>(Resource.Id.setting_tuning_tips_wheel_angle_area);

            TextView autoSteerControlType_title = view.FindViewById<TextView>(Resource.Id.setting_tuning_tips_keya_control_wheel_angle_title_text);
            TextView autoSteerWheelBase_title = view.FindViewById<TextView>(Resource.Id.setting_tuning_tips_wheel_base_title_text);
            TextView autoSteerSightPointOffset_title = view.FindViewById<TextView>(Resource.Id.setting_tuning_tips_sight_point_title_text);
            TextView autoSteerPGain_title = view.FindViewById<TextView>(Resource.Id.setting_tuning_tips_pgain_title_text);
            TextView autoSteerIGain_title = view.FindViewById<TextView>(Resource.Id.setting_tuning_tips_igain_title_text);
            TextView autoSteerDGain_title = view.FindViewById<TextView>(Resource.Id.setting_tuning_tips_dgain_title_text);
            TextView autoSteerMaxSteeringAngle_title = view.FindViewById<TextView>(Resource.Id.setting_tuning_tips_wheel_angle_title_text);
            autoSteerControlType_title.Text = "1. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_control_wheel_angle) + " (/H, /K)";
            autoSteerWheelBase_title.Text = "2. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_wheel_interval);
            autoSteerSightPointOffset_title.Text = "3. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_guidance_sight);
            autoSteerPGain_title.Text = "4. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_analysis_value);
            autoSteerIGain_title.Text = "5. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_integral_value);
            autoSteerDGain_title.Text = "6. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_differrential_value);
            autoSteerMaxSteeringAngle_title.Text = "7. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_wheel_angle) + " (/H, /K)";

            // The control-type tip row stays visible only for KeyaRevB, KeyaRevA and Hexagon.
            // Every other steer type, None included, removes it from the layout with Gone.
            switch (CurrentAutoDriveType)
            {
                case AutoDriveSteerTypeEnum.KeyaRevB:
                case AutoDriveSteerTypeEnum.KeyaRevA:
                case AutoDriveSteerTypeEnum.Hexagon:
                    autoSteerControlType.Visibility = ViewStates.Visible;
                    break;
                default:
                    autoSteerControlType.Visibility = ViewStates.Gone;
                    break;
            }

            dialogBuilder.SetView(view);
            // The empty OK handler only closes the dialog, because an AlertDialog button dismisses
            // the dialog by default.
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, delegate
            {
            });
            // The builder is prepared on the calling thread, and only the Show call is posted to
            // the UI thread.
            NaviFormActivity.RunOnUiThread(() =>
            {
                dialogBuilder.Show();
            });
        }

        /// <summary>
        /// Builds the FAQ dialog and prefixes its eight texts with 1 to 8 in the order of the
        /// layout ids. Like the tuning tips, it only displays text and has an OK button that closes
        /// it.
        /// </summary>
        private void AutoSteer_FaqButton_Click(object sender, EventArgs e)
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(NaviFormActivity, Resource.Style.DialogTheme);
            View view = ((LayoutInflater)NaviFormActivity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.dialog_setting_autosteer_faq, null);

            TextView autoSteerFaq_pGain_title = view.FindViewById<TextView>(Resource.Id.setting_autosteer_faq_pgain_title_text);
            TextView autoSteerFaq_iGain = view.FindViewById<TextView>(Resource.Id.setting_autosteer_faq_igain_text);
            TextView autoSteerFaq_dGain = view.FindViewById<TextView>(Resource.Id.setting_autosteer_faq_dgain_text);
            TextView autoSteerFaq_wheelAngle = view.FindViewById<TextView>(Resource.Id.setting_autosteer_faq_wheelAngle_text);
            TextView autoSteerFaq_returnPath_title = view.FindViewById<TextView>(Resource.Id.setting_autosteer_faq_return_path_title_text);
            TextView autoSteerFaq_returnPath = view.FindViewById<TextView>(Resource.Id.setting_autosteer_faq_return_path_text);
            TextView autoSteerFaq_controlMode_title = view.FindViewById<TextView>(Resource.Id.setting_autosteer_faq_control_mode_title_text);
            TextView autoSteerFaq_controlMode = view.FindViewById<TextView>(Resource.Id.setting_autosteer_faq_control_mode_text);
            autoSteerFaq_pGain_title.Text = "1. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_solution_p);
            autoSteerFaq_iGain.Text = "2. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_solution_i);
            autoSteerFaq_dGain.Text = "3. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_solution_d);
            autoSteerFaq_wheelAngle.Text = "4. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_solution_wheel_angle);
            autoSteerFaq_returnPath_title.Text = "5. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_solution_return_path);
            autoSteerFaq_returnPath.Text = "6. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_solution_return_path_tooltip);
            autoSteerFaq_controlMode_title.Text = "7. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_solution_control_mode_title);
            autoSteerFaq_controlMode.Text = "8. " + NaviFormActivity.GetString(Resource.String.setting_autosteer_solution_control_mode_text);

            dialogBuilder.SetView(view);
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, delegate
            {
            });
            NaviFormActivity.RunOnUiThread(() =>
            {
                dialogBuilder.Show();
            });
        }

        /// <summary>
        /// Shows the version-history layout unchanged in a dialog with a single OK button. No text
        /// is filled in by code.
        /// </summary>
        private void AutoSteer_VersionHistoryButton_Click(object sender, EventArgs e)
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(NaviFormActivity, Resource.Style.DialogTheme);
            View view = ((LayoutInflater)NaviFormActivity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.dialog_setting_autosteer_version_history, null);

            dialogBuilder.SetView(view);
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, delegate
            {
            });
            NaviFormActivity.RunOnUiThread(() =>
            {
                dialogBuilder.Show();
            });
        }

        /// <summary>
        /// Resets the auto-steer widgets to preset values. Selected values 0 to 3 match the four
        /// items of the dialog in AutoSteer_SetDefaultButton_Click. Any other value skips the
        /// per-tractor block but still resets all the shared values below it. The method writes
        /// only widgets; the stored setting changes when a later SaveAutoSteerValue call reads
        /// them.
        /// </summary>
        public void SetAutoSteerDefaultValue(int selected)
        {
            // The module-version spinner position is taken from the enum's integer value, so this
            // relies on the spinner items being listed in enum order. The steer-type spinner is
            // reselected at its current item, while control type and reference point go to
            // positions 1 and 0.
            AutoDriveModuleVersionSpinner.SetSelection((int)AutoDriveModuleVersionEnum.v20221111b);
            AutoSteerTypeSpinner.SetSelection(AutoSteerTypeSpinnerCheckedItemId);
            AutoSteerControlTypeSpinner.SetSelection(1);
            AutoSteerRefPointTypeSpinner.SetSelection(0);

            switch (selected)
            {
                case 0:
                    // Lengths are written as literals passed through GetWidthAndIntervalFrom. This
                    // is the counterpart of the GetMetricWidthAndIntervalFrom call that
                    // SaveAutoSteerValue applies when reading these fields back.
                    AutoSteerWheelBaseEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(2.5);
                    AutoSteerSightPointOffsetEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(3);
                    AutoSteerMaxSteeringAngleOnWorkingEditText.Value = 20.0f;

                    AutoSteerParamPGainEditText.Value = 50.0f;
                    AutoSteerParamPGainHighEditText.Value = 40.0f;
                    break;
                case 1:
                    // This preset passes a float literal, unlike the double literals of the other
                    // cases, so the value is widened from float before conversion.
                    AutoSteerWheelBaseEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(2.3f);
                    AutoSteerSightPointOffsetEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(3);
                    AutoSteerMaxSteeringAngleOnWorkingEditText.Value = 20.0f;

                    AutoSteerParamPGainEditText.Value = 25.0f;
                    AutoSteerParamPGainHighEditText.Value = 20.0f;
                    break;
                case 2:
                    //大型トラクタ
                    AutoSteerWheelBaseEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(2.0);
                    AutoSteerSightPointOffsetEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(3);
                    AutoSteerMaxSteeringAngleOnWorkingEditText.Value = 20.0f;

                    AutoSteerParamPGainEditText.Value = 20.0f;
                    AutoSteerParamPGainHighEditText.Value = AgriBusGyroCalibrationMaxAngleValue;
                    break;
                case 3:
                    //小型トラクタ
                    AutoSteerWheelBaseEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(1.5);
                    AutoSteerSightPointOffsetEditText.Value = (float)NaviService.NaviSettings.GetWidthAndIntervalFrom(3);
                    AutoSteerMaxSteeringAngleOnWorkingEditText.Value = 20.0f;

                    AutoSteerParamPGainEditText.Value = 7.0f;
                    AutoSteerParamPGainHighEditText.Value = 5.0f;
                    break;
                default:
                    break;
            }
            // From here on, the values apply to every preset and also to an unmatched selected
            // value.
            AutoSteerParamIGainEditText.Value = 30.0f;
            AutoSteerParamIGainHighEditText.Value = AgriBusGyroCalibrationMaxAngleValue;
            AutoSteerParamDGainEditText.Value = 10.0f;
            AutoSteerForecastingTimeEditText.Value = 1.0f;
            AutoSteerDeadZoneEditText.Value = 4.0f;
            AutoSteerKeyaOverrideThresholdEditText.Value = 20.0f;
            AutoSteerHxgnOverrideThresholdEditText.Value = 10.0f;
            // Checking the low motor-gain button selects it within its radio group.
            AutoSteerHxgnMotorGainLow.Checked = true;
            AutoSteerTurningRadiusEditText.Value = 3.5f;
            AutoSteerTurningSkipPathEditText.Value = 1.0f;
            AutoSteerTurningGainEditText.Value = 30.0f;
            AutoSteerCenterAutoSetAtStarted.Checked = false;
            AutoSteerCenterAutoAdjustmentSwitch.Checked = false;
            AutoSteerMaxSteeringAngleAutoAdjustment.Checked = false;
            AutoSteerVariableRateParamsSwitch.Checked = true;

            // The offset is written as formatted text, because SaveAutoSteerValue parses this
            // field from Text. Zero formats as 0.000.
            AutoSteerCenterOffsetEditText.Text = string.Format("{0:0.000}", 0);

        }

        /// <summary>
        /// Asks which of four presets to apply and calls SetAutoSteerDefaultValue with its index
        /// only when OK is pressed. Cancel applies nothing.
        /// </summary>
        private void AutoSteer_SetDefaultButton_Click(object sender, EventArgs e)
        {
            string[] items = new string[]{
                        NaviFormActivity.GetString(Resource.String.setting_default_autosteer_aglrizehima_standard),
                        NaviFormActivity.GetString(Resource.String.setting_default_autosteer_aglrizehima_aglviedo),
                        NaviFormActivity.GetString(Resource.String.setting_autosteer_bigtractor),
                        NaviFormActivity.GetString(Resource.String.setting_autosteer_smalltractor),
                    };
            // Both lambdas capture this local. It starts at 0 to match the item checked when the
            // dialog opens, each tap overwrites it, and OK passes the last tapped index.
            int selected = 0;

            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(NaviFormActivity, Resource.Style.DialogCenteredTheme);
            dialogBuilder.SetTitle(Resource.String.setting_default_autosteer_select_tractor);
            dialogBuilder.SetSingleChoiceItems(items, selected, (_sender, _e) =>
            {
                selected = _e.Which;
            });

            dialogBuilder.SetNegativeButton(Android.Resource.String.Cancel, (_sender, _e) =>
            {
            });

            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (_sender, _e) =>
            {
                SetAutoSteerDefaultValue(selected);
            });

            NaviFormActivity.RunOnUiThread(() =>
            {
                AlertDialog alertDialog = dialogBuilder.Create();
                // The dismiss handler runs after OK, after Cancel and after any other dismissal,
                // so ResumeScreenSettings is called in every case.
                alertDialog.DismissEvent += (_sender, _e) =>
                {
                    NaviFormActivity.ResumeScreenSettings();
                };
                // The dialog is created and handed to ShowExternalDialog on the UI thread, instead
                // of being shown directly from the builder as the help dialogs are.
                NaviFormActivity.ShowExternalDialog(alertDialog);
            });
        }

        /// <summary>
        /// Each of the four switch handlers saves the whole section, not only the switch that
        /// changed.
        /// </summary>
        private void AutoSteer_VariableRateParamSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            SaveAutoSteerValue();
        }

        private void AutoSter_CenterAutoSetAtStartedSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            SaveAutoSteerValue();
        }

        private void AutoSteer_CenterAutoAdjustmentSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            SaveAutoSteerValue();
        }

        private void AutoSteer_AutoSteerMaxSteeringAngleAutoAdjustmentSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            SaveAutoSteerValue();
        }

        /// <summary>
        /// Stores the chosen spinner position, copies module property values when the selected
        /// module version differs from the saved one, and then saves. The comparison runs before
        /// SaveAutoSteerValue writes the new version into the setting. Once saved, the two match,
        /// so selecting the same item again copies nothing.
        /// </summary>
        private void AutoSteer_ModuleVersionSpinner_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            AutoDriveModuleVersionSpinnerCheckedItemId = e.Position;

            if (CurrentAutoDriveModuleVersion != NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveModuleVersion)
            {
                // Copy the module
                object src = new object();
                object dst = new object();
                // src is the guidance module for the newly selected version, and dst is the module
                // for the version still stored in the setting. The none case and any unlisted
                // version both map to _AutoDriveModule.
                switch (CurrentAutoDriveModuleVersion)
                {
                    case AutoDriveModuleVersionEnum.none:
                        src = NaviService.GuidanceController._AutoDriveModule;
                        break;
                    case AutoDriveModuleVersionEnum.v20221111b:
                        src = NaviService.GuidanceController._AutoDriveModule20221111b;
                        break;
                    default:
                        src = NaviService.GuidanceController._AutoDriveModule;
                        break;
                }
                switch (NaviService.NaviSettings.CurrentAutoSteerSetting.AutoDriveModuleVersion)
                {
                    case AutoDriveModuleVersionEnum.none:
                        dst = NaviService.GuidanceController._AutoDriveModule;
                        break;
                    case AutoDriveModuleVersionEnum.v20221111b:
                        dst = NaviService.GuidanceController._AutoDriveModule20221111b;
                        break;
                    default:
                        dst = NaviService.GuidanceController._AutoDriveModule;
                        break;
                }

                // Get the properties of the object
                PropertyInfo[] properties = dst.GetType().GetProperties(
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic
                );
                // For each writable property, the value read from dst is assigned into src, so the
                // newly selected module takes over the current module's values. A property whose
                // read or write throws, for example because the two modules differ in type, is
                // skipped and the loop continues.
                foreach (PropertyInfo property in properties)
                {
                    try
                    {
                        object _var = property.GetValue(src);

                        if (property.CanWrite)
                        {
                            property.SetValue(src, property.GetValue(dst));
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }

            SaveAutoSteerValue();
        }

        /// <summary>
        /// Sets the visibility of the auto-steer rows for the current steer type and then applies a
        /// second pass for turn guidance. The steer-type row itself is hidden in every case. The
        /// two passes must stay in this order, because the second one can only hide rows,
        /// overriding what the switch made visible.
        /// </summary>
        private void SetAutoSteerVisibility()
        {
            switch (CurrentAutoDriveType)
            {
                // KeyaRevB is the only type that shows the Keya override threshold. KeyaRevA shows
                // neither threshold, and Hexagon shows the Hxgn threshold and motor gain instead.
                case AutoDriveSteerTypeEnum.KeyaRevB:
                    AutoSteerTypeLayout.Visibility = ViewStates.Gone;
                    AutoSteerControlTypeLayout.Visibility = ViewStates.Visible;
                    SettingAutoSteerKeyaOverrideThresholdLayout.Visibility = ViewStates.Visible;
                    SettingAutoSteerHxgnOverrideThresholdLayout.Visibility = ViewStates.Gone;
                    AutoSteerHxgnMotorGainLayout.Visibility = ViewStates.Gone;
                    SettingAutoSteerOptionLayout.Visibility = ViewStates.Visible;
                    AutoSteerCenterCalButton.Visibility = ViewStates.Visible;
                    AutoSteerTurningRadiusTitle.Visibility = ViewStates.Visible;
                    AutoSteerTurningRadiusEditText.Visibility = ViewStates.Visible;
                    AutoSteerTurningSkipPathTitle.Visibility = ViewStates.Visible;
                    AutoSteerTurningSkipPathEditText.Visibility = ViewStates.Visible;
                    AutoSteerTurningGainLayout.Visibility = ViewStates.Visible;
                    break;
                case AutoDriveSteerTypeEnum.KeyaRevA:
                    AutoSteerTypeLayout.Visibility = ViewStates.Gone;
                    AutoSteerControlTypeLayout.Visibility = ViewStates.Visible;
                    SettingAutoSteerKeyaOverrideThresholdLayout.Visibility = ViewStates.Gone;
                    SettingAutoSteerHxgnOverrideThresholdLayout.Visibility = ViewStates.Gone;
                    AutoSteerHxgnMotorGainLayout.Visibility = ViewStates.Gone;
                    SettingAutoSteerOptionLayout.Visibility = ViewStates.Visible;
                    AutoSteerCenterCalButton.Visibility = ViewStates.Visible;
                    AutoSteerTurningRadiusTitle.Visibility = ViewStates.Visible;
                    AutoSteerTurningRadiusEditText.Visibility = ViewStates.Visible;
                    AutoSteerTurningSkipPathTitle.Visibility = ViewStates.Visible;
                    AutoSteerTurningSkipPathEditText.Visibility = ViewStates.Visible;
                    AutoSteerTurningGainLayout.Visibility = ViewStates.Visible;
                    break;
                case AutoDriveSteerTypeEnum.Hexagon:
                    AutoSteerTypeLayout.Visibility = ViewStates.Gone;
                    AutoSteerControlTypeLayout.Visibility = ViewStates.Visible;
                    SettingAutoSteerKeyaOverrideThresholdLayout.Visibility = ViewStates.Gone;
                    SettingAutoSteerHxgnOverrideThresholdLayout.Visibility = ViewStates.Visible;
                    AutoSteerHxgnMotorGainLayout.Visibility = ViewStates.Visible;
                    SettingAutoSteerOptionLayout.Visibility = ViewStates.Visible;
                    AutoSteerCenterCalButton.Visibility = ViewStates.Visible;
                    AutoSteerTurningRadiusTitle.Visibility = ViewStates.Visible;
                    AutoSteerTurningRadiusEditText.Visibility = ViewStates.Visible;
                    AutoSteerTurningSkipPathTitle.Visibility = ViewStates.Visible;
                    AutoSteerTurningSkipPathEditText.Visibility = ViewStates.Visible;
                    AutoSteerTurningGainLayout.Visibility = ViewStates.Visible;
                    break;
                default:
                    AutoSteerTypeLayout.Visibility = ViewStates.Gone;
                    // For unlisted types, the control-type row is still shown unless the type is
                    // None, while the options, center calibration and turning rows are hidden.
                    AutoSteerControlTypeLayout.Visibility = CurrentAutoDriveType == AutoDriveSteerTypeEnum.None ? ViewStates.Gone : ViewStates.Visible;
                    SettingAutoSteerKeyaOverrideThresholdLayout.Visibility = ViewStates.Gone;
                    SettingAutoSteerHxgnOverrideThresholdLayout.Visibility = ViewStates.Gone;
                    AutoSteerHxgnMotorGainLayout.Visibility = ViewStates.Gone;
                    SettingAutoSteerOptionLayout.Visibility = ViewStates.Gone;
                    AutoSteerCenterCalButton.Visibility = ViewStates.Gone;
                    AutoSteerTurningRadiusTitle.Visibility = ViewStates.Gone;
                    AutoSteerTurningRadiusEditText.Visibility = ViewStates.Gone;
                    AutoSteerTurningSkipPathTitle.Visibility = ViewStates.Gone;
                    AutoSteerTurningSkipPathEditText.Visibility = ViewStates.Gone;
                    AutoSteerTurningGainLayout.Visibility = ViewStates.Gone;
                    break;

            }

            // The turning radius, skip-path and turning-gain rows stay visible only if the remote
            // config flag is true and the GNSS source is AGRIBUS_NAVI_RTK. If either condition
            // fails, they are hidden for every steer type.
            if (!NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.turn_guidance_enabled) || NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.AGRIBUS_NAVI_RTK)
            {
                AutoSteerTurningRadiusTitle.Visibility = ViewStates.Gone;
                AutoSteerTurningRadiusEditText.Visibility = ViewStates.Gone;
                AutoSteerTurningSkipPathTitle.Visibility = ViewStates.Gone;
                AutoSteerTurningSkipPathEditText.Visibility = ViewStates.Gone;
                AutoSteerTurningGainLayout.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// The position is stored before visibility is recomputed and the section is saved, so both
        /// calls run after the new position is recorded.
        /// </summary>
        private void AutoSteer_TypeSpinner_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            AutoSteerTypeSpinnerCheckedItemId = e.Position;
            SetAutoSteerVisibility();
            SaveAutoSteerValue();
        }

        /// <summary>
        /// The control-type and reference-point handlers store the position and then save. Neither
        /// one changes visibility.
        /// </summary>
        private void AutoSteer_ControlTypeSpinner_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            AutoSteerControlTypeSpinnerCheckedItemId = e.Position;
            SaveAutoSteerValue();
        }

        private void AutoSteer_RefPointTypeSpinner_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            AutoSteerRefPointTypeSpinnerCheckedItemId = e.Position;
            SaveAutoSteerValue();
        }

        /// <summary>
        /// A change in the motor-gain radio group reaches the setting only through this save, which
        /// reads CurrentHxgnMotorGainType.
        /// </summary>
        private void AutoSteer_ControlTypeRadioGroup_CheckedChange(object sender, CheckedChangeEventArgs e)
        {
            SaveAutoSteerValue();
        }
    }
}
