/*
 * Switches the settings screen between its menu pages and keeps the rest of the screen in step
 * with the chosen page. SelectMenu loads a page's controls from the current settings, shows the
 * page through ChangeMenuViewFlipper, and records its category and key. It then masks the page if
 * needed and pushes the category and key to the menu adapter. SetMaskViewVisibility lays a mask
 * over pages that do not apply to the selected GNSS source, and over auto drive while auto drive
 * is disabled. The rear-hitch and smoothing sections wrap the loading of values in Disable/Enable
 * handler pairs, so loading a value does not echo back into the settings, and edits are saved in
 * the stored unit only when they differ from the stored value.
 */
using System;
using Aid.AgriBusConnect;
using Aid.Geometry;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;

namespace Aid.AgriBusNavi
{
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        /// <summary>
        /// Shows the page for key, or redisplays the current page when key is null or empty. An
        /// unknown key returns from inside the switch, so CurrentMenuKey, the mask and the adapter
        /// stay as they were; only the two plan notices have been hidden by then. For example,
        /// SelectMenu(KeyMenuTcpPort) loads the TCP values, shows ViewFlipperTcpPort, sets the Gnss
        /// category and title, stores the key, and finally recomputes the mask for the current GNSS
        /// source.
        /// </summary>
        public void SelectMenu(string key = null)
        {
            // Treating an empty string like null lets callers redraw the open page with its values
            // reloaded, for instance after a setting that affects it has changed.
            if (string.IsNullOrEmpty(key))
            {
                key = CurrentMenuKey;
            }
            // Both plan notices are hidden before the switch so that a notice shown for the
            // previous page does not carry over. Only the correction, vehicle symbol and headset
            // hook cases turn one back on.
            StandardPlanIsNeeded.Visibility = ViewStates.Gone;
            PaidPlanIsNeededForGnssCorrection.Visibility = ViewStates.Gone;
            switch (key)
            {
                // GNSS
                case KeyMenuGnssSource:
                    // Each Set*Value call loads that page's controls from the stored settings
                    // before the page is made visible, so the page never appears with stale
                    // values.
                    SetGnssSourceValue();
                    ChangeMenuViewFlipper(ViewFlipperGnssSource);
                    CurrentConfigurationType = ConfigurationTypeEnum.Gnss;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationGnss);
                    break;
                case KeyMenuConnectBluetoothGnss:
                    SetBluetoothDeviceValue();
                    ChangeMenuViewFlipper(ViewFlipperBluetoothDevice);
                    CurrentConfigurationType = ConfigurationTypeEnum.Gnss;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationGnss);
                    break;
                case KeyMenuUsbSerial:
                    SetUsbSerialValue();
                    ChangeMenuViewFlipper(ViewFlipperUsbSerial);
                    CurrentConfigurationType = ConfigurationTypeEnum.Gnss;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationGnss);
                    break;
                case KeyMenuTcpPort:
                    SetTcpPortValue();
                    ChangeMenuViewFlipper(ViewFlipperTcpPort);
                    CurrentConfigurationType = ConfigurationTypeEnum.Gnss;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationGnss);
                    break;
                case KeyMenuGnssCorrection:
                    // A plan of None or Standard only reveals the notice. The correction page is
                    // still loaded and shown, so nothing here blocks editing.
                    if (this.NaviService.AccountManager.MyPlan == PlanEnum.None || this.NaviService.AccountManager.MyPlan == PlanEnum.Standard)
                    {
                        PaidPlanIsNeededForGnssCorrection.Visibility = ViewStates.Visible;
                    }
                    SetGnssCorrectionValue();
                    ChangeMenuViewFlipper(ViewFlipperGnssCorrection);
                    // GNSS correction has its own category, unlike the four GNSS connection pages
                    // above, which all report ConfigurationTypeEnum.Gnss with the same toolbar
                    // title.
                    CurrentConfigurationType = ConfigurationTypeEnum.GnssCorrection;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationCorrectionGnss);
                    break;

                // IMU
                case KeyMenuInterpolate:
                    SetInterpolateValue();
                    ChangeMenuViewFlipper(ViewFlipperInterpolate);
                    CurrentConfigurationType = ConfigurationTypeEnum.Imu;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationIMU);
                    break;
                case KeyMenuAgriBusMounting:
                    SetAgriBusMountingValue();
                    ChangeMenuViewFlipper(ViewFlipperAgriBusMounting);
                    CurrentConfigurationType = ConfigurationTypeEnum.Imu;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationIMU);
                    break;
                case KeyMenuSmooting:
                    SetSmoothingValue();
                    ChangeMenuViewFlipper(ViewFlipperSmoothing);
                    CurrentConfigurationType = ConfigurationTypeEnum.Imu;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationIMU);
                    break;
                case KeyMenuAgriBusGyroCalibration:
                    SetAgriBusGyroCalibrationValue();
                    ChangeMenuViewFlipper(ViewFlipperAgriBusGyroCalibration);
                    CurrentConfigurationType = ConfigurationTypeEnum.Imu;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationIMU);
                    break;

                // Vehicle
                case KeyMenuAntennaPosition:
                    SetAntennaPositionValue();
                    ChangeMenuViewFlipper(ViewFlipperAntennaPosition);
                    CurrentConfigurationType = ConfigurationTypeEnum.Vehicle;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationVehicle);
                    break;

                case KeyMenuRearHitchRefPosition:
                    SetRearHitchRefPositionValue();
                    ChangeMenuViewFlipper(ViewFlipperRearHitchRefPosition);
                    CurrentConfigurationType = ConfigurationTypeEnum.Vehicle;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationVehicle);
                    break;

                // Operation
                case KeyMenuAutoSteer:
                    SetAutoSteerValue();
                    ChangeMenuViewFlipper(ViewFlipperAutoSteer);
                    CurrentConfigurationType = ConfigurationTypeEnum.AutoSteer;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationAutoSteer);
                    break;
                // Auto drive is filed under the AutoSteer category and title, so the adapter
                // treats both pages as one group.
                case KeyMenuAutoDrive:
                    SetAutoDriveValue();
                    ChangeMenuViewFlipper(ViewFlipperAutoDrive);
                    CurrentConfigurationType = ConfigurationTypeEnum.AutoSteer;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationAutoSteer);
                    break;

                // Implement
                case KeyMenuWorkWidthGuidaneInterval:
                    SetWorkWidthGuidaneIntervalValue();
                    ChangeMenuViewFlipper(ViewFlipperWorkWidthGuidanceInterval);
                    CurrentConfigurationType = ConfigurationTypeEnum.Implement;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationImplement);
                    break;
                case KeyMenuImplementCenterPosition:
                    SetImplementCenterPositionValue();
                    ChangeMenuViewFlipper(ViewFlipperImplementCenterPosition);
                    CurrentConfigurationType = ConfigurationTypeEnum.Implement;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationImplement);
                    break;
                case KeyMenuImplementNmeaOutput:
                    SetImplementNmeaOutputValue();
                    ChangeMenuViewFlipper(ViewFlipperImplementNmeaOutput);
                    CurrentConfigurationType = ConfigurationTypeEnum.Implement;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationImplement);
                    break;


                // Other settings
                case KeyMenuLightBar:
                    // No value refresh is done here for this page. For the show-map page, its
                    // radio selection is set once in InitShowMapView.
                    ChangeMenuViewFlipper(ViewFlipperLightBar);
                    CurrentConfigurationType = ConfigurationTypeEnum.Other;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationOthers);
                    break;
                case KeyMenuShowMap:
                    ChangeMenuViewFlipper(ViewFlipperShowMap);
                    CurrentConfigurationType = ConfigurationTypeEnum.Other;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationOthers);
                    break;
                case KeyMenuWorkTrack:
                    SetWorkTrackValue();
                    ChangeMenuViewFlipper(ViewFlipperWorkTrack);
                    CurrentConfigurationType = ConfigurationTypeEnum.Other;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationOthers);
                    break;
                case KeyMenuCameraDirection:
                    ChangeMenuViewFlipper(ViewFlipperCameraDirection);
                    CurrentConfigurationType = ConfigurationTypeEnum.Other;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationOthers);
                    break;
                case KeyMenuVehicleSymbol:
                    // This uses the same None/Standard test as the correction page, but it reveals
                    // StandardPlanIsNeeded instead. The page is still shown.
                    if (this.NaviService.AccountManager.MyPlan == PlanEnum.None || this.NaviService.AccountManager.MyPlan == PlanEnum.Standard)
                    {
                        StandardPlanIsNeeded.Visibility = ViewStates.Visible;
                    }
                    SetVehicleSymbolValue();
                    ChangeMenuViewFlipper(ViewFlipperVehicleSymbol);
                    CurrentConfigurationType = ConfigurationTypeEnum.Other;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationOthers);
                    break;
                case KeyMenuVolume:
                    SetVolumeValue();
                    ChangeMenuViewFlipper(ViewFlipperVolume);
                    CurrentConfigurationType = ConfigurationTypeEnum.Other;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationOthers);
                    break;
                case KeyMenuHeadsetHookButtonUsage:
                    if (this.NaviService.AccountManager.MyPlan == PlanEnum.None || this.NaviService.AccountManager.MyPlan == PlanEnum.Standard)
                    {
                        StandardPlanIsNeeded.Visibility = ViewStates.Visible;
                    }
                    SetHeadsetHookButtonUsageValue();
                    ChangeMenuViewFlipper(ViewFlipperHeadsetHookButtonUsage);
                    CurrentConfigurationType = ConfigurationTypeEnum.Other;
                    ToolbarTitle.Text = NaviFormActivity.GetString(Resource.String.ConfigurationOthers);
                    break;
                // This case sets neither CurrentConfigurationType nor the toolbar title, so the
                // previous page's category and title stay in place and are what the adapter
                // receives below.
                case KeyMenuConfiguration:
                    SetConfigurationValue();
                    ChangeMenuViewFlipper(ViewFlipperConfiguration);
                    break;
                default: return;
            }
            // The key is stored only after a recognized case has run. A later SelectMenu() with no
            // argument therefore reopens this page.
            this.CurrentMenuKey = key;

            SetIconBackgroundColor();

            // The mask depends on both this key and the current GNSS source, so it is recomputed
            // on every page change rather than once per source change.
            SetMaskViewVisibility(key);

            // The adapter gets the category and the selected key before NotifyDataSetChanged, so
            // the redraw highlights the right group and entry.
            this.MenuAdapter.CurrentConfigurationType = this.CurrentConfigurationType;
            this.MenuAdapter.SelectedKey = this.CurrentMenuKey;
            this.MenuAdapter.NotifyDataSetChanged();

            this.NaviFormActivity.ResumeScreenSettings();
        }
        /// <summary>
        /// GNSSソースに対して設定できないメインメニューにマスクを掛ける
        /// </summary>
        /// <param name="key"></param>
        private void SetMaskViewVisibility(string key)
        {
            // The mask view is looked up again on each call through the static
            // NaviApplication.NaviFormActivity, not through this instance's NaviFormActivity
            // field.
            View maskView = NaviApplication.NaviFormActivity.FindViewById<View>(Resource.Id.setting_mask);
            // Each source lists the pages that are masked. Every other key gets Gone. A source not
            // listed here hits the default case and leaves the mask's visibility as it was before
            // the call.
            switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                //Mtk互換NMEAリーダ
                case GnssSourceEnum.MtkNmeaReader:
                    switch (key)
                    {
                        case KeyMenuConnectBluetoothGnss:  //Bluetooth機器
                        case KeyMenuUsbSerial:  //USBシリアルポート
                        case KeyMenuAutoSteer:  //オートステアの設定
                        case KeyMenuTcpPort:  //TCPポート
                        case KeyMenuAgriBusMounting:  //AgriBus-NAVI本体の取り付け角度
                        case KeyMenuAgriBusGyroCalibration:  //ジャイロキャリブレーション
                        case KeyMenuImplementNmeaOutput: //アプリ作成者向け情報
                            maskView.Visibility = ViewStates.Visible;
                            break;
                        default:
                            maskView.Visibility = ViewStates.Gone;
                            break;
                    }
                    break;
                //Mtk準拠NMEAリーダ
                case GnssSourceEnum.MtkCompliantNmeaReader:
                // These three sources share one rule set. Only the nested check under
                // KeyMenuImplementNmeaOutput tells them apart.
                case GnssSourceEnum.CsvInputReader:
                case GnssSourceEnum.NmeaOut:
                    switch (key)
                    {
                        case KeyMenuUsbSerial:  //USBシリアルポート
                        case KeyMenuTcpPort:  //TCPポート
                        case KeyMenuInterpolate: //IMUの設定
                            maskView.Visibility = ViewStates.Visible;
                            break;
                        case KeyMenuImplementNmeaOutput: //アプリ作成者向け情報
                            // Among the three grouped sources, only CsvInputReader leaves the
                            // developer-information page usable. For example, NmeaOut with
                            // KeyMenuImplementNmeaOutput gives Visible, while CsvInputReader with
                            // the same key gives Gone.
                            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.CsvInputReader)
                            {
                                maskView.Visibility = ViewStates.Visible;   //CSVファイル以外で使用不可
                            }
                            else
                            {
                                maskView.Visibility = ViewStates.Gone;
                            }
                            break;
                        default:
                            maskView.Visibility = ViewStates.Gone;
                            break;
                    }
                    break;
                //独自NMEAリーダ
                case GnssSourceEnum.AgriBusNmeaReader:
                    switch (key)
                    {
                        case KeyMenuUsbSerial:  //USBシリアルポート
                        case KeyMenuTcpPort:  //TCPポート
                        case KeyMenuInterpolate: //IMUの設定
                        case KeyMenuAutoSteer:  //オートステアの設定
                        case KeyMenuImplementNmeaOutput: //アプリ作成者向け情報
                            maskView.Visibility = ViewStates.Visible;
                            break;
                        default:
                            maskView.Visibility = ViewStates.Gone;
                            break;
                    }
                    break;
                //USBシリアルGNSS受信機
                case GnssSourceEnum.SerialGnssReceiver:
                    switch (key)
                    {
                        case KeyMenuUsbSerial:  //USBシリアルポート
                        case KeyMenuAgriBusMounting:  //AgriBus-NAVI本体の取り付け角度
                        case KeyMenuAgriBusGyroCalibration:  //ジャイロキャリブレーション
                        case KeyMenuAutoSteer:  //オートステアの設定
                        case KeyMenuTcpPort:  //TCPポート
                        case KeyMenuImplementNmeaOutput: //アプリ作成者向け情報
                            maskView.Visibility = ViewStates.Visible;
                            break;
                        default:
                            maskView.Visibility = ViewStates.Gone;
                            break;
                    }
                    break;
                //Bluetooth GNSS受信機
                case GnssSourceEnum.BluetoothGnssReceiver:
                    switch (key)
                    {
                        case KeyMenuConnectBluetoothGnss:  //Bluetooth機器
                        case KeyMenuAgriBusMounting:  //AgriBus-NAVI本体の取り付け角度
                        case KeyMenuAgriBusGyroCalibration:  //ジャイロキャリブレーション
                        case KeyMenuAutoSteer:  //オートステアの設定
                        case KeyMenuTcpPort:  //TCPポート
                        case KeyMenuImplementNmeaOutput: //アプリ作成者向け情報
                            maskView.Visibility = ViewStates.Visible;
                            break;
                        default:
                            maskView.Visibility = ViewStates.Gone;
                            break;
                    }
                    break;
                //USBシリアルGNSS受信機
                case GnssSourceEnum.UsbSerialGnssReceiver:
                    switch (key)
                    {
                        case KeyMenuConnectBluetoothGnss:  //Bluetooth機器
                        case KeyMenuAgriBusMounting:  //AgriBus-NAVI本体の取り付け角度
                        case KeyMenuAgriBusGyroCalibration:  //ジャイロキャリブレーション
                        case KeyMenuAutoSteer:  //オートステアの設定
                        case KeyMenuUsbSerial:  //USBシリアルポート
                        case KeyMenuImplementNmeaOutput: //アプリ作成者向け情報
                            maskView.Visibility = ViewStates.Visible;
                            break;
                        default:
                            maskView.Visibility = ViewStates.Gone;
                            break;
                    }
                    break;
                // gNALIS masks the most pages (13 keys), including vehicle-related and feedback
                // pages such as antenna position, smoothing and the vehicle symbol.
                case GnssSourceEnum.gNALIS:
                    switch (key)
                    {
                        case KeyMenuUsbSerial:  //USBシリアルポート
                        case KeyMenuAutoSteer:  //オートステアの設定
                        case KeyMenuWorkTrack:  //合図間隔設定
                        case KeyMenuTcpPort:  //TCPポート
                        case KeyMenuInterpolate: //IMUの設定
                        case KeyMenuAgriBusMounting:  //AgriBus-NAVI本体の取り付け角度
                        case KeyMenuAntennaPosition:  //アンテナ位置
                        case KeyMenuSmooting:  //平滑化の設定
                        case KeyMenuAgriBusGyroCalibration:  //ジャイロキャリブレーション
                        case KeyMenuHeadsetHookButtonUsage:  //4極ジャック利用方法
                        case KeyMenuWorkWidthGuidaneInterval: //作業幅ガイダンスと案内間隔
                        case KeyMenuVehicleSymbol:  //車両アイコン
                        case KeyMenuImplementNmeaOutput: //アプリ作成者向け情報
                            maskView.Visibility = ViewStates.Visible;
                            break;
                        default:
                            maskView.Visibility = ViewStates.Gone;
                            break;
                    }
                    break;
                default:
                    break;
            }
            // This runs after the source switch, so for auto drive the enabled flag alone decides,
            // whatever the source. For example, AutoDriveEnabled false gives Visible under any
            // GNSS source.
            if (key == KeyMenuAutoDrive)
            {
                maskView.Visibility = NaviService.NaviSettings.BasicSettings.AutoDriveEnabled ? ViewStates.Gone : ViewStates.Visible;
            }
        }
        /// <summary>
        /// Keeps exactly one page visible, tracked in CurrentMenuView. The swap is posted with
        /// RunOnUiThread. It runs at once when called on the UI thread; otherwise it runs later,
        /// after the caller has moved on.
        /// </summary>
        private void ChangeMenuViewFlipper(View layout)
        {
            NaviFormActivity.RunOnUiThread(() =>
            {
                // On the first call no page has been shown yet, so there is nothing to hide.
                if (this.CurrentMenuView != null)
                {
                    this.CurrentMenuView.Visibility = ViewStates.Gone;
                }

                this.CurrentMenuView = layout;
                this.CurrentMenuView.Visibility = ViewStates.Visible;

            });
        }
        #region RearHitchRefPositionMenu
        /// <summary>
        /// The three coordinates of the rear hitch reference are shown in the user's
        /// size-and-position unit, not in the stored unit.
        /// </summary>
        private NumericalEditText RearHitchRefPositionXEditText { get; set; }
        private NumericalEditText RearHitchRefPositionYEditText { get; set; }
        private NumericalEditText RearHitchRefPositionZEditText { get; set; }
        /// <summary>
        /// Binds the three fields and sets their unit labels. This must run before
        /// SetRearHitchRefPositionValue or the Enable/Disable pair, because those use the
        /// properties without null checks.
        /// </summary>
        private void InitRearHitchRefPositionView()
        {
            var layout = this.ViewFlipperRearHitchRefPosition;
            this.RearHitchRefPositionXEditText = layout.FindViewById<NumericalEditText>(Resource.Id.setting_vehicle_rear_hitch_ref_position_x);
            this.RearHitchRefPositionXEditText.Unit = NaviService.NaviSettings.SizeAndPositionUnitText;
            this.RearHitchRefPositionYEditText = layout.FindViewById<NumericalEditText>(Resource.Id.setting_vehicle_rear_hitch_ref_position_y);
            this.RearHitchRefPositionYEditText.Unit = NaviService.NaviSettings.SizeAndPositionUnitText;
            this.RearHitchRefPositionZEditText = layout.FindViewById<NumericalEditText>(Resource.Id.setting_vehicle_rear_hitch_ref_position_z);
            this.RearHitchRefPositionZEditText.Unit = NaviService.NaviSettings.SizeAndPositionUnitText;
        }
        /// <summary>
        /// Enable adds one subscription per field each time it is called. It has to stay paired
        /// with DisableRearHitchRefPositionEventHandler, or the handler would run more than once
        /// per edit.
        /// </summary>
        private void EnableRearHitchRefPositionEventHandler()
        {
            this.RearHitchRefPositionXEditText.AfterTextChanged += RearHitchRefPosition_XYZEditText_AfterTextChanged;
            this.RearHitchRefPositionYEditText.AfterTextChanged += RearHitchRefPosition_XYZEditText_AfterTextChanged;
            this.RearHitchRefPositionZEditText.AfterTextChanged += RearHitchRefPosition_XYZEditText_AfterTextChanged;
        }
        private void DisableRearHitchRefPositionEventHandler()
        {
            this.RearHitchRefPositionXEditText.AfterTextChanged -= RearHitchRefPosition_XYZEditText_AfterTextChanged;
            this.RearHitchRefPositionYEditText.AfterTextChanged -= RearHitchRefPosition_XYZEditText_AfterTextChanged;
            this.RearHitchRefPositionZEditText.AfterTextChanged -= RearHitchRefPosition_XYZEditText_AfterTextChanged;
        }
        private void SetRearHitchRefPositionValue()
        {
            // The handler is detached while values are written. Otherwise setting X would fire it
            // while Y and Z still hold old values, and it could save a mixed vector.
            this.DisableRearHitchRefPositionEventHandler();
            var value = NaviService.NaviSettings.CurrentVehicleSetting.RearHitchRefPosition;
            // Stored values are converted for display with GetSizeAndPositionFrom. The handler
            // applies GetMetricSizeAndPositionFrom to turn edits back into the stored unit.
            this.RearHitchRefPositionXEditText.Value = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(value.X);
            this.RearHitchRefPositionYEditText.Value = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(value.Y);
            this.RearHitchRefPositionZEditText.Value = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(value.Z);
            // The limits go through the same conversion as the values. X and Y range over
            // GetSizeAndPositionFrom(-100) to GetSizeAndPositionFrom(100), and Z starts at
            // GetSizeAndPositionFrom(0), so Z cannot go below zero.
            var minX = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(-100d);
            var minY = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(-100d);
            var minZ = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(0d);
            RearHitchRefPositionXEditText.MinValue = minX;
            RearHitchRefPositionYEditText.MinValue = minY;
            RearHitchRefPositionZEditText.MinValue = minZ;
            var maxX = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(100d);
            var maxY = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(100d);
            var maxZ = (float)NaviService.NaviSettings.GetSizeAndPositionFrom(100d);
            RearHitchRefPositionXEditText.MaxValue = maxX;
            RearHitchRefPositionYEditText.MaxValue = maxY;
            RearHitchRefPositionZEditText.MaxValue = maxZ;
            this.EnableRearHitchRefPositionEventHandler();
        }
        /// <summary>
        /// One handler serves all three fields. It reads X, Y and Z every time instead of looking
        /// at sender, so an edit to any field saves a complete vector.
        /// </summary>
        private void RearHitchRefPosition_XYZEditText_AfterTextChanged(object sender, EventArgs ev)
        {
            try
            {
                var x = this.RearHitchRefPositionXEditText.Value;
                x = NaviService.NaviSettings.GetMetricSizeAndPositionFrom(x);
                var y = this.RearHitchRefPositionYEditText.Value;
                y = NaviService.NaviSettings.GetMetricSizeAndPositionFrom(y);
                var z = this.RearHitchRefPositionZEditText.Value;
                z = NaviService.NaviSettings.GetMetricSizeAndPositionFrom(z);
                var doc = NaviService.NaviSettings.CurrentVehicleSetting;
                // The comparison is done in the stored unit. Only a change in at least one
                // coordinate creates a new Vector3 and calls SetRearHitchRefPosition, so
                // re-entering the same number saves nothing.
                if (x != doc.RearHitchRefPosition.X ||
                    y != doc.RearHitchRefPosition.Y ||
                    z != doc.RearHitchRefPosition.Z)
                {
                    var value = new Vector3(x, y, z);
                    NaviService.NaviSettings.CurrentVehicleSetting.SetRearHitchRefPosition(value);
                    // The menu list is refreshed on the UI thread, since this handler can write
                    // while the list still shows the old hitch position. A null activity or
                    // adapter skips the refresh but not the save.
                    NaviFormActivity?.RunOnUiThread(() => { this.MenuAdapter?.NotifyDataSetChanged(); });
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is reported through App Center Crashes and then swallowed. If the
                // throw came before SetRearHitchRefPosition, the stored position is unchanged.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null);
            }
        }
        #endregion
        #region ShowMenu
        /// <summary>
        /// Three fixed map opacities are offered. They map to alpha 0, 128 and 255 in
        /// BasicSettings.ShowMapAlpha.
        /// </summary>
        private RadioGroup ShowMapRadioGroup { get; set; }
        private RadioButton ShowMap0 { get; set; }
        private RadioButton ShowMap50 { get; set; }
        private RadioButton ShowMap100 { get; set; }
        private void InitShowMapView()
        {
            var layout = this.ViewFlipperShowMap;
            this.ShowMapRadioGroup = layout.FindViewById<RadioGroup>(Resource.Id.setting_show_map_radiogroup);
            // The handler is attached before the initial radio button is checked, so that initial
            // check can reach ShowMapCheckedChange. That is harmless when the stored alpha already
            // matches, because the handler writes only on a difference.
            this.ShowMapRadioGroup.CheckedChange += ShowMapCheckedChange;
            this.ShowMap0 = layout.FindViewById<RadioButton>(Resource.Id.setting_show_map_0);
            this.ShowMap50 = layout.FindViewById<RadioButton>(Resource.Id.setting_show_map_50);
            this.ShowMap100 = layout.FindViewById<RadioButton>(Resource.Id.setting_show_map_100);
            // Only the exact values 0, 128 and 255 select their own button. Any other stored
            // alpha, for example 64, falls to default and checks the 0% button.
            switch (NaviService.NaviSettings.BasicSettings.ShowMapAlpha)
            {
                case 0:
                    ShowMap0.Checked = true;
                    break;
                case 128:
                    ShowMap50.Checked = true;
                    break;
                case 255:
                    ShowMap100.Checked = true;
                    break;
                default:
                    ShowMap0.Checked = true;
                    break;
            }
        }
        /// <summary>
        /// Turns the checked radio id back into an alpha. An id outside the three listed leaves
        /// value at 0.
        /// </summary>
        void ShowMapCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            int value = 0;
            switch (e.CheckedId)
            {
                case Resource.Id.setting_show_map_0:
                    value = 0;
                    break;
                case Resource.Id.setting_show_map_50:
                    value = 128;
                    break;
                case Resource.Id.setting_show_map_100:
                    value = 255;
                    break;
            }
            // The setting is written only when the chosen alpha differs from the stored one. For
            // example, checking the 50% button while 128 is stored writes nothing.
            if (value != NaviService.NaviSettings.BasicSettings.ShowMapAlpha)
            {
                NaviService.NaviSettings.BasicSettings.ShowMapAlpha = value;
            }
        }
        #endregion
        #region Smoothingビュー
        /// <summary>
        /// 進行方位の平滑化設定レイアウト
        /// </summary>
        private RelativeLayout HeadingLowPassRatioLayout { get; set; }
        /// <summary>
        /// ピッチ、ロール、上下の加速度の平滑化設定レンアウト
        /// </summary>
        private RelativeLayout AccelLowPassRatioLayout { get; set; }
        /// <summary>
        /// ピッチ、ロール、ヨーのジャイロの平滑化設定レイアウト
        /// </summary>
        private RelativeLayout GyroLowPassRatioLayout { get; set; }
        /// <summary>
        /// 進行方位の平滑化係数エディット
        /// </summary>
        private NumericalEditText SmoothingHeadingLowPassRatioEditText { get; set; }
        /// <summary>
        /// ピッチ、ロール、上下の加速度の平滑化設定エディット
        /// </summary>
        private NumericalEditText SmoothingAccelLowPassRatioEditText { get; set; }
        /// <summary>
        /// ピッチ、ロール、ヨーのジャイロの平滑化設定エディット
        /// </summary>
        private NumericalEditText SmoothingGyroLowPassRatioEditText { get; set; }
        /// <summary>
        /// 進行方位の平滑化のシークバー
        /// </summary>
        private SeekBar SmoothingHeadingLowPassRatioSeekbar { get; set; }
        /// <summary>
        /// ピッチ、ロール、上下の加速度の平滑化のシークバー
        /// </summary>
        private SeekBar SmoothingAccelLowPassRatioSeekbar { get; set; }
        /// <summary>
        /// ピッチ、ロール、ヨーのジャイロの平滑化のシークバー
        /// </summary>
        private SeekBar SmoothingGyroLowPassRatioSeekbar { get; set; }
        /// <summary>
        /// 進行方位の平滑化の増やすボタン
        /// </summary>
        private ImageView SmoothingHeadingLowPassRatioIncrease { get; set; }
        /// <summary>
        /// 進行方位の平滑化の減らすボタン
        /// </summary>
        private ImageView SmoothingHeadingLowPassRatioDecrease { get; set; }
        /// <summary>
        /// ピッチ、ロール、上下の加速度の平滑化の増やすボタン
        /// </summary>
        private ImageView SmoothingAccelLowPassRatioIncrease { get; set; }
        /// <summary>
        /// ピッチ、ロール、上下の加速度の平滑化の減らすボタン
        /// </summary>
        private ImageView SmoothingAccelLowPassRatioDecrease { get; set; }
        /// <summary>
        /// ピッチ、ロール、ヨーのジャイロの平滑化の増やすボタン
        /// </summary>
        private ImageView SmoothingGyroLowPassRatioIncrease { get; set; }
        /// <summary>
        /// ピッチ、ロール、ヨーのジャイロの平滑化の減らすボタン
        /// </summary>
        private ImageView SmoothingGyroLowPassRatioDecrease { get; set; }
        /// <summary>
        /// 規定値のボタン
        /// </summary>
        private Button SmoothingSetDefaultValueButton { get; set; }
        /// <summary>
        /// 入力を優先してシークバーのフィードバックを防ぐフラグ
        /// </summary>
        private bool SmoothingSeekbarPreventFeedback { get; set; }
        /// <summary>
        /// 平滑化の注意メッセージ
        /// </summary>
        private TextView SmoothingCautionMessage { get; set; }
        /// <summary>
        /// 加速度制限のスイッチ
        /// </summary>
        private SwitchCompat SmoothingAccelLimitSwitch { get; set; }
        /// <summary>
        /// 平滑化のビュー初期化
        /// </summary>
        private void InitSmoothingView()
        {
            // Controls are looked up once here, together with the click and switch handlers that
            // are never detached. The edit texts and seekbars get their handlers in
            // EnableSmoothingEventHander, so those can be switched off while values are loaded.
            var layout = this.ViewFlipperSmoothing;
            this.HeadingLowPassRatioLayout = layout.FindViewById<RelativeLayout>(Resource.Id.setting_heading_lowpass);
            this.AccelLowPassRatioLayout = layout.FindViewById<RelativeLayout>(Resource.Id.setting_aclel_lowpass);
            this.GyroLowPassRatioLayout = layout.FindViewById<RelativeLayout>(Resource.Id.setting_gyro_lowpass);
            this.SmoothingHeadingLowPassRatioEditText = layout.FindViewById<NumericalEditText>(Resource.Id.setting_heading_lowpass_ratio_edittext);
            this.SmoothingAccelLowPassRatioEditText = layout.FindViewById<NumericalEditText>(Resource.Id.setting_accel_lowpass_ratio_edittext);
            this.SmoothingGyroLowPassRatioEditText = layout.FindViewById<NumericalEditText>(Resource.Id.setting_gyro_lowpass_ratio_edittext);
            this.SmoothingHeadingLowPassRatioIncrease = layout.FindViewById<ImageView>(Resource.Id.setting_heading_lowpass_ratio_increase);
            // All six increase/decrease buttons share SmoothingInDecreaseSeekbar, so that handler
            // has to tell which ratio and which direction from the sender.
            this.SmoothingHeadingLowPassRatioIncrease.Click += this.SmoothingInDecreaseSeekbar;
            this.SmoothingHeadingLowPassRatioDecrease = layout.FindViewById<ImageView>(Resource.Id.setting_heading_lowpass_ratio_decrease);
            this.SmoothingHeadingLowPassRatioDecrease.Click += this.SmoothingInDecreaseSeekbar;
            this.SmoothingAccelLowPassRatioIncrease = layout.FindViewById<ImageView>(Resource.Id.setting_aclel_lowpass_ratio_increase);
            this.SmoothingAccelLowPassRatioIncrease.Click += this.SmoothingInDecreaseSeekbar;
            this.SmoothingAccelLowPassRatioDecrease = layout.FindViewById<ImageView>(Resource.Id.setting_aclel_lowpass_ratio_decrease);
            this.SmoothingAccelLowPassRatioDecrease.Click += this.SmoothingInDecreaseSeekbar;
            this.SmoothingGyroLowPassRatioIncrease = layout.FindViewById<ImageView>(Resource.Id.setting_gyro_lowpass_ratio_increase);
            this.SmoothingGyroLowPassRatioIncrease.Click += this.SmoothingInDecreaseSeekbar;
            this.SmoothingGyroLowPassRatioDecrease = layout.FindViewById<ImageView>(Resource.Id.setting_gyro_lowpass_ratio_decrease);
            this.SmoothingGyroLowPassRatioDecrease.Click += this.SmoothingInDecreaseSeekbar;
            // The seekbars are only bound here. Their StopTrackingTouch handler is attached in
            // EnableSmoothingEventHander, so a change is reported when the finger is lifted, not
            // for each progress step.
            this.SmoothingHeadingLowPassRatioSeekbar = layout.FindViewById<SeekBar>(Resource.Id.setting_heading_lowpass_seekbar);
            this.SmoothingAccelLowPassRatioSeekbar = layout.FindViewById<SeekBar>(Resource.Id.setting_aclel_lowpass_seekbar);
            this.SmoothingGyroLowPassRatioSeekbar = layout.FindViewById<SeekBar>(Resource.Id.setting_gyro_lowpass_seekbar);
            this.SmoothingSetDefaultValueButton = layout.FindViewById<Button>(Resource.Id.setting_lowpass_set_default_value_button);
            // The default-value button is wired once and is not part of the Enable/Disable pair,
            // so it stays active while the other smoothing handlers are detached.
            this.SmoothingSetDefaultValueButton.Click += Smoothing_Button_Click;
            this.SmoothingCautionMessage = layout.FindViewById<TextView>(Resource.Id.smoothingCautionMessage);
            this.SmoothingAccelLimitSwitch = layout.FindViewById<SwitchCompat>(Resource.Id.setting_accel_limit_switch);
            this.SmoothingAccelLimitSwitch.CheckedChange += this.SmoothingAccelLimitSwitch_CheckedChange;
        }
        /// <summary>
        /// 平滑化イベントハンドラを有効化
        /// </summary>
        private void EnableSmoothingEventHander()
        {
            // This is the counterpart of DisableSmoothingEventHander. Each call adds another
            // subscription, so the two must stay balanced around any code that writes to these
            // controls.
            this.SmoothingHeadingLowPassRatioEditText.AfterTextChanged += this.Smoothing_EditText_AfterTextChanged;
            this.SmoothingAccelLowPassRatioEditText.AfterTextChanged += this.Smoothing_EditText_AfterTextChanged;
            this.SmoothingGyroLowPassRatioEditText.AfterTextChanged += this.Smoothing_EditText_AfterTextChanged;
            this.SmoothingHeadingLowPassRatioSeekbar.StopTrackingTouch += this.SmoothingSeekBarStopTrackingTouch;
            this.SmoothingAccelLowPassRatioSeekbar.StopTrackingTouch += this.SmoothingSeekBarStopTrackingTouch;
            this.SmoothingGyroLowPassRatioSeekbar.StopTrackingTouch += this.SmoothingSeekBarStopTrackingTouch;
            this.SmoothingAccelLimitSwitch.CheckedChange += this.SmoothingAccelLimitSwitch_CheckedChange;

        }
        /// <summary>
        /// 平滑化イベントハンドラを無効化
        /// </summary>
        private void DisableSmoothingEventHander()
        {
            // Removes the handlers that Enable adds, so that writing edit text values, seekbar
            // progress or the switch state from settings does not run them. Removing a handler
            // that is not attached does nothing.
            this.SmoothingHeadingLowPassRatioEditText.AfterTextChanged -= this.Smoothing_EditText_AfterTextChanged;
            this.SmoothingAccelLowPassRatioEditText.AfterTextChanged -= this.Smoothing_EditText_AfterTextChanged;
            this.SmoothingGyroLowPassRatioEditText.AfterTextChanged -= this.Smoothing_EditText_AfterTextChanged;
            this.SmoothingHeadingLowPassRatioSeekbar.StopTrackingTouch -= this.SmoothingSeekBarStopTrackingTouch;
            this.SmoothingAccelLowPassRatioSeekbar.StopTrackingTouch -= this.SmoothingSeekBarStopTrackingTouch;
            this.SmoothingGyroLowPassRatioSeekbar.StopTrackingTouch -= this.SmoothingSeekBarStopTrackingTouch;
            this.SmoothingAccelLimitSwitch.CheckedChange -= this.SmoothingAccelLimitSwitch_CheckedChange;
        }
        #endregion
    }
}
