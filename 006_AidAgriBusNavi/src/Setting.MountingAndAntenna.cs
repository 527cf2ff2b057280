/*
 * Connects the mounting, AgriBus-Now, antenna-position and auto-drive pages of the settings screen
 * to the navigation service's settings. Each page first locates its views and attaches listeners.
 * Stored values are then pushed into the views. Edits flow back through AfterTextChanged,
 * ItemSelected or CheckedChange handlers. These handlers convert units where needed, compare the
 * input with the stored setting, write only when something differs, and refresh the menu adapter
 * on the UI thread. Mounting roll and pitch can be derived from the device's raw accelerometer,
 * and a mounting edit made while the vehicle is almost still also records the gyro low-pass values
 * as drift. Exceptions in the mounting and antenna edit handlers are reported to App Center
 * Crashes rather than rethrown.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Aid.AgriBusCore;
using Aid.Geometry;
using Aid.Utility;
using Microsoft.AppCenter.Crashes;

namespace Aid.AgriBusNavi
{
    public partial class Setting
    {
        #region "AgriBus-Mounting"
        /// <summary>
        /// アンテナ数「2」で現在のロール・ピッチの値を取得し、ビューを更新する処理
        /// </summary>
        private void SetAgriBusMountingCurrentRollPitch()
        {
            // Only the four GNSS sources listed here resolve to the AgriBus device. Any other
            // source gives null, and the method then does nothing.
            Aid.AgriBusCore.AgriBusCore? device = this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource switch
            {
                GnssSourceEnum.GnssKinematic => this.NaviService.AgriBusDevice,
                GnssSourceEnum.BuiltIn => this.NaviService.AgriBusDevice,
                GnssSourceEnum.GnssRtcmCoordinate => this.NaviService.AgriBusDevice,
                GnssSourceEnum.BuiltInRtcmCoordinate => this.NaviService.AgriBusDevice,
                _ => null
            };

            // With no device there is no accelerometer reading, so the roll and pitch fields keep
            // whatever they already show.
            if(device != null)
            {
                // The edit texts are Android views, so the converter runs and the fields are
                // written inside the UI-thread callback.
                this.NaviFormActivity.RunOnUiThread(() =>
                {
                    // The converter uses the mounting face and device face currently selected in
                    // the spinners, which may not yet match what is stored in the IMU settings.
                    ImuDimensionConverter converter = new ImuDimensionConverter()
                    {
                        MountingFace = AgriBusMountingCurrentMountingFace,
                        DeviceFace = AgriBusMountingCurrentDeviceFace,
                    };

                    // Attitude is computed from the raw accelerometer vector, so the result
                    // reflects how the device is tilted at the moment of the call.
                    Attitude calcAttitude = converter.CalcAttitude(device.ImuAccelRaw);
                    // Y is shown as roll and X as pitch. This matches the Attitude(pitch, roll,
                    // direction) order used when the mounting handler builds the stored value.
                    this.AgriBusMountingRollEditText.Value = (float)calcAttitude.Y;
                    this.AgriBusMountingPitchEditText.Value = (float)calcAttitude.X;
                });
            }
        }

        /// <summary>
        /// Shared text-change handler for the direction, roll and pitch fields. It rebuilds the
        /// whole mounting attitude from all three fields, whichever one changed. It stores the
        /// attitude only if a component differs. Separately, if the single-antenna velocity is
        /// below the threshold, it captures the current gyro low-pass values as gyro drift on every
        /// edit.
        /// </summary>
        private void AgriBusMounting_EditText_AfterTextChanged(object sender, EventArgs ev)
        {
            try
            {
                float direction = AgriBusMountingDirectionEditText!.Value;
                float roll = AgriBusMountingRollEditText!.Value;
                float pitch = AgriBusMountingPitchEditText!.Value;

                // Component order is X = pitch, Y = roll, Z = direction. The comparison below and
                // the roll/pitch fill-in above both rely on this order.
                Aid.Geometry.Attitude recMounting = new Attitude(pitch, roll, direction);

                // Comparing each component skips a redundant settings write and menu refresh when
                // the text changes but the numbers stay the same, for example "1.0" becoming
                // "1.00".
                if (recMounting.X != this.NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.X ||
                    recMounting.Y != this.NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.Y ||
                    recMounting.Z != this.NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.Z)
                {
                    // SetMountingAttitude is called with the whole attitude, not per component, so
                    // all three fields are saved together.
                    this.NaviService.NaviSettings.CurrentImuSetting.SetMountingAttitude(recMounting);

                    this.NaviFormActivity?.RunOnUiThread(() =>
                    {
                        // NotifyDataSetChanged makes the settings menu redraw so its summary shows
                        // the new mounting values.
                        MenuAdapter?.NotifyDataSetChanged();
                    });
                }

                // Drift is sampled only below this velocity threshold. At higher speeds the gyro
                // readings include real motion, so the stored drift is left unchanged.
                if (this.NaviService.CurrentGnssStatus.SingleAntennaVelocity < 0.0277f)
                {
                    // Same source-to-device selection as in the roll/pitch fill-in. Drift capture
                    // is skipped for sources outside these four.
                    Aid.AgriBusCore.AgriBusCore? device = this.NaviService.NaviSettings.CurrentGnssSetting.GnssSource switch
                    {
                        GnssSourceEnum.GnssKinematic => this.NaviService.AgriBusDevice,
                        GnssSourceEnum.BuiltIn => this.NaviService.AgriBusDevice,
                        GnssSourceEnum.GnssRtcmCoordinate => this.NaviService.AgriBusDevice,
                        GnssSourceEnum.BuiltInRtcmCoordinate => this.NaviService.AgriBusDevice,
                        _ => null
                    };

                    if(device != null)
                    {
                        // The low-pass gyro X, Y and Z are copied straight into an Attitude with
                        // no conversion and stored as the drift.
                        Aid.Geometry.Attitude recDrift = new Attitude(device.ImuGyroLowPass.X, device.ImuGyroLowPass.Y, device.ImuGyroLowPass.Z);
                        this.NaviService.NaviSettings.CurrentImuSetting.SetGyroDrift(recDrift);

                        this.NaviFormActivity?.RunOnUiThread(() =>
                        {
                            MenuAdapter?.NotifyDataSetChanged();
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the fields or saving is logged to Crashes and
                // swallowed, so a bad edit leaves the settings as they were and the screen stays
                // open.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Clamps val into the mounting angle range. When a bound is exceeded, the field text is
        /// rewritten as the bound with three decimals, so the user sees the clamped value.
        /// Assigning Text raises any attached text-change handlers again. The error is cleared
        /// whether or not clamping happened.
        /// </summary>
        private float AgriBusMountingRoundMinMax(float val, ExtendedEditText editText)
        {
            if (AgriBusMountingMaxAngleValue < val)
            {
                val = AgriBusMountingMaxAngleValue;
                editText.Text = string.Format("{0:0.000}", val);
            }

            if (AgriBusMountingMinAngleValue > val)
            {
                val = AgriBusMountingMinAngleValue;
                editText.Text = string.Format("{0:0.000}", val); ;
            }

            editText.Error = null;
            return val;
        }

        private void AgriBusMounting_FaceSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The device-face message is refreshed before the setting is written, so it reflects
            // the newly selected mounting face immediately.
            this.AgriBusMountingUpdateDeviceFaceMessageText();

            // The setting is written only on a real change. A spinner selection that repeats the
            // stored face, such as the first ItemSelected after loading, causes no write.
            if (AgriBusMountingCurrentMountingFace != this.NaviService.NaviSettings.CurrentImuSetting.MountingFace)
            {
                this.NaviService.NaviSettings.CurrentImuSetting.MountingFace = AgriBusMountingCurrentMountingFace;
            }
        }

        private void AgriBusMounting_DeviceFaceSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Like the mounting-face spinner, but without refreshing the message text.
            if (AgriBusMountingCurrentDeviceFace!= this.NaviService.NaviSettings.CurrentImuSetting.DeviceFace)
            {
                this.NaviService.NaviSettings.CurrentImuSetting.DeviceFace = AgriBusMountingCurrentDeviceFace;
            }
        }

        //------------
        // Validation
        //------------
        private void AgriBusMountingClearErrorMassage(ExtendedEditText editText)
        {
            editText.Error = null;
        }

        /// <summary>
        /// 入力値の空白チェック
        /// </summary>
        private bool AgriBusMountingValidateEmpty(ExtendedEditText editText)
        {
            // The empty check and the number check use the same numeric-value message resource, so
            // both failures show the same prompt.
            int requredResourceId = Resource.String.requstMessageNumericalValue;
            // Returns the boolean result of the shared utility, which receives the field together
            // with the message resource id.
            return Aid.Utility.ValidationUtils.ValidateAsRequiredEditText(
                editText, requredResourceId);
        }

        /// <summary>
        /// 数値入力値かチェック
        /// </summary>
        private bool AgriBusMountingValidateNumber(ExtendedEditText editText)
        {
            int requredResourceId = Resource.String.requstMessageNumericalValue;
            // Shares its resource id with the empty check, so a non-numeric entry shows the same
            // message as a blank one.
            return Aid.Utility.ValidationUtils.ValidateAsFloatEditText(
                editText, requredResourceId);
        }
        #endregion

        #region "AgriBus-Now"
        /// <summary>
        /// Assigned only by InitAgriBusNowView. SetAgriBusNowValue and the change handler
        /// dereference it, so initialisation must run first.
        /// </summary>
        private SwitchCompat? AgriBusNowSwitch { get; set; }

        /// <summary>
        /// AgriBus-Now画面初期化処理
        /// </summary>
        private void InitAgriBusNowView()
        {
            var view = this.ViewFlipperAgriBusNow;

            // The listener is attached here, before any value is set. Later programmatic changes
            // to Checked therefore also reach the handler.
            this.AgriBusNowSwitch = view.FindViewById<SwitchCompat>(Resource.Id.agriBusNowSwitch);
            this.AgriBusNowSwitch.CheckedChange += AgriBusNow_Switch_CheckedChange;
        }

        /// <summary>
        /// AgriBus-Now画面表示設定処理
        /// </summary>
        private void SetAgriBusNowValue()
        {
            // Because the handler is already attached, this assignment can raise CheckedChange.
            // The handler then finds the switch and the setting in agreement and leaves the
            // setting unchanged.
            this.AgriBusNowSwitch.Checked = this.NaviService.NaviSettings.BasicSettings.AgriBusNowEnabled;
        }

        /// <summary>
        /// スイッチ変更イベントハンドラ
        /// </summary>
        private async void AgriBusNow_Switch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Starts from the stored value, so if neither branch below applies, nothing is
            // written.
            bool recAgriBusNowEnabled = this.NaviService.NaviSettings.BasicSettings.AgriBusNowEnabled;

            // Off to on: the setting is enabled whether or not the user is signed in. Only the
            // toast differs. Signed in, it asks for an app reload; signed out, it asks for a
            // login.
            if (this.AgriBusNowSwitch.Checked &&
                !this.NaviService.NaviSettings.BasicSettings.AgriBusNowEnabled)
            {
                recAgriBusNowEnabled = true;

                if (this.NaviService.ConnectSession.IsSignedIn)
                {
                    this.NaviService.ShowToastMsg(
                        this.NaviFormActivity.GetString(Resource.String.requestReloadNaviApp));
                }
                else
                {
                    this.NaviService.ShowToastMsg(
                        this.NaviFormActivity.GetString(Resource.String.requestConnectNaviLogin));
                }
            }
            else if (!this.AgriBusNowSwitch.Checked &&
                this.NaviService.NaviSettings.BasicSettings.AgriBusNowEnabled)
            {
                recAgriBusNowEnabled = false;
            }

            // The setting is written only when it actually differs, so a repeated event with the
            // same state changes nothing.
            if (recAgriBusNowEnabled != this.NaviService.NaviSettings.BasicSettings.AgriBusNowEnabled)
            {
                this.NaviService.NaviSettings.BasicSettings.AgriBusNowEnabled = recAgriBusNowEnabled;
            }
        }
        #endregion

        #region "Antenna Position"
        /// <summary>
        /// X, Y and Z hold positions in the display unit from SizeAndPositionUnitText. The heading
        /// offset holds degrees and gets no unit label.
        /// </summary>
        private NumericalEditText? AntennaPositionXEditText { get; set; }
        private NumericalEditText? AntennaPositionYEditText { get; set; }
        private NumericalEditText? AntennaPositionZEditText { get; set; }
        private NumericalEditText? AntennaPositionHeadingOffsetEditText { get; set; }

        /// <summary>
        /// アンテナ位置設定画面初期化
        /// </summary>
        private void InitAntennaPositionView()
        {
            var view = this.ViewFlipperAntennaPosition;

            this.AntennaPositionXEditText = view.FindViewById<NumericalEditText>(Resource.Id.antennaPositionXEditText);
            // Each position field gets the same unit text, and the conversions in the handlers use
            // that same unit.
            this.AntennaPositionXEditText.Unit = this.NaviService.NaviSettings.SizeAndPositionUnitText;

            this.AntennaPositionYEditText = view.FindViewById<NumericalEditText>(Resource.Id.antennaPositionYEditText);
            this.AntennaPositionYEditText.Unit = this.NaviService.NaviSettings.SizeAndPositionUnitText;

            this.AntennaPositionZEditText = view.FindViewById<NumericalEditText>(Resource.Id.antennaPositionZEditText);
            this.AntennaPositionZEditText.Unit = this.NaviService.NaviSettings.SizeAndPositionUnitText;
            // Only the heading-offset field is left without a Unit.
            this.AntennaPositionHeadingOffsetEditText = view.FindViewById<NumericalEditText>(Resource.Id.headingOffsetEditText);
        }

        /// <summary>
        /// アンテナ位置設定画面のイベントハンドラを有効化
        /// </summary>
        private void EnableAntennaPositionEventHandler()
        {
            // The X, Y and Z fields share one handler, which reads all three fields together.
            this.AntennaPositionXEditText.AfterTextChanged += AntennaPosition_XYZEditText_AfterTextChanged;
            this.AntennaPositionYEditText.AfterTextChanged += AntennaPosition_XYZEditText_AfterTextChanged;
            this.AntennaPositionZEditText.AfterTextChanged += AntennaPosition_XYZEditText_AfterTextChanged;
            this.AntennaPositionHeadingOffsetEditText.AfterTextChanged += AntennaPosition_HeadingOffsetEditText_AfterTextChanged;
        }

        /// <summary>
        /// アンテナ位置設定画面のイベントハンドラを無効化
        /// </summary>
        private void DisableAntennaPositionEventHandler()
        {
            // Must remove exactly the handlers EnableAntennaPositionEventHandler adds. If they
            // fall out of step, a handler can fire twice or stay attached while the values are
            // being set.
            this.AntennaPositionXEditText.AfterTextChanged -= AntennaPosition_XYZEditText_AfterTextChanged;
            this.AntennaPositionYEditText.AfterTextChanged -= AntennaPosition_XYZEditText_AfterTextChanged;
            this.AntennaPositionZEditText.AfterTextChanged -= AntennaPosition_XYZEditText_AfterTextChanged;
            this.AntennaPositionHeadingOffsetEditText.AfterTextChanged -= AntennaPosition_HeadingOffsetEditText_AfterTextChanged;
        }

        /// <summary>
        /// アンテナ位置設定メニューフォームに設定値を表示
        /// </summary>
        private void SetAntennaPositionValue()
        {
            // Handlers are detached while values and bounds are set, so these programmatic updates
            // are not written back into the settings through the change handlers.
            DisableAntennaPositionEventHandler();

            NaviVehicleSettingsDocument doc = this.NaviService.NaviSettings.CurrentVehicleSetting;

            Vector3 value = doc.GnssAntennaPosition;

            // The stored position is metric and is converted to the display unit for each axis.
            this.AntennaPositionXEditText.Value = (float)this.NaviService.NaviSettings.GetSizeAndPositionFrom(value.X);
            this.AntennaPositionYEditText.Value = (float)this.NaviService.NaviSettings.GetSizeAndPositionFrom(value.Y);
            this.AntennaPositionZEditText.Value = (float)this.NaviService.NaviSettings.GetSizeAndPositionFrom(value.Z);
            // The stored heading offset is shown with its sign flipped. For example, a stored 5.0
            // is displayed as -5.0, and the change handler negates it back when saving.
            this.AntennaPositionHeadingOffsetEditText.Value = (float)(doc.MultiAntennaGnssHeadingOffset * -1.0);

            // 0->Mを100.0に逆算し、EditText変換の上、下限値を取得
            float minX = (float)this.NaviService.NaviSettings.GetSizeAndPositionFrom(-100.0);
            // X and Y may go down to -100 before conversion. Z starts at 0, so the antenna height
            // cannot be set below the reference point.
            float minY = (float)this.NaviService.NaviSettings.GetSizeAndPositionFrom(-100.0);
            float minZ = (float)this.NaviService.NaviSettings.GetSizeAndPositionFrom(0.0);

            this.AntennaPositionXEditText.MinValue = minX;
            this.AntennaPositionYEditText.MinValue = minY;
            this.AntennaPositionZEditText.MinValue = minZ;

            // 100.0Mの上限値をEditText変換の上、設定
            float maxX = (float)this.NaviService.NaviSettings.GetSizeAndPositionFrom(100.0);
            // Every axis has the same 100 upper limit before conversion, so the displayed maximum
            // changes with the selected unit.
            float maxY = (float)this.NaviService.NaviSettings.GetSizeAndPositionFrom(100.0);
            float maxZ = (float)this.NaviService.NaviSettings.GetSizeAndPositionFrom(100.0);

            this.AntennaPositionXEditText.MaxValue = maxX;
            this.AntennaPositionYEditText.MaxValue = maxY;
            this.AntennaPositionZEditText.MaxValue = maxZ;

            // ヘディングオフセット
            this.AntennaPositionHeadingOffsetEditText.MinValue = -180.0f;
            // The heading offset is limited to ±180 degrees with no unit conversion. This matches
            // the clamp in AntennaPositionRoundMinMaxAngle.
            this.AntennaPositionHeadingOffsetEditText.MaxValue = 180.0f;

            // Handlers are reattached only after all values and bounds are in place.
            EnableAntennaPositionEventHandler();
        }

        /// <summary>
        /// アンテナ位置設定メニューフォームのアンテナ位置Value変更イベントハンドラ
        /// </summary>
        private void AntennaPosition_XYZEditText_AfterTextChanged(object sender, EventArgs ev)
        {
            try
            {
                // The sender is not used. All three fields are read and converted back to metric,
                // so editing any one of them saves the whole position.
                float displayX = this.AntennaPositionXEditText.Value;

                float x = this.NaviService.NaviSettings.GetMetricSizeAndPositionFrom(displayX);

                float displayY = this.AntennaPositionYEditText.Value;                
                float y = this.NaviService.NaviSettings.GetMetricSizeAndPositionFrom(displayY);
                
                float displayZ = this.AntennaPositionZEditText.Value;
                float z = this.NaviService.NaviSettings.GetMetricSizeAndPositionFrom(displayZ);
            
                NaviVehicleSettingsDocument doc = this.NaviService.NaviSettings.CurrentVehicleSetting;
                // The position is saved only if some axis differs in metric terms. An edit that
                // converts to the same value causes no write and no menu refresh.
                if (x != doc.GnssAntennaPosition.X ||
                    y != doc.GnssAntennaPosition.Y ||
                    z != doc.GnssAntennaPosition.Z)
                {
                    Vector3 gnssAntennaPosition = new Vector3(x, y, z);
                    // The position is saved as a single Vector3 through SetGnssAntennaPosition,
                    // not axis by axis.
                    this.NaviService.NaviSettings.CurrentVehicleSetting.SetGnssAntennaPosition(gnssAntennaPosition);

                    this.NaviFormActivity?.RunOnUiThread(() =>
                    {
                        this.MenuAdapter?.NotifyDataSetChanged();
                    });
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// アンテナ位置設定メニューフォームのヘディングオフセットValue変更イベントハンドラ
        /// </summary>
        private void AntennaPosition_HeadingOffsetEditText_AfterTextChanged(object sender, EventArgs ev)
        {
            NumericalEditText editText = (NumericalEditText)sender;
            try
            {
                float displayHeadingOffset = editText.Value;

                // The value is read from the field property rather than through the sender, so the
                // result is the same whichever path is used.
                float headingOffset = this.AntennaPositionHeadingOffsetEditText.Value * -1.0f;

                NaviVehicleSettingsDocument doc = this.NaviService.NaviSettings.CurrentVehicleSetting;
                // The setting is written and the menu refreshed only when the negated value
                // differs from the stored one.
                if (headingOffset != doc.MultiAntennaGnssHeadingOffset)
                {
                    this.NaviService.NaviSettings.CurrentVehicleSetting.MultiAntennaGnssHeadingOffset = headingOffset;

                    this.NaviFormActivity?.RunOnUiThread(() =>
                    {
                        this.MenuAdapter?.NotifyDataSetChanged();
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, leaving the stored heading offset unchanged.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Clamps an angle to ±180 and writes the bound back to the field text. For example, 200
        /// becomes 180 and shows "180.000", while -190 becomes -180. Values inside the range pass
        /// through unchanged, but the field's error is still cleared.
        /// </summary>
        private float AntennaPositionRoundMinMaxAngle(float val, ExtendedEditText editText)
        {
            if (180.0f < val)
            {
                val = 180.0f;
                editText.Text = string.Format("{0:0.000}", val);
            }

            if (-180.0f > val)
            {
                val = -180.0f;
                editText.Text = string.Format("{0:0.000}", val); ;
            }

            editText.Error = null;
            return val;
        }

        private void AntennaPositionClearErrorMassage(ExtendedEditText editText)
        {
            editText.Error = null;
        }

        /// <summary>
        /// 入力値の空白チェック
        /// </summary>
        private bool AntennaPositionValidateEmpty(ExtendedEditText editText)
        {
            int requredResourceId = Resource.String.requstMessageNumericalValue;
            return Aid.Utility.ValidationUtils.ValidateAsRequiredEditText(
                editText, requredResourceId);
        }

        /// <summary>
        /// 数値入力値かチェック
        /// </summary>
        private bool AntennaPositionValidateNumber(ExtendedEditText editText)
        {
            int requredResourceId = Resource.String.requstMessageNumericalValue;
            return Aid.Utility.ValidationUtils.ValidateAsFloatEditText(
                editText, requredResourceId);
        }
        #endregion

        #region "Auto-Drive"
        /// <summary>
        /// The view references below are filled in by InitAutoDriveView and stay null until it
        /// runs.
        /// </summary>
        private CheckBox? AutoDriveSafetySensorEnabledCheckbox { get; set; }
        private CheckBox? AutoDriveVehicleSpeedControlEnabledCheckbox { get; set; }
        private CheckBox? AutoDriveRearHitchControlEnabledCheckbox { get; set; }
        private CheckBox? AutoDriveRearPtoControlEnabledCheckbox { get; set; }
        private EditText? AutoDriveVehicleSpeedOnWorkingEditText { get; set; }
        private EditText? AutoDriveVehicleSpeedOnMovingEditText { get; set; }
        private EditText? AutoDriveVehicleSpeedRatioOnTurningEditText { get; set; }
        private SeekBar? AutoDriveVehicleSpeedRatioOnTurningSeekBar { get; set; }
        private ImageView? AutoDriveVehicleSpeedRatioOnTurningIncrease { get; set; }
        private ImageView? AutoDriveVehicleSpeedRatioOnTurningDecrease { get; set; }
        private EditText? AutoDriveVehicleSpeedRatioOnBackwardEditText { get; set; }
        private SeekBar? AutoDriveVehicleSpeedRatioOnBackwardSeekBar { get; set; }
        private ImageView? AutoDriveVehicleSpeedRatioOnBackwardIncrease { get; set; }
        private ImageView? AutoDriveVehicleSpeedRatioOnBackwardDecrease { get; set; }
        private EditText? AutoDriveRearHitchPosOnWorkingEditText { get; set; }
        private SeekBar? AutoDriveRearHitchPosOnWorkingSeekBar { get; set; }
        private ImageView? AutoDriveRearHitchPosOnWorkingIncrease { get; set; }
        private ImageView? AutoDriveRearHitchPosOnWorkingDecrease { get; set; }
        private EditText? AutoDriveRearHitchPosOnMovingEditText { get; set; }
        private SeekBar? AutoDriveRearHitchPosOnMovingSeekBar { get; set; }
        private ImageView? AutoDriveRearHitchPosOnMovingIncrease { get; set; }
        private ImageView? AutoDriveRearHitchPosOnMovingDecrease { get; set; }
        private Spinner? AutoDriveRearPtoCommandOnWorkingSpinner { get; set; }
        /// <summary>
        /// Paired with the working PTO spinner.
        /// </summary>
        private int AutoDriveRearPtoCommandOnWorkingSpinnerCheckedItemId { get; set; }
        private Spinner? AutoDriveRearPtoCommandOnMovingSpinner { get; set; }
        /// <summary>
        /// Paired with the moving PTO spinner.
        /// </summary>
        private int AutoDriveRearPtoCommandOnMovingSpinnerCheckedItemId { get; set; }

        private bool AutoDriveSeekbarPreventFeedback { get; set; }

        /// <summary>
        /// One label array backs both PTO spinners, so a position index means the same command on
        /// each.
        /// </summary>
        private string[] AutoDrivePtoCommandSpinnerSelectPattern { get; set; }

        /// <summary>
        /// AutoDrive画面初期化処理
        /// </summary>
        private void InitAutoDriveView()
        {
            // Every auto-drive view is looked up from this flipper page. The event handlers are
            // attached later by EnableAutoDriveEventHandler, except the button clicks wired here.
            var view = this.ViewFlipperAutoDrive;

            AutoDriveSafetySensorEnabledCheckbox = view.FindViewById<CheckBox>(Resource.Id.autoDriveSafetySensorEnabled);
            AutoDriveVehicleSpeedControlEnabledCheckbox = view.FindViewById<CheckBox>(Resource.Id.autoDriveVehicleSpeedControlEnabled);
            AutoDriveRearHitchControlEnabledCheckbox = view.FindViewById<CheckBox>(Resource.Id.rearHitchControlEnabled);
            AutoDriveRearPtoControlEnabledCheckbox = view.FindViewById<CheckBox>(Resource.Id.rearPtoControlEnabled);
            AutoDriveVehicleSpeedOnWorkingEditText = view.FindViewById<EditText>(Resource.Id.autoDriveVehicleSpeedOnWorkingEditText);
            AutoDriveVehicleSpeedOnMovingEditText = view.FindViewById<EditText>(Resource.Id.autoDriveVehicleSpeedOnMovingEditText);
            AutoDriveVehicleSpeedRatioOnTurningEditText = view.FindViewById<EditText>(Resource.Id.vehicleSpeedRatioOnTurningEditText);
            AutoDriveVehicleSpeedRatioOnTurningSeekBar = view.FindViewById<SeekBar>(Resource.Id.vehicleSpeedRatioOnTurningSeek);
            AutoDriveVehicleSpeedRatioOnTurningIncrease = view.FindViewById<ImageView>(Resource.Id.vehicleSpeedRatioOnTurningIncrease);
            // All eight increase and decrease buttons use the same click handler, so any
            // difference between them depends on the sender passed in.
            AutoDriveVehicleSpeedRatioOnTurningIncrease.Click += AutoDriveInDecreasePidSeekbar;

            AutoDriveVehicleSpeedRatioOnTurningDecrease = view.FindViewById<ImageView>(Resource.Id.vehicleSpeedRatioOnTurningDecrease);
            AutoDriveVehicleSpeedRatioOnTurningDecrease.Click += AutoDriveInDecreasePidSeekbar;

            AutoDriveVehicleSpeedRatioOnBackwardEditText = view.FindViewById<EditText>(Resource.Id.vehicleSpeedRatioOnBackwardEditText);
            AutoDriveVehicleSpeedRatioOnBackwardSeekBar = view.FindViewById<SeekBar>(Resource.Id.vehicleSpeedRatioOnBackwardSeek);
            AutoDriveVehicleSpeedRatioOnBackwardIncrease = view.FindViewById<ImageView>(Resource.Id.vehicleSpeedRatioOnBackwardIncrease);
            AutoDriveVehicleSpeedRatioOnBackwardIncrease.Click += AutoDriveInDecreasePidSeekbar;

            AutoDriveVehicleSpeedRatioOnBackwardDecrease = view.FindViewById<ImageView>(Resource.Id.vehicleSpeedRatioOnBackwardDecrease);
            AutoDriveVehicleSpeedRatioOnBackwardDecrease.Click += AutoDriveInDecreasePidSeekbar;

            AutoDriveRearHitchPosOnWorkingEditText = view.FindViewById<EditText>(Resource.Id.rearHitchPosOnWorkingEditText);
            AutoDriveRearHitchPosOnWorkingSeekBar = view.FindViewById<SeekBar>(Resource.Id.rearHitchPosOnWorkingSeek);
            AutoDriveRearHitchPosOnWorkingIncrease = view.FindViewById<ImageView>(Resource.Id.rearHitchPosOnWorkingIncrease);
            AutoDriveRearHitchPosOnWorkingIncrease.Click += AutoDriveInDecreasePidSeekbar;

            AutoDriveRearHitchPosOnWorkingDecrease = view.FindViewById<ImageView>(Resource.Id.rearHitchPosOnWorkingDecrease);
            AutoDriveRearHitchPosOnWorkingDecrease.Click += AutoDriveInDecreasePidSeekbar;

            AutoDriveRearHitchPosOnMovingEditText = view.FindViewById<EditText>(Resource.Id.rearHitchPosOnMovingEditText);
            AutoDriveRearHitchPosOnMovingSeekBar = view.FindViewById<SeekBar>(Resource.Id.rearHitchPosOnMovingSeek);
            AutoDriveRearHitchPosOnMovingIncrease = view.FindViewById<ImageView>(Resource.Id.rearHitchPosOnMovingIncrease);
            AutoDriveRearHitchPosOnMovingIncrease.Click += AutoDriveInDecreasePidSeekbar;

            AutoDriveRearHitchPosOnMovingDecrease = view.FindViewById<ImageView>(Resource.Id.rearHitchPosOnMovingDecrease);
            AutoDriveRearHitchPosOnMovingDecrease.Click += AutoDriveInDecreasePidSeekbar;

            AutoDriveRearPtoCommandOnWorkingSpinner = view.FindViewById<Spinner>(Resource.Id.rearPtoCommandOnWorkingSpinner);
            AutoDriveRearPtoCommandOnMovingSpinner = view.FindViewById<Spinner>(Resource.Id.rearPtoCommandOnMovingSpinner);

            // A spinner position maps to this array order: 0 is "Off", 1 is "540", and so on up to
            // 4, "1000-Eco". Reordering the entries changes what each stored position means.
            AutoDrivePtoCommandSpinnerSelectPattern = new string[]
            {
                "Off",
                "540",
                "540-Eco",
                "1000",
                "1000-Eco",
            };

            // A single adapter instance is shared by both spinners, so both always list the same
            // five entries.
            var ptoCommandSpinnerSelectAdapter = new ArrayAdapter<string>(this.NaviFormActivity, Resource.Layout.spinner_item, AutoDrivePtoCommandSpinnerSelectPattern);
            AutoDriveRearPtoCommandOnWorkingSpinner!.Adapter = ptoCommandSpinnerSelectAdapter;
            AutoDriveRearPtoCommandOnMovingSpinner!.Adapter = ptoCommandSpinnerSelectAdapter;
        }

        /// <summary>
        /// AutoDrive画面イベント有効化
        /// </summary>
        private void EnableAutoDriveEventHandler()
        {
            // Vehicle speed on working and on moving each have their own handler.
            AutoDriveVehicleSpeedOnWorkingEditText!.AfterTextChanged += AutoDrive_VehicleSpeedOnWorkingEditText_AfterTextChanged;
            AutoDriveVehicleSpeedOnMovingEditText!.AfterTextChanged += AutoDrive_VehicleSpeedOnMovingEditText_AfterTextChanged;
            // The two speed-ratio fields and the two hitch-position fields share one text handler,
            // and the four seek bars share one progress handler.
            AutoDriveVehicleSpeedRatioOnTurningEditText!.AfterTextChanged += AutoDrive_SeekBarEditText_AfterTextChanged;
            AutoDriveVehicleSpeedRatioOnBackwardEditText!.AfterTextChanged += AutoDrive_SeekBarEditText_AfterTextChanged;
            AutoDriveRearHitchPosOnWorkingEditText!.AfterTextChanged += AutoDrive_SeekBarEditText_AfterTextChanged;
            AutoDriveRearHitchPosOnMovingEditText!.AfterTextChanged += AutoDrive_SeekBarEditText_AfterTextChanged;
            AutoDriveVehicleSpeedRatioOnTurningSeekBar.ProgressChanged += AutoDriveSeekBarProgressChanged;
            AutoDriveVehicleSpeedRatioOnBackwardSeekBar.ProgressChanged += AutoDriveSeekBarProgressChanged;
            AutoDriveRearHitchPosOnWorkingSeekBar.ProgressChanged += AutoDriveSeekBarProgressChanged;
            AutoDriveRearHitchPosOnMovingSeekBar.ProgressChanged += AutoDriveSeekBarProgressChanged;
            // Each PTO spinner has its own selection handler, so the working and moving commands
            // are handled separately.
            AutoDriveRearPtoCommandOnWorkingSpinner.ItemSelected += AutoDrive_RearPtoCommandOnWorkingSpinner_ItemSelected;
            AutoDriveRearPtoCommandOnMovingSpinner.ItemSelected += AutoDrive_RearPtoCommandOnMovingSpinner_ItemSelected;
        }

        /// <summary>
        /// AutoDrive画面イベント無効化
        /// </summary>
        private void DisableAutoDriveEventHandler()
        {
            // Must mirror EnableAutoDriveEventHandler line for line. A C# event subscribed twice
            // fires twice, and a missing removal leaves that handler attached.
            AutoDriveVehicleSpeedOnWorkingEditText!.AfterTextChanged -= AutoDrive_VehicleSpeedOnWorkingEditText_AfterTextChanged;
            AutoDriveVehicleSpeedOnMovingEditText!.AfterTextChanged -= AutoDrive_VehicleSpeedOnMovingEditText_AfterTextChanged;
            AutoDriveVehicleSpeedRatioOnTurningEditText!.AfterTextChanged -= AutoDrive_SeekBarEditText_AfterTextChanged;
            AutoDriveVehicleSpeedRatioOnBackwardEditText!.AfterTextChanged -= AutoDrive_SeekBarEditText_AfterTextChanged;
            AutoDriveRearHitchPosOnWorkingEditText!.AfterTextChanged -= AutoDrive_SeekBarEditText_AfterTextChanged;
            AutoDriveRearHitchPosOnMovingEditText!.AfterTextChanged -= AutoDrive_SeekBarEditText_AfterTextChanged;
            AutoDriveVehicleSpeedRatioOnTurningSeekBar.ProgressChanged -= AutoDriveSeekBarProgressChanged;
            AutoDriveVehicleSpeedRatioOnBackwardSeekBar.ProgressChanged -= AutoDriveSeekBarProgressChanged;
            AutoDriveRearHitchPosOnWorkingSeekBar.ProgressChanged -= AutoDriveSeekBarProgressChanged;
            AutoDriveRearHitchPosOnMovingSeekBar.ProgressChanged -= AutoDriveSeekBarProgressChanged;
            AutoDriveRearPtoCommandOnWorkingSpinner.ItemSelected -= AutoDrive_RearPtoCommandOnWorkingSpinner_ItemSelected;
            AutoDriveRearPtoCommandOnMovingSpinner.ItemSelected -= AutoDrive_RearPtoCommandOnMovingSpinner_ItemSelected;
        }
        #endregion
    }
}
