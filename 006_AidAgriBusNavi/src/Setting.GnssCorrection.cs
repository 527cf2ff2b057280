/*
 * Drives the GNSS correction settings screen, which sets where correction data comes from (NTRIP
 * v1, TCP raw, LoRa, a caster mount point or the Hokuren service), whether the app or the device
 * receives it, and the connection fields for each. InitGnssCorrectionView binds the widgets once,
 * and SetGnssCorrectionValue fills them from NaviService.NaviSettings.CurrentGnssCorrectionSetting
 * with the change handlers detached. After that, a switch, radio or checkbox change or a text edit
 * runs AssignGnssCorrectionType, which turns the widget states into GnssCorrectionPattern, then
 * UpdateGnssCorrectionView, which sets the widgets and field visibility from that pattern. Each
 * such event, and each accepted text edit, also queues SaveGnssCorrectioValue, which writes any
 * changed values back to the shared settings object with passwords encrypted. The completed button
 * sends the stored settings to the device.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using AndroidX.ViewPager2.Adapter;
using Android.Bluetooth;
using Android.Views;
using Android.Graphics;
using Microsoft.AppCenter.Crashes;
using AndroidAlertDialog = Android.App.AlertDialog;
using VideoView = Android.Widget.VideoView;
using Android.App;
using OpenTK.Graphics.ES11;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content.Res;
using OpenTK.Platform.Android;
using Android.Content.PM;
using Android.Provider;
using static Android.Manifest;
using AlertDialog = Android.App.AlertDialog;
using Android.Hardware.Usb;


namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 設定画面
    /// </summary>
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        // GNSS補正データ画面 //
        /// <summary>
        /// GNSS補正データ画面を初期化します。
        /// </summary>
        private void InitGnssCorrectionView()
        {
            // Every widget below is looked up inside this scroll view and kept in a field, so this
            // method must run before EnableGnssCorrectionEventHandler or SetGnssCorrectionValue,
            // which use those fields without null checks.
            ScrollView svCorrectionView = ViewFlipperGnssCorrection;
            GnssCorrectionInputFields = svCorrectionView.FindViewById<LinearLayout>(Resource.Id.correction_input_fields);
            GnssCorrectionHokurenFields = svCorrectionView.FindViewById<LinearLayout>(Resource.Id.gnss_correction_hokuren_fields);
            GnssCorrectionHostLayout = svCorrectionView.FindViewById<RelativeLayout>(Resource.Id.gnss_correction_host_field);
            GnssCorrectionPortLayout = svCorrectionView.FindViewById<RelativeLayout>(Resource.Id.gnss_correction_port_field);
            GnssCorrectionNtripPathLayout = svCorrectionView.FindViewById<RelativeLayout>(Resource.Id.gnss_correction_ntrip_path_field);
            GnssCorrectionNtripUserLayout = svCorrectionView.FindViewById<RelativeLayout>(Resource.Id.gnss_correction_ntrip_user_field);
            GnssCorrectionNtripPasswordLayout = svCorrectionView.FindViewById<RelativeLayout>(Resource.Id.gnss_correction_ntrip_password_field);
            GnssCorrectionMyBaseStationMountPointLayout = svCorrectionView.FindViewById<RelativeLayout>(Resource.Id.gnss_correction_my_base_station_mount_point_field);
            GnssCorrectionMasterSwitch = svCorrectionView.FindViewById<SwitchCompat>(Resource.Id.gnss_correction_switch);
            GnssCorrectionCasterSwitch = svCorrectionView.FindViewById<SwitchCompat>(Resource.Id.gnss_correction_caster_switch);
            GnssCorrectionHokurenSwitch = svCorrectionView.FindViewById<SwitchCompat>(Resource.Id.gnss_correction_hokuren_switch);
            GnssCorrectionNtripClientRadio = svCorrectionView.FindViewById<RadioGroup>(Resource.Id.gnss_correction_ntrip_client_type);
            GnssCorrectionOtherTypeRadio = svCorrectionView.FindViewById<RadioGroup>(Resource.Id.gnss_correction_other_type);
            // Width in density-independent pixels is physical width divided by density. For
            // example, 1920 px at density 2.0 gives 960 dp, so both radio groups are laid out in a
            // row. 1280 px at density 2.0 gives 640 dp, so they keep the orientation set in the
            // layout.
            var displayMetrics = NaviFormActivity.Resources.DisplayMetrics;
            var screenWidthDp = displayMetrics.WidthPixels / displayMetrics.Density;
            if (screenWidthDp >= 960)
            {
                GnssCorrectionNtripClientRadio.Orientation = Android.Widget.Orientation.Horizontal;
                GnssCorrectionOtherTypeRadio.Orientation = Android.Widget.Orientation.Horizontal;
            }
            GnssCorrectionNtripClientNavi = svCorrectionView.FindViewById<RadioButton>(Resource.Id.gnss_correction_ntrip_client_type_navi);
            GnssCorrectionNtripClientDevice = svCorrectionView.FindViewById<RadioButton>(Resource.Id.gnss_correction_ntrip_client_type_device);
            GnssCorrectionOtherTypeNtripV1 = svCorrectionView.FindViewById<RadioButton>(Resource.Id.gnss_correction_other_type_ntrip_v1);
            GnssCorrectionOtherTypeTcpRaw = svCorrectionView.FindViewById<RadioButton>(Resource.Id.gnss_correction_other_type_tcp_raw);
            GnssCorrectionOtherTypeLoRa = svCorrectionView.FindViewById<RadioButton>(Resource.Id.gnss_correction_other_type_lora);
            GnssCorrectioNtripClientTextView = svCorrectionView.FindViewById<TextView>(Resource.Id.gnss_correction_ntrip_client_typeTextView);
            GnssCorrectionOtherTypeTextView = svCorrectionView.FindViewById<TextView>(Resource.Id.gnss_correction_other_typeTextView);
            GnssCorrectionUpSellForProfessional = svCorrectionView.FindViewById<TextView>(Resource.Id.gnss_correction_up_sell);
            GnssCorrectionMyBaseStationErrorText = svCorrectionView.FindViewById<TextView>(Resource.Id.gnss_correction_my_base_station_mount_point_error_text);
            GnssCorrectionHostEditText = svCorrectionView.FindViewById<EditText>(Resource.Id.gnss_correction_host);
            GnssCorrectionPortEditText = svCorrectionView.FindViewById<EditText>(Resource.Id.gnss_correction_port);
            GnssCorrectionNtripPathEditText = svCorrectionView.FindViewById<EditText>(Resource.Id.gnss_correction_ntrip_path);
            GnssCorrectionNtripUserEditText = svCorrectionView.FindViewById<EditText>(Resource.Id.gnss_correction_ntrip_user);
            GnssCorrectionNtripPasswordEditText = svCorrectionView.FindViewById<EditText>(Resource.Id.gnss_correction_ntrip_password);
            GnssCorrectionHokurenPortEditText = svCorrectionView.FindViewById<EditText>(Resource.Id.gnss_correction_hokuren_port);
            GnssCorrectionHokurenUserEditText = svCorrectionView.FindViewById<EditText>(Resource.Id.gnss_correction_hokuren_user);
            GnssCorrectionHokurenPasswordEditText = svCorrectionView.FindViewById<EditText>(Resource.Id.gnss_correction_hokuren_password);
            GnssCorrectionSendGxggaCheckbox = svCorrectionView.FindViewById<CheckBox>(Resource.Id.gnss_correction_send_gngga);
            GnssCorrectionEGCastCheckbox = svCorrectionView.FindViewById<CheckBox>(Resource.Id.gnss_correction_egcast);
			GnssCorrectionShowNtripPasswordCheckBox = svCorrectionView.FindViewById<CheckBox>(Resource.Id.gnss_correction_ntrip_show_password);
			GnssCorrectionShowHokurenPasswordCheckBox = svCorrectionView.FindViewById<CheckBox>(Resource.Id.gnss_correction_hokuren_show_password);

			// Switching between the visible and the masked password variation re-renders the
			// field. The caret is then moved to the end of the existing text, so further typing
			// appends rather than inserting at the start.
			GnssCorrectionShowNtripPasswordCheckBox.CheckedChange += (sender, e) =>
			{
				// パスワードの入力タイプを変更する //
				if (GnssCorrectionShowNtripPasswordCheckBox.Checked)
				{
					GnssCorrectionNtripPasswordEditText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
				}
				else
				{
					GnssCorrectionNtripPasswordEditText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
				}
				// カーソル位置を再セットする（必要に応じてセット）
				GnssCorrectionNtripPasswordEditText.SetSelection(GnssCorrectionNtripPasswordEditText.Text.Length);
				NaviFormActivity.RunOnUiThread(() =>
				{
					// フォント変更をUIに反映するためのInvalidate呼び出し //
					GnssCorrectionNtripPasswordEditText.Invalidate();
				});
			};
			// Same show/hide toggle as the NTRIP password, applied to the Hokuren password field.
			GnssCorrectionShowHokurenPasswordCheckBox.CheckedChange += (sender, e) =>
			{
				// パスワードの入力タイプを変更する //
				if (GnssCorrectionShowHokurenPasswordCheckBox.Checked)
				{
					GnssCorrectionHokurenPasswordEditText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
				}
				else
				{
					GnssCorrectionHokurenPasswordEditText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
				}
				// カーソル位置を再セットする（必要に応じてセット）
				GnssCorrectionHokurenPasswordEditText.SetSelection(GnssCorrectionHokurenPasswordEditText.Text.Length);
				NaviFormActivity.RunOnUiThread(() =>
				{
					// フォント変更をUIに反映するためのInvalidate呼び出し //
					GnssCorrectionHokurenPasswordEditText.Invalidate();
				});
			};

			// The completed button does not save. It asks the device layer to send the settings
			// currently held in CurrentGnssCorrectionSetting, which the queued saves keep up to
			// date.
			GnssCorrectionCompleted = svCorrectionView.FindViewById<Button>(Resource.Id.gnss_correction_completed);
            GnssCorrectionCompleted.Click += async (sender, e) =>
            {
                // The send result is a bool. True shows the sent-complete toast and returns early,
                // and any other result falls through to the failure toast.
                if (await NaviService.AgriBusDevice.SendGnssCorrectionSettings())
                {
                    NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.sent_complete));
                    return;
                }
                NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.sent_failure));
            };
            // 自己基準局マウントポイント名
            GnssCorrectionMyBaseStationMountPointEditText = svCorrectionView.FindViewById<EditText>(Resource.Id.gnss_correction_my_base_station_mount_point);
            MyBaseStationMountPointRestore = svCorrectionView.FindViewById<ImageView>(Resource.Id.gnss_correction_my_base_station_mount_point_restore);
            // Restores the mount point derived from the login name. When there is no login name
            // the derived value is empty and the field is left unchanged. The text change then
            // runs MyBaseStation_EditText_AfterTextChanged, which validates and saves the restored
            // value.
            MyBaseStationMountPointRestore.Click += (sender, e) =>
            {
                string myBaseStationMountPoint = MyBaseStationMountPoint();
                if (!string.IsNullOrEmpty(myBaseStationMountPoint))
                {
                    GnssCorrectionMyBaseStationMountPointEditText.Text = myBaseStationMountPoint;
                }
            };
        }

        /// <summary>
        /// GNSS補正データ画面のイベント処理を有効化します。
        /// </summary>
        private void EnableGnssCorrectionEventHandler()
        {
            // Each handler added here has a matching removal in DisableGnssCorrectionEventHandler.
            // A handler added here but not removed there would fire while SetGnssCorrectionValue
            // fills the widgets in code.
            GnssCorrectionMasterSwitch.CheckedChange += GnssCorrection_MasterSwitch_CheckedChange;
            GnssCorrectionCasterSwitch.CheckedChange += GnssCorrection_CasterSwitch_CheckedChange;
            GnssCorrectionHokurenSwitch.CheckedChange += GnssCorrection_HokurenSwitch_CheckedChange;
            // Both radio groups share one handler, because a change in either group can change the
            // pattern.
            GnssCorrectionNtripClientRadio.CheckedChange += AssignAndUpdateView;
            GnssCorrectionOtherTypeRadio.CheckedChange += AssignAndUpdateView;
            GnssCorrectionHostEditText.AfterTextChanged += GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionPortEditText.AfterTextChanged += GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionNtripPathEditText.AfterTextChanged += GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionNtripUserEditText.AfterTextChanged += GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionNtripPasswordEditText.AfterTextChanged += GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionSendGxggaCheckbox.CheckedChange += GnssCorrection_CheckBox_CheckedChange;
            GnssCorrectionEGCastCheckbox.CheckedChange += GnssCorrection_CheckBox_CheckedChange;
            GnssCorrectionHokurenPortEditText.AfterTextChanged += GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionHokurenUserEditText.AfterTextChanged += GnssCorrection_EditText_AfterTextChanged;
			GnssCorrectionHokurenPasswordEditText.AfterTextChanged += GnssCorrection_EditText_AfterTextChanged;
			// The mount point field has its own handler, which validates the text before saving.
			GnssCorrectionMyBaseStationMountPointEditText.AfterTextChanged += MyBaseStation_EditText_AfterTextChanged;
		}

        /// <summary>
        /// GNSS補正データ画面のイベント処理を無効化します。
        /// </summary>
        private void DisableGnssCorrectionEventHandler()
        {
            // Detaches exactly the handlers EnableGnssCorrectionEventHandler attaches, so that
            // setting Text or Checked in code does not queue a save for each field.
            GnssCorrectionMasterSwitch.CheckedChange -= GnssCorrection_MasterSwitch_CheckedChange;
            GnssCorrectionCasterSwitch.CheckedChange -= GnssCorrection_CasterSwitch_CheckedChange;
            GnssCorrectionHokurenSwitch.CheckedChange -= GnssCorrection_HokurenSwitch_CheckedChange;
            GnssCorrectionNtripClientRadio.CheckedChange -= AssignAndUpdateView;
            GnssCorrectionOtherTypeRadio.CheckedChange -= AssignAndUpdateView;
            GnssCorrectionHostEditText.AfterTextChanged -= GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionPortEditText.AfterTextChanged -= GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionNtripPathEditText.AfterTextChanged -= GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionNtripUserEditText.AfterTextChanged -= GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionNtripPasswordEditText.AfterTextChanged -= GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionSendGxggaCheckbox.CheckedChange -= GnssCorrection_CheckBox_CheckedChange;
            GnssCorrectionEGCastCheckbox.CheckedChange -= GnssCorrection_CheckBox_CheckedChange;
            GnssCorrectionHokurenPortEditText.AfterTextChanged -= GnssCorrection_EditText_AfterTextChanged;
            GnssCorrectionHokurenUserEditText.AfterTextChanged -= GnssCorrection_EditText_AfterTextChanged;
			GnssCorrectionHokurenPasswordEditText.AfterTextChanged -= GnssCorrection_EditText_AfterTextChanged;
			GnssCorrectionMyBaseStationMountPointEditText.AfterTextChanged -= MyBaseStation_EditText_AfterTextChanged;
		}

        /// <summary>
        /// GNSS補正データ画面に設定値をセットします。
        /// </summary>
        private void SetGnssCorrectionValue()
        {
            // Handlers stay detached for the whole load and are reattached only as the last step,
            // so filling the widgets one by one cannot save half-loaded values.
            DisableGnssCorrectionEventHandler();
            // Turns the stored data source into the screen pattern. The VpnV1 sources correspond
            // to the caster patterns. Unknown values become None.
            switch (NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource)
            {
                case GnssCorrectionDataSourceEnum.NoDevice:
                    GnssCorrectionPattern = GnssCorrectionPatternEnum.None;
                    break;
				case GnssCorrectionDataSourceEnum.LoWAOnDevice:
                    GnssCorrectionPattern = GnssCorrectionPatternEnum.LoWAOnDevice;
                    break;
				case GnssCorrectionDataSourceEnum.TcpRawOnDevice:
                    GnssCorrectionPattern = GnssCorrectionPatternEnum.TcpRawOnDevice;
                    break;
				case GnssCorrectionDataSourceEnum.NtripV1OnDevice:
                    GnssCorrectionPattern = GnssCorrectionPatternEnum.NtripV1OnDevice;
                    break;
				case GnssCorrectionDataSourceEnum.VpnV1OnDevice:
                    GnssCorrectionPattern = GnssCorrectionPatternEnum.CasterOnDevice;
                    break;
				case GnssCorrectionDataSourceEnum.HokurenOnDevice:
                    // Hokuren is offered only when the app runs in Japanese. In any other language
                    // a stored Hokuren source loads as None, and the save at the end of this
                    // method then stores NoDevice.
                    GnssCorrectionPattern = NaviApplication.IsJapanese ? GnssCorrectionPatternEnum.HokurenOnDevice : GnssCorrectionPatternEnum.None;
                    break;
				case GnssCorrectionDataSourceEnum.TcpRawOnNaviApp:
                    GnssCorrectionPattern = GnssCorrectionPatternEnum.TcpRawOnNaviApp;
                    break;
				case GnssCorrectionDataSourceEnum.NtripV1OnNaviApp:
                    GnssCorrectionPattern = GnssCorrectionPatternEnum.NtripV1OnNaviApp;
                    break;
				case GnssCorrectionDataSourceEnum.VpnV1OnNaviApp:
                    GnssCorrectionPattern = GnssCorrectionPatternEnum.CasterOnNaviApp;
                    break;
				case GnssCorrectionDataSourceEnum.HokurenOnNaviApp:
                    GnssCorrectionPattern = NaviApplication.IsJapanese ? GnssCorrectionPatternEnum.HokurenOnNaviApp : GnssCorrectionPatternEnum.None;
                    break;
                default:
                    GnssCorrectionPattern = GnssCorrectionPatternEnum.None;
                    break;
			}
            GnssCorrectionHostEditText.Text = NaviService.NaviSettings.CurrentGnssCorrectionSetting.Host;
            // Port values are ushort, so a stored 0 shows as the text "0" rather than an empty
            // field.
            GnssCorrectionPortEditText.Text = NaviService.NaviSettings.CurrentGnssCorrectionSetting.Port.ToString();
            GnssCorrectionNtripPathEditText.Text = NaviService.NaviSettings.CurrentGnssCorrectionSetting.Path;
            GnssCorrectionNtripUserEditText.Text = NaviService.NaviSettings.CurrentGnssCorrectionSetting.UserName;
            GnssCorrectionSendGxggaCheckbox.Checked = NaviService.NaviSettings.CurrentGnssCorrectionSetting.SendGga;
            GnssCorrectionEGCastCheckbox.Checked = NaviService.NaviSettings.CurrentGnssCorrectionSetting.EGCast;
            GnssCorrectionHokurenPortEditText.Text = NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPort.ToString();
            GnssCorrectionHokurenUserEditText.Text = NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenUserName;
            // Starts from the stored Path. One of the branches below normally replaces it. Only
            // when the shared flag is off and no login name exists does Path stay in the field.
            GnssCorrectionMyBaseStationMountPointEditText.Text = NaviService.NaviSettings.CurrentGnssCorrectionSetting.Path;
            // 共有マウントポイント使用フラグ //
            if (NaviService.NaviSettings.CurrentGnssCorrectionSetting.UseSharedMountPoint)
            {
                GnssCorrectionMyBaseStationMountPointEditText.Text = NaviService.NaviSettings.CurrentGnssCorrectionSetting.SharedMountPoint;
            }
            else
            {
                // With the shared flag off, the field shows the mount point derived from the
                // current login name. This can differ from the stored SharedMountPoint.
                string myBaseStationMountPoint =  MyBaseStationMountPoint();
                if (!string.IsNullOrEmpty(myBaseStationMountPoint))
                {
                    GnssCorrectionMyBaseStationMountPointEditText.Text = myBaseStationMountPoint;
                }
            }
            // Shows the restore button only when the field now holds something other than the
            // derived mount point.
            SetMyBaseStaionTextAndBtn();
            // Stored passwords are encrypted. An empty stored value loads as an empty field
            // instead of being passed to Decrypt.
            var ntripPass = string.Empty;
            if (!string.IsNullOrEmpty(NaviService.NaviSettings.CurrentGnssCorrectionSetting.NtripPassword))
            {
                ntripPass = AidCryptoUtility.Decrypt(NaviService.NaviSettings.CurrentGnssCorrectionSetting.NtripPassword);
            }
            GnssCorrectionNtripPasswordEditText.Text = ntripPass;
            // Like the NTRIP field, this field is cleared when no password is stored, so text left
            // from an earlier load is not saved as the password.
            GnssCorrectionHokurenPasswordEditText.Text = string.Empty;
            if (!string.IsNullOrEmpty(NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPassword))
            {
                GnssCorrectionHokurenPasswordEditText.Text = AidCryptoUtility.Decrypt(NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPassword);
            }
            // The first update pushes the loaded pattern into the switches and radios, because
            // AssignGnssCorrectionType reads only the widgets. Assign then derives the pattern
            // back from those widgets, and the second update shows that result. For example, a
            // Hokuren source loaded in a non-Japanese language becomes None.
            UpdateGnssCorrectionView();
            AssignGnssCorrectionType();
            UpdateGnssCorrectionView();
            // Saves once after loading, so a pattern changed during the load (such as Hokuren
            // falling back to None) is written back to the settings.
            SaveGnssCorrectioValue();
            EnableGnssCorrectionEventHandler();
        }

        /// <summary>
        /// Starts as an already completed task, so the first queued save runs at once. Each later
        /// save is a continuation of the previous one. ContinueWith with default options also runs
        /// after a faulted antecedent, so one failed save does not stop later ones.
        /// </summary>
        private Task GnssCorrectionSaveTask { get; set; } = Task.CompletedTask;

        /// <summary>
        /// GNSS補正データ画面のセンサー機器の設定値を保存します。
        /// </summary>
        private void SaveGnssCorrectioValue()
        {
            // Runs on a worker task, so each save reads the widgets off the UI thread. Saves run one
            // after another in the order they were asked for, so the last one reads the latest
            // widgets and an earlier save cannot overwrite a later edit.
            GnssCorrectionSaveTask = GnssCorrectionSaveTask.ContinueWith(_ =>
            {
                GnssCorrectionDataSourceEnum enumDataSource;
                // Inverse of the mapping in SetGnssCorrectionValue: caster patterns become the
                // VpnV1 sources. Both Nothing and any unlisted pattern are stored as NoDevice.
                switch (GnssCorrectionPattern)
                {
                    case GnssCorrectionPatternEnum.None:
                        enumDataSource = GnssCorrectionDataSourceEnum.NoDevice;
                        break;
                    case GnssCorrectionPatternEnum.TcpRawOnNaviApp:
                        enumDataSource = GnssCorrectionDataSourceEnum.TcpRawOnNaviApp;
                        break;
                    case GnssCorrectionPatternEnum.NtripV1OnNaviApp:
                        enumDataSource = GnssCorrectionDataSourceEnum.NtripV1OnNaviApp;
                        break;
                    case GnssCorrectionPatternEnum.CasterOnNaviApp:
                        enumDataSource = GnssCorrectionDataSourceEnum.VpnV1OnNaviApp;
                        break;
                    case GnssCorrectionPatternEnum.HokurenOnNaviApp:
                        enumDataSource = GnssCorrectionDataSourceEnum.HokurenOnNaviApp;
                        break;
                    case GnssCorrectionPatternEnum.LoWAOnDevice:
                        enumDataSource = GnssCorrectionDataSourceEnum.LoWAOnDevice;
                        break;
                    case GnssCorrectionPatternEnum.TcpRawOnDevice:
                        enumDataSource = GnssCorrectionDataSourceEnum.TcpRawOnDevice;
                        break;
                    case GnssCorrectionPatternEnum.NtripV1OnDevice:
                        enumDataSource = GnssCorrectionDataSourceEnum.NtripV1OnDevice;
                        break;
                    case GnssCorrectionPatternEnum.CasterOnDevice:
                        enumDataSource = GnssCorrectionDataSourceEnum.VpnV1OnDevice;
                        break;
                    case GnssCorrectionPatternEnum.HokurenOnDevice:
                        enumDataSource = GnssCorrectionDataSourceEnum.HokurenOnDevice;
                        break;
                    case GnssCorrectionPatternEnum.Nothing:
                    default:
                        enumDataSource = GnssCorrectionDataSourceEnum.NoDevice;
                        break;
                }
                // ホスト名
                var host = GnssCorrectionHostEditText.Text;
                // An empty port field saves 0. Text that Convert.ToUInt16 rejects also leaves 0
                // and is reported to App Center Crashes instead of stopping the save. This covers
                // non-digits and values over 65535, such as "70000".
                ushort port = 0;
                if (!string.IsNullOrEmpty(GnssCorrectionPortEditText.Text))
                {
                    try
                    {
                        port = Convert.ToUInt16(GnssCorrectionPortEditText.Text);
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                }
                // マウントポイント
                var path = GnssCorrectionNtripPathEditText.Text;
                // ユーザー
                var user = GnssCorrectionNtripUserEditText.Text;
                // パスワード
                var testpass = GnssCorrectionNtripPasswordEditText.Text;
                // A null widget text becomes an empty string, so the comparison and encryption
                // below deal only with strings.
                var pass = string.IsNullOrEmpty(testpass) ? string.Empty : testpass;
                // ローバーマウントポイント送信 //
                bool send_gga = GnssCorrectionSendGxggaCheckbox.Checked;
                // Egcast修正//
                bool egcast = GnssCorrectionEGCastCheckbox.Checked;
                // 自己基準局マウントポイント名
                var my_base_station_mount_point = GnssCorrectionMyBaseStationMountPointEditText.Text;
                // 共有マウントポイント使用フラグ
                var use_shared_mount_point = UseSharedMountPoint;
                // 北構センサー接続設定
                ushort hokurenPort = 0;
                // Same parsing rule as the NTRIP port: empty or unparsable text gives 0, and parse
                // errors are reported.
                if (!string.IsNullOrEmpty(GnssCorrectionHokurenPortEditText.Text))
                {
                    try
                    {
                        hokurenPort = Convert.ToUInt16(GnssCorrectionHokurenPortEditText.Text);
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                }
                var hokurenUser = GnssCorrectionHokurenUserEditText.Text;
                var hokurenTestPass = GnssCorrectionHokurenPasswordEditText.Text;
                var hokurenPass = string.IsNullOrEmpty(hokurenTestPass) ? string.Empty : hokurenTestPass;

                // Stored passwords are decrypted so the comparison below is plaintext against
                // plaintext. An empty stored value compares as an empty string.
                var currentPassword = string.IsNullOrEmpty(NaviService.NaviSettings.CurrentGnssCorrectionSetting.NtripPassword) ? "" : AidCryptoUtility.Decrypt(NaviService.NaviSettings.CurrentGnssCorrectionSetting.NtripPassword);
                var currentHokurenPassword = string.IsNullOrEmpty(NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPassword) ? "" : AidCryptoUtility.Decrypt(NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPassword);
				// Writes only when at least one field differs. An event that leaves every value
				// the same, such as reselecting the same option, changes no setting and does not
				// refresh the menu.
				if (NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource != enumDataSource ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.Host != host ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.Path != path ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.UserName != user ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.Port != port ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.SendGga != send_gga ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.EGCast != egcast ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.UseSharedMountPoint != use_shared_mount_point ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.SharedMountPoint != my_base_station_mount_point ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenUserName != hokurenUser ||
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPort != hokurenPort ||
                    currentPassword != pass ||
                    currentHokurenPassword != hokurenPass)
                {
                    // An empty password is stored as an empty string, not encrypted. This matches
                    // the empty checks used when loading and comparing.
                    var newtripPass = string.IsNullOrEmpty(pass) ? "" : AidCryptoUtility.Encrypt(pass);
                    var newhokurenPass = string.IsNullOrEmpty(hokurenPass) ? "" : AidCryptoUtility.Encrypt(hokurenPass);
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource = enumDataSource;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.Host = host;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.Path = path;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.UserName = user;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.Port = port;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.SendGga = send_gga;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.EGCast = egcast;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.UseSharedMountPoint = use_shared_mount_point;
                    // Holds the field text whether or not it equals the derived mount point. The
                    // separate flag says which of the two applies.
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.SharedMountPoint = my_base_station_mount_point;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenUserName = hokurenUser;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPort = hokurenPort;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPassword = newhokurenPass;
                    NaviService.NaviSettings.CurrentGnssCorrectionSetting.NtripPassword = newtripPass;
                    // This block runs on the save task, so the menu adapter is refreshed on the UI
                    // thread. Both the activity and the adapter may be null, and then nothing is
                    // refreshed.
                    NaviFormActivity?.RunOnUiThread(() =>
                    {
                        MenuAdapter?.NotifyDataSetChanged();
                    });
                }
            });
        }

        /// <summary>
        /// 自社基準局URLに付与するマウントポイントを返します。
        /// </summary>
        /// <returns>自社基準局URLに付与するマウントポイント</returns>
        private string MyBaseStationMountPoint()
        {
            // Returns the last eight characters of the login name, or the whole name when it is
            // shorter. For example, "farmer123456" (12 characters) gives start index 4 and the
            // result "er123456", and "abc" gives "abc". A missing session or an empty name gives
            // an empty string.
            string myMountPoint = string.Empty;
            var myUserName = NaviService.ConnectSession?.CurrentUsername;
            if (!string.IsNullOrEmpty(myUserName))
            {
                int deviceNameLength = Math.Min(8, myUserName.Length);
                int startIndex = myUserName.Length - deviceNameLength;
                myMountPoint = myUserName.Substring(startIndex, deviceNameLength);
            }
            return myMountPoint;
        }

        ////////////////////////////////////////
        /// Aグループのイベント処理はここから  ////
        ////////////////////////////////////////
        #region Aグループのイベント処理
        /// <summary>
        /// GNSS補正データ画面のマスタースイッチが切り替わったときの処理
        /// </summary>
        /// <param name="sender">イベント処理している部品</param>
        /// <param name="e">イベントパラメータ</param>
        private void GnssCorrection_MasterSwitch_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // Recomputes the pattern from all the widgets, then refreshes the view, then queues a
            // save. The other switch and radio handlers run the same three steps in the same
            // order.
            AssignGnssCorrectionType();
            UpdateGnssCorrectionView();
            SaveGnssCorrectioValue();
        }

        // Cグループのイベント処理はここから
        #region Cグループのイベント処理

        /// <summary>
        /// GNSS補正データ画面のCasterスイッチが切り替わったときの処理
        /// </summary>
        /// <param name="sender">イベント処理している部品</param>
        /// <param name="e">イベントパラメータ</param>
        private void GnssCorrection_CasterSwitch_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // Only turning the caster switch on is guarded. It needs a login name, because the own
            // mount point is derived from it.
            if (GnssCorrectionCasterSwitch.Checked)
            {
                var connectSession = NaviService.ConnectSession;
                if (string.IsNullOrEmpty(NaviService.ConnectSession?.CurrentUsername))
                {
                    // Turning the switch back off raises this handler again with Checked false.
                    // That second run assigns, updates and saves. The current run returns without
                    // doing so, so the blocked "on" state is never saved.
                    NaviFormActivity.RunOnUiThread(() =>
                    {
                        GnssCorrectionCasterSwitch.Checked = false;
                        NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.gnss_correction_caster_cant_use));
                    });
                    return;
                }
            }
            AssignGnssCorrectionType();
            UpdateGnssCorrectionView();
            SaveGnssCorrectioValue();
        }
        #endregion

        #region Hグループのイベント処理

        /// <summary>
        /// GNSS補正データ画面の北構スイッチが切り替わったときの処理
        /// </summary>
        /// <param name="sender">イベント処理している部品</param>
        /// <param name="e">イベントパラメータ</param>
        private void GnssCorrection_HokurenSwitch_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // The Hokuren switch takes effect only when the app runs in Japanese.
            // AssignGnssCorrectionType ignores it otherwise.
            AssignGnssCorrectionType();
            UpdateGnssCorrectionView();
            SaveGnssCorrectioValue();
        }

        #endregion

        /// <summary>
        /// GNSS補正データ画面の入力欄の入力値が切り替わったときの処理
        /// </summary>
        /// <param name="sender">イベント処理している部品</param>
        /// <param name="ev">イベントパラメータ</param>
        private void GnssCorrection_EditText_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs ev)
        {
            // Runs after every edit, so each keystroke queues a save. The queued saves run in
            // order, and the last one reads the final text.
            SaveGnssCorrectioValue();
        }

        /// <summary>
        /// GNSS補正データ画面の自己基準局マウントポイント入力欄を入力値が切り替わったときの処理
        /// </summary>
        /// <param name="sender">イベント処理している部品</param>
        /// <param name="ev">イベントパラメータ</param>
        private void MyBaseStation_EditText_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs ev)
        {
            // A mount point is accepted when it has at least eight characters or is exactly
            // "dev001". For example, "abc" shows the error icon and message, while "abcdefgh" and
            // "dev001" clear them and save.
            var mountPointText = GnssCorrectionMyBaseStationMountPointEditText.Text;
            // マウントポイント数のバリデーションチェック
            if (mountPointText.Length < 8 && mountPointText != "dev001")
            {
                GnssCorrectionMyBaseStationMountPointEditText.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.round_error_24, 0);
                GnssCorrectionMyBaseStationErrorText.Visibility = ViewStates.Visible;
            }
            else
            {
                GnssCorrectionMyBaseStationMountPointEditText.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                GnssCorrectionMyBaseStationErrorText.Visibility = ViewStates.Gone;
                // Only accepted text is saved. Rejected text stays in the field, but the stored
                // SharedMountPoint and flag keep their previous values.
                SaveGnssCorrectioValue();
            }
            // The restore button is refreshed after every edit, valid or not, since it depends
            // only on whether the text matches the derived mount point.
            SetMyBaseStaionTextAndBtn();
        }
        #endregion

        /// <summary>
        /// 共有マウントポイント使用フラグ: 入力されたマウントポイントがログイン名から作る自己基準局のものと違うとき、共有マウントポイントを使います。
        /// </summary>
        private bool UseSharedMountPoint => GnssCorrectionMyBaseStationMountPointEditText.Text != MyBaseStationMountPoint();

        /// <summary>
        /// 自己基準局マウントポイントが自分のものでないときだけ、元に戻すボタンを表示します。
        /// </summary>
        private void SetMyBaseStaionTextAndBtn()
        {
            // For example, with the login name "farmer123456" the derived value is "er123456". Any
            // other text in the field shows the restore button, and exactly that text hides it.
            // With no login name, any non-empty text shows it.
            MyBaseStationMountPointRestore.Visibility = UseSharedMountPoint ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// 画面のスイッチとラジオボタンから補正データの受信パターンを決めます。
        /// </summary>
        private void AssignGnssCorrectionType()
        {
            // The receiver choice (app or device) is read once and used by every branch except
            // LoRa and master-off.
            bool onNaviApp = GnssCorrectionNtripClientNavi.Checked;
            // Checks run in priority order: master off, then caster, then Hokuren, then TCP raw,
            // then LoRa, and otherwise NTRIP v1. For example, with both the caster and Hokuren
            // switches on, caster wins. With no type radio checked, the result is NTRIP v1.
            if (GnssCorrectionMasterSwitch.Checked == false)
            {
                GnssCorrectionPattern = GnssCorrectionPatternEnum.None;
            }
            else if (GnssCorrectionCasterSwitch.Checked)
            {
                GnssCorrectionPattern = onNaviApp ? GnssCorrectionPatternEnum.CasterOnNaviApp : GnssCorrectionPatternEnum.CasterOnDevice;
            }
            else if (GnssCorrectionHokurenSwitch.Checked && NaviApplication.IsJapanese)
            {
                // In a non-Japanese language a checked Hokuren switch is skipped, and the radio
                // buttons decide the pattern.
                GnssCorrectionPattern = onNaviApp ? GnssCorrectionPatternEnum.HokurenOnNaviApp : GnssCorrectionPatternEnum.HokurenOnDevice;
            }
            else if (GnssCorrectionOtherTypeTcpRaw.Checked)
            {
                GnssCorrectionPattern = onNaviApp ? GnssCorrectionPatternEnum.TcpRawOnNaviApp : GnssCorrectionPatternEnum.TcpRawOnDevice;
            }
            else if (GnssCorrectionOtherTypeLoRa.Checked)
            {
                // LoRa is received by the device only.
                GnssCorrectionPattern = GnssCorrectionPatternEnum.LoWAOnDevice;
            }
            else
            {
                // NTRIP v1 is the fallback, so it is chosen when its radio is checked and also
                // when no type radio is checked.
                GnssCorrectionPattern = onNaviApp ? GnssCorrectionPatternEnum.NtripV1OnNaviApp : GnssCorrectionPatternEnum.NtripV1OnDevice;
            }
        }

        /// <summary>
        /// 受信パターンに合わせてスイッチとラジオボタンを設定し、必要な入力欄だけを表示します。
        /// </summary>
        private void UpdateGnssCorrectionView()
        {
            var pattern = GnssCorrectionPattern;
            // Both None and Nothing count as disabled.
            bool enabled = pattern != GnssCorrectionPatternEnum.None && pattern != GnssCorrectionPatternEnum.Nothing;
            bool caster = pattern == GnssCorrectionPatternEnum.CasterOnNaviApp || pattern == GnssCorrectionPatternEnum.CasterOnDevice;
            bool hokuren = pattern == GnssCorrectionPatternEnum.HokurenOnNaviApp || pattern == GnssCorrectionPatternEnum.HokurenOnDevice;
            bool ntrip = pattern == GnssCorrectionPatternEnum.NtripV1OnNaviApp || pattern == GnssCorrectionPatternEnum.NtripV1OnDevice;
            bool tcpRaw = pattern == GnssCorrectionPatternEnum.TcpRawOnNaviApp || pattern == GnssCorrectionPatternEnum.TcpRawOnDevice;
            // LoWAOnDevice is not in this list, so for LoRa the device receiver radio is checked.
            bool onNaviApp = pattern == GnssCorrectionPatternEnum.CasterOnNaviApp || pattern == GnssCorrectionPatternEnum.HokurenOnNaviApp
                || pattern == GnssCorrectionPatternEnum.NtripV1OnNaviApp || pattern == GnssCorrectionPatternEnum.TcpRawOnNaviApp;

            // When disabled, only the master switch is set. The other switches and radios keep
            // their states, so turning the master switch back on restores the previous choice.
            GnssCorrectionMasterSwitch.Checked = enabled;
            if (enabled)
            {
                GnssCorrectionCasterSwitch.Checked = caster;
                GnssCorrectionHokurenSwitch.Checked = hokuren;
                GnssCorrectionNtripClientNavi.Checked = onNaviApp;
                GnssCorrectionNtripClientDevice.Checked = !onNaviApp;
                GnssCorrectionOtherTypeNtripV1.Checked = ntrip;
                GnssCorrectionOtherTypeTcpRaw.Checked = tcpRaw;
                // The three type radios are set from mutually exclusive flags. For the caster and
                // Hokuren patterns all three are cleared, and that group is hidden below anyway.
                GnssCorrectionOtherTypeLoRa.Checked = pattern == GnssCorrectionPatternEnum.LoWAOnDevice;
            }

            // Local helper that maps a bool to Visible or Gone. Gone also removes the field from
            // the layout.
            ViewStates Show(bool visible) => visible ? ViewStates.Visible : ViewStates.Gone;
            GnssCorrectionInputFields.Visibility = Show(enabled);
            // The Hokuren switch is hidden outside Japanese, matching the IsJapanese checks in the
            // loading and assignment code.
            GnssCorrectionHokurenSwitch.Visibility = Show(enabled && NaviApplication.IsJapanese);
            GnssCorrectionCasterSwitch.Visibility = Show(enabled);
            GnssCorrectioNtripClientTextView.Visibility = Show(enabled);
            GnssCorrectionNtripClientRadio.Visibility = Show(enabled);
            // The type radios apply only when neither caster nor Hokuren is chosen.
            GnssCorrectionOtherTypeTextView.Visibility = Show(enabled && !caster && !hokuren);
            GnssCorrectionOtherTypeRadio.Visibility = Show(enabled && !caster && !hokuren);
            // Host and port are shown for NTRIP and TCP raw only. LoRa, caster and Hokuren use
            // neither.
            GnssCorrectionHostLayout.Visibility = Show(ntrip || tcpRaw);
            GnssCorrectionPortLayout.Visibility = Show(ntrip || tcpRaw);
            // Mount point path, user and password are NTRIP-only.
            GnssCorrectionNtripPathLayout.Visibility = Show(ntrip);
            GnssCorrectionNtripUserLayout.Visibility = Show(ntrip);
            GnssCorrectionNtripPasswordLayout.Visibility = Show(ntrip);
            // The own mount point field is shown only for the caster patterns.
            GnssCorrectionMyBaseStationMountPointLayout.Visibility = Show(caster);
            // The Hokuren port, user and password group is shown only for the Hokuren patterns.
            GnssCorrectionHokurenFields.Visibility = Show(hokuren);
        }

        /// <summary>
        /// GNSS補正データ画面のラジオボタンが切り替わったときの処理
        /// </summary>
        private void AssignAndUpdateView(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // Shared by both radio groups. It runs the same assign, update and save steps as the
            // switch handlers.
            AssignGnssCorrectionType();
            UpdateGnssCorrectionView();
            SaveGnssCorrectioValue();
        }

        /// <summary>
        /// GNSS補正データ画面のチェックボックスが切り替わったときの処理
        /// </summary>
        private void GnssCorrection_CheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Both checkboxes (send GGA and EGCast) change no pattern or visibility, so they only
            // queue a save.
            SaveGnssCorrectioValue();
        }
    }
}
