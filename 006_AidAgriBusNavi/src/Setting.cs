/*
 * Handles two pages of the navigation settings screen: gyro drift calibration and device mounting
 * attitude. Each page's Init method finds its views inside a ScrollView and attaches the button
 * and spinner handlers. The mounting Init also builds the label arrays that
 * SetAgriBusMountingValue later passes to ArrayAdapters, so the Init methods must run before any
 * Set, Enable or Disable call. Set methods detach the EditText text handlers, load values from
 * NaviService.NaviSettings.CurrentImuSetting and reattach the handlers. After that, gyro edits
 * flow back through SaveAgriBusGyroCalibrationValue. The measure buttons first check
 * BluetoothSppService.IsConnected and show a toast when it is false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Aid.AgriBusCore;
using Aid.Geometry;
using Aid.Utility;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using AndroidX.CardView.Widget;
using Android.Views.Animations;
using AndroidX.ViewPager2.Widget;
using AidGeoInfoView;
using AndroidX.Fragment.App;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 設定
    /// </summary>
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        /// <summary>
        /// AgriBusジャイロ補正角度最大値
        /// </summary>
        private const float AgriBusGyroCalibrationMaxAngleValue = 15;

        /// <summary>
        /// AgriBusジャイロ補正角度最小値
        /// </summary>
        private const float AgriBusGyroCalibrationMinAngleValue = -15;

        /// <summary>
        /// AgriBus取付角度最大値
        /// </summary>
        private const float AgriBusMountingMaxAngleValue = 85;

        /// <summary>
        /// AgriBus取付角度最小値
        /// </summary>
        private const float AgriBusMountingMinAngleValue = -85;

        /// <summary>
        /// アンテナ位置最大値（X）
        /// </summary>
        private const float AntennaPositionMaxPositionValueX = 100;

        /// <summary>
        /// アンテナ位置最大値（Y）
        /// </summary>
        private const float AntennaPositionMaxPositionValueY = 100;

        /// <summary>
        /// アンテナ位置最大値（Z）
        /// </summary>
        private const float AntennaPositionMaxPositionValueZ = 100;

        /// <summary>
        /// アンテナ位置最小値（X）
        /// </summary>
        private const float AntennaPositionMinPositionValueX = -100;

        /// <summary>
        /// アンテナ位置最小値（Y）
        /// </summary>
        private const float AntennaPositionMinPositionValueY = -100;

        /// <summary>
        /// アンテナ位置最小値（Z）
        /// </summary>
        private const float AntennaPositionMinPositionValueZ = 0;

        /// <summary>
        /// アンテナ位置角度最大値
        /// </summary>
        private const float AntennaPositionMaxAngleValue = 180;

        /// <summary>
        /// アンテナ位置角度最小値
        /// </summary>
        private const float AntennaPositionMinAngleValue = -180;

        /// <summary>
        /// 自動操舵使用時の最高車速（作業時）[m/s]
        /// </summary>
        private const float AutoDriveMaxVehicleSpeedOnWorking = 4.0f;

        /// <summary>
        /// 自動操舵使用時の最高車速（移動時）[m/s]
        /// </summary>
        private const float AutoDriveMaxVehicleSpeedOnMoving = 2.0f;

        /// <summary>
        /// 自動操舵比率最大値
        /// </summary>
        private const int AutoDriveMaxRatioValue = 100;

        /// <summary>
        /// 自動操舵比率最小値
        /// </summary>
        private const int AutoDriveMinRatioValue = 0;

        /// <summary>
        /// 車両軸距最大値
        /// </summary>
        private const double AutoSteerMaxWheelBaseValue = 10.0;

        /// <summary>
        /// 車両軸距最小値
        /// </summary>
        private const double AutoSteerMinWheelBaseValue = 0.1;

        /// <summary>
        /// 視点オフセット距離最大値
        /// </summary>
        private const double AutoSteerMaxSightPointOffsetValue = 15.0;

        /// <summary>
        /// 視点オフセット距離最小値
        /// </summary>
        private const double AutoSteerMinSightPointOffsetValue = 0.1;

        /// <summary>
        /// 自動操舵角度（作業時）最大値
        /// </summary>
        private const double AutoSteerMaxAngleOnWorkingValue = 90.0;

        /// <summary>
        /// 自動操舵角度（作業時）最小値
        /// </summary>
        private const double AutoSteerMinAngleOnWorkingValue = -90.0;

        /// <summary>
        /// 不感帯（移動時）最大値
        /// </summary>
        private const double AutoSteerMaxDeadZoneValue = 12.0;

        /// <summary>
        /// 不感帯（移動時）最小値
        /// </summary>
        private const double AutoSteerMinDeadZoneValue = -12.0;

        /// <summary>
        /// 予測時間最大値
        /// </summary>
        private const double AutoSteerMaxForecastingTimeValue = 5.0;

        /// <summary>
        /// 予測時間最小値
        /// </summary>
        private const double AutoSteerMinForecastingTimeValue = 0.0;

        /// <summary>
        /// 自動操舵比率最大値
        /// </summary>
        private const int AutoSteerMaxSeekBarRatio = 100;

        /// <summary>
        /// 自動操舵比率最小値
        /// </summary>
        private const int AutoSteerMinSeekBarRatio = 0;

        /// <summary>
        /// NaviForm画面
        /// </summary>
        private NaviFormActivity NaviFormActivity { set; get; }

        /// <summary>
        /// AgriBusNaviサービス
        /// </summary>
        private AgriBusNaviService NaviService { set; get; }

        /// <summary>
        /// ブルートゥースアダプタ
        /// </summary>
        private BluetoothAdapter BluetoothAdapter;

        /// <summary>
        /// Bluetoothブロードキャスト受信機
        /// </summary>
        private BluetoothBroadcastReceiver _BluetoothBroadcastReceiver;

        /// <summary>
        /// 設定画面の右側リストのアダプタ
        /// </summary>
        private MenuRecyclerViewAdapter MenuAdapter { set; get; }

        #region AgriBusジャイロ補正

        /// <summary>
        /// AgriBusジャイロ補正Viewヘルパー
        /// </summary>
        private Android.Widget.ScrollView ViewFlipperAgriBusGyroCalibration { set; get; }

        /// <summary>
        /// 計測ボタン
        /// </summary>
        private Android.Widget.Button AgriBusGyroCalibrationMeasureButton { set; get; }

        /// <summary>
        /// ジャイロ補正角（ヨー）EditText
        /// </summary>
        private NumericalEditText AgriBusGyroCalibrationYawEditText { set; get; }

        /// <summary>
        /// ジャイロ補正角（ロール）EditText
        /// </summary>
        private NumericalEditText AgriBusGyroCalibrationRollEditText { set; get; }

        /// <summary>
        /// ジャイロ補正角（ピッチ）EditText
        /// </summary>
        private NumericalEditText AgriBusGyroCalibrationPitchEditText { set; get; }

        /// <summary>
        /// 注意メッセージTextView
        /// </summary>
        private Android.Widget.TextView AgriBusGyroCalibrationCautionMessage { set; get; }

        #endregion


        #region メニュー所属データ構造体

        /// <summary>
        /// 設定セクション情報
        /// </summary>
        private List<NaviSettingsBase> ConfigurationSettings;

        #endregion


        #region AgriBusジャイロ補正

        /// <summary>
        /// ジャイロ補正項目の初期化
        /// </summary>
        private void InitAgriBusGyroCalibrationView()
        {
            //  ジャイロ補正項目の取得
            Android.Widget.ScrollView agriBusGyroCalibrationView = ViewFlipperAgriBusGyroCalibration;

            //  計測ボタン
            AgriBusGyroCalibrationMeasureButton = agriBusGyroCalibrationView.FindViewById<Android.Widget.Button>(Resource.Id.settingAgirBusGyroCalibrationMeasureButton);
            // The click handler is attached once here, not in
            // EnableAgriBusGyroCalibrationEventHander, so it stays attached while the EditText
            // handlers are toggled off and on. By C# event rules, running this Init a second time
            // adds a second subscription, and one click then runs
            // AgriBusGyroCalibration_Button_Click twice.
            AgriBusGyroCalibrationMeasureButton.Click += AgriBusGyroCalibration_Button_Click;

            //  ジャイロ補正角（ヨー）（ロール）（ピッチ）EditText
            AgriBusGyroCalibrationYawEditText = agriBusGyroCalibrationView.FindViewById<NumericalEditText>(Resource.Id.settingAgirBusGyroCalibrationYawDriftTextView);
            // The roll and pitch fields are found by id in the same ScrollView as yaw.
            // FindViewById returns null when the layout has no view with that id, and the MinValue
            // and MaxValue assignments below would then throw a NullReferenceException.
            AgriBusGyroCalibrationRollEditText = agriBusGyroCalibrationView.FindViewById<NumericalEditText>(Resource.Id.settingAgirBusGyroCalibrationRollDriftTextView);
            AgriBusGyroCalibrationPitchEditText = agriBusGyroCalibrationView.FindViewById<NumericalEditText>(Resource.Id.settingAgirBusGyroCalibrationPitchDriftTextView);
            // All three gyro fields get the same range, -15 to 15, from
            // AgriBusGyroCalibrationMinAngleValue and AgriBusGyroCalibrationMaxAngleValue. The
            // ranges are set here, before SetAgriBusGyroCalibrationValue or a measurement writes
            // any value into the fields.
            AgriBusGyroCalibrationYawEditText.MinValue = AgriBusGyroCalibrationMinAngleValue;
            AgriBusGyroCalibrationRollEditText.MinValue = AgriBusGyroCalibrationMinAngleValue;
            AgriBusGyroCalibrationPitchEditText.MinValue = AgriBusGyroCalibrationMinAngleValue;
            AgriBusGyroCalibrationYawEditText.MaxValue = AgriBusGyroCalibrationMaxAngleValue;
            AgriBusGyroCalibrationRollEditText.MaxValue = AgriBusGyroCalibrationMaxAngleValue;
            AgriBusGyroCalibrationPitchEditText.MaxValue = AgriBusGyroCalibrationMaxAngleValue;

            //  注意メッセージ
            AgriBusGyroCalibrationCautionMessage = agriBusGyroCalibrationView.FindViewById<Android.Widget.TextView>(Resource.Id.settingAgirBusGyroCalibrationCautionMessageTextView);
            // The caution text is two string resources joined by a single space. They are resolved
            // through NaviFormActivity when this runs, so NaviFormActivity must already be
            // assigned before InitAgriBusGyroCalibrationView is called.
            AgriBusGyroCalibrationCautionMessage.Text = NaviFormActivity.GetString(Resource.String.setting_agribus_gyro_calibration_caution) + " " + NaviFormActivity.GetString(Resource.String.setting_agribus_gyro_calibration_requirement);
        }

        /// <summary>
        /// ジャイロ補正項目のイベントハンドラ有効化
        /// </summary>
        private void EnableAgriBusGyroCalibrationEventHander()
        {
            //  ジャイロ補正角（ヨー）EditText
            AgriBusGyroCalibrationYawEditText.AfterTextChanged += AgriBusGyroCalibration_EditText_AfterTextChanged;

            //  ジャイロ補正角（ロール）EditText
            AgriBusGyroCalibrationRollEditText.AfterTextChanged += AgriBusGyroCalibration_EditText_AfterTextChanged;

            //  ジャイロ補正角（ピッチ）EditText
            AgriBusGyroCalibrationPitchEditText.AfterTextChanged += AgriBusGyroCalibration_EditText_AfterTextChanged;
        }

        /// <summary>
        /// ジャイロ補正項目のイベントハンドラ無効化
        /// </summary>
        private void DisableAgriBusGyroCalibrationEventHander()
        {
            //  ジャイロ補正角（ヨー）EditText
            AgriBusGyroCalibrationYawEditText.AfterTextChanged -= AgriBusGyroCalibration_EditText_AfterTextChanged;

            //  ジャイロ補正角（ロール）EditText
            AgriBusGyroCalibrationRollEditText.AfterTextChanged -= AgriBusGyroCalibration_EditText_AfterTextChanged;

            //  ジャイロ補正角（ピッチ）EditText
            AgriBusGyroCalibrationPitchEditText.AfterTextChanged -= AgriBusGyroCalibration_EditText_AfterTextChanged;
        }

        /// <summary>
        /// ジャイロ補正値設定
        /// </summary>
        private void SetAgriBusGyroCalibrationValue()
        {
            //  イベントハンドラ無効化
            DisableAgriBusGyroCalibrationEventHander();

            //  ジャイロ補正
            AgriBusGyroCalibrationYawEditText.Value = (float)NaviService.NaviSettings.CurrentImuSetting.GyroDrift.Z;
            // Stored drift components map to fields as Z to yaw (the line above), Y to roll and X
            // to pitch. SetAgriBusGyroCalibrationCurrentValues writes measured values with the
            // same mapping, so loaded and measured numbers land in matching fields.
            AgriBusGyroCalibrationRollEditText.Value = (float)NaviService.NaviSettings.CurrentImuSetting.GyroDrift.Y;
            AgriBusGyroCalibrationPitchEditText.Value = (float)NaviService.NaviSettings.CurrentImuSetting.GyroDrift.X;

            //  イベントハンドラ有効化
            EnableAgriBusGyroCalibrationEventHander();
        }

        /// <summary>
        /// ジャイロ補正値を保存
        /// </summary>
        private void SaveAgriBusGyroCalibrationValue()
        {
            // ジャイロ補正
            float yaw = AgriBusGyroCalibrationYawEditText.Value;
            // The three fields are read back as float. On load the stored components are cast with
            // (float), so a value goes through float precision on each load and save round trip.
            float roll = AgriBusGyroCalibrationRollEditText.Value;
            float pitch = AgriBusGyroCalibrationPitchEditText.Value;
            // Pitch, roll and yaw are passed in that order, the reverse of the order they are read
            // above. The check below then compares this value's X, Y and Z one by one with the
            // stored GyroDrift.
            var gyroDriftTemp = new Attitude(pitch, roll, yaw);

            //  ジャイロ設定の保存
            if ((gyroDriftTemp.X != NaviService.NaviSettings.CurrentImuSetting.GyroDrift.X)
                || (gyroDriftTemp.Y != NaviService.NaviSettings.CurrentImuSetting.GyroDrift.Y)
                || (gyroDriftTemp.Z != NaviService.NaviSettings.CurrentImuSetting.GyroDrift.Z))
            {
                // This branch is reached only when at least one component differs from the stored
                // drift. Each component is passed through MathUtility.ToRound with 4 before
                // SetGyroDrift, but the comparison above uses the unrounded field values. For
                // example, if yaw, roll and pitch all equal the stored drift, nothing is written
                // and the menu list is not refreshed.
                NaviService.NaviSettings.CurrentImuSetting.SetGyroDrift(new Attitude(MathUtility.ToRound(gyroDriftTemp.X, 4), MathUtility.ToRound(gyroDriftTemp.Y, 4), MathUtility.ToRound(gyroDriftTemp.Z, 4)));

                //  メニューリストを更新
                NaviFormActivity?.RunOnUiThread(() =>
                {
                    // NotifyDataSetChanged is posted to the UI thread because Android adapters
                    // must be notified there. If NaviFormActivity or MenuAdapter is null, the
                    // null-conditional calls skip the refresh, but SetGyroDrift has already run,
                    // so the new drift is kept even though the list shows old text.
                    MenuAdapter?.NotifyDataSetChanged();
                });
            }
        }

        /// <summary>
        /// AgriBusジャイロ補正計測ボタンクリックイベント。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="ev">イベント</param>
        private void AgriBusGyroCalibration_Button_Click(object sender, EventArgs ev)
        {
            // While BluetoothSppService reports no connection, nothing is measured. A toast with
            // the gyro disconnected message is shown, and the three fields keep their current
            // values.
            if (!NaviService.BluetoothSppService.IsConnected)
            {
                NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.setting_agribus_bluetooth_disconnected_message));
                return;
            }
            // Reached only with a live connection. This copies the device's current low-pass gyro
            // readings into the yaw, roll and pitch fields.
            SetAgriBusGyroCalibrationCurrentValues();
        }

        /// <summary>
        /// ジャイロ補正値をセット
        /// </summary>
        private void SetAgriBusGyroCalibrationCurrentValues()
        {
            // 型設定
            Aid.AgriBusCore.AgriBusCore device;
            // The four GnssSource values named here all select the same NaviService.AgriBusDevice.
            // Any other source leaves device null, so pressing the measure button on such a source
            // changes nothing and shows no message.
            switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                case GnssSourceEnum.AgriBus_E_mini:
                    device = NaviService.AgriBusDevice;
                    break;
                case GnssSourceEnum.AgriBus_Mini:
                    device = NaviService.AgriBusDevice;
                    break;
                case GnssSourceEnum.AgriBus_E:
                    device = NaviService.AgriBusDevice;
                    break;
                case GnssSourceEnum.AgriBus_E2:
                    device = NaviService.AgriBusDevice;
                    break;
                default:
                    device = null;
                    break;
            }
            // The null test covers two cases: a GnssSource outside the four above, and a
            // NaviService.AgriBusDevice that is itself null. In both, the fields are left
            // untouched.
            if (device != null)
            {
                // Click handlers already run on the UI thread, where RunOnUiThread runs the action
                // at once. The EditText handlers are not detached here, so if assigning Value
                // raises AfterTextChanged, the measured values are saved through
                // SaveAgriBusGyroCalibrationValue just as typed values are.
                NaviFormActivity.RunOnUiThread(() =>
                {
                    // ImuGyroLowPass Z, Y and X go to yaw, roll and pitch, the same mapping
                    // SetAgriBusGyroCalibrationValue uses for the stored GyroDrift.
                    AgriBusGyroCalibrationYawEditText.Value = (float)device.ImuGyroLowPass.Z;
                    AgriBusGyroCalibrationRollEditText.Value = (float)device.ImuGyroLowPass.Y;
                    AgriBusGyroCalibrationPitchEditText.Value = (float)device.ImuGyroLowPass.X;
                });
            }
        }

        /// <summary>
        /// ジャイロ補正のEditTextテキスト変更イベント。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="ev">イベント</param>
        private void AgriBusGyroCalibration_EditText_AfterTextChanged(object sender, EventArgs ev)
        {
            // Every yaw, roll or pitch text change runs a save attempt. The try block keeps an
            // exception from leaving the event handler.
            try
            {
                SaveAgriBusGyroCalibrationValue();
            }
            catch (Exception e)
            {
                // The exception is reported through Crashes.TrackError and then swallowed. The
                // field keeps the typed text, and the stored drift keeps whatever value it had
                // when the save failed.
                Crashes.TrackError(e);
            }
        }
        /// <summary>
        /// ジャイロ補正値をそのまま返す
        /// </summary>
        /// <param name="val">バリデーションチェック対象の値</param>
        /// <param name="editText">エラーメッセージを表示するEditText</param>
        /// <returns>バリデーションチェック後の値</returns>
        private float AgriBusGyroCalibrationRoundMinMax(float val, ExtendedEditText editText)
        {
            // The value is returned unchanged and editText is not read. For example, 20 returns 20
            // and -3.5 returns -3.5.
            return val;
        }
        /// <summary>
        /// エラーメッセージをクリア。
        /// </summary>
        /// <param name="editText">エラーメッセージを表示するEditText</param>
        private void AgriBusGyroCalibrationClearErrorMassage(ExtendedEditText editText)
        {
            // Setting Error to null removes the error indicator and message that ValidationUtils
            // may have put on this EditText.
            editText.Error = null;
        }
        /// <summary>
        /// 空文字のチェック。
        /// </summary>
        /// <param name="editText">エラーメッセージを表示するEditText</param>
        /// <returns>true: 妥当 false: 不当</returns>
        private bool AgriBusGyroCalibrationValidateEmpty(ExtendedEditText editText)
        {
            // Delegates the empty check to ValidationUtils.ValidateAsRequiredEditText with the
            // setting_error_empty resource, and returns its true or false result unchanged.
            int messageResourceId = Resource.String.setting_error_empty;
            return ValidationUtils.ValidateAsRequiredEditText(editText, messageResourceId);
        }
        /// <summary>
        /// 数値型のチェック。
        /// </summary>
        /// <param name="editText">エラーメッセージを表示するEditText</param>
        /// <returns>true: 妥当 false: 不当</returns>
        private bool AgriBusGyroCalibrationValidateNumber(ExtendedEditText editText)
        {
            // Delegates the numeric check to ValidationUtils.ValidateAsFloatEditText, and returns
            // its true or false result unchanged.
            int messageResourceId = Resource.String.setting_error_empty;
            return ValidationUtils.ValidateAsFloatEditText(editText, messageResourceId);
        }
        #endregion


        #region AgriBus取付角設定

        /// <summary>
        /// AgriBus取付Viewヘルパー
        /// </summary>
        private Android.Widget.ScrollView ViewFlipperAgriBusMounting { set; get; }

        /// <summary>
        /// AgriBusアイコン
        /// </summary>
        private Android.Widget.ImageView AgriBusMountingImg { set; get; }

        /// <summary>
        /// AgriBusメッセージテキスト
        /// </summary>
        private Android.Widget.TextView AgriBusMountingDeviceFaceMessageTextView { set; get; }

        /// <summary>
        /// AgriBus取付位置（天地逆さ）スピナー
        /// </summary>
        private Android.Widget.Spinner AgriBusMountingFaceSpinner { set; get; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）スピナー
        /// </summary>
        private Android.Widget.Spinner AgriBusMountingDeviceFaceSpinner { set; get; }

        /// <summary>
        /// AgriBus取付方位角EditText
        /// </summary>
        private NumericalEditText AgriBusMountingDirectionEditText { set; get; }

        /// <summary>
        /// AgriBus取付ロール角EditText
        /// </summary>
        private NumericalEditText AgriBusMountingRollEditText { set; get; }

        /// <summary>
        /// AgriBus取付ピッチ角EditText
        /// </summary>
        private NumericalEditText AgriBusMountingPitchEditText { set; get; }

        /// <summary>
        /// AgriBus取付ロール・ピッチ角計測ボタン
        /// </summary>
        private Android.Widget.Button AgriBusMountingRollPitchMeasureButton { set; get; }
        /// <summary>
        /// AgriBus取付位置（天地逆さ）の選択パターン
        /// </summary>
        private string[] AgriBusMountingFaceSpinnerSelectPattern { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-Gplus）
        /// </summary>
        private string[] AgriBusMountingDeviceFaceSpinnerSelectPatternGplus { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G2）
        /// </summary>
        private string[] AgriBusMountingDeviceFaceSpinnerSelectPatternG2 { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G Mini）
        /// </summary>
        private string[] AgriBusMountingDeviceFaceSpinnerSelectPatternGMini { get; set; }

        /// <summary>
        /// テキストメッセージ（AgriBus取付位置（天地逆さ）が設置面と平行にする）
        /// </summary>
        private string AgriBusMountingDeviceFaceForwardText { get; set; }

        /// <summary>
        /// テキストメッセージ（AgriBus取付位置（天地逆さ）ならSPをケース前面方向（抜く方）へ向けて）
        /// </summary>
        private string AgriBusMountingDeviceFaceUpwardText { get; set; }

        /// <summary>
        /// AgriBus取付位置（天地逆さ）の選択パターン（床置き）
        /// </summary>
        private string AgriBusMountingFaceSpinnerSelectPatternFloor { get; set; }

        /// <summary>
        /// AgriBus取付位置（天地逆さ）の選択パターン（天井付け）
        /// </summary>
        private string AgriBusMountingFaceSpinnerSelectPatternCeiling { get; set; }

        /// <summary>
        /// AgriBus取付位置（天地逆さ）の選択パターン（立て置き：背面）
        /// </summary>
        private string AgriBusMountingFaceSpinnerSelectPatternBack { get; set; }

        /// <summary>
        /// AgriBus取付位置（天地逆さ）の選択パターン（立て置き：正面）
        /// </summary>
        private string AgriBusMountingFaceSpinnerSelectPatternFront { get; set; }

        /// <summary>
        /// AgriBus取付位置（天地逆さ）の選択パターン（立て置き：左側面）
        /// </summary>
        private string AgriBusMountingFaceSpinnerSelectPatternLeft { get; set; }

        /// <summary>
        /// AgriBus取付位置（天地逆さ）の選択パターン（立て置き：右側面）
        /// </summary>
        private string AgriBusMountingFaceSpinnerSelectPatternRight { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G+：設置面に対してファンが前）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternFrontGplus { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G+：設置面に対してファンが左）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternLeftGplus { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G+：設置面に対してファンが後方）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternBackGplus { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G+：設置面に対してファンが右）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternRightGplus { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G2：設置面に対して電源ボタンが前）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternFrontG2 { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G2：設置面に対して電源ボタンが左）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternLeftG2 { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G2：設置面に対して電源ボタンが後方）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternBackG2 { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G2：設置面に対して電源ボタンが右）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternRightG2 { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G Mini：設置面に対してGNSSが前）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternFrontGMini { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G Mini：設置面に対してGNSSが左）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternLeftGMini { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G Mini：設置面に対してGNSSが後）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternBackGMini { get; set; }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）の選択パターン（AgriBus-G Mini：設置面に対してGNSSが右）
        /// </summary>
        private string AgriBusMountingDeviceFaceSpinnerSelectPatternRightGMini { get; set; }

        /// <summary>
        /// AgriBus取付位置（天地逆さ）の項目を初期化
        /// </summary>
        private void InitAgriBusMountingView()
        {
            //  AgriBusViewヘルパーの取得
            Android.Widget.ScrollView agriBusMountingView = ViewFlipperAgriBusMounting;

            //  文字列を取得
            AgriBusMountingDeviceFaceForwardText = NaviFormActivity.GetString(Resource.String.agribus_mounting_face_forward);
            // Every label is resolved through NaviFormActivity, so it must be assigned first. All
            // labels must be loaded before the arrays below are built, because each array holds
            // the strings these properties have at the moment it is created.
            AgriBusMountingDeviceFaceUpwardText = NaviFormActivity.GetString(Resource.String.agribus_mounting_face_upward);
            AgriBusMountingFaceSpinnerSelectPatternFloor = NaviFormActivity.GetString(Resource.String.agribus_mounting_face_pattern_floor);
            AgriBusMountingFaceSpinnerSelectPatternCeiling = NaviFormActivity.GetString(Resource.String.agribus_mounting_face_pattern_ceiling);
            AgriBusMountingFaceSpinnerSelectPatternBack = NaviFormActivity.GetString(Resource.String.agribus_mounting_face_pattern_erect_back);
            AgriBusMountingFaceSpinnerSelectPatternFront = NaviFormActivity.GetString(Resource.String.agribus_mounting_face_pattern_erect_front);
            AgriBusMountingFaceSpinnerSelectPatternLeft = NaviFormActivity.GetString(Resource.String.agribus_mounting_face_pattern_erect_left);
            AgriBusMountingFaceSpinnerSelectPatternRight = NaviFormActivity.GetString(Resource.String.agribus_mounting_face_pattern_erect_right);
            AgriBusMountingDeviceFaceSpinnerSelectPatternFrontGplus = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_front_gplus);
            AgriBusMountingDeviceFaceSpinnerSelectPatternLeftGplus = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_left_gplus);
            AgriBusMountingDeviceFaceSpinnerSelectPatternBackGplus = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_back_gplus);
            AgriBusMountingDeviceFaceSpinnerSelectPatternRightGplus = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_right_gplus);
            AgriBusMountingDeviceFaceSpinnerSelectPatternFrontG2 = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_front_g2);
            AgriBusMountingDeviceFaceSpinnerSelectPatternLeftG2 = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_left_g2);
            AgriBusMountingDeviceFaceSpinnerSelectPatternBackG2 = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_back_g2);
            AgriBusMountingDeviceFaceSpinnerSelectPatternRightG2 = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_right_g2);
            AgriBusMountingDeviceFaceSpinnerSelectPatternFrontGMini = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_front_gmini);
            AgriBusMountingDeviceFaceSpinnerSelectPatternLeftGMini = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_left_gmini);
            AgriBusMountingDeviceFaceSpinnerSelectPatternBackGMini = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_back_gmini);
            AgriBusMountingDeviceFaceSpinnerSelectPatternRightGMini = NaviFormActivity.GetString(Resource.String.agribus_mounting_device_face_pattern_right_gmini);

            //  選択リスト
            AgriBusMountingFaceSpinnerSelectPattern = new string[]{AgriBusMountingFaceSpinnerSelectPatternFloor, AgriBusMountingFaceSpinnerSelectPatternCeiling, AgriBusMountingFaceSpinnerSelectPatternBack, AgriBusMountingFaceSpinnerSelectPatternFront, AgriBusMountingFaceSpinnerSelectPatternLeft, AgriBusMountingFaceSpinnerSelectPatternRight};
            // The six-entry face array just above runs Floor, Ceiling, Back, Front, Left, Right,
            // which fixes spinner positions 0 to 5. Each four-entry device-face array runs Front,
            // Left, Back, Right. The position switches in SetAgriBusMountingValue, the two Current
            // properties and AgriBusMountingUpdateDeviceFaceMessageText all rely on these orders.
            // Reordering an array changes which enum value a label selects.
            AgriBusMountingDeviceFaceSpinnerSelectPatternGplus = new string[]{AgriBusMountingDeviceFaceSpinnerSelectPatternFrontGplus, AgriBusMountingDeviceFaceSpinnerSelectPatternLeftGplus, AgriBusMountingDeviceFaceSpinnerSelectPatternBackGplus, AgriBusMountingDeviceFaceSpinnerSelectPatternRightGplus};
            AgriBusMountingDeviceFaceSpinnerSelectPatternG2 = new string[]{AgriBusMountingDeviceFaceSpinnerSelectPatternFrontG2, AgriBusMountingDeviceFaceSpinnerSelectPatternLeftG2, AgriBusMountingDeviceFaceSpinnerSelectPatternBackG2, AgriBusMountingDeviceFaceSpinnerSelectPatternRightG2};
            // The G Mini labels also serve any GnssSource without its own branch, through the
            // default case in SetAgriBusMountingValue.
            AgriBusMountingDeviceFaceSpinnerSelectPatternGMini = new string[]{AgriBusMountingDeviceFaceSpinnerSelectPatternFrontGMini, AgriBusMountingDeviceFaceSpinnerSelectPatternLeftGMini, AgriBusMountingDeviceFaceSpinnerSelectPatternBackGMini, AgriBusMountingDeviceFaceSpinnerSelectPatternRightGMini};

            //  AgriBusアイコン
            AgriBusMountingImg = agriBusMountingView.FindViewById<Android.Widget.ImageView>(Resource.Id.settingAgriBusMountingImageView);

            //  AgriBusメッセージ
            AgriBusMountingDeviceFaceMessageTextView = agriBusMountingView.FindViewById<Android.Widget.TextView>(Resource.Id.settingAgirBusMountingDeviceFaceMessageTextView);

            //  AgriBus取付位置（天地逆さ）スピナー
            AgriBusMountingFaceSpinner = agriBusMountingView.FindViewById<Android.Widget.Spinner>(Resource.Id.settingAgriBusMountingFaceSpinner);
            // Both spinner ItemSelected handlers are attached once here. They are not part of
            // Enable/DisableAgriBusMountingEventHander, so they stay attached while
            // SetAgriBusMountingValue replaces adapters and calls SetSelection.
            AgriBusMountingFaceSpinner.ItemSelected += AgriBusMounting_FaceSpinner_ItemSelected;

            //  AgriBus取付位置（電源ランプ方向）スピナー
            AgriBusMountingDeviceFaceSpinner = agriBusMountingView.FindViewById<Android.Widget.Spinner>(Resource.Id.settingAgriBusMountingDeviceFaceSpinner);
            AgriBusMountingDeviceFaceSpinner.ItemSelected += AgriBusMounting_DeviceFaceSpinner_ItemSelected;

            //  取付ロール角EditText
            AgriBusMountingRollEditText = agriBusMountingView.FindViewById<NumericalEditText>(Resource.Id.settingAgriBusMountingRollEditText);

            //  取付ピッチ角EditText
            AgriBusMountingPitchEditText = agriBusMountingView.FindViewById<NumericalEditText>(Resource.Id.settingAgriBusMountingPitchEditText);

            //  取付方位角EditText
            AgriBusMountingDirectionEditText = agriBusMountingView.FindViewById<NumericalEditText>(Resource.Id.settingAgriBusMountingDirectionEditText);

            //  EditTextの後処理
            AgriBusMountingRollEditText.MinValue = AgriBusMountingMinAngleValue;
            // Roll, pitch and direction all share one range, -85 to 85, from
            // AgriBusMountingMinAngleValue and AgriBusMountingMaxAngleValue. The range is set
            // before SetAgriBusMountingValue loads the stored MountingAttitude into these fields.
            AgriBusMountingPitchEditText.MinValue = AgriBusMountingMinAngleValue;
            AgriBusMountingDirectionEditText.MinValue = AgriBusMountingMinAngleValue;
            AgriBusMountingRollEditText.MaxValue = AgriBusMountingMaxAngleValue;
            AgriBusMountingPitchEditText.MaxValue = AgriBusMountingMaxAngleValue;
            AgriBusMountingDirectionEditText.MaxValue = AgriBusMountingMaxAngleValue;

            //  AgriBus取付ロール・ピッチ計測ボタン
            AgriBusMountingRollPitchMeasureButton = agriBusMountingView.FindViewById<Android.Widget.Button>(Resource.Id.settingAgriBusMountingRollPitchButton);
            // As with the gyro measure button, this subscription is added per Init call. A second
            // Init would make one click run AgriBusMounting_Button_Click twice.
            AgriBusMountingRollPitchMeasureButton.Click += AgriBusMounting_Button_Click;
        }

        /// <summary>
        /// AgriBusデバイスの設置面を示す文言を更新する。
        /// </summary>
        private void AgriBusMountingUpdateDeviceFaceMessageText()
        {
            // Positions 0 and 1 (Floor, Ceiling) show the forward text. Positions 2 to 5, the four
            // upright placements, show the upward text, as does any other value, such as -1 when
            // the spinner has no selection.
            switch (AgriBusMountingFaceSpinner.SelectedItemPosition)
            {
                case 0:
                    AgriBusMountingDeviceFaceMessageTextView.Text = AgriBusMountingDeviceFaceForwardText;
                    break;
                case 1:
                    AgriBusMountingDeviceFaceMessageTextView.Text = AgriBusMountingDeviceFaceForwardText;
                    break;
                case 2:
                    AgriBusMountingDeviceFaceMessageTextView.Text = AgriBusMountingDeviceFaceUpwardText;
                    break;
                case 3:
                    AgriBusMountingDeviceFaceMessageTextView.Text = AgriBusMountingDeviceFaceUpwardText;
                    break;
                case 4:
                    AgriBusMountingDeviceFaceMessageTextView.Text = AgriBusMountingDeviceFaceUpwardText;
                    break;
                case 5:
                    AgriBusMountingDeviceFaceMessageTextView.Text = AgriBusMountingDeviceFaceUpwardText;
                    break;
                default:
                    AgriBusMountingDeviceFaceMessageTextView.Text = AgriBusMountingDeviceFaceUpwardText;
                    break;
            }
        }

        /// <summary>
        /// AgriBus取付項目のイベントハンドラ有効化
        /// </summary>
        private void EnableAgriBusMountingEventHander()
        {
            //  取付ロール角EditText
            AgriBusMountingRollEditText.AfterTextChanged += AgriBusMounting_EditText_AfterTextChanged;

            //  取付ピッチ角EditText
            AgriBusMountingPitchEditText.AfterTextChanged += AgriBusMounting_EditText_AfterTextChanged;

            //  取付方位角EditText
            AgriBusMountingDirectionEditText.AfterTextChanged += AgriBusMounting_EditText_AfterTextChanged;
        }

        /// <summary>
        /// AgriBus取付項目のイベントハンドラ無効化
        /// </summary>
        private void DisableAgriBusMountingEventHander()
        {
            //  取付ロール角EditText
            AgriBusMountingRollEditText.AfterTextChanged -= AgriBusMounting_EditText_AfterTextChanged;

            //  取付ピッチ角EditText
            AgriBusMountingPitchEditText.AfterTextChanged -= AgriBusMounting_EditText_AfterTextChanged;

            //  取付方位角EditText
            AgriBusMountingDirectionEditText.AfterTextChanged -= AgriBusMounting_EditText_AfterTextChanged;
        }

        /// <summary>
        /// AgriBus取付の角度関係の設定値をセット
        /// </summary>
        private void SetAgriBusMountingValue()
        {
            //  イベントハンドラ無効化
            DisableAgriBusMountingEventHander();

            //  種別により利用する画像を決める
            switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                // The picture is chosen by GnssSource: AgriBus_E shows agribus_gplus, AgriBus_E2
                // shows agribus_g2, and AgriBus_E_mini, AgriBus_Mini and every other source show
                // agribus_g_mini.
                case GnssSourceEnum.AgriBus_E:
                    AgriBusMountingImg.SetImageResource(Resource.Drawable.agribus_gplus);
                    break;
                case GnssSourceEnum.AgriBus_E2:
                    AgriBusMountingImg.SetImageResource(Resource.Drawable.agribus_g2);
                    break;
                case GnssSourceEnum.AgriBus_E_mini:
                case GnssSourceEnum.AgriBus_Mini:
                    AgriBusMountingImg.SetImageResource(Resource.Drawable.agribus_g_mini);
                    break;
                default:
                    AgriBusMountingImg.SetImageResource(Resource.Drawable.agribus_g_mini);
                    break;
            }

            //  取付角

            //  方位角
            AgriBusMountingDirectionEditText.Value = (float)NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.Z;

            //  ロール角
            AgriBusMountingRollEditText.Value = (float)NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.Y;

            //  ピッチ角
            AgriBusMountingPitchEditText.Value = (float)NaviService.NaviSettings.CurrentImuSetting.MountingAttitude.X;

            //  設置面のスピナー設定
            string[] agribusMountingFaceSpinnerSelectPattern = AgriBusMountingFaceSpinnerSelectPattern;
            // A new ArrayAdapter is created on each call from the face labels built in
            // InitAgriBusMountingView, so that Init must have run or the label array is still
            // null.
            var adapter = new ArrayAdapter<string>(NaviFormActivity, Resource.Layout.status_item, agribusMountingFaceSpinnerSelectPattern);
            AgriBusMountingFaceSpinner.Adapter = adapter;

            //  設置面用のスピナー設定
            string[] agribusMountingDeviceFaceSpinnerSelectPattern = null;
            // The device-face labels use the same GnssSource split as the picture above: AgriBus_E
            // gets the Gplus labels, AgriBus_E2 the G2 labels, and the mini sources and all others
            // the G Mini labels. Each array has four entries, so positions 0 to 3 exist for every
            // source.
            switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
            {
                case GnssSourceEnum.AgriBus_E:
                    agribusMountingDeviceFaceSpinnerSelectPattern = AgriBusMountingDeviceFaceSpinnerSelectPatternGplus;
                    break;
                case GnssSourceEnum.AgriBus_E2:
                    agribusMountingDeviceFaceSpinnerSelectPattern = AgriBusMountingDeviceFaceSpinnerSelectPatternG2;
                    break;
                case GnssSourceEnum.AgriBus_E_mini:
                case GnssSourceEnum.AgriBus_Mini:
                    agribusMountingDeviceFaceSpinnerSelectPattern = AgriBusMountingDeviceFaceSpinnerSelectPatternGMini;
                    break;
                default:
                    agribusMountingDeviceFaceSpinnerSelectPattern = AgriBusMountingDeviceFaceSpinnerSelectPatternGMini;
                    break;
            }
            // Setting a new adapter replaces the spinner's items, so the selection below is made
            // against the label list chosen for the current source.
            var deviceFaceAdapter = new ArrayAdapter<string>(NaviFormActivity, Resource.Layout.status_item, agribusMountingDeviceFaceSpinnerSelectPattern);
            AgriBusMountingDeviceFaceSpinner.Adapter = deviceFaceAdapter;

            //  設置面スピナーの現在地を選択状態にする
            int selectedItemPosition = 0;
            // The stored MountingFace becomes a spinner position, the reverse of
            // AgriBusMountingCurrentMountingFace. For example, XmZp gives 3, the Front label, and
            // XpYp gives 5, the Right label. A value outside the six named cases selects 0, Floor.
            switch (NaviService.NaviSettings.CurrentImuSetting.MountingFace)
            {
                case ImuMountingFaceEnum.XpYu:
                    selectedItemPosition = 0;
                    break;
                case ImuMountingFaceEnum.XmYu:
                    selectedItemPosition = 1;
                    break;
                case ImuMountingFaceEnum.XpZp:
                    selectedItemPosition = 2;
                    break;
                case ImuMountingFaceEnum.XmZp:
                    selectedItemPosition = 3;
                    break;
                case ImuMountingFaceEnum.XmYp:
                    selectedItemPosition = 4;
                    break;
                case ImuMountingFaceEnum.XpYp:
                    selectedItemPosition = 5;
                    break;
                default:
                    selectedItemPosition = 0;
                    break;
            }
            // Only the EditText handlers were detached above, so this SetSelection, and the one
            // for the device face, run while the spinner ItemSelected handlers are attached.
            AgriBusMountingFaceSpinner.SetSelection(selectedItemPosition);
            // selectedItemPosition is reused for the device face: DfPx gives 0, DfNx 1, DfPz 2,
            // DfNz 3, and anything else 0.
            switch (NaviService.NaviSettings.CurrentImuSetting.DeviceFace)
            {
                case ImuDeviceFaceEnum.DfPx:
                    selectedItemPosition = 0;
                    break;
                case ImuDeviceFaceEnum.DfNx:
                    selectedItemPosition = 1;
                    break;
                case ImuDeviceFaceEnum.DfPz:
                    selectedItemPosition = 2;
                    break;
                case ImuDeviceFaceEnum.DfNz:
                    selectedItemPosition = 3;
                    break;
                default:
                    selectedItemPosition = 0;
                    break;
            }
            AgriBusMountingDeviceFaceSpinner.SetSelection(selectedItemPosition);

            //  イベントハンドラ有効化
            EnableAgriBusMountingEventHander();
        }

        /// <summary>
        /// AgriBus取付位置（天地逆さ）スピナー currentItemPosition の IMUMountingFace を取得
        /// </summary>
        /// <value>ImuMountingFaceEnum enum</value>
        private ImuMountingFaceEnum AgriBusMountingCurrentMountingFace
        {
            // Reverses the position table in SetAgriBusMountingValue. For each of the six named
            // faces, loading and then reading this property returns the stored face. Positions
            // outside 0 to 5, including -1 with no selection, return XpYu, the same fallback the
            // load uses.
            get
            {
                ImuMountingFaceEnum imuMountingFace;
                switch (AgriBusMountingFaceSpinner.SelectedItemPosition)
                {
                    case 0:
                        imuMountingFace = ImuMountingFaceEnum.XpYu;
                        break;
                    case 1:
                        imuMountingFace = ImuMountingFaceEnum.XmYu;
                        break;
                    case 2:
                        imuMountingFace = ImuMountingFaceEnum.XpZp;
                        break;
                    case 3:
                        imuMountingFace = ImuMountingFaceEnum.XmZp;
                        break;
                    case 4:
                        imuMountingFace = ImuMountingFaceEnum.XmYp;
                        break;
                    case 5:
                        imuMountingFace = ImuMountingFaceEnum.XpYp;
                        break;
                    default:
                        imuMountingFace = ImuMountingFaceEnum.XpYu;
                        break;
                }
                return imuMountingFace;
            }
        }

        /// <summary>
        /// AgriBus取付位置（電源ランプ方向）スピナー currentItemPosition の IMUDeviceFace を取得
        /// </summary>
        /// <value>ImuDeviceFaceEnum enum</value>
        private ImuDeviceFaceEnum AgriBusMountingCurrentDeviceFace
        {
            // The same round trip for the device face: positions 0 to 3 give DfPx, DfNx, DfPz and
            // DfNz. Any other position, including -1, gives DfPx, matching the load's default
            // position 0.
            get
            {
                ImuDeviceFaceEnum imuDeviceFace;
                switch (AgriBusMountingDeviceFaceSpinner.SelectedItemPosition)
                {
                    case 0:
                        imuDeviceFace = ImuDeviceFaceEnum.DfPx;
                        break;
                    case 1:
                        imuDeviceFace = ImuDeviceFaceEnum.DfNx;
                        break;
                    case 2:
                        imuDeviceFace = ImuDeviceFaceEnum.DfPz;
                        break;
                    case 3:
                        imuDeviceFace = ImuDeviceFaceEnum.DfNz;
                        break;
                    default:
                        imuDeviceFace = ImuDeviceFaceEnum.DfPx;
                        break;
                }
                return imuDeviceFace;
            }
        }

        /// <summary>
        /// AgriBus取付ロール・ピッチ角計測押しクリックイベント。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void AgriBusMounting_Button_Click(object sender,  EventArgs e)
        {
            // Uses the same connection check as the gyro button, but shows the mounting
            // disconnected message. Only when connected does it go on to
            // SetAgriBusMountingCurrentRollPitch.
            if (!NaviService.BluetoothSppService.IsConnected)
            {
                NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.setting_agribus_mounting_bluetooth_disconnected_message));
                return;
            }
            SetAgriBusMountingCurrentRollPitch();
        }

        #endregion
        /// <summary>
        /// NTRIPキャスターの接続先
        /// </summary>
        public const string AgriBusCasterHost = "caster.ntrip.example";
        /// <summary>
        /// The caster port is held as a string, not an int.
        /// </summary>
        private const string AgriBusCasterPort = "2101";
        /// <summary>
        /// There are two sets of length limits. The OnNavi set allows 253 characters for host, 100
        /// for mount point, 255 for user and 255 for password.
        /// </summary>
        private const int NtripOnNaviHostMaxLength = 253;
        public const int NtripOnNaviMountpointMaxLength = 100;
        private const int NtripOnNaviUserMaxLength = 255;
        private const int NtripOnNaviPasswordMaxLength = 255;
        /// <summary>
        /// The OnDevice set is tighter: 79 for host, 39 for mount point, 19 for user and 19 for
        /// password. In each set only the mount point limit is public.
        /// </summary>
        private const int NtripOnDeviceHostMaxLength = 79;
        public const int NtripOnDeviceMountpointMaxLength = 39;
        private const int NtripOnDeviceUserMaxLength = 19;
        private const int NtripOnDevicePasswordMaxLength = 19;

        /// <summary>
        /// 取付位置座標最大値（X）
        /// </summary>
        private const float ImplementCenterPositionMaxPositionValueX = 100;

        /// <summary>
        /// 取付位置座標最大値（Y）
        /// </summary>
        private const float ImplementCenterPositionMaxPositionValueY = 100;

        /// <summary>
        /// 取付位置座標最大値（Z）
        /// </summary>
        private const float ImplementCenterPositionMaxPositionValueZ = 100;

        /// <summary>
        /// 取付位置座標最小値（X）
        /// </summary>
        private const float ImplementCenterPositionMinPositionValueX = -100;

        /// <summary>
        /// 取付位置座標最小値（Y）
        /// </summary>
        private const float ImplementCenterPositionMinPositionValueY = -100;

        /// <summary>
        /// 取付位置座標最小値（Z）
        /// </summary>
        private const float ImplementCenterPositionMinPositionValueZ = -0;

        /// <summary>
        /// The Interpolate angle range is -180 to 180, the same span as
        /// AntennaPositionMinAngleValue and AntennaPositionMaxAngleValue.
        /// </summary>
        private const float InterpolateMaxAngleValue = 180;

        private const float InterpolateMinAngleValue = -180;

        #region 設定画面の左側リストのKey

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuGnssSource = "GnssSource";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuConnectBluetoothGnss = "ConnectBluetoothGnss";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuUsbSerial = "UsbSerial";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuTcpPort = "TcpPort";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuGnssCorrection = "GnssCorrection";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuInterpolate = "Interpolate";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuAgriBusMounting = "AgriBusMounting";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuSmooting = "Smooting";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuAgriBusGyroCalibration = "AgriBusGyroCalibration";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuAntennaPosition = "AntennaPosition";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuRearHitchRefPosition = "RearHitchRefPosition";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuAutoSteer = "AutoSteer";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuAutoDrive = "AutoDrive";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuWorkWidthGuidaneInterval = "WorkWidthGuidanceInterval";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuImplementCenterPosition = "ImplementCenterPosition";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuImplementNmeaOutput = "ImplementNmeaOutput";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuHeadsetHookButtonUsage = "HeadsetHookButtonUsage";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuWorkTrack = "WorkTrack";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuVehicleSymbol = "VehicleSymbol";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuShowMap = "ShowMap";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuLightBar = "LightBar";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuVolume = "Volume";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuCameraDirection = "CameraDirection";

        /// <summary>
        /// メニュー位置情報のKey
        /// </summary>
        public const string KeyMenuConfiguration = "Configuration";
        #endregion

        #region 後輪ヒッチ位置

        /// <summary>
        /// 後輪ヒッチ位置最大値（X）
        /// </summary>
        private const float RearHitchRefPositionMaxPositionValueX = 100;

        /// <summary>
        /// 後輪ヒッチ位置最大値（Y）
        /// </summary>
        private const float RearHitchRefPositionMaxPositionValueY = 100;

        /// <summary>
        /// 後輪ヒッチ位置最大値（Z）
        /// </summary>
        private const float RearHitchRefPositionMaxPositionValueZ = 100;

        /// <summary>
        /// 後輪ヒッチ位置最小値（X）
        /// </summary>
        private const float RearHitchRefPositionMinPositionValueX = -100;

        /// <summary>
        /// 後輪ヒッチ位置最小値（Y）
        /// </summary>
        private const float RearHitchRefPositionMinPositionValueY = -100;

        /// <summary>
        /// 後輪ヒッチ位置最小値（Z）
        /// </summary>
        private const float RearHitchRefPositionMinPositionValueZ = 0;
        #endregion


        #region 平滑化

        /// <summary>
        /// 平滑化比率最大値
        /// </summary>
        private const int SmoothingMaxRatioValue = 100;

        /// <summary>
        /// 平滑化比率最小値
        /// </summary>
        private const int SmoothingMinRatioValue = 0;
        #endregion

        #region 通信

        /// <summary>
        /// ポート番号最大値
        /// </summary>
        private const int MaxPortValue = 65535;

        /// <summary>
        /// ポート番号最小値
        /// </summary>
        private const int MinPortValue = 0;
        #endregion

        #region 車両シンボル

        /// <summary>
        /// 車両シンボル比率最大値
        /// </summary>
        private const int VehicleSymbolMaxRatioValue = 100;

        /// <summary>
        /// 車両シンボル比率最小値
        /// </summary>
        private const int VehicleSymbolMinRatioValue = 0;
        #endregion


    }
}
