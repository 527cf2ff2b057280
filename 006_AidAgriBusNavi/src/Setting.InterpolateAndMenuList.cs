/*
 * Backs part of the settings screen. It maps NMEA output spinner indices to a baud rate and an
 * output rate value, links the interpolation page and the light bar page to the stored navigation
 * settings, and builds the settings menu list. The interpolation page needs a fixed order of
 * calls: InitInterpolateView looks up the views and hooks the measure button, and
 * SetInterpolateValue loads the stored values while the change handlers are detached. Once the
 * handlers are attached again, user edits are written back to
 * NaviService.NaviSettings.CurrentImuSetting. The light bar page stores its choice as 0 or 1 in
 * BasicSettings.LightBarSetting, and SetupMenuData replaces MenuDataList with entries grouped by
 * configuration type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using AndroidX.AppCompat.Widget;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using Android.Hardware;
using Android.Locations;
using System.Net.Sockets;
using Android.Bluetooth;
using Android.Runtime;
using Android.Content.PM;
using AndroidX.Core.Widget;
using Newtonsoft.Json;
using Stream = System.IO.Stream;
using Aid.Geometry;

namespace Aid.AgriBusNavi
{
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        #region プロパティ
        /// <summary>
        /// 農機接続ボーレートの取得.
        /// </summary>
        private int CurrentNmeaOutputBaudrate
        {
            // Maps the spinner index 0 to 5 onto the standard serial rates in ascending order; for
            // example, index 3 gives 38400. Any other index, such as -1 when nothing is selected
            // or 6, falls back to 4800, which is also the index 0 value.
            get
            {
                // ラジオボタンの選択によりボーレートの値変更.
                int baudrate = 4800;
                switch (this.ImplementNmeaOutputBaudrateSpinnerCheckedId)
                {
                    case 0:
                        baudrate = 4800;
                        break;
                    case 1:
                        baudrate = 9600;
                        break;
                    case 2:
                        baudrate = 19200;
                        break;
                    case 3:
                        baudrate = 38400;
                        break;
                    case 4:
                        baudrate = 57600;
                        break;
                    case 5:
                        baudrate = 115200;
                        break;
                    default:
                        baudrate = 4800;
                        break;
                }
                return baudrate;
            }
        }

        /// <summary>
        /// NMEA-0183 出力周期の取得.
        /// </summary>
        private int CurrentNmeaOutputRate
        {
            // Maps spinner index 0, 1 or 2 to 1000, 200 or 100, so a higher index gives a smaller
            // period value. Any other index falls back to 1000, which is the same as index 0.
            get
            {
                int rate = 1000;
                switch (this.ImplementNmeaOutputMessageRateSpinnerCheckedId)
                {
                    case 0:
                        rate = 1000;
                        break;
                    case 1:
                        rate = 200;
                        break;
                    case 2:
                        rate = 100;
                        break;
                    default:
                        rate = 1000;
                        break;
                }
                return rate;
            }
        }
        #endregion

        #region メソッド

        #region 線形補間(Iteplate)メニュー用
        /// <summary>
        /// 線形補間
        /// 補間方法配列
        /// </summary>
        private string[] InterpolateTypes { get; set; }

        /// <summary>
        /// 線形補間
        /// Switch.
        /// </summary>
        private SwitchCompat InterpolateSwitch { get; set; }

        /// <summary>
        /// 方位角フィールド.
        /// </summary>
        private NumericalEditText InterpolateDirectionEditText { get; set; }

        /// <summary>
        /// ロールフィールド.
        /// </summary>
        private NumericalEditText InterpolateRollEditText { get; set; }

        /// <summary>
        /// ピッチフィールド.
        /// </summary>
        private NumericalEditText InterpolatePitchEditText { get; set; }

        /// <summary>
        /// 計測ボタン.
        /// </summary>
        private Button InterpolateMeasureButton { get; set; }

        /// <summary>
        /// 計測値.
        /// </summary>
        private RelativeLayout InterpolateInstrumentLayout { get; set; }

        /// <summary>
        /// TextView 内蔵加速度センサが使用不可.
        /// </summary>
        private TextView InterpolateInternalSenserNotAvailableText { get; set; }


        /// <summary>
        /// 線形補間初期化.
        /// </summary>
        private void InitInterpolateView()
        {
            // This must run before SetInterpolateValue or EnableInterpolateEventHandler, because
            // both of those dereference the view properties assigned here without null checks.
            ScrollView view = this.ViewFlipperInterpolate;

            this.InterpolateInternalSenserNotAvailableText = view.FindViewById<TextView>(Resource.Id.textview_internal_senser_not_available);
            this.InterpolateSwitch = view.FindViewById<SwitchCompat>(Resource.Id.compat_interpolate_switch);
            this.InterpolateDirectionEditText = view.FindViewById<NumericalEditText>(Resource.Id.edittext_interpolate_direction);
            this.InterpolateRollEditText = view.FindViewById<NumericalEditText>(Resource.Id.edittext_interpolate_roll);
            this.InterpolatePitchEditText = view.FindViewById<NumericalEditText>(Resource.Id.edittext_interpolate_pitch);
            // All three attitude fields are limited to -180 to 180, which matches the range that
            // InterpolateRoundMinMaxAngle clamps to.
            this.InterpolateDirectionEditText.MinValue = -180f;
            this.InterpolateRollEditText.MinValue = -180f;
            this.InterpolatePitchEditText.MinValue = -180f;
            this.InterpolateDirectionEditText.MaxValue = 180f;
            this.InterpolateRollEditText.MaxValue = 180f;
            this.InterpolatePitchEditText.MaxValue = 180f;
            this.InterpolateMeasureButton = view.FindViewById<Button>(Resource.Id.button_measure);
            // The measure button is hooked only here and not in the Enable/Disable pair, so it
            // stays active while the value handlers are detached.
            this.InterpolateMeasureButton.Click += Interpolate_Button_Click;
            this.InterpolateInstrumentLayout = view.FindViewById<RelativeLayout>(Resource.Id.relativelayout_instrument);
            // The instrument readout starts hidden, and nothing in this part shows it again.
            this.InterpolateInstrumentLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Attaches the handlers that write user changes into CurrentImuSetting. It must be paired
        /// with DisableInterpolateEventHandler, because attaching twice without detaching would
        /// make each change run the handler twice.
        /// </summary>
        private void EnableInterpolateEventHandler()
        {
            this.InterpolateSwitch.CheckedChange += this.Interpolate_Switch_CheckedChange;
            this.InterpolateDirectionEditText.AfterTextChanged += this.Interpolate_EditText_AfterTextChanged;
            this.InterpolateRollEditText.AfterTextChanged += this.Interpolate_EditText_AfterTextChanged;
            this.InterpolatePitchEditText.AfterTextChanged += this.Interpolate_EditText_AfterTextChanged;
        }

        /// <summary>
        /// Detaches exactly the four handlers that EnableInterpolateEventHandler attaches, so that
        /// values can be assigned from code without writing them back.
        /// </summary>
        private void DisableInterpolateEventHandler()
        {
            this.InterpolateSwitch.CheckedChange -= this.Interpolate_Switch_CheckedChange;
            this.InterpolateDirectionEditText.AfterTextChanged -= this.Interpolate_EditText_AfterTextChanged;
            this.InterpolateRollEditText.AfterTextChanged -= this.Interpolate_EditText_AfterTextChanged;
            this.InterpolatePitchEditText.AfterTextChanged -= this.Interpolate_EditText_AfterTextChanged;
        }

        private void SetInterpolateValue()
        {
            // Handlers are detached while the stored values are loaded. Assigning Checked on the
            // switch raises CheckedChange, and without the detach the handler would start or stop
            // the internal IMU and overwrite the filter ratios just by opening the page.
            this.DisableInterpolateEventHandler();
            this.InterpolateSwitch.Checked = this.NaviService.NaviSettings.CurrentImuSetting.PositionInterpolate;
            // The stored attitude is split by axis: Z goes to the direction field, Y to roll and X
            // to pitch. Interpolate_EditText_AfterTextChanged rebuilds it in the same X, Y, Z
            // order.
            this.InterpolateDirectionEditText.Value = (float)this.NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.Z;
            this.InterpolateRollEditText.Value = (float)this.NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.Y;
            this.InterpolatePitchEditText.Value = (float)this.NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.X;
            this.EnableInterpolateEventHandler();
        }

        /// <summary>
        /// Interpolate Switch Changed Event.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        void Interpolate_Switch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The switch state is read again here rather than taken from e, so that a value forced
            // off below is the one that gets stored.
            bool value = this.InterpolateSwitch.Checked;
            if (value)
            {
                // The internal IMU is started first, and SenserUnAvailable is checked only
                // afterwards, so the availability check follows a start attempt.
                this.NaviService.InternalImuManager.Start();
                // センサ未検出時警告文をスイッチの下に表示するようにする.
                if (this.NaviService.InternalImuManager.SenserUnAvailable)
                {
                    // ON のまま加速度センサが使用不可の場合は OFF に切り替え警告文を表示する.
                    this.InterpolateInternalSenserNotAvailableText.Visibility = ViewStates.Visible;
                    // Setting Checked to false here raises CheckedChange again while the handler
                    // is attached. That nested call takes the else branch, stops the IMU and
                    // stores PositionInterpolate as false, so the comparison below then finds no
                    // change.
                    this.InterpolateSwitch.Checked = false;
                    value = false;
                }
                else
                {
                    this.InterpolateInternalSenserNotAvailableText.Visibility = ViewStates.Gone;
                }

                // Fixed filter ratios are written every time the switch is turned on: 0.25 for the
                // heading, accelerometer and gyro low-pass filters, and 0.01 for accelerometer
                // compression. Turning the switch off leaves them as they are.
                this.NaviService.NaviSettings.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio = 0.25;
                this.NaviService.NaviSettings.CurrentImuSetting.AccelLowPassFilterRatio = 0.25;
                this.NaviService.NaviSettings.CurrentImuSetting.AccelCompressionFilterRatio = 0.01;
                this.NaviService.NaviSettings.CurrentImuSetting.GyroLowPassFilterRatio = 0.25;
            }
            else
            {
                this.NaviService.InternalImuManager.Stop();
            }
            // PositionInterpolate is written only when it actually changes, and only then is the
            // menu list refreshed.
            if (value != this.NaviService.NaviSettings.CurrentImuSetting.PositionInterpolate)
            {
                this.NaviService.NaviSettings.CurrentImuSetting.PositionInterpolate = value;
                // NotifyDataSetChanged is posted to the UI thread so the menu adapter redraws its
                // rows. If NaviFormActivity or MenuAdapter is null, the refresh is skipped but the
                // setting is still stored.
                this.NaviFormActivity?.RunOnUiThread(delegate
                {
                    this.MenuAdapter?.NotifyDataSetChanged();
                });
            }
        }

        /// <summary>
        /// Measure Button Clicked Event.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="ev">ev</param>
        void Interpolate_Button_Click(object sender, System.EventArgs ev)
        {
            // The current screen rotation decides how the accelerometer axes are remapped below,
            // so the same physical tilt gives the same roll and pitch in every orientation.
            var rotation = this.NaviFormActivity.GetSystemService(Context.WindowService).JavaCast<Android.Views.IWindowManager>().DefaultDisplay.Rotation;
            Vector3 imuData = this.NaviService.InternalImuManager.AccelRaw;
            Vector3 rawValue = new();
            float roll = 0;
            float pitch = 0;
            // With the switch off, no reading is used and both fields are set to 0.
            if (InterpolateSwitch.Checked)
            {
                // Each case remaps the raw axes into a frame where Z is the upright axis. For
                // example, with Rotation0 and AccelRaw (0, 6.93, -6.93), rawValue becomes (0,
                // 6.93, 6.93).
                switch (rotation)
                {
                    case SurfaceOrientation.Rotation0:
                        rawValue = new Vector3(imuData.X, -imuData.Z, imuData.Y);
                        break;
                    case SurfaceOrientation.Rotation90:
                        rawValue = new Vector3(-imuData.Y, -imuData.Z, imuData.X);
                        break;
                    case SurfaceOrientation.Rotation180:
                        rawValue = new Vector3(-imuData.X, -imuData.Z, -imuData.Y);
                        break;
                    case SurfaceOrientation.Rotation270:
                        rawValue = new Vector3(imuData.Y, -imuData.Z, -imuData.X);
                        break;
                }
                // Roll and pitch are tilt angles in degrees, taken with Atan2 against the upright
                // component. Continuing the example, roll = atan2(-0, 6.93) = 0 and pitch =
                // atan2(6.93, 6.93) = 45.
                roll = (float)(Math.Atan2(-rawValue.X, rawValue.Z) * (180.0 / Math.PI));
                pitch = (float)(Math.Atan2(rawValue.Y, rawValue.Z) * (180.0 / Math.PI));
            }

            // Only roll and pitch are measured; the direction field keeps whatever value it
            // already had.
            InterpolateRollEditText.Value = roll;
            InterpolatePitchEditText.Value = pitch;
        }

        /// <summary>
        /// EditText AfterTextChanged イベントハンドラ.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="ev">ev</param>
        void Interpolate_EditText_AfterTextChanged(object sender, System.EventArgs ev)
        {
            NumericalEditText editText = (NumericalEditText)sender;

            try
            {
                // All three fields are read whichever one raised the event, so the stored attitude
                // always reflects the full current input.
                float direction = this.InterpolateDirectionEditText.Value;
                float roll = this.InterpolateRollEditText.Value;
                float pitch = this.InterpolatePitchEditText.Value;
                // Attitude takes pitch, roll and direction in that order, which matches X, Y and Z
                // as loaded by SetInterpolateValue.
                Attitude attitude = new Attitude(pitch, roll, direction);
                // The unrounded input is compared with the stored attitude, so an unchanged
                // attitude is not written again.
                if (attitude.X != NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.X ||
                    attitude.Y != NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.Y ||
                    attitude.Z != NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.Z)
                {
                    // Each component is rounded to three decimals by MathUtility.ToRound before it
                    // is stored; for example, a roll of 12.34567 is stored as 12.346.
                    NaviService.NaviSettings.CurrentImuSetting.SetMountingAttitude(
                        new Attitude(
                            MathUtility.ToRound(attitude.X, 3),
                            MathUtility.ToRound(attitude.Y, 3),
                            MathUtility.ToRound(attitude.Z, 3))
                    );
                }
            }
            catch (Exception e)
            {
                // Any exception raised while reading or storing is reported to App Center and
                // swallowed, so a bad edit does not crash the settings screen.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Clamps an angle into the range -180 to 180. When it clamps, it rewrites the field with
        /// three decimals in the current culture's format; for example, 200 becomes 180 and the
        /// text becomes "180.000". Values already in range are returned unchanged and the text is
        /// not touched.
        /// </summary>
        private float InterpolateRoundMinMaxAngle(float val, EditText editText)
        {
            if (180f < val)
            {
                val = 180f;
                editText.Text = string.Format("{0:0.000}", val);
            }
            if (-180f > val)
            {
                val = -180f;
                editText.Text = string.Format("{0:0.000}", val);
            }
            return val;
        }

        /// <summary>
        /// MinimumAngle と MaximumAngle エラーメッセージをクリア.
        /// </summary>
        private void InterpolateClearErrorMassage()
        {
        }

        /// <summary>
        /// 空文字チェック.
        /// </summary>
        /// <returns>true: 空文字なし, false: 空文字エラー</returns>
        private bool InterpolateValidateEmpty()
        {
            return true;
        }

        /// <summary>
        /// 数字チェック.
        /// </summary>
        /// <returns>true: 正常, false: 数字以外の文字使用.</returns>
        private bool InterpolateValidateNumber()
        {
            return true;
        }
        #endregion

        #region ライトバー（表示切替）メニュー用
        /// <summary>
        /// 表示切替ライトバー選択Radio Button.
        /// </summary>
        private RadioGroup LightBarRadioGroup { get; set; }

        /// <summary>
        /// ライトバー選択Radio Button ナビゲーションバー.
        /// </summary>
        private RadioButton NavigationButton { get; set; }

        /// <summary>
        /// ライトバー選択Radio Button 偏移量.
        /// </summary>
        private RadioButton DisplacementButton { get; set; }

        /// <summary>
        /// ライトバー初期化.
        /// </summary>
        private void InitLightBarView()
        {
            ScrollView view = this.ViewFlipperLightBar;
            this.ShowMapRadioGroup = view.FindViewById<RadioGroup>(Resource.Id.radiogroup_showbar);
            // The group's CheckedChange handler is attached before a button is checked below.
            // Checking a RadioButton inside the group raises that handler straight away, so it
            // runs once during initialisation.
            this.ShowMapRadioGroup.CheckedChange += LightBarCheckedChange;
            this.NavigationButton = view.FindViewById<RadioButton>(Resource.Id.radiobutton_navigationbar);
            this.DisplacementButton = view.FindViewById<RadioButton>(Resource.Id.radiobutton_displacementbar);
            // A stored 0 or 1 selects the matching button. For stored 0 or 1, the handler that
            // runs then computes the same value and writes nothing.
            switch (this.NaviService.NaviSettings.BasicSettings.LightBarSetting)
            {
                case 0:
                    this.NavigationButton.Checked = true;
                    break;
                case 1:
                    this.DisplacementButton.Checked = true;
                    break;
                // Any other stored value shows the navigation bar. The handler raised by that
                // check computes 0, so, for example, a stored 5 is overwritten with 0.
                default:
                    this.NavigationButton.Checked = true;
                    break;
            }
        }

        private void LightBarCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            int setting = 0;
            // The checked button's resource id is turned back into the stored code: 0 for the
            // navigation bar and 1 for the displacement bar.
            int id = e.CheckedId;
            switch (id)
            {
                case Resource.Id.radiobutton_navigationbar:
                    setting = 0;
                    break;
                case Resource.Id.radiobutton_displacementbar:
                    setting = 1;
                    break;
                // An unknown id, such as -1 when the group is cleared, leaves the code at 0, which
                // is the navigation bar.
                default:
                    break;
            }
            // The setting is written only when the code differs from the one already stored.
            if (setting != this.NaviService.NaviSettings.BasicSettings.LightBarSetting)
            {
                this.NaviService.NaviSettings.BasicSettings.LightBarSetting = setting;
            }
        }
        #endregion
        #endregion

        #region ユーザーインターフェイス初期化.
        /// <summary>
        /// 現在表示されている Menu の View.
        /// </summary>
        private View CurrentMenuView { get; set; }

        /// <summary>
        /// 現在表示されている Menu の Key.
        /// </summary>
        private string CurrentMenuKey { get; set; }
        #endregion

        #region ユーザーインターフェイス: RecicleView.
        /// <summary>
        /// Menu ListView Data Source
        /// </summary>
        private List<MenuData> MenuDataList
        {
            // Replaced as a whole by SetupMenuData rather than edited in place.
            get;
            set;
        }

        /// <summary>
        /// メニュー一覧の表示. LayoutManager.
        /// </summary>
        private RecyclerView MenuRecyclerView
        {
            get;
            set;
        }

        /// <summary>
        /// GNSS受信中メニュー画面View
        /// </summary>
        private ScrollView ViewFlipperGnssSource { get; set; }

        /// <summary>
        /// Bluetoothデバイス選択
        /// </summary>
        private NestedScrollView ViewFlipperBluetoothDevice { get; set; }

        /// <summary>
        /// USBシリアル接続
        /// </summary>
        private ScrollView ViewFlipperUsbSerial { get; set; }

        /// <summary>
        /// TCPポート接続
        /// </summary>
        private ScrollView ViewFlipperTcpPort { get; set; }

        /// <summary>
        /// GNSS補正情報受信中メニュー画面View
        /// </summary>
        private ScrollView ViewFlipperGnssCorrection { get; set; }

        /// <summary>
        /// 線形補間実行 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperInterpolate { get; set; }

        /// <summary>
        /// スムージング メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperSmoothing { get; set; }

        /// <summary>
        /// 受信アンテナ設置位置 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperAntennaPosition { get; set; }

        /// <summary>
        /// 3点ヒッチ原点位置 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperRearHitchRefPosition { get; set; }

        /// <summary>
        /// 車両仕様間メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperAutoSteer { get; set; }

        /// <summary>
        /// 自動旋回機能メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperAutoDrive { get; set; }

        /// <summary>
        /// ガイダンス間隔実行メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperWorkWidthGuidanceInterval { get; set; }

        /// <summary>
        /// 農機アイコン配置基準位置設定 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperImplementCenterPosition { get; set; }

        /// <summary>
        /// 農機接続実行メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperImplementNmeaOutput { get; set; }

        /// <summary>
        /// 農機選択メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperAgriBusNow { get; set; }

        /// <summary>
        /// 音声操作設定 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperHeadsetHookButtonUsage { get; set; }

        /// <summary>
        /// 作業軌跡記録 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperWorkTrack { get; set; }

        /// <summary>
        /// 自車位置画像設定 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperVehicleSymbol { get; set; }

        /// <summary>
        /// 表示地図設定 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperShowMap { get; set; }

        /// <summary>
        /// 表示切替ライトバー設定 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperLightBar { get; set; }

        /// <summary>
        /// 音量設定 メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperVolume { get; set; }

        /// <summary>
        /// 設定情報メニュー画面View.
        /// </summary>
        private ScrollView ViewFlipperConfiguration { get; set; }

        /// <summary>
        /// 基準線設定
        /// </summary>
        private ScrollView ViewFlipperRefLine { get; set; }

        /// <summary>
        /// カメラ映像の向き設定
        /// </summary>
        private ScrollView ViewFlipperCameraDirection { get; set; }

        /// <summary>
        /// GNSS補正情報・スタンダードプラン以上文言
        /// </summary>
        private ScrollView StandardPlanIsNeeded { get; set; }

        private ScrollView PaidPlanIsNeededForGnssCorrection { get; set; }

        /// <summary>
        /// Requires NaviFormActivity to be non-null, because every title is loaded through its
        /// GetString. Entries are grouped by ConfigurationTypeEnum in this list order. Each group
        /// ends with a KeyMenuConfiguration entry, except Other, which has none, so that key
        /// appears six times and does not identify an entry without its type. The fifth argument is
        /// false for all 29 entries. The sixth is true exactly for the non-configuration entries of
        /// the Gnss, GnssCorrection, Imu, Vehicle and Implement groups.
        /// </summary>
        private void SetupMenuData()
        {
            // Menu Item をセットアップ
            // 種別ごと設定.
            this.MenuDataList = new List<MenuData>()
            {
                new MenuData(ConfigurationTypeEnum.Gnss, KeyMenuGnssSource, this.NaviFormActivity.GetString(Resource.String.configuration_menu_gnss_source), Resource.Drawable.icon_gnss_receiver, false, true),
                new MenuData(ConfigurationTypeEnum.Gnss, KeyMenuConnectBluetoothGnss, this.NaviFormActivity.GetString(Resource.String.configuration_menu_bluetooth_connect), Resource.Drawable.icon_bluetooth, false, true),
                new MenuData(ConfigurationTypeEnum.Gnss, KeyMenuUsbSerial, this.NaviFormActivity.GetString(Resource.String.configuration_menu_usb_serial_connect), Resource.Drawable.icon_settings_input_hdmi, false, true),
                new MenuData(ConfigurationTypeEnum.Gnss, KeyMenuTcpPort, this.NaviFormActivity.GetString(Resource.String.configuration_menu_tcp_port_connect), Resource.Drawable.icon_tcpport, false, true),


                new MenuData(ConfigurationTypeEnum.Gnss, KeyMenuConfiguration, this.NaviFormActivity.GetString(Resource.String.configuration_menu_configuration), Resource.Drawable.icon_settings_applications, false, false),

                new MenuData(ConfigurationTypeEnum.GnssCorrection, KeyMenuGnssCorrection, this.NaviFormActivity.GetString(Resource.String.configuration_menu_gnsscorrection_source), Resource.Drawable.icon_gnss_correction, false, true),
                new MenuData(ConfigurationTypeEnum.GnssCorrection, KeyMenuConfiguration, this.NaviFormActivity.GetString(Resource.String.configuration_menu_gnsscorrection_configuration), Resource.Drawable.icon_settings_applications, false, false),

                new MenuData(ConfigurationTypeEnum.Imu, KeyMenuInterpolate, this.NaviFormActivity.GetString(Resource.String.configuration_menu_interpolate), Resource.Drawable.icon_sim_card, false, true),
                new MenuData(ConfigurationTypeEnum.Imu, KeyMenuAgriBusMounting, this.NaviFormActivity.GetString(Resource.String.configuration_menu_agribus_mounting), Resource.Drawable.icon_attachfile, false, true),
                new MenuData(ConfigurationTypeEnum.Imu, KeyMenuSmooting, this.NaviFormActivity.GetString(Resource.String.configuration_menu_smoothing), Resource.Drawable.icon_show_chart, false, true),
                new MenuData(ConfigurationTypeEnum.Imu, KeyMenuAgriBusGyroCalibration, this.NaviFormActivity.GetString(Resource.String.configuration_menu_agribus_gyro_calibration), Resource.Drawable.icon_privacy_tip, false, true),


                new MenuData(ConfigurationTypeEnum.Imu, KeyMenuConfiguration, this.NaviFormActivity.GetString(Resource.String.configuration_menu_imu_configuration), Resource.Drawable.icon_settings_applications, false, false),

                new MenuData(ConfigurationTypeEnum.Vehicle, KeyMenuAntennaPosition, this.NaviFormActivity.GetString(Resource.String.configuration_menu_antenna_position), Resource.Drawable.icon_my_location, false, true),
                new MenuData(ConfigurationTypeEnum.Vehicle, KeyMenuRearHitchRefPosition, this.NaviFormActivity.GetString(Resource.String.configuration_menu_rear_hitch_ref_position), Resource.Drawable.icon_my_location, false, true),


                new MenuData(ConfigurationTypeEnum.Vehicle, KeyMenuConfiguration,this.NaviFormActivity.GetString(Resource.String.configuration_menu_vehicle_configuration), Resource.Drawable.icon_settings_applications, false, false),

                new MenuData(ConfigurationTypeEnum.AutoSteer, KeyMenuAutoSteer, this.NaviFormActivity.GetString(Resource.String.configuration_menu_auto_steer), Resource.Drawable.icon_mini, false, false),
                new MenuData(ConfigurationTypeEnum.AutoSteer, KeyMenuAutoDrive, this.NaviFormActivity.GetString(Resource.String.configuration_menu_auto_drive), Resource.Drawable.icon_mini, false, false),


                new MenuData(ConfigurationTypeEnum.AutoSteer, KeyMenuConfiguration, this.NaviFormActivity.GetString(Resource.String.configuration_menu_autosteer_configuration), Resource.Drawable.icon_settings_applications, false, false),

                new MenuData(ConfigurationTypeEnum.Implement, KeyMenuWorkWidthGuidaneInterval, this.NaviFormActivity.GetString(Resource.String.configuration_menu_work_width_guidane_interval), Resource.Drawable.roundicon_swipe_up, false, true),
                new MenuData(ConfigurationTypeEnum.Implement, KeyMenuImplementCenterPosition, this.NaviFormActivity.GetString(Resource.String.configuration_menu_implement_center_position), Resource.Drawable.icon_my_location, false, true),
                new MenuData(ConfigurationTypeEnum.Implement, KeyMenuImplementNmeaOutput, this.NaviFormActivity.GetString(Resource.String.configuration_menu_implement_connect), Resource.Drawable.icon_gnss_receiver, false, true),


                new MenuData(ConfigurationTypeEnum.Implement, KeyMenuConfiguration, this.NaviFormActivity.GetString(Resource.String.configuration_menu_implement_configuration), Resource.Drawable.icon_settings_applications, false, false),

                new MenuData(ConfigurationTypeEnum.Other, KeyMenuLightBar, this.NaviFormActivity.GetString(Resource.String.configuration_menu_light_bar), Resource.Drawable.icon_linedraw, false, false), //ライトバー.
                new MenuData(ConfigurationTypeEnum.Other, KeyMenuShowMap, this.NaviFormActivity.GetString(Resource.String.configuration_menu_show_map), Resource.Drawable.icon_map_gps, false, false),
                new MenuData(ConfigurationTypeEnum.Other, KeyMenuWorkTrack, this.NaviFormActivity.GetString(Resource.String.configuration_menu_work_track), Resource.Drawable.icon_wheeltrack, false, false),
                new MenuData(ConfigurationTypeEnum.Other, KeyMenuCameraDirection, this.NaviFormActivity.GetString(Resource.String.configuration_menu_camera_direction), Resource.Drawable.icon_compass, false, false),

                new MenuData(ConfigurationTypeEnum.Other, KeyMenuVehicleSymbol, this.NaviFormActivity.GetString(Resource.String.configuration_menu_icon_number), Resource.Drawable.icon_emoji, false, false),
                new MenuData(ConfigurationTypeEnum.Other, KeyMenuVolume, this.NaviFormActivity.GetString(Resource.String.configuration_menu_volume), Resource.Drawable.icon_music_note, false, false), // 音量.
                new MenuData(ConfigurationTypeEnum.Other, KeyMenuHeadsetHookButtonUsage,  this.NaviFormActivity.GetString(Resource.String.configuration_menu_headset_hook_button_usage), Resource.Drawable.icon_voice, false, false) //音声操作設定.
            };
        }
        #endregion
    }
}
