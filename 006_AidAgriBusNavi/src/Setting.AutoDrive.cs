/*
 * Mirrors the auto-steer part of the shared setting object,
 * NaviService.NaviSettings.CurrentAutoSteerSetting, into the settings screen's check boxes, text
 * fields, seek bars and two rear PTO spinners, and writes edits back into that object.
 * SetAutoDriveValue fills every widget with the auto-drive event handlers detached, so loading
 * values does not trigger saves. Each edit handler first validates all six text fields and then
 * calls SaveAutoDriveValue, which reads every widget again, converts units and assigns to the
 * setting object only when some value differs. Each percentage text field is paired with a seek
 * bar, and the flag AutoDriveSeekbarPreventFeedback is raised while one side updates the other so
 * their change events do not bounce back and forth.
 */
using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Bluetooth;
using Android.Hardware.Usb;
using Android.Hardware;
using static Android.Media.AudioManager;
using Aid.AgriBusCore;
using Aid.Utility;
using Microsoft.AppCenter.Crashes;
using Handler = Android.OS.Handler;
using System.Linq;

namespace Aid.AgriBusNavi
{
    public partial class Setting : Setting.ISectionWidthChangedListener, Setting.INumberOfSections
    {
        #region Auto Steer settings v4.2.0

        // v4.2.2 move from AgribusLib

        /// <summary>
        /// Update Auto Drive GUI.
        /// </summary>
        private void SetAutoDriveValue()
        {
            // Handlers are detached before the widgets are filled because setting Text, Progress
            // or a spinner selection fires the same events a user edit does, and each of those
            // handlers would call SaveAutoDriveValue with a half-filled screen.
            DisableAutoDriveEventHandler();

            this.AutoDriveSafetySensorEnabledCheckbox.Checked = NaviService.NaviSettings.CurrentAutoSteerSetting.SafetySensorEnabled;
            this.AutoDriveVehicleSpeedControlEnabledCheckbox.Checked = NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedControlEnabled;
            this.AutoDriveRearHitchControlEnabledCheckbox.Checked = NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchControlEnabled;
            this.AutoDriveRearPtoControlEnabledCheckbox.Checked = NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoControlEnabled;

            // Speeds are kept in m/s and shown in km/h, hence the factor 3.6, with three decimals.
            // For example 4 m/s shows as "14.400" and 2 m/s as "7.200".
            this.AutoDriveVehicleSpeedOnWorkingEditText.Text = string.Format("{0:0.000}", NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedOnWorking * 3.6);   // +v4.2.0
            this.AutoDriveVehicleSpeedOnMovingEditText.Text = string.Format("{0:0.000}", NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedOnMoving * 3.6);     // +v4.2.0

            // Ratios are kept as fractions and shown as whole percentages in both the text field
            // and the seek bar. For example 0.75 shows as "75" with progress 75.
            this.AutoDriveVehicleSpeedRatioOnTurningEditText.Text = string.Format("{0:0}", NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedRatioOnTurning * 100d);
            this.AutoDriveVehicleSpeedRatioOnTurningSeekBar.Progress = (int)(NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedRatioOnTurning * 100d);

            this.AutoDriveVehicleSpeedRatioOnBackwardEditText.Text = string.Format("{0:0}", NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedRatioOnBackward * 100d);
            this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar.Progress = (int)(NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedRatioOnBackward * 100d);

            // Hitch positions are shown unscaled, and the seek bar takes the value truncated to an
            // int.
            this.AutoDriveRearHitchPosOnWorkingEditText.Text = string.Format("{0:0}", NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnWorking);
            this.AutoDriveRearHitchPosOnWorkingSeekBar.Progress = (int)NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnWorking;

            this.AutoDriveRearHitchPosOnMovingEditText.Text = string.Format("{0:0}", NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnMoving);
            this.AutoDriveRearHitchPosOnMovingSeekBar.Progress = (int)NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnMoving;

            // PTO on working
            this.AutoDriveRearPtoCommandOnWorkingSpinnerCheckedItemId = 0;
            // Encodes three enum values as one spinner index: 0 disengaged, 1 at 540 rpm with eco
            // off, 2 at 540 rpm with eco on, 3 at 1000 rpm with eco off, 4 at 1000 rpm with eco
            // on. An engaged command whose mode is neither Rpm540 nor Rpm1000, or whose eco value
            // matches neither branch, keeps the default index 0.
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnWorking == AutoDrivePtoEngagementCommandEnum.Disengaged)
            {
                this.AutoDriveRearPtoCommandOnWorkingSpinnerCheckedItemId = 0;
            }
            else if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnWorking == AutoDrivePtoModeCommandEnum.Rpm540)
            {
                if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking == AutoDrivePtoEcoModeCommandEnum.Disengaged)
                {
                    this.AutoDriveRearPtoCommandOnWorkingSpinnerCheckedItemId = 1;
                }
                else if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking == AutoDrivePtoEcoModeCommandEnum.Engaged)
                {
                    this.AutoDriveRearPtoCommandOnWorkingSpinnerCheckedItemId = 2;
                }
            }
            else if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnWorking == AutoDrivePtoModeCommandEnum.Rpm1000)
            {
                if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking == AutoDrivePtoEcoModeCommandEnum.Disengaged)
                {
                    this.AutoDriveRearPtoCommandOnWorkingSpinnerCheckedItemId = 3;
                }
                else if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking == AutoDrivePtoEcoModeCommandEnum.Engaged)
                {
                    this.AutoDriveRearPtoCommandOnWorkingSpinnerCheckedItemId = 4;
                }
            }
            // The index chosen above becomes the spinner's selection and is kept in the field,
            // which the ItemSelected handler updates later.
            this.AutoDriveRearPtoCommandOnWorkingSpinner.SetSelection(this.AutoDriveRearPtoCommandOnWorkingSpinnerCheckedItemId);

            // PTO on moving
            this.AutoDriveRearPtoCommandOnMovingSpinnerCheckedItemId = 0;
            // Uses the same five-way index mapping as the working PTO spinner, applied to the
            // moving values.
            if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnMoving == AutoDrivePtoEngagementCommandEnum.Disengaged)
            {
                this.AutoDriveRearPtoCommandOnMovingSpinnerCheckedItemId = 0;
            }
            else if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnMoving == AutoDrivePtoModeCommandEnum.Rpm540)
            {
                if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving == AutoDrivePtoEcoModeCommandEnum.Disengaged)
                {
                    this.AutoDriveRearPtoCommandOnMovingSpinnerCheckedItemId = 1;
                }
                else if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving == AutoDrivePtoEcoModeCommandEnum.Engaged)
                {
                    this.AutoDriveRearPtoCommandOnMovingSpinnerCheckedItemId = 2;
                }
            }
            else if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnMoving == AutoDrivePtoModeCommandEnum.Rpm1000)
            {
                if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving == AutoDrivePtoEcoModeCommandEnum.Disengaged)
                {
                    this.AutoDriveRearPtoCommandOnMovingSpinnerCheckedItemId = 3;
                }
                else if (NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving == AutoDrivePtoEcoModeCommandEnum.Engaged)
                {
                    this.AutoDriveRearPtoCommandOnMovingSpinnerCheckedItemId = 4;
                }
            }
            this.AutoDriveRearPtoCommandOnMovingSpinner.SetSelection(this.AutoDriveRearPtoCommandOnMovingSpinnerCheckedItemId);

            // Handlers are attached again only after every widget holds the stored values, so the
            // next change event comes from the user.
            EnableAutoDriveEventHandler();
        }

        /// <summary>
        /// Save Auto Drive Settings.
        /// </summary>
        private void SaveAutoDriveValue()
        {
            // Converts the km/h text back to m/s by dividing by 3.6. For example "14.4" gives 4.
            float vehicleSpeedOnWorking = I18NUtility.ParseAsFloat(this.AutoDriveVehicleSpeedOnWorkingEditText.Text) / 3.6f;          // +v4.2.0
            // Bounds 0 and 4 are in m/s; 4 m/s is the 14.4 km/h noted beside it.
            vehicleSpeedOnWorking = Calc.TrimValue(vehicleSpeedOnWorking, 0, 4);                // 14.4km/h

            float vehicleSpeedOnMoving = I18NUtility.ParseAsFloat(this.AutoDriveVehicleSpeedOnMovingEditText.Text) / 3.6f;            // +v4.2.0
            // Bound 2 m/s matches the 7.2 km/h noted beside it.
            vehicleSpeedOnMoving = Calc.TrimValue(vehicleSpeedOnMoving, 0, 2);                  // 7.2km/h

            // Ratios are read from the seek bars, not the text fields, and turned back into
            // fractions. For example progress 75 gives 0.75. This is why the text handlers copy
            // their value into the seek bar before saving.
            float vehicleSpeedRatioOnTurning = this.AutoDriveVehicleSpeedRatioOnTurningSeekBar.Progress / 100f;
            float vehicleSpeedRatioOnBackward = this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar.Progress / 100f;

            // Hitch positions are taken straight from seek bar progress, in the same 0–100 range
            // the step buttons keep.
            float rearHitchPosOnWorking = this.AutoDriveRearHitchPosOnWorkingSeekBar.Progress;
            float rearHitchPosOnMoving = this.AutoDriveRearHitchPosOnMovingSeekBar.Progress;

            // These defaults are what gets stored when the spinner id matches no case, which is
            // the same result as choosing index 0.
            AutoDrivePtoEngagementCommandEnum rearPtoEngagementCommandOnWorking = AutoDrivePtoEngagementCommandEnum.Disengaged;
            AutoDrivePtoModeCommandEnum rearPtoModeCommandOnWorking = AutoDrivePtoModeCommandEnum.DontCare;
            AutoDrivePtoEcoModeCommandEnum rearPtoEcoModeCommandOnWorking = AutoDrivePtoEcoModeCommandEnum.Disengaged;

            // This is the inverse of the mapping in SetAutoDriveValue. Index 0 stores mode
            // DontCare, so a disengaged PTO loads back as index 0 whatever mode it had before.
            switch (this.AutoDriveRearPtoCommandOnWorkingSpinner.SelectedItemId)
            {
                case 0:
                    rearPtoEngagementCommandOnWorking = AutoDrivePtoEngagementCommandEnum.Disengaged;
                    rearPtoModeCommandOnWorking = AutoDrivePtoModeCommandEnum.DontCare;
                    rearPtoEcoModeCommandOnWorking = AutoDrivePtoEcoModeCommandEnum.Disengaged;
                    break;
                case 1:
                    rearPtoEngagementCommandOnWorking = AutoDrivePtoEngagementCommandEnum.Engaged;
                    rearPtoModeCommandOnWorking = AutoDrivePtoModeCommandEnum.Rpm540;
                    rearPtoEcoModeCommandOnWorking = AutoDrivePtoEcoModeCommandEnum.Disengaged;
                    break;
                case 2:
                    rearPtoEngagementCommandOnWorking = AutoDrivePtoEngagementCommandEnum.Engaged;
                    rearPtoModeCommandOnWorking = AutoDrivePtoModeCommandEnum.Rpm540;
                    rearPtoEcoModeCommandOnWorking = AutoDrivePtoEcoModeCommandEnum.Engaged;
                    break;
                case 3:
                    rearPtoEngagementCommandOnWorking = AutoDrivePtoEngagementCommandEnum.Engaged;
                    rearPtoModeCommandOnWorking = AutoDrivePtoModeCommandEnum.Rpm1000;
                    rearPtoEcoModeCommandOnWorking = AutoDrivePtoEcoModeCommandEnum.Disengaged;
                    break;
                case 4:
                    rearPtoEngagementCommandOnWorking = AutoDrivePtoEngagementCommandEnum.Engaged;
                    rearPtoModeCommandOnWorking = AutoDrivePtoModeCommandEnum.Rpm1000;
                    rearPtoEcoModeCommandOnWorking = AutoDrivePtoEcoModeCommandEnum.Engaged;
                    break;
            }

            // The moving PTO command is decoded the same way as the working one, from its own
            // spinner.
            AutoDrivePtoEngagementCommandEnum rearPtoEngagementCommandOnMoving = AutoDrivePtoEngagementCommandEnum.Disengaged;
            AutoDrivePtoModeCommandEnum rearPtoModeCommandOnMoving = AutoDrivePtoModeCommandEnum.DontCare;
            AutoDrivePtoEcoModeCommandEnum rearPtoEcoModeCommandOnMoving = AutoDrivePtoEcoModeCommandEnum.Disengaged;

            // Indexes 0–4 map to the same engagement, mode and eco triples as the working spinner.
            switch (this.AutoDriveRearPtoCommandOnMovingSpinner.SelectedItemId)
            {
                case 0:
                    rearPtoEngagementCommandOnMoving = AutoDrivePtoEngagementCommandEnum.Disengaged;
                    rearPtoModeCommandOnMoving = AutoDrivePtoModeCommandEnum.DontCare;
                    rearPtoEcoModeCommandOnMoving = AutoDrivePtoEcoModeCommandEnum.Disengaged;
                    break;
                case 1:
                    rearPtoEngagementCommandOnMoving = AutoDrivePtoEngagementCommandEnum.Engaged;
                    rearPtoModeCommandOnMoving = AutoDrivePtoModeCommandEnum.Rpm540;
                    rearPtoEcoModeCommandOnMoving = AutoDrivePtoEcoModeCommandEnum.Disengaged;
                    break;
                case 2:
                    rearPtoEngagementCommandOnMoving = AutoDrivePtoEngagementCommandEnum.Engaged;
                    rearPtoModeCommandOnMoving = AutoDrivePtoModeCommandEnum.Rpm540;
                    rearPtoEcoModeCommandOnMoving = AutoDrivePtoEcoModeCommandEnum.Engaged;
                    break;
                case 3:
                    rearPtoEngagementCommandOnMoving = AutoDrivePtoEngagementCommandEnum.Engaged;
                    rearPtoModeCommandOnMoving = AutoDrivePtoModeCommandEnum.Rpm1000;
                    rearPtoEcoModeCommandOnMoving = AutoDrivePtoEcoModeCommandEnum.Disengaged;
                    break;
                case 4:
                    rearPtoEngagementCommandOnMoving = AutoDrivePtoEngagementCommandEnum.Engaged;
                    rearPtoModeCommandOnMoving = AutoDrivePtoModeCommandEnum.Rpm1000;
                    rearPtoEcoModeCommandOnMoving = AutoDrivePtoEcoModeCommandEnum.Engaged;
                    break;
            }

            // Compare by values
            if (this.AutoDriveSafetySensorEnabledCheckbox.Checked != NaviService.NaviSettings.CurrentAutoSteerSetting.SafetySensorEnabled ||
                this.AutoDriveVehicleSpeedControlEnabledCheckbox.Checked != NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedControlEnabled ||
                this.AutoDriveRearHitchControlEnabledCheckbox.Checked != NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchControlEnabled ||
                this.AutoDriveRearPtoControlEnabledCheckbox.Checked != NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoControlEnabled ||

                vehicleSpeedOnWorking != NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedOnWorking ||
                vehicleSpeedOnMoving != NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedOnMoving ||
                vehicleSpeedRatioOnTurning != NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedRatioOnTurning ||
                vehicleSpeedRatioOnBackward != NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedRatioOnBackward ||

                rearHitchPosOnWorking != NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnWorking || 
                rearHitchPosOnMoving != NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnMoving || 

                rearPtoEngagementCommandOnWorking != NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnWorking ||
                rearPtoModeCommandOnWorking != NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnWorking ||
                rearPtoEcoModeCommandOnWorking != NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking || 

                rearPtoEngagementCommandOnMoving != NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnMoving ||
                rearPtoModeCommandOnMoving != NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnMoving ||
                rearPtoEcoModeCommandOnMoving != NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving)
            {
                // Assign values
                NaviService.NaviSettings.CurrentAutoSteerSetting.SafetySensorEnabled = this.AutoDriveSafetySensorEnabledCheckbox.Checked;
                // All sixteen fields are written together once any one of them differs, so the
                // setting object never holds a mix of old and new screen values. Floats are
                // compared exactly, so any change in the converted value counts.
                NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedControlEnabled = this.AutoDriveVehicleSpeedControlEnabledCheckbox.Checked;
                NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchControlEnabled = this.AutoDriveRearHitchControlEnabledCheckbox.Checked;
                NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoControlEnabled = this.AutoDriveRearPtoControlEnabledCheckbox.Checked;

                NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedOnWorking = vehicleSpeedOnWorking;
                NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedOnMoving = vehicleSpeedOnMoving;
                NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedRatioOnTurning = vehicleSpeedRatioOnTurning;
                NaviService.NaviSettings.CurrentAutoSteerSetting.VehicleSpeedRatioOnBackward = vehicleSpeedRatioOnBackward;

                NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnWorking = rearHitchPosOnWorking;
                NaviService.NaviSettings.CurrentAutoSteerSetting.RearHitchPosOnMoving = rearHitchPosOnMoving;

                NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnWorking = rearPtoEngagementCommandOnWorking;
                NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnWorking = rearPtoModeCommandOnWorking;
                NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnWorking = rearPtoEcoModeCommandOnWorking;

                NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEngagementCommandOnMoving = rearPtoEngagementCommandOnMoving;
                NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoModeCommandOnMoving = rearPtoModeCommandOnMoving;
                NaviService.NaviSettings.CurrentAutoSteerSetting.RearPtoEcoModeCommandOnMoving = rearPtoEcoModeCommandOnMoving;
            }
        }

        /// <summary>
        /// AutoDrive Editor changed.
        /// </summary>
        /// <param name="sender">EditText.</param>
        /// <param name="e">AfterTextChangedEventArgs.</param>
        private void AutoDrive_VehicleSpeedOnWorkingEditText_AfterTextChanged(object sender, global::Android.Text.AfterTextChangedEventArgs e)
        {
            // Errors on all six fields are cleared first, so a message left by an earlier edit of
            // another field does not stay after that field was corrected.
            AutoDriveClearErrorMassage();

            // Validation covers all six fields, not just this one, so an empty or non-numeric
            // value anywhere on the section blocks saving this field too.
            if (AutoDriveValidateEmpty() && AutoDriveValidateNumber())
            {
                var editText = (EditText)sender;
                try
                {
                    float valueMetrePerSecond = I18NUtility.ParseAsFloat(editText.Text);

                    // Caps the entered number at 14.4 and rewrites the field. Writing Text fires
                    // this handler once more with "14.400", which is not above the cap, so the
                    // rewrite does not repeat.
                    if (valueMetrePerSecond > 14.4)
                    {
                        valueMetrePerSecond = 14.4f;
                        this.AutoDriveVehicleSpeedOnWorkingEditText.Text = string.Format("{0:0.000}", valueMetrePerSecond);
                    }

                    // SaveAutoDriveValue reads the field text again rather than this local value,
                    // so it sees the rewritten text when the cap applied.
                    SaveAutoDriveValue();
                }
                catch (Exception ex)
                {
                    // A parse failure shows an invalid-format error on the field and reports the
                    // exception to App Center instead of letting it escape the event.
                    editText.Error = editText.Resources.GetText(Resource.String.error_invalid_format);
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// AutoDrive Editor changed.
        /// </summary>
        /// <param name="sender">EditText.</param>
        /// <param name="e">AfterTextChangedEventArgs.</param>
        private void AutoDrive_VehicleSpeedOnMovingEditText_AfterTextChanged(object sender, global::Android.Text.AfterTextChangedEventArgs e)
        {
            AutoDriveClearErrorMassage();

            if (AutoDriveValidateEmpty() && AutoDriveValidateNumber())
            {
                var editText = (EditText)sender;
                try
                {
                    float valueMetrePerSecond = I18NUtility.ParseAsFloat(editText.Text);

                    // Works like the working-speed handler, but caps at 7.2 and rewrites the
                    // moving-speed field. The rewrite fires this handler once more and then stops,
                    // because 7.2 is not above the cap.
                    if (valueMetrePerSecond > 7.2)
                    {
                        valueMetrePerSecond = 7.2f;
                        this.AutoDriveVehicleSpeedOnMovingEditText.Text = string.Format("{0:0.000}", valueMetrePerSecond);
                    }

                    SaveAutoDriveValue();
                }
                catch (Exception ex)
                {
                    editText.Error = editText.Resources.GetText(Resource.String.error_invalid_format);
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Auto Drive Seekbar Editor changed.
        /// </summary>
        /// <param name="sender">EditText.</param>
        /// <param name="e">AfterTextChangedEventArgs. </param>
        private void AutoDrive_SeekBarEditText_AfterTextChanged(object sender, global::Android.Text.AfterTextChangedEventArgs e)
        {
            // Validation runs before the feedback check, so a text change made by the seek bar
            // handler is still validated even though it is not copied back.
            if (AutoDriveValidateEmpty() && AutoDriveValidateNumber())
            {
                // When the flag is raised, the text was written by
                // AutoDriveSeekBarProgressChanged, which already holds the value and saves it.
                // Copying it back to the seek bar here would only repeat that work.
                if (!AutoDriveSeekbarPreventFeedback)
                {
                    var editText = (EditText)sender;
                    try
                    {
                        // The field can pass the float check yet hold a fraction such as "50.5".
                        // int.Parse throws on that, and the catch below shows the format error.
                        int progress = int.Parse(editText.Text);

                        // When the text is outside 0–100, the field is rewritten to the nearest
                        // bound. For example "150" becomes "100".
                        AutoDriveRoundMinMaxRatio(progress, editText);

                        // Setting Progress below fires the seek bar's change event. With the flag
                        // raised, AutoDriveSeekBarProgressChanged does nothing, so it does not
                        // write this same field while it is being edited.
                        AutoDriveSeekbarPreventFeedback = true;     // do not call changed event from seekbar

                        // The field is matched by reference to find its seek bar. Any other field
                        // that reaches this handler only saves.
                        if (editText == this.AutoDriveVehicleSpeedRatioOnTurningEditText)
                        {
                            this.AutoDriveVehicleSpeedRatioOnTurningSeekBar.Progress = progress;
                        }
                        else if (editText == this.AutoDriveVehicleSpeedRatioOnBackwardEditText)
                        {
                            this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar.Progress = progress;

                        }
                        else if (editText == this.AutoDriveRearHitchPosOnWorkingEditText)
                        {
                            this.AutoDriveRearHitchPosOnWorkingSeekBar.Progress = progress;

                        }
                        else if (editText == this.AutoDriveRearHitchPosOnMovingEditText)
                        {
                            this.AutoDriveRearHitchPosOnMovingSeekBar.Progress = progress;
                        }

                        // SaveAutoDriveValue reads the ratios and hitch positions from the seek
                        // bars, so it must run after Progress is set above.
                        SaveAutoDriveValue();

                        // The flag is lowered so later seek bar moves by the user update the text
                        // again.
                        AutoDriveSeekbarPreventFeedback = false;
                    }
                    catch (Exception ex)
                    {
                        editText.Error = editText.Resources.GetText(Resource.String.error_invalid_format);
                        Crashes.TrackError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// In de/creasing value.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">EventArgs.</param>
        private void AutoDriveInDecreasePidSeekbar(object sender, EventArgs e)
        {
            // The increase buttons step their seek bar up by one, up to 100. When the seek bar
            // reference is null, the lifted comparison is false and nothing changes. The new
            // Progress fires AutoDriveSeekBarProgressChanged, which updates the text field and
            // saves, so no save is needed here.
            if (sender == this.AutoDriveVehicleSpeedRatioOnTurningIncrease)
            {
                if (this.AutoDriveVehicleSpeedRatioOnTurningSeekBar?.Progress < 100)
                {
                    this.AutoDriveVehicleSpeedRatioOnTurningSeekBar.Progress = this.AutoDriveVehicleSpeedRatioOnTurningSeekBar.Progress + 1;
                }
            }
            else if (sender == this.AutoDriveVehicleSpeedRatioOnBackwardIncrease)
            {
                if (this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar?.Progress < 100)
                {
                    this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar.Progress = this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar.Progress + 1;
                }
            }
            else if (sender == this.AutoDriveRearHitchPosOnWorkingIncrease)
            {
                if (this.AutoDriveRearHitchPosOnWorkingSeekBar?.Progress < 100)
                {
                    this.AutoDriveRearHitchPosOnWorkingSeekBar.Progress = this.AutoDriveRearHitchPosOnWorkingSeekBar.Progress + 1;
                }
            }
            else if (sender == this.AutoDriveRearHitchPosOnMovingIncrease)
            {
                if (this.AutoDriveRearHitchPosOnMovingSeekBar?.Progress < 100)
                {
                    this.AutoDriveRearHitchPosOnMovingSeekBar.Progress = this.AutoDriveRearHitchPosOnMovingSeekBar.Progress + 1;
                }
            }

            // The decrease buttons are checked in a separate chain, and a sender matches at most
            // one button, so only one step happens per click. Each steps down by one and stops at
            // 0.
            if (sender == this.AutoDriveVehicleSpeedRatioOnTurningDecrease)
            {
                if (0 < this.AutoDriveVehicleSpeedRatioOnTurningSeekBar?.Progress)
                {
                    this.AutoDriveVehicleSpeedRatioOnTurningSeekBar.Progress = this.AutoDriveVehicleSpeedRatioOnTurningSeekBar.Progress - 1;
                }
            }
            else if (sender == this.AutoDriveVehicleSpeedRatioOnBackwardDecrease)
            {
                if (0 < this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar?.Progress)
                {
                    this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar.Progress = this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar.Progress - 1;
                }
            }
            else if (sender == this.AutoDriveRearHitchPosOnWorkingDecrease)
            {
                if (0 < this.AutoDriveRearHitchPosOnWorkingSeekBar?.Progress)
                {
                    this.AutoDriveRearHitchPosOnWorkingSeekBar.Progress = this.AutoDriveRearHitchPosOnWorkingSeekBar.Progress - 1;
                }
            }
            else if (sender == this.AutoDriveRearHitchPosOnMovingDecrease)
            {
                if (0 < this.AutoDriveRearHitchPosOnMovingSeekBar?.Progress)
                {
                    this.AutoDriveRearHitchPosOnMovingSeekBar.Progress = this.AutoDriveRearHitchPosOnMovingSeekBar.Progress - 1;
                }
            }
        }

        /// <summary>
        /// Seekbar progress has changed.
        /// </summary>
        /// <param name="sender">Seekbar.</param>
        /// <param name="e">EventArgs.</param>
        private void AutoDriveSeekBarProgressChanged(object sender, EventArgs e)
        {
            // Runs only when the change did not come from the text handler, which raises the flag
            // while it sets Progress.
            if (!AutoDriveSeekbarPreventFeedback)
            {
                // The flag is raised before writing the text field. The field's AfterTextChanged
                // handler still validates, but it skips setting Progress back and skips its own
                // save.
                AutoDriveSeekbarPreventFeedback = true;

                // The seek bar is matched by reference to pick its text field. The value is
                // written as a plain integer, the same format SetAutoDriveValue uses.
                if (sender == this.AutoDriveVehicleSpeedRatioOnTurningSeekBar)
                {
                    this.AutoDriveVehicleSpeedRatioOnTurningEditText.Text = string.Format("{0:0}", this.AutoDriveVehicleSpeedRatioOnTurningSeekBar.Progress);
                }
                else if (sender == this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar)
                {
                    this.AutoDriveVehicleSpeedRatioOnBackwardEditText.Text = string.Format("{0:0}", this.AutoDriveVehicleSpeedRatioOnBackwardSeekBar.Progress);
                }
                else if (sender == this.AutoDriveRearHitchPosOnWorkingSeekBar)
                {
                    this.AutoDriveRearHitchPosOnWorkingEditText.Text = string.Format("{0:0}", this.AutoDriveRearHitchPosOnWorkingSeekBar.Progress);
                }
                else if (sender == this.AutoDriveRearHitchPosOnMovingSeekBar)
                {
                    this.AutoDriveRearHitchPosOnMovingEditText.Text = string.Format("{0:0}", this.AutoDriveRearHitchPosOnMovingSeekBar.Progress);
                }

                // One save follows each user seek bar move, after the text field already shows the
                // new value.
                SaveAutoDriveValue();

                AutoDriveSeekbarPreventFeedback = false;
            }
        }

        /// <summary>
        /// PTO Command (on working) selection has changed.
        /// </summary>
        /// <param name="sender">DeviceSpinner.</param>
        /// <param name="e">ItemSelectedEventArgs.</param>
        private void AutoDrive_RearPtoCommandOnWorkingSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Keeps the chosen position, the same 0–4 index SetAutoDriveValue writes.
            // SaveAutoDriveValue then decodes the spinner's selected item into the three PTO
            // enums.
            this.AutoDriveRearPtoCommandOnWorkingSpinnerCheckedItemId = e.Position;
            SaveAutoDriveValue();
        }

        /// <summary>
        /// PTO Command (on moving) selection has changed.
        /// </summary>
        /// <param name="sender">DeviceSpinner.</param>
        /// <param name="e">ItemSelectedEventArgs.</param>
        private void AutoDrive_RearPtoCommandOnMovingSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The moving spinner works the same way as the working spinner, with its own field.
            this.AutoDriveRearPtoCommandOnMovingSpinnerCheckedItemId = e.Position;
            SaveAutoDriveValue();
        }

        /// <summary>
        /// Round Value and EditText.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="editText"></param>
        /// <returns></returns>
        private float AutoDriveRoundMinMaxRatio(float val, EditText editText)
        {
            // Clamps to the 0–100 percentage range and rewrites the field only when the value is
            // out of range. For example 150 gives 100 and text "100", -5 gives 0 and text "0", and
            // 40 is returned unchanged without touching the text.
            if (val > 100)
            {
                val = 100;
                editText.Text = string.Format("{0:0}", val);
            }
            if (val < 0)
            {
                val = 0;
                editText.Text = string.Format("{0:0}", val);
            }
            return val;
        }

        /// <summary>
        /// Clear Input error.
        /// </summary>
        private void AutoDriveClearErrorMassage()
        {
            // Clears the error on all six text fields, not only the one that changed.
            this.AutoDriveVehicleSpeedOnWorkingEditText.Error = null;
            this.AutoDriveVehicleSpeedOnMovingEditText.Error = null;
            this.AutoDriveVehicleSpeedRatioOnTurningEditText.Error = null;
            this.AutoDriveVehicleSpeedRatioOnBackwardEditText.Error = null;
            this.AutoDriveRearHitchPosOnWorkingEditText.Error = null;
            this.AutoDriveRearHitchPosOnMovingEditText.Error = null;
        }

        /// <summary>
        /// Validate editors by empty?
        /// </summary>
        /// <returns></returns>
        private bool AutoDriveValidateEmpty()
        {
            // The && chain stops at the first field that fails, so later fields are not checked in
            // that call.
            int resError = Resource.String.error_required;
            return
                ValidationUtils.ValidateAsRequiredEditText(this.AutoDriveVehicleSpeedOnWorkingEditText, resError) &&
                ValidationUtils.ValidateAsRequiredEditText(this.AutoDriveVehicleSpeedOnMovingEditText, resError) &&
                ValidationUtils.ValidateAsRequiredEditText(this.AutoDriveVehicleSpeedRatioOnTurningEditText, resError) &&
                ValidationUtils.ValidateAsRequiredEditText(this.AutoDriveVehicleSpeedRatioOnBackwardEditText, resError) &&
                ValidationUtils.ValidateAsRequiredEditText(this.AutoDriveRearHitchPosOnWorkingEditText, resError) &&
                ValidationUtils.ValidateAsRequiredEditText(this.AutoDriveRearHitchPosOnMovingEditText, resError);
        }

        /// <summary>
        /// Validate editors by number?
        /// </summary>
        /// <returns></returns>
        private bool AutoDriveValidateNumber()
        {
            // Each field must parse as a float. This uses the same error_required resource as the
            // empty check, and it also stops at the first failing field.
            int resError = Resource.String.error_required;
            return
                ValidationUtils.ValidateAsFloatEditText(this.AutoDriveVehicleSpeedOnWorkingEditText, resError) &&
                ValidationUtils.ValidateAsFloatEditText(this.AutoDriveVehicleSpeedOnMovingEditText, resError) &&
                ValidationUtils.ValidateAsFloatEditText(this.AutoDriveVehicleSpeedRatioOnTurningEditText, resError) &&
                ValidationUtils.ValidateAsFloatEditText(this.AutoDriveVehicleSpeedRatioOnBackwardEditText, resError) &&
                ValidationUtils.ValidateAsFloatEditText(this.AutoDriveRearHitchPosOnWorkingEditText, resError) &&
                ValidationUtils.ValidateAsFloatEditText(this.AutoDriveRearHitchPosOnMovingEditText, resError);
        }
        #endregion Auto Steer settings v4.2.0
    }
}
