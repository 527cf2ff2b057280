/*
 * Connects several settings panels to NaviService.NaviSettings: smoothing filter ratios, the TCP
 * host and port, the USB serial baud rate, and the vehicle symbol widgets. Each smoothing ratio
 * has a 0–100 SeekBar, a numeric field and plus/minus buttons, and is stored as a 0..1 fraction.
 * The Set… loaders write stored values into the widgets while the change handlers are detached,
 * then re-attach them. User edits flow through AfterTextChanged, StopTrackingTouch, Click or
 * ItemSelected handlers into the settings objects. When a stored value actually changes, the menu
 * adapter is refreshed on the UI thread so the menu shows the new value.
 */
using Aid.AgriBusConnect;
using Aid.AgriBusCore;
using Aid.Utility;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Microsoft.AppCenter.Crashes;
using System;

namespace Aid.AgriBusNavi
{
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        /// <summary>
        /// Loads the three smoothing ratios into their seek bars and fields, chooses which rows and
        /// caution text to show, and sets the acceleration limit switch from the stored compression
        /// ratio.
        /// </summary>
        private void SetSmoothingValue()
        {
            // Paired with EnableSmoothingEventHander at the end, so the handlers it toggles are
            // not active while the widgets are filled from the stored values.
            DisableSmoothingEventHander();
            // Cleared so the next seek bar release is handled normally, even if an earlier sync
            // left the flag set.
            SmoothingSeekbarPreventFeedback = false;
            var tintList = ContextCompat.GetColorStateList(NaviFormActivity, Resource.Color.gray);

            // The stored fraction is passed through Calc.TrimValue with bounds 0 and 1, then
            // scaled to a percent. For example, 0.257 within bounds becomes 25.7, and the int cast
            // truncates it to 25. The same percent goes to both the seek bar and the field so they
            // agree.
            int percent = (int)(Calc.TrimValue(NaviService.NaviSettings.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio, 0, 1) * 100);
            SmoothingHeadingLowPassRatioSeekbar.Progress = percent;
            SmoothingHeadingLowPassRatioEditText.Value = percent;

            percent = (int)(Calc.TrimValue(NaviService.NaviSettings.CurrentImuSetting.AccelLowPassFilterRatio, 0, 1) * 100);
            SmoothingAccelLowPassRatioSeekbar.Progress = percent;
            SmoothingAccelLowPassRatioEditText.Value = percent;

            percent = (int)(Calc.TrimValue(NaviService.NaviSettings.CurrentImuSetting.GyroLowPassFilterRatio, 0, 1) * 100);
            SmoothingGyroLowPassRatioSeekbar.Progress = percent;
            SmoothingGyroLowPassRatioEditText.Value = percent;

            // The acceleration and gyro rows appear for these four GNSS sources, or for any source
            // when PositionInterpolate is on. In every other case they are hidden.
            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.InternalGpsWithNtrip
                || NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.TcpClient
                || NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.UsbSerial
                || NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.WinTaosUdp
                || NaviService.NaviSettings.CurrentImuSetting.PositionInterpolate == true)
            {
                // Visible here is paired with Gone in the else branch, so hidden rows also take no
                // layout space.
                AccelLowPassRatioLayout.Visibility = ViewStates.Visible;
                GyroLowPassRatioLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                AccelLowPassRatioLayout.Visibility = ViewStates.Gone;
                GyroLowPassRatioLayout.Visibility = ViewStates.Gone;
            }

            // The caution message is shown in both branches. While auto drive is connected, a
            // second string is appended after a single space.
            if (NaviService.AgriBusDevice.AutoDriveConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
            {
                var cautionAdv = string.Concat(
                    NaviFormActivity.GetString(Resource.String.Description_Setting_Smoothing_Log_RtkFixed),
                    " ",
                    NaviFormActivity.GetString(Resource.String.Description_Setting_Smoothing_Caution_Sd));;
                SmoothingCautionMessage.Text = cautionAdv;
                SmoothingCautionMessage.Visibility = ViewStates.Visible;
            }
            else
            {
                var caution = NaviFormActivity.GetString(Resource.String.Description_Setting_Smoothing_Log_RtkFixed);
                SmoothingCautionMessage.Text = caution;
                SmoothingCautionMessage.Visibility = ViewStates.Visible;
            }

            // The switch is checked exactly when the stored compression ratio is 0.
            // SaveSmoothingValue maps checked back to 0 and unchecked to 0.01. Any other nonzero
            // stored value therefore shows as unchecked and becomes 0.01 on the next save.
            if (NaviService.NaviSettings.CurrentImuSetting.AccelCompressionFilterRatio == 0d)
            {
                SmoothingAccelLimitSwitch.Checked = true;
            }
            else
            {
                SmoothingAccelLimitSwitch.Checked = false;
            }

            EnableSmoothingEventHander();
        }
        /// <summary>
        /// Restores the defaults of 50 for heading and 25 for accel and gyro, and every GNSS source
        /// gets the same numbers. Only the numeric fields are written here. The seek bars and
        /// stored settings follow only through Smoothing_EditText_AfterTextChanged, if the fields
        /// raise that event.
        /// </summary>
        private void SetSmoothingDefaultValue()
        {
            switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                case GnssSourceEnum.WinTaosUdp:
                    SmoothingHeadingLowPassRatioEditText.Value = 50;
                    SmoothingAccelLowPassRatioEditText.Value = 25;
                    SmoothingGyroLowPassRatioEditText.Value = 25;
                    break;
                case GnssSourceEnum.InternalGpsWithNtrip:
                    SmoothingHeadingLowPassRatioEditText.Value = 50;
                    SmoothingAccelLowPassRatioEditText.Value = 25;
                    SmoothingGyroLowPassRatioEditText.Value = 25;
                    break;
                case GnssSourceEnum.TcpClient:
                    SmoothingHeadingLowPassRatioEditText.Value = 50;
                    SmoothingAccelLowPassRatioEditText.Value = 25;
                    SmoothingGyroLowPassRatioEditText.Value = 25;
                    break;
                case GnssSourceEnum.UsbSerial:
                    SmoothingHeadingLowPassRatioEditText.Value = 50;
                    SmoothingAccelLowPassRatioEditText.Value = 25;
                    SmoothingGyroLowPassRatioEditText.Value = 25;
                    break;
                default:
                    SmoothingHeadingLowPassRatioEditText.Value = 50;
                    SmoothingAccelLowPassRatioEditText.Value = 25;
                    SmoothingGyroLowPassRatioEditText.Value = 25;
                    break;
            }
        }
        /// <summary>
        /// Writes the seek bar positions and the switch state back into the settings. Values are
        /// read from the seek bars, not the text fields, so callers must move the seek bar before
        /// calling this.
        /// </summary>
        private void SaveSmoothingValue()
        {
            var changedFlg =false;

            // Converts a percent back to a fraction; for example, a progress of 25 gives 0.25. The
            // value is stored only when it differs from the current ratio.
            double val = SmoothingHeadingLowPassRatioSeekbar.Progress / 100d;
            if (val != NaviService.NaviSettings.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio)
            { 
                NaviService.NaviSettings.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio = val;
                changedFlg = true;
            }

            double accelVal = SmoothingAccelLowPassRatioSeekbar.Progress / 100d;
            double gyroVal = SmoothingGyroLowPassRatioSeekbar.Progress / 100d;
            // Accel and gyro are written as a pair: if either one differs, both are overwritten
            // from their seek bars.
            if (accelVal != NaviService.NaviSettings.CurrentImuSetting.AccelLowPassFilterRatio
                || gyroVal != NaviService.NaviSettings.CurrentImuSetting.GyroLowPassFilterRatio)
            {
                NaviService.NaviSettings.CurrentImuSetting.AccelLowPassFilterRatio = accelVal;
                NaviService.NaviSettings.CurrentImuSetting.GyroLowPassFilterRatio = gyroVal;
                changedFlg = true;
            }

            // Maps the switch to the only two compression ratios this screen produces: checked
            // gives 0 and unchecked gives 0.01.
            double accelCompressionRatio;
            if (SmoothingAccelLimitSwitch.Checked == true)
            {
                accelCompressionRatio = 0d;
            }
            else
            {
                accelCompressionRatio = 0.01d;
            }

            if (NaviService.NaviSettings.CurrentImuSetting.AccelCompressionFilterRatio != accelCompressionRatio)
            {
                NaviService.NaviSettings.CurrentImuSetting.AccelCompressionFilterRatio = accelCompressionRatio;
                changedFlg = true;
            }

            // The refresh happens once per save, however many values changed. The null-conditional
            // calls skip it when the activity or adapter is null.
            if (changedFlg == true)
            {
                NaviFormActivity?.RunOnUiThread(() =>
                {
                    MenuAdapter?.NotifyDataSetChanged();
                });
            }
        }
        /// <summary>
        /// The restore-default button only rewrites the fields; anything further depends on the
        /// fields' change handlers.
        /// </summary>
        private void Smoothing_Button_Click(object sender, EventArgs ev)
        {
            SetSmoothingDefaultValue();
        }
        /// <summary>
        /// Syncs a typed smoothing percent into the matching seek bar, then saves all smoothing
        /// values. The sender is matched by reference against the three fields.
        /// </summary>
        private void Smoothing_EditText_AfterTextChanged(object sender, EventArgs ev)
        {
            var editText = (NumericalEditText)sender;
            try
            {
                // The int cast drops any fractional part that Value holds.
                var val = (int)editText.Value;
                // Set while the seek bar is moved from code, so SmoothingSeekBarStopTrackingTouch
                // skips its own copy-and-save during this update.
                SmoothingSeekbarPreventFeedback = true;
                if (editText == SmoothingHeadingLowPassRatioEditText)
                {
                    SmoothingHeadingLowPassRatioSeekbar.Progress = val;
                }
                else if (editText == SmoothingAccelLowPassRatioEditText)
                {
                    SmoothingAccelLowPassRatioSeekbar.Progress = val;
                }
                else if (editText == SmoothingGyroLowPassRatioEditText)
                {
                    SmoothingGyroLowPassRatioSeekbar.Progress = val;
                }
                // Must come after the Progress assignment, because SaveSmoothingValue reads the
                // seek bars.
                SaveSmoothingValue();
                SmoothingSeekbarPreventFeedback = false;
            }
            catch (Exception e)
            {
                // Any exception from the cast, the seek bar update or the save is reported to App
                // Center instead of propagating into the Android event loop.
                Crashes.TrackError(e);
            }
        }
        /// <summary>
        /// Toggling the switch saves all smoothing values, including the three seek bar ratios, not
        /// just the compression ratio.
        /// </summary>
        private void SmoothingAccelLimitSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            SaveSmoothingValue();
        }
        /// <summary>
        /// Parses the field as an int and clamps it to 0..100. The text is rewritten only when
        /// clamping changed the value; for example, "150" becomes "100" and "-5" becomes "0".
        /// int.Parse throws on empty or non-numeric text.
        /// </summary>
        private float SmoothingRoundMinMaxRatio(EditText editText)
        {
            int val = int.Parse(editText.Text);
            if (100 < val)
            {
                val = 100;
                editText.Text = string.Format("{0:0}", val);
            }
            if (0 > val)
            {
                val = 0;
                editText.Text = string.Format("{0:0}", val);
            }

            return val;
        }
        /// <summary>
        /// Steps one seek bar by 1 inside 0..100 and mirrors the new position into its field. The
        /// first if-chain handles the three increase buttons and the second handles the three
        /// decrease buttons. This method does not save; any save comes from the field's change
        /// handler.
        /// </summary>
        private void SmoothingInDecreaseSeekbar(object sender, EventArgs e)
        {
            int progress;
            if (sender == SmoothingHeadingLowPassRatioIncrease)
            {
                // When the seek bar is null, the lifted comparison is false, so the click does
                // nothing. At 100 the increase is ignored.
                if (SmoothingHeadingLowPassRatioSeekbar?.Progress < 100)
                {
                    progress = SmoothingHeadingLowPassRatioSeekbar.Progress;
                    SmoothingHeadingLowPassRatioSeekbar.Progress = progress + 1;
                    SmoothingHeadingLowPassRatioEditText.Value = SmoothingHeadingLowPassRatioSeekbar.Progress;
                }
            }
            else if (sender == SmoothingAccelLowPassRatioIncrease)
            {
                if (SmoothingAccelLowPassRatioSeekbar?.Progress < 100)
                {
                    progress = SmoothingAccelLowPassRatioSeekbar.Progress;
                    SmoothingAccelLowPassRatioSeekbar.Progress = progress + 1;
                    SmoothingAccelLowPassRatioEditText.Value = SmoothingAccelLowPassRatioSeekbar.Progress;
                }
            }
            else if (sender == SmoothingGyroLowPassRatioIncrease)
            {
                if (SmoothingGyroLowPassRatioSeekbar?.Progress < 100)
                {
                    progress = SmoothingGyroLowPassRatioSeekbar.Progress;
                    SmoothingGyroLowPassRatioSeekbar.Progress = progress + 1;
                    SmoothingGyroLowPassRatioEditText.Value = SmoothingGyroLowPassRatioSeekbar.Progress;
                }
            }

            if (sender == SmoothingHeadingLowPassRatioDecrease)
            {
                // At 0 the decrease is ignored, so progress never goes negative.
                if (0 < SmoothingHeadingLowPassRatioSeekbar?.Progress)
                {
                    progress = SmoothingHeadingLowPassRatioSeekbar.Progress;
                    SmoothingHeadingLowPassRatioSeekbar.Progress = progress - 1;
                    SmoothingHeadingLowPassRatioEditText.Value = SmoothingHeadingLowPassRatioSeekbar.Progress;
                }
            }
            else if (sender == SmoothingAccelLowPassRatioDecrease)
            {
                if (0 < SmoothingAccelLowPassRatioSeekbar?.Progress)
                {
                    progress = SmoothingAccelLowPassRatioSeekbar.Progress;
                    SmoothingAccelLowPassRatioSeekbar.Progress = progress - 1;
                    SmoothingAccelLowPassRatioEditText.Value = SmoothingAccelLowPassRatioSeekbar.Progress;
                }
            }
            else if (sender == SmoothingGyroLowPassRatioDecrease)
            {
                if (0 < SmoothingGyroLowPassRatioSeekbar?.Progress)
                {
                    progress = SmoothingGyroLowPassRatioSeekbar.Progress;
                    SmoothingGyroLowPassRatioSeekbar.Progress = progress - 1;
                    SmoothingGyroLowPassRatioEditText.Value = SmoothingGyroLowPassRatioSeekbar.Progress;
                }
            }
        }
        /// <summary>
        /// Runs when the user releases a smoothing seek bar. It copies the position into the
        /// matching field and saves. Setting the flag first means any nested seek bar handling
        /// caused by the field update is skipped.
        /// </summary>
        private void SmoothingSeekBarStopTrackingTouch(object sender, EventArgs e)
        {
            if (SmoothingSeekbarPreventFeedback == false)
            {
                SmoothingSeekbarPreventFeedback = true;
                if (sender == SmoothingHeadingLowPassRatioSeekbar)
                {
                    SmoothingHeadingLowPassRatioEditText.Value = SmoothingHeadingLowPassRatioSeekbar.Progress;
                }
                else if (sender == SmoothingAccelLowPassRatioSeekbar)
                {
                    SmoothingAccelLowPassRatioEditText.Value = SmoothingAccelLowPassRatioSeekbar.Progress;
                }
                else if (sender == SmoothingGyroLowPassRatioSeekbar)
                {
                    SmoothingGyroLowPassRatioEditText.Value = SmoothingGyroLowPassRatioSeekbar.Progress;
                }
                // The save reads all three seek bars, so releasing one seek bar also stores the
                // current positions of the other two.
                SaveSmoothingValue();
                SmoothingSeekbarPreventFeedback = false;
            }
        }
        private void SmoothingClearErrorMassage(ExtendedEditText editText)
        {
        }
        private bool SmoothingValidateEmpty(ExtendedEditText editText)
        {
            return true;
        }
        private bool SmoothingValidateNumber(ExtendedEditText editText)
        {
            return true;
        }
        /// <summary>
        /// The TCP widgets are located once in InitTcpPortView and used by the loader and handlers
        /// below.
        /// </summary>
        private ExtendedEditText TcpPortHostEditText { get; set; }
        private ExtendedEditText TcpPortPortEditText { get; set; }
        private CheckBox UseLocalhostCheckBox { get; set; }
        /// <summary>
        /// Finds the TCP widgets inside the TCP page of the view flipper. The checkbox Click
        /// handler is attached once here and is not toggled with the text handlers.
        /// </summary>
        private void InitTcpPortView()
        {
            var view = ViewFlipperTcpPort;
            TcpPortHostEditText = view.FindViewById<ExtendedEditText>(Resource.Id.tcpportview_editText_host);
            TcpPortPortEditText = view.FindViewById<ExtendedEditText>(Resource.Id.tcpportview_editText_port);
            UseLocalhostCheckBox = view.FindViewById<CheckBox>(Resource.Id.tcpportview_checkBox_localhost);
            UseLocalhostCheckBox.Click += TcpPort_CheckBox_Click;
        }
        /// <summary>
        /// Adds one subscription per call, as C# events do. Calls must therefore alternate with
        /// DisableTcpPortEventHandler, or each edit would be handled twice.
        /// </summary>
        private void EnableTcpPortEventHandler()
        {
            TcpPortHostEditText.AfterTextChanged += TcpPort_HostEditText_AfterTextChanged;
            TcpPortPortEditText.AfterTextChanged += TcpPort_PortEditText_AfterTextChanged;
        }
        private void DisableTcpPortEventHandler()
        {
            TcpPortHostEditText.AfterTextChanged -= TcpPort_HostEditText_AfterTextChanged;
            TcpPortPortEditText.AfterTextChanged -= TcpPort_PortEditText_AfterTextChanged;
        }
        /// <summary>
        /// Fills the TCP fields from the stored settings while their text handlers are detached, so
        /// loading does not validate or save the values back. Old error markers are cleared.
        /// </summary>
        private void SetTcpPortValue()
        {
            DisableTcpPortEventHandler();
            TcpPortHostEditText.Text = string.Format("{0}", NaviService.NaviSettings.CurrentGnssSetting.TcpHost);
            TcpPortHostEditText.Error = null;

            TcpPortPortEditText.Text = string.Format("{0}", NaviService.NaviSettings.CurrentGnssSetting.TcpPortNum);
            TcpPortPortEditText.Error = null;

            // An exact, case-sensitive comparison: only the string "localhost" locks the host
            // field and checks the box.
            if (NaviService.NaviSettings.CurrentGnssSetting.TcpHost == "localhost")
            {
                TcpPortHostEditText.Enabled = false;
                UseLocalhostCheckBox.Checked = true;
            }
            else
            {
                TcpPortHostEditText.Enabled = true;
                UseLocalhostCheckBox.Checked = false;
            }

            EnableTcpPortEventHandler();
        }
        /// <summary>
        /// Reacts to user taps on the checkbox. Checking it locks the host field to "localhost",
        /// and unchecking it unlocks the field and empties it. The text change goes through the
        /// host field's AfterTextChanged handler when that handler is attached. The empty text is
        /// then subject to that handler's required-field check.
        /// </summary>
        private void TcpPort_CheckBox_Click(object sender, EventArgs ev)
        {
            var checkBox = (CheckBox)sender;
            if (checkBox.Checked == true)
            {
                TcpPortHostEditText.Enabled = false;
                TcpPortHostEditText.Text = "localhost";
            }
            else
            {
                TcpPortHostEditText.Enabled = true;
                TcpPortHostEditText.Text = "";
            }
        }
        /// <summary>
        /// Saves the host only after it passes both the required-field check and
        /// ValidateAsIPAddressEditText, and only if it differs from the stored host. On failure,
        /// the validators are given an error message resource to report.
        /// </summary>
        private void TcpPort_HostEditText_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs ev)
        {
            var editText = (ExtendedEditText)sender;
            TcpPortClearErrorMassage(editText);
            if (TcpPortValidateEmpty(editText) == true)
            {
                if (TcpPortValidateHost(editText))
                {
                    // Reads the text from the host field property rather than from the sender;
                    // only that field has this handler attached.
                    string val = TcpPortHostEditText.Text;
                    if (val != NaviService.NaviSettings.CurrentGnssSetting.TcpHost)
                    {
                        NaviService.NaviSettings.CurrentGnssSetting.TcpHost = val;
                        NaviFormActivity?.RunOnUiThread(() =>
                        {
                            MenuAdapter?.NotifyDataSetChanged();
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Saves the port after the required and Int16 checks. The text is clamped to
        /// 0..MaxPortValue and then converted to ushort. The value is stored only when it changed.
        /// </summary>
        private void TcpPort_PortEditText_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs ev)
        {
            var editText = (ExtendedEditText)sender;
            TcpPortClearErrorMassage(editText);
            if (TcpPortValidateEmpty(editText) == true)
            {
                if (TcpPortValidatePort(editText))
                {
                    try
                    {
                        // When clamping rewrites the text, AfterTextChanged is raised again while
                        // the handler is attached. The nested pass then sees an in-range value.
                        TcpPortRoundMinMaxPort(editText);
                        // Convert.ToUInt16 throws OverflowException above 65535 or below 0, and
                        // FormatException on non-numeric text. Both are caught and reported below.
                        var val = Convert.ToUInt16(TcpPortPortEditText.Text);
                        if (val != NaviService.NaviSettings.CurrentGnssSetting.TcpPortNum)
                        {
                            NaviService.NaviSettings.CurrentGnssSetting.TcpPortNum = val;
                            NaviFormActivity?.RunOnUiThread(() =>
                            {
                                MenuAdapter?.NotifyDataSetChanged();
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                }
            }
        }
        /// <summary>
        /// Clamps the port text to 0..MaxPortValue and rewrites the field only when a bound was
        /// applied. The error marker is cleared in every case. Convert.ToInt32 returns 0 for a null
        /// string and throws on non-numeric text.
        /// </summary>
        private float TcpPortRoundMinMaxPort(ExtendedEditText editText)
        {
            int val = Convert.ToInt32(editText.Text);
            if (MaxPortValue < val)
            {
                val = MaxPortValue;
                editText.Text = string.Format("{0}", val);
            }
            if (0 > val)
            {
                val = 0;
                editText.Text = string.Format("{0}", val);
            }
            editText.Error = null;

            return val;
        }
        private void TcpPortClearErrorMassage(ExtendedEditText editText)
        {
            editText.Error = null;
        }
        /// <summary>
        /// Returns false for a null field; otherwise it delegates to the required-field validation
        /// extension with the required-field message resource. TcpPortValidateHost and
        /// TcpPortValidatePort follow the same pattern with the IP-address and Int16 validators.
        /// </summary>
        public static bool TcpPortValidateEmpty(ExtendedEditText editText)
        {
            if (editText == null)
            {
                return false;
            }
            var msgResId = Resource.String.Error_Validation_RequiredField;
            return editText.ValidateAsRequiredEditText(msgResId);
        }
        public static bool TcpPortValidateHost(ExtendedEditText editText)
        {
            if (editText == null)
            {
                return false;
            }
            var msgResId = Resource.String.Error_Validation_RequiredField;
            return editText.ValidateAsIPAddressEditText(msgResId);
        }
        public static bool TcpPortValidatePort(ExtendedEditText editText)
        {
            if (editText == null)
            {
                return false;
            }
            var msgResId = Resource.String.Error_Validation_RequiredField;
            return editText.ValidateAsInt16EditText(msgResId);
        }
        /// <summary>
        /// The spinner positions index GnssSettingsItem.UsbSerialBaudrates, while the displayed
        /// labels come from UsbSerialBaudratesText. The two arrays must therefore keep the same
        /// order.
        /// </summary>
        private Spinner UsbSerialBaudrateSpinner { get; set; }
        /// <summary>
        /// Binds the baud-rate labels to the spinner. The ItemSelected handler is attached before
        /// the adapter is set and is never detached, so selections made from code also reach it.
        /// </summary>
        private void InitUsbSerialView()
        {
            var view = ViewFlipperUsbSerial;
            var adapter = new ArrayAdapter<string>(
                NaviFormActivity,
                Resource.Layout.support_simple_spinner_dropdown_item,
                GnssSettingsItem.UsbSerialBaudratesText);
            UsbSerialBaudrateSpinner = view.FindViewById<Spinner>(Resource.Id.usbserialview_spinner_baudrate);
            UsbSerialBaudrateSpinner.ItemSelected += UsbSerial_Spinner_ItemSelected;
            UsbSerialBaudrateSpinner.Adapter = adapter;
        }
        /// <summary>
        /// Selects the spinner entry for the stored baud rate. The handler stays attached, but it
        /// saves only when the selected rate differs from the stored one.
        /// </summary>
        private void SetUsbSerialValue()
        {
            var index = GnssSettingsItem.GetUsbSerialBaudrateIndex(NaviService.NaviSettings.CurrentGnssSetting.UsbSerialBaudrate);
            UsbSerialBaudrateSpinner.SetSelection(index);
        }
        /// <summary>
        /// Reads the position from the spinner rather than from the event args. A position of -1,
        /// which Android uses when nothing is selected, and any position past the end of the array
        /// are both ignored.
        /// </summary>
        private void UsbSerial_Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            int position = UsbSerialBaudrateSpinner.SelectedItemPosition;
            if (0 <= position)
            {
                if (position < GnssSettingsItem.UsbSerialBaudrates.Length)
                {
                    var val = GnssSettingsItem.UsbSerialBaudrates[position];
                    if (val != NaviService.NaviSettings.CurrentGnssSetting.UsbSerialBaudrate)
                    {
                        NaviService.NaviSettings.CurrentGnssSetting.UsbSerialBaudrate = val;
                        NaviFormActivity?.RunOnUiThread(() =>
                        {
                            MenuAdapter?.NotifyDataSetChanged();
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Two groups of the same controls: one for the vehicle symbol and one for the specific
        /// point. Each group has a zoom ratio and an alpha ratio, and each ratio has a field, a
        /// seek bar, and increase and decrease buttons.
        /// </summary>
        private Button VehicleSymbolSetDefaultValueButton { get; set; }
        private NumericalEditText VehicleSymbolZoomRatioEditText { get; set; }
        private NumericalEditText VehicleSymbolAlphaRatioEditText { get; set; }
        private SeekBar VehicleSymbolZoomRatioSeekbar { get; set; }
        private SeekBar VehicleSymbolAlphaRatioSeekbar { get; set; }
        private ImageView VehicleSymbolZoomRatioIncrease { get; set; }
        private ImageView VehicleSymbolZoomRatioDecrease { get; set; }
        private ImageView VehicleSymbolAlphaRatioIncrease { get; set; }
        private ImageView VehicleSymbolAlphaRatioDecrease { get; set; }
        private NumericalEditText SpecificPointZoomRatioEditText { get; set; }
        private NumericalEditText SpecificPointAlphaRatioEditText { get; set; }
        private SeekBar SpecificPointZoomRatioSeekbar { get; set; }
        private SeekBar SpecificPointAlphaRatioSeekbar { get; set; }
        private ImageView SpecificPointZoomRatioIncrease { get; set; }
        private ImageView SpecificPointZoomRatioDecrease { get; set; }
        private ImageView SpecificPointAlphaRatioIncrease { get; set; }
        private ImageView SpecificPointAlphaRatioDecrease { get; set; }
        private TextView SpecificPointCaption { get; set; }
        private RelativeLayout SpecificPointZoomRatioLayout { get; set; }
        private RelativeLayout SpecificPointAlphaRatioLayout { get; set; }

        /// <summary>
        /// Plays the same role for the vehicle symbol seek bars as SmoothingSeekbarPreventFeedback
        /// plays for the smoothing seek bars.
        /// </summary>
        private bool VehicleSymbolSeekbarPreventFeedback { get; set; }
        /// <summary>
        /// Finds the vehicle symbol widgets in their flipper page. Here it attaches the click
        /// handlers, which stay attached: all eight step buttons share one handler, and the
        /// restore-default button has its own. The caption and the two specific-point layouts are
        /// only located here.
        /// </summary>
        private void InitVehicleSymbolView()
        {
            var view = ViewFlipperVehicleSymbol;
            VehicleSymbolZoomRatioEditText = view.FindViewById<NumericalEditText>(Resource.Id.vehiclesymbolview_editText_zoomRatio);
            VehicleSymbolAlphaRatioEditText = view.FindViewById<NumericalEditText>(Resource.Id.vehiclesymbolview_editText_alphaRatio);
            SpecificPointZoomRatioEditText = view.FindViewById<NumericalEditText>(Resource.Id.vehicleview_editText_zoomRatio_specific);
            SpecificPointAlphaRatioEditText = view.FindViewById<NumericalEditText>(Resource.Id.vehicleview_editText_alphaRatio_specific);
            VehicleSymbolZoomRatioIncrease = view.FindViewById<ImageView>(Resource.Id.vehiclesymbolview_increase_zoomRatio);
            VehicleSymbolZoomRatioIncrease.Click += VehicleSymbolInDecreaseSeekbar;
            VehicleSymbolZoomRatioDecrease = view.FindViewById<ImageView>(Resource.Id.vehiclesymbolview_decrease_zoomRatio);
            VehicleSymbolZoomRatioDecrease.Click += VehicleSymbolInDecreaseSeekbar;
            VehicleSymbolAlphaRatioIncrease = view.FindViewById<ImageView>(Resource.Id.vehiclesymbolview_increase_alphaRatio);
            VehicleSymbolAlphaRatioIncrease.Click += VehicleSymbolInDecreaseSeekbar;
            VehicleSymbolAlphaRatioDecrease = view.FindViewById<ImageView>(Resource.Id.vehiclesymbolview_decrease_alphaRatio);
            VehicleSymbolAlphaRatioDecrease.Click += VehicleSymbolInDecreaseSeekbar;
            SpecificPointZoomRatioIncrease = view.FindViewById<ImageView>(Resource.Id.vehicleview_increase_zoomRatio_specific);
            SpecificPointZoomRatioIncrease.Click += VehicleSymbolInDecreaseSeekbar;
            SpecificPointZoomRatioDecrease = view.FindViewById<ImageView>(Resource.Id.vehicleview_decrease_zoomRatio_specific);
            SpecificPointZoomRatioDecrease.Click += VehicleSymbolInDecreaseSeekbar;
            SpecificPointAlphaRatioIncrease = view.FindViewById<ImageView>(Resource.Id.vehicleview_increase_alphaRatio_specific);
            SpecificPointAlphaRatioIncrease.Click += VehicleSymbolInDecreaseSeekbar;
            SpecificPointAlphaRatioDecrease = view.FindViewById<ImageView>(Resource.Id.vehicleview_decrease_alphaRatio_specific);
            SpecificPointAlphaRatioDecrease.Click += VehicleSymbolInDecreaseSeekbar;
            VehicleSymbolZoomRatioSeekbar = view.FindViewById<SeekBar>(Resource.Id.vehiclesymbolview_seekbar_zoomRatio);
            VehicleSymbolAlphaRatioSeekbar = view.FindViewById<SeekBar>(Resource.Id.vehiclesymbolview_seekbar_alphaRatio);
            SpecificPointZoomRatioSeekbar = view.FindViewById<SeekBar>(Resource.Id.vehicleview_seekbar_zoomRatio_specific);
            SpecificPointAlphaRatioSeekbar = view.FindViewById<SeekBar>(Resource.Id.vehicleview_seekbar_alphaRatio_specific);
            VehicleSymbolSetDefaultValueButton = view.FindViewById<Button>(Resource.Id.vehiclesymbolview_button_restoreDefault);
            VehicleSymbolSetDefaultValueButton.Click += VehicleSymbol_Button_Click;
            SpecificPointCaption = view.FindViewById<TextView>(Resource.Id.vehicleview_textView_specific);
            SpecificPointZoomRatioLayout = view.FindViewById<RelativeLayout>(Resource.Id.vehicleview_linearlayout_zoomRatio_specific);
            SpecificPointAlphaRatioLayout = view.FindViewById<RelativeLayout>(Resource.Id.vehicleview_linearlayout_alphaRatio_specific);
        }
        /// <summary>
        /// The four fields share one text handler and the four seek bars share one release handler,
        /// so those handlers must tell the controls apart by sender. Each call adds another
        /// subscription, so calls must not repeat without a matching detach.
        /// </summary>
        private void EnableVehicleSymbolEventHander()
        {
            VehicleSymbolZoomRatioEditText.AfterTextChanged += VehicleSymbol_EditText_AfterTextChanged;
            VehicleSymbolAlphaRatioEditText.AfterTextChanged += VehicleSymbol_EditText_AfterTextChanged;
            VehicleSymbolZoomRatioSeekbar.StopTrackingTouch += VehicleSymbolSeekBarStopTrackingTouch;
            VehicleSymbolAlphaRatioSeekbar.StopTrackingTouch += VehicleSymbolSeekBarStopTrackingTouch;
            SpecificPointZoomRatioEditText.AfterTextChanged += VehicleSymbol_EditText_AfterTextChanged;
            SpecificPointAlphaRatioEditText.AfterTextChanged += VehicleSymbol_EditText_AfterTextChanged;
            SpecificPointZoomRatioSeekbar.StopTrackingTouch += VehicleSymbolSeekBarStopTrackingTouch;
            SpecificPointAlphaRatioSeekbar.StopTrackingTouch += VehicleSymbolSeekBarStopTrackingTouch;
        }
    }
}
