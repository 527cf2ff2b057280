/*
 * Four settings pages, each with an Init method that finds its views and attaches handlers, and a
 * Set...Value method that fills the views from NaviService.NaviSettings. Init must run before the
 * matching Set method, which reads the fields Init assigns. Handlers write the user's choice back
 * into the settings and refresh MenuAdapter. The Set methods for the edit texts and the NMEA
 * controls detach their handlers while filling, so filling does not write anything back.
 */
using System;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Aid.Geometry;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 設定画面: GNSS接続方法、作業機中心位置、作業機NMEA出力、ヘッドセットボタンの各ページ
    /// </summary>
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        #region GNSS接続方法

        /// <summary>
        /// Radio button id of each GNSS source, in the order the page lists them.
        /// </summary>
        private static readonly (int Id, GnssSourceEnum Source)[] GnssSourceRadioButtons =
        {
            (Resource.Id.SettingGnssSourceInternal, GnssSourceEnum.Internal),
            (Resource.Id.SettingGnssSourceAgriBusGPlus, GnssSourceEnum.Gplus),
            (Resource.Id.SettingGnssSourceAgriBusGMini, GnssSourceEnum.GMini),
            (Resource.Id.SettingGnssSourceAgriBusG2, GnssSourceEnum.G2),
            (Resource.Id.SettingGnssSourceAgriBusGMiniR, GnssSourceEnum.GMiniRSeries),
            (Resource.Id.SettingGnssSourceBluetooth, GnssSourceEnum.BluetoothSpp),
            (Resource.Id.SettingGnssSourceUsb, GnssSourceEnum.UsbSerial),
            (Resource.Id.SettingGnssSourceTcpPort, GnssSourceEnum.TcpServer),
        };

        /// <summary>
        /// These views share their index with GnssSourceRadioButtons, which is how the click and
        /// check loops pair each view with its source.
        /// </summary>
        private RadioButton[] GnssSourceRadioButtonViews { get; set; }

        private void InitGnssSourceView()
        {
            var layout = ViewFlipperGnssSource;
            GnssSourceRadioButtonViews = GnssSourceRadioButtons.Select(item => layout.FindViewById<RadioButton>(item.Id)).ToArray();
            for (int i = 0; i < GnssSourceRadioButtonViews.Length; i++)
            {
                // The source is copied into a local so each lambda keeps its own value; capturing
                // the loop variable i would see its final value, which is past the array end.
                var source = GnssSourceRadioButtons[i].Source;
                GnssSourceRadioButtonViews[i].Click += (sender, e) => GnssSourceSelected(source);
            }
        }

        /// <summary>
        /// Checks the current source; a source the page does not list checks none.
        /// </summary>
        private void SetGnssSourceValue()
        {
            var current = NaviService.NaviSettings.CurrentGnssSetting.GnssSource;
            for (int i = 0; i < GnssSourceRadioButtonViews.Length; i++)
            {
                // A listed source checks its own button and clears all the others.
                GnssSourceRadioButtonViews[i].Checked = GnssSourceRadioButtons[i].Source == current;
            }
        }

        private void GnssSourceSelected(GnssSourceEnum source)
        {
            // Written only on a real change, so the setter's side effects do not run for nothing.
            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource != source)
            {
                NaviService.NaviSettings.CurrentGnssSetting.GnssSource = source;
                MenuAdapter?.NotifyDataSetChanged();
            }
            // This runs on every click, so the buttons mirror the stored source even when nothing
            // changed.
            SetGnssSourceValue();
        }

        #endregion

        #region 作業機中心位置

        private NumericalEditText ImplementCenterPositionXEditText { get; set; }
        private NumericalEditText ImplementCenterPositionYEditText { get; set; }
        private NumericalEditText ImplementCenterPositionZEditText { get; set; }

        private void InitImplementCenterPositionView()
        {
            var layout = ViewFlipperImplementCenterPosition;
            ImplementCenterPositionXEditText = layout.FindViewById<NumericalEditText>(Resource.Id.SettingImplementCenterPositionXEditText);
            ImplementCenterPositionYEditText = layout.FindViewById<NumericalEditText>(Resource.Id.SettingImplementCenterPositionYEditText);
            ImplementCenterPositionZEditText = layout.FindViewById<NumericalEditText>(Resource.Id.SettingImplementCenterPositionZEditText);
            // The unit text is set once here, from the display unit in effect at that time.
            ImplementCenterPositionXEditText.Unit = NaviService.NaviSettings.SizeAndPositionUnitText;
            ImplementCenterPositionYEditText.Unit = NaviService.NaviSettings.SizeAndPositionUnitText;
            ImplementCenterPositionZEditText.Unit = NaviService.NaviSettings.SizeAndPositionUnitText;
        }

        /// <summary>
        /// Fills the fields in the display unit with the handler detached, as the rear hitch page does.
        /// </summary>
        private void SetImplementCenterPositionValue()
        {
            // The handler is detached first because setting Value rewrites Text, which raises
            // AfterTextChanged. Without this, filling X would save X while the old Y and Z are
            // still in their fields. Removing before adding also keeps repeated calls from
            // stacking subscriptions.
            ImplementCenterPositionXEditText.AfterTextChanged -= ImplementCenterPosition_XYZEditText_AfterTextChanged;
            ImplementCenterPositionYEditText.AfterTextChanged -= ImplementCenterPosition_XYZEditText_AfterTextChanged;
            ImplementCenterPositionZEditText.AfterTextChanged -= ImplementCenterPosition_XYZEditText_AfterTextChanged;
            var value = NaviService.NaviSettings.CurrentImplementSetting.ImplementCenterPosition;
            // Stored values are converted to the display unit and narrowed to float for the field.
            ImplementCenterPositionXEditText.Value = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(value.X);
            ImplementCenterPositionYEditText.Value = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(value.Y);
            ImplementCenterPositionZEditText.Value = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(value.Z);
            ImplementCenterPositionXEditText.AfterTextChanged += ImplementCenterPosition_XYZEditText_AfterTextChanged;
            ImplementCenterPositionYEditText.AfterTextChanged += ImplementCenterPosition_XYZEditText_AfterTextChanged;
            ImplementCenterPositionZEditText.AfterTextChanged += ImplementCenterPosition_XYZEditText_AfterTextChanged;
        }

        private void ImplementCenterPosition_XYZEditText_AfterTextChanged(object sender, EventArgs ev)
        {
            // All three fields are read back into metric and compared with the stored position, so
            // the setting is replaced only when at least one axis differs.
            var x = NaviService.NaviSettings.GetMetricSizeAndPositionFrom(ImplementCenterPositionXEditText.Value);
            var y = NaviService.NaviSettings.GetMetricSizeAndPositionFrom(ImplementCenterPositionYEditText.Value);
            var z = NaviService.NaviSettings.GetMetricSizeAndPositionFrom(ImplementCenterPositionZEditText.Value);
            var current = NaviService.NaviSettings.CurrentImplementSetting.ImplementCenterPosition;
            if (x != current.X || y != current.Y || z != current.Z)
            {
                NaviService.NaviSettings.CurrentImplementSetting.SetImplementCenterPosition(new Vector3(x, y, z));
                // The list refresh is posted to the UI thread; when NaviFormActivity is null, the
                // refresh is skipped.
                NaviFormActivity?.RunOnUiThread(() => { MenuAdapter?.NotifyDataSetChanged(); });
            }
        }

        #endregion

        #region 作業機NMEA出力

        private SwitchCompat ImplementNmeaOutputSwitch { get; set; }
        private Spinner ImplementNmeaOutputBaudrateSpinner { get; set; }
        private Spinner ImplementNmeaOutputMessageRateSpinner { get; set; }

        /// <summary>
        /// Positions of the spinners; CurrentNmeaOutputBaudrate and CurrentNmeaOutputRate turn them into values.
        /// </summary>
        private int ImplementNmeaOutputBaudrateSpinnerCheckedId => ImplementNmeaOutputBaudrateSpinner.SelectedItemPosition;
        /// <summary>
        /// Each spinner position indexes the arrays below, whose order matches the spinner items
        /// built in InitImplementNmeaOutputView.
        /// </summary>
        private int ImplementNmeaOutputMessageRateSpinnerCheckedId => ImplementNmeaOutputMessageRateSpinner.SelectedItemPosition;

        private static readonly int[] ImplementNmeaOutputBaudrates = { 4800, 9600, 19200, 38400, 57600, 115200 };
        /// <summary>
        /// Message intervals in milliseconds, shown in the spinner as, for example, "200 ms".
        /// </summary>
        private static readonly int[] ImplementNmeaOutputMessageRates = { 1000, 200, 100 };

        private void InitImplementNmeaOutputView()
        {
            var layout = ViewFlipperImplementNmeaOutput;
            ImplementNmeaOutputSwitch = layout.FindViewById<SwitchCompat>(Resource.Id.setting_implement_nmea_output_switch);
            ImplementNmeaOutputBaudrateSpinner = layout.FindViewById<Spinner>(Resource.Id.setting_implement_nmea_output_baudrate_spinner);
            ImplementNmeaOutputMessageRateSpinner = layout.FindViewById<Spinner>(Resource.Id.setting_implement_nmea_output_message_rate_spinner);
            ImplementNmeaOutputBaudrateSpinner.Adapter = new ArrayAdapter<string>(NaviFormActivity, Resource.Layout.SpinnerLayout, ImplementNmeaOutputBaudrates.Select(rate => rate.ToString()).ToArray());
            ImplementNmeaOutputMessageRateSpinner.Adapter = new ArrayAdapter<string>(NaviFormActivity, Resource.Layout.SpinnerLayout, ImplementNmeaOutputMessageRates.Select(rate => rate + " ms").ToArray());
        }

        private void SetImplementNmeaOutputValue()
        {
            // The handlers are detached so the switch and spinners can be set without running
            // ImplementNmeaOutput_Changed and sending settings to the device.
            ImplementNmeaOutputSwitch.CheckedChange -= ImplementNmeaOutput_Changed;
            ImplementNmeaOutputBaudrateSpinner.ItemSelected -= ImplementNmeaOutput_Changed;
            ImplementNmeaOutputMessageRateSpinner.ItemSelected -= ImplementNmeaOutput_Changed;
            var setting = NaviService.NaviSettings.CurrentImplementSetting;
            ImplementNmeaOutputSwitch.Checked = setting.NmeaOutputEnabled;
            // A stored value that is not in the list makes IndexOf return -1, which Math.Max turns
            // into the first item. For example, a stored baud rate of 14400 shows 4800, while the
            // setting itself keeps 14400 until the user changes the page.
            ImplementNmeaOutputBaudrateSpinner.SetSelection(Math.Max(0, Array.IndexOf(ImplementNmeaOutputBaudrates, setting.NmeaOutputBaudrate)));
            ImplementNmeaOutputMessageRateSpinner.SetSelection(Math.Max(0, Array.IndexOf(ImplementNmeaOutputMessageRates, setting.NmeaOutputMessageRate)));
            ImplementNmeaOutputSwitch.CheckedChange += ImplementNmeaOutput_Changed;
            ImplementNmeaOutputBaudrateSpinner.ItemSelected += ImplementNmeaOutput_Changed;
            ImplementNmeaOutputMessageRateSpinner.ItemSelected += ImplementNmeaOutput_Changed;
        }

        /// <summary>
        /// Stores the page's values and sends them to the device when they changed.
        /// </summary>
        private async void ImplementNmeaOutput_Changed(object sender, EventArgs e)
        {
            var setting = NaviService.NaviSettings.CurrentImplementSetting;
            // Any of the three controls can raise this handler. When the page still matches the
            // stored settings, nothing is written or sent.
            if (setting.NmeaOutputEnabled == ImplementNmeaOutputSwitch.Checked
                && setting.NmeaOutputBaudrate == CurrentNmeaOutputBaudrate
                && setting.NmeaOutputMessageRate == CurrentNmeaOutputRate)
            {
                return;
            }
            setting.NmeaOutputEnabled = ImplementNmeaOutputSwitch.Checked;
            setting.NmeaOutputBaudrate = CurrentNmeaOutputBaudrate;
            setting.NmeaOutputMessageRate = CurrentNmeaOutputRate;
            // Settings are stored and the list refreshed before the device call, so they change
            // even when no device is present. A device, when present, then gets the new values.
            MenuAdapter?.NotifyDataSetChanged();
            if (NaviService.AgriBusDevice is not null)
            {
                await NaviService.AgriBusDevice.SendNmeaOutputSettings();
            }
        }

        #endregion

        #region ヘッドセットボタン

        /// <summary>
        /// Radio button id of each use of the headset button the page offers, in the order of the enum.
        /// </summary>
        private static readonly int[] HeadsetHookButtonUsageRadioButtonIds =
        {
            Resource.Id.SettingHeadsetHookButtonUsageNone,
            Resource.Id.SettingHeadsetHookButtonUsageToggleWorkState,
            Resource.Id.SettingHeadsetHookButtonUsageTurnWorkStateOnWhilePushing,
            Resource.Id.SettingHeadsetHookButtonUsageTurnWorkStateOffWhilePushing,
        };

        /// <summary>
        /// Index i stands for the enum value (HeadsetHookButtonUsageEnum)i, so the id array must
        /// stay in enum order.
        /// </summary>
        private RadioButton[] HeadsetHookButtonUsageRadioButtons { get; set; }

        private void InitHeadsetHookButtonUsageView()
        {
            var layout = ViewFlipperHeadsetHookButtonUsage;
            HeadsetHookButtonUsageRadioButtons = HeadsetHookButtonUsageRadioButtonIds.Select(id => layout.FindViewById<RadioButton>(id)).ToArray();
            for (int i = 0; i < HeadsetHookButtonUsageRadioButtons.Length; i++)
            {
                // The cast is copied into a local so each click lambda keeps its own usage rather
                // than the final value of i.
                var usage = (AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum)i;
                HeadsetHookButtonUsageRadioButtons[i].Click += (sender, e) =>
                {
                    NaviService.NaviSettings.BasicSettings.HeadsetHookButtonUsage = usage;
                    // All buttons are re-checked from the stored value, so only the clicked one
                    // stays checked.
                    SetHeadsetHookButtonUsageValue();
                    MenuAdapter?.NotifyDataSetChanged();
                };
            }
        }

        private void SetHeadsetHookButtonUsageValue()
        {
            // A stored value outside the array's indexes checks no button.
            int current = (int)NaviService.NaviSettings.BasicSettings.HeadsetHookButtonUsage;
            for (int i = 0; i < HeadsetHookButtonUsageRadioButtons.Length; i++)
            {
                HeadsetHookButtonUsageRadioButtons[i].Checked = i == current;
            }
        }

        #endregion
    }
}
