using Android.Bluetooth;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Content;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Aid.AgriBusConnect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Exception = System.Exception;

namespace Aid.AgriBusNavi
{
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        #region Methods

        #region Private Methods

        #region Bluetooth

        /// <summary>
        /// Bluetooth 장치를 선택하였을 때. 등록하거나, 연결함.
        /// </summary>
        /// <param name="address"></param>
        private void BluetoothDeviceSelect(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                // 디바이스 주소가 없으면 리턴.
                return;
            }

            if (BluetoothAdapter.IsDiscovering)
            {
                // 검색중이면 검색 중지.
                BluetoothAdapter.CancelDiscovery();
            }

            BluetoothDevice remoteDevice = BluetoothAdapter.GetRemoteDevice(address);

            //선택한 Bluetooth 주소를 저장함.
            if (address != NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress)
            {
                //이전 선택과 다른 것인지 확인.
                NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress = address;

                NaviFormActivity?.RunOnUiThread(() =>
                {
                    MenuAdapter?.NotifyDataSetChanged();
                });
            }

            if (remoteDevice != null)
            {
                // 연결/등록되어 있지 않으면
                if (remoteDevice != null && remoteDevice.BondState != Bond.Bonded && remoteDevice.Name != null)
                {
                    // 연결/페어 할 장치인지 확인함.
                    switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                    {
                        case GnssSourceEnum.AmaGeneral:

                        case GnssSourceEnum.AmaSwitch:

                        case GnssSourceEnum.AmaE10:

                        case GnssSourceEnum.AmaGenius:

                        case GnssSourceEnum.CSIReceiver:

                            return;

                        case GnssSourceEnum.GPlus:

                            if (Bluetooth.BluetoothPrefix.IsGPlus(remoteDevice.Name))
                            {
                                // GPlus 인경우는, 존재하는 이름으로 되어 있는 지 확인.
                                remoteDevice.CreateBond();
                                System.Threading.Thread.Sleep(1500);
                                remoteDevice.SetPin(Encoding.UTF8.GetBytes("123456"));
                            }
                            break;

                        case GnssSourceEnum.G2D:

                            if (Bluetooth.BluetoothPrefix.IsG2Series(remoteDevice.Name))
                            {
                                // G2 인경우는, 존재하는 이름으로 되어 있는 지 확인.
                                remoteDevice.CreateBond();
                            }
                            break;

                        case GnssSourceEnum.GMini:

                            if (Bluetooth.BluetoothPrefix.IsGMini(remoteDevice.Name))
                            {
                                // GMini 인경우는, 존재하는 이름으로 되어 있는 지 확인.
                                remoteDevice.CreateBond();
                            }
                            break;
                        case GnssSourceEnum.GMiniRSeries:
                            if (Bluetooth.BluetoothPrefix.IsGMiniRSeries(remoteDevice.Name))
                            {
                                // GMini 인경우는, 존재하는 이름으로 되어 있는 지 확인.
                                remoteDevice.CreateBond();
                            }

                            break;

                        case GnssSourceEnum.BluetoothInternal:

                            // 내장 리시버인 경우는, 안드로이드 BT 화면으로 보냄.
                            Intent bluetoothIntent = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
                            NaviFormActivity.StartActivity(bluetoothIntent);
                            break;

                        case GnssSourceEnum.BluetoothAutoConnect:

                            // GnssInternal는 BluetoothAutoConnect 로 다룸.
                            // 내장 리시버인 경우는, 안드로이드 BT 화면으로 보냄.
                            Intent bluetoothIntent2 = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
                            NaviFormActivity.StartActivity(bluetoothIntent2);
                            break;
                    }

                    MenuAdapter?.NotifyDataSetChanged();
                }
            }
        }

        #endregion Bluetooth

        #region Camera Direction

        private RadioGroup CameraDirectionRadioGroup { get; set; }

        private RadioButton DirectionButton { get; set; }

        private RadioButton RefLineButton { get; set; }

        private RadioButton NorthUpButton { get; set; }

        /// <summary>
        /// Init Camera Direction View
        /// </summary>
        private void InitCameraDirectionView()
        {
            View etRootLayout = ViewFlipperCameraDirection;

            CameraDirectionRadioGroup = etRootLayout.FindViewById<RadioGroup>(Resource.Id.RG_CameraDirection);
            CameraDirectionRadioGroup.CheckedChange += CameraDirectionCheckedChange;

            DirectionButton = etRootLayout.FindViewById<RadioButton>(Resource.Id.RB_Direction);
            RefLineButton = etRootLayout.FindViewById<RadioButton>(Resource.Id.RB_RefLine);
            NorthUpButton = etRootLayout.FindViewById<RadioButton>(Resource.Id.RB_NorthUp);

            switch (NaviService.NaviSettings.BasicSettings.CameraDirectionSetting)
            {
                case 0:
                    DirectionButton!.Checked = true;
                    break;

                case 1:
                    RefLineButton!.Checked = true;
                    break;

                case 2:
                    NorthUpButton!.Checked = true;
                    break;

                default:
                    DirectionButton!.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// 카메라 방향 RadioButton의 선택이 변경되면 실행.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraDirectionCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            int newSetting = 0;

            switch (e.CheckedId)
            {
                case Resource.Id.RB_Direction:
                    newSetting = 0;
                    break;

                case Resource.Id.RB_RefLine:
                    newSetting = 1;
                    break;
                case Resource.Id.RB_NorthUp:
                    newSetting = 2;
                    break;
            }

            if (newSetting != NaviService.NaviSettings.BasicSettings.CameraDirectionSetting)
            {
                NaviService.NaviSettings.BasicSettings.CameraDirectionSetting = newSetting;
            }
        }

        #endregion Camera Direction

        #region Configuration

        private static string ConfigurationNoName { get; set; }

        private RecyclerView ConfigurationRecyclerView { get; set; }

        private ConfigurationRecyclerViewAdapter _ConfigurationRecyclerViewAdapter { get; set; }

        private void InitConfigurationView()
        {
            View etRootLayout = ViewFlipperConfiguration;

            // 설정 값 초기화
            ConfigurationSettings = new List<NaviSettingsBase>();

            ConfigurationNoName = NaviFormActivity.GetString(Resource.String.name_no);

            _ConfigurationRecyclerViewAdapter = new ConfigurationRecyclerViewAdapter(RootRelativeLayout);

            // ConfigurationRecyclerViewAdapter 이벤트 연결.
            _ConfigurationRecyclerViewAdapter.Select += (object sender, ConfigurationEventArgs e) =>
            {
                if (CurrentConfigurationType == ConfigurationTypeEnum.Gnss)
                {
                    switch (NaviService.AccountManager.MyPlan)
                    {
                        case PlanEnum.Free:
                        case PlanEnum.Basic:
                        case PlanEnum.Pro:
                        case PlanEnum.Admin:

                            IEnumerable<NaviGnssSettingsDocument> selectedSetting = NaviService.NaviSettings.GnssSettings.Where(setting => setting.Id == e.Key);

                            if (selectedSetting != null && selectedSetting.Count() > 0)
                            {
                                GnssSourceEnum gnssSource = selectedSetting.FirstOrDefault().GnssSource;

                                // Main와 Sub CORS 로 설정 불가.
                                if (gnssSource == GnssSourceEnum.Cors ||
                                    gnssSource == GnssSourceEnum.CorsAre ||
                                    gnssSource == GnssSourceEnum.CorsRinex ||
                                    gnssSource == GnssSourceEnum.CSIReceiver)
                                {
                                    NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.gnss_error_can_not_apply));

                                    return;
                                }
                            }
                            break;
                    }
                }

                ShowApplyConfirmDialog(e.Key);
            };

            _ConfigurationRecyclerViewAdapter.Rename += (object sender, ConfigurationEventArgs e) =>
            {
                RenameConfiguration(e.Key);
            };

            _ConfigurationRecyclerViewAdapter.Remove += (object sender, ConfigurationEventArgs e) =>
            {
                RemoveConfiguration(e.Key);
            };

            ConfigurationRecyclerView = etRootLayout.FindViewById<RecyclerView>(Resource.Id.RV_Configuration);
            ConfigurationRecyclerView.NestedScrollingEnabled = false;
            ConfigurationRecyclerView.SetLayoutManager(new LinearLayoutManager(NaviFormActivity));
            ConfigurationRecyclerView.SetAdapter(_ConfigurationRecyclerViewAdapter);

            // Show All
            SwitchCompat showAll = etRootLayout.FindViewById<SwitchCompat>(Resource.Id.SW_ShowAll);
            showAll.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs e) =>
            {
                // 상태 텍스트 변경
                showAll.Text = NaviFormActivity.GetString(_ConfigurationRecyclerViewAdapter.ShowAll ? Resource.String.show_all : Resource.String.show_max);

                _ConfigurationRecyclerViewAdapter.ShowAll = showAll.Checked;

                _ConfigurationRecyclerViewAdapter.NotifyDataSetChanged();

                ShowEmptyStateIfNeeded();
            };

            // Upload
            etRootLayout.FindViewById(Resource.Id.TV_BackUp).Click += (sender, e) => { ShowUploadDialog(); };
        }

        /// <summary>
        /// 데이터 수에 따라서, 데이터가 없다는 정보를 텍스트 뷰에 추가함.
        /// </summary>
        private void ShowEmptyStateIfNeeded()
        {
            bool showEmptyStates = false;

            if (_ConfigurationRecyclerViewAdapter.ShowAll)
            {
                if (ConfigurationSettings.Count == 0)
                {
                    // 1. 파이어스토어에 내용이 없는 경우.
                    showEmptyStates = true;
                }
            }
            else
            {
                var filterdSettings = ConfigurationSettings.Where(item => !String.IsNullOrEmpty(item.Name));

                if (filterdSettings == null || filterdSettings.Count() == 0)
                {
                    // 1. 이름이 있는 항목이 없는 경우.
                    showEmptyStates = true;
                }
            }

            NaviFormActivity.RunOnUiThread(() => { NaviFormActivity.FindViewById(Resource.Id.TV_BackUpEmpty).Visibility = showEmptyStates ? ViewStates.Visible : ViewStates.Gone; });
        }

        /// <summary>
        /// 설정 값을 Double.MinValue로 초기화하고, GPS 연결 정보를 가져옴.
        /// </summary>
        public void SetConfigurationValue()
        {
            ConfigurationSettings.Clear();

            ProgressBar progressbar = NaviFormActivity.FindViewById<ProgressBar>(Resource.Id.PB_Load);

            Task.Run(async () =>
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("TASK START");

                System.Diagnostics.Debug.WriteLine("SPEND START");
                var stopwatch = System.Diagnostics.Stopwatch.StartNew();
#endif
                try
                {
                    List<NaviGnssSettingsDocument> gnssSettings = await NaviService.FirestoreService.LoadGnssSettings();

                    List<NaviGnssCorrectionSettingsDocument> gnssCorrectionSettings = await NaviService.FirestoreService.LoadGnssCorrectionSettings();

                    List<NaviImuSettingsDocument> imuSettings = await NaviService.FirestoreService.LoadImuSettings();

                    List<NaviVehicleSettingsDocument> vehicleSettings = await NaviService.FirestoreService.LoadVehicleSettings();

                    List<NaviAutoSteerSettingsDocument> autoSteerSettings = await NaviService.FirestoreService.LoadAutoSteerSettings();

                    List<NaviImplementSettingsDocument> implementSettings = await NaviService.FirestoreService.LoadImplementSettings();

#if DEBUG
                    var stopAt = stopwatch.IsRunning ? stopwatch.ElapsedMilliseconds : stopwatch.ElapsedMilliseconds - stopwatch.ElapsedMilliseconds;

                    System.Diagnostics.Debug.WriteLine($"SPEND {stopAt}");

                    System.Diagnostics.Debug.WriteLine("TASK COMPLETE");
#endif

                    SetProgressBarVisivility(ViewStates.Gone);

                    NaviFormActivity.RunOnUiThread(() =>
                    {
                    ConfigurationSettings.AddRange(gnssSettings != null ? gnssSettings : new List<NaviGnssSettingsDocument>());

                    ConfigurationSettings.AddRange(gnssCorrectionSettings != null ? gnssCorrectionSettings : new List<NaviGnssCorrectionSettingsDocument>());

                    ConfigurationSettings.AddRange(imuSettings != null ? imuSettings : new List<NaviImuSettingsDocument>());

                    ConfigurationSettings.AddRange(vehicleSettings != null ? vehicleSettings : new List<NaviVehicleSettingsDocument>());

                    ConfigurationSettings.AddRange(autoSteerSettings != null ? autoSteerSettings : new List<NaviAutoSteerSettingsDocument>());

                    ConfigurationSettings.AddRange(implementSettings != null ? implementSettings : new List<NaviImplementSettingsDocument>());

                    if ((ConfigStatusEnum)NaviService.AccountManager.MyCachedFireProfile?.ConfigType == ConfigStatusEnum.TrmConfig)
                    {
                        // TRM 인 경우에는 TRM으로 설정한 내용을 제외하고 표시하지 않음.
                        _ConfigurationRecyclerViewAdapter.ShowAll = false;
                    }

                    _ConfigurationRecyclerViewAdapter.NotifyDataSetChanged();
                    ShowEmptyStateIfNeeded();
                    });
                    NaviFormActivity.RunOnUiThread(() => { ConfigurationRecyclerView.RefreshDrawableState(); });
                    return;
                }
                catch (System.Exception ex)
                {
                    SetProgressBarVisivility(ViewStates.Gone);

                    // 1. 실패하거나, 시간이 초과될 경우, 빈 데이터 표시함.
                    NaviFormActivity.RunOnUiThread(() => { ConfigurationRecyclerView.RefreshDrawableState(); });

                    return;
                }
            });
        }

        private void SetProgressBarVisivility(ViewStates viewStates)
        {
            NaviFormActivity.RunOnUiThread(() =>
            {
                NaviFormActivity.FindViewById<ProgressBar>(Resource.Id.PB_Load).Visibility = viewStates;
            });
        }

        /// <summary>
        /// 적용 여부 확인.
        /// </summary>
        /// <param name="key"></param>
        private void ShowApplyConfirmDialog(string key)
        {
            if (string.IsNullOrEmpty(key)) return;

            string targetName = string.Empty;

            switch (CurrentConfigurationType)
            {
                case ConfigurationTypeEnum.Gnss:

                    IEnumerable<NaviGnssSettingsDocument> gnssCandidates = NaviService.NaviSettings.GnssSettings.Where(item => item.Id == key);

                    if (gnssCandidates != null && gnssCandidates.Count() > 0)
                    {
                        targetName = gnssCandidates.First().Name;
                    }

                    break;

                case ConfigurationTypeEnum.GnssCorrection:

                    IEnumerable<NaviGnssCorrectionSettingsDocument> gnssCorrectionCandidates = NaviService.NaviSettings.GnssCorrectionSettings.Where(item => item.Id == key);

                    if (gnssCorrectionCandidates != null && gnssCorrectionCandidates.Count() > 0)
                    {
                        targetName = gnssCorrectionCandidates.First().Name;
                    }

                    break;

                case ConfigurationTypeEnum.Imu:

                    IEnumerable<NaviImuSettingsDocument> imuCandidates = NaviService.NaviSettings.ImuSettings.Where(item => item.Id == key);

                    if (imuCandidates != null && imuCandidates.Count() > 0)
                    {
                        targetName = imuCandidates.First().Name;
                    }
                    break;

                case ConfigurationTypeEnum.Vehicle:

                    IEnumerable<NaviVehicleSettingsDocument> vehicleCandidates = NaviService.NaviSettings.VehicleSettings.Where(item => item.Id == key);

                    if (vehicleCandidates != null && vehicleCandidates.Count() > 0)
                    {
                        targetName = vehicleCandidates.First().Name;
                    }
                    break;

                case ConfigurationTypeEnum.AutoSteer:

                    IEnumerable<NaviAutoSteerSettingsDocument> autosteerCandidates = NaviService.NaviSettings.AutoSteerSettings.Where(item => item.Id == key);

                    if (autosteerCandidates != null && autosteerCandidates.Count() > 0)
                    {
                        targetName = autosteerCandidates.First().Name;
                    }
                    break;

                case ConfigurationTypeEnum.Implement:

                    IEnumerable<NaviImplementSettingsDocument> implementCandidates = NaviService.NaviSettings.ImplementSettings.Where(item => item.Id == key);

                    if (implementCandidates != null && implementCandidates.Count() > 0)
                    {
                        targetName = implementCandidates.First().Name;
                    }
                    break;
            }

            AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.AlertDialogCustom);

            dialog.SetTitle(targetName);
            dialog.SetMessage(NaviFormActivity.GetString(Resource.String.configuration_apply_msg));

            dialog.SetPositiveButton(Android.Resource.String.Ok, (sender, args) =>
            {
                ApplyConfiguration(key);
            });

            dialog.SetNegativeButton(Android.Resource.String.Cancel, (sender, args) =>
            {
                return;
            });

            dialog.Create().Show();
        }

        /// <summary>
        /// 환경설정을 선택한 설정으로 바꿈.
        /// </summary>
        /// <param name="key"></param>
        private void ApplyConfiguration(string key)
        {
            if (string.IsNullOrEmpty(key)) return;

            NaviFormActivity.RunOnUiThread(async () =>
            {
                try
                {
                    NaviFormActivity.FindViewById(Resource.Id.LL_Empty).Visibility = ViewStates.Gone;

                    switch (CurrentConfigurationType)
                    {
                        case ConfigurationTypeEnum.Gnss:

                            IEnumerable<NaviGnssSettingsDocument> gnssCandidates = NaviService.NaviSettings.GnssSettings.Where(item => item.Id == key);

                            if (gnssCandidates != null && gnssCandidates.Count() > 0)
                            {
                                NaviGnssSettingsDocument naviGnssSettingsDocument = gnssCandidates.First();

                                NaviService.NaviSettings.CurrentGnssSetting = naviGnssSettingsDocument;

                                // Ntrip 인 경우에 NTRIP ID/PW 셋팅하기.
                                GnssSourceEnum gnssSource = naviGnssSettingsDocument.GnssSource;
                                if (gnssSource == GnssSourceEnum.CorsAre)
                                {
                                    NaviService.NaviSettings.CurrentNtripSetting.ID = naviGnssSettingsDocument.CORS.AreUserId;
                                    NaviService.NaviSettings.CurrentNtripSetting.Pass = naviGnssSettingsDocument.CORS.AreUserPassword;
                                    NaviService.NaviSettings.CurrentNtripSetting.MountPoint = naviGnssSettingsDocument.CORS.AreMountPoint;
                                }
                                else if (gnssSource == GnssSourceEnum.CorsRinex)
                                {
                                    NaviService.NaviSettings.CurrentNtripSetting.ID = naviGnssSettingsDocument.CORS.RinexUserId;
                                    NaviService.NaviSettings.CurrentNtripSetting.Pass = naviGnssSettingsDocument.CORS.RinexUserPassword;
                                    NaviService.NaviSettings.CurrentNtripSetting.MountPoint = naviGnssSettingsDocument.CORS.RinexMountPoint;
                                }
                            }
                            break;

                        case ConfigurationTypeEnum.GnssCorrection:

                            IEnumerable<NaviGnssCorrectionSettingsDocument> gnssCorrectionCandidates = NaviService.NaviSettings.GnssCorrectionSettings.Where(item => item.Id == key);

                            if (gnssCorrectionCandidates != null && gnssCorrectionCandidates.Count() > 0)
                            {
                                NaviService.NaviSettings.CurrentGnssCorrectionSetting = gnssCorrectionCandidates.First();
                            }

                            break;

                        case ConfigurationTypeEnum.Imu:

                            IEnumerable<NaviImuSettingsDocument> imuCandidates = NaviService.NaviSettings.ImuSettings.Where(item => item.Id == key);

                            if (imuCandidates != null && imuCandidates.Count() > 0)
                            {
                                NaviImuSettingsDocument selectedImuSetting = imuCandidates.First();

                                NaviService.NaviSettings.CurrentImuSetting = selectedImuSetting;
                            }

                            break;

                        case ConfigurationTypeEnum.Vehicle:

                            IEnumerable<NaviVehicleSettingsDocument> vehicleCandidates = NaviService.NaviSettings.VehicleSettings.Where(item => item.Id == key);

                            if (vehicleCandidates != null && vehicleCandidates.Count() > 0)
                            {
                                NaviService.NaviSettings.CurrentVehicleSetting = vehicleCandidates.First();
                            }
                            break;

                        case ConfigurationTypeEnum.AutoSteer:

                            IEnumerable<NaviAutoSteerSettingsDocument> autosteerCandidates = NaviService.NaviSettings.AutoSteerSettings.Where(item => item.Id == key);

                            if (autosteerCandidates != null && autosteerCandidates.Count() > 0)
                            {
                                NaviService.NaviSettings.CurrentAutoSteerSetting = autosteerCandidates.First();
                            }
                            break;

                        case ConfigurationTypeEnum.Implement:

                            IEnumerable<NaviImplementSettingsDocument> implementCandidates = NaviService.NaviSettings.ImplementSettings.Where(item => item.Id == key);

                            if (implementCandidates != null && implementCandidates.Count() > 0)
                            {
                                NaviService.NaviSettings.CurrentImplementSetting = implementCandidates.First();
                            }
                            break;
                    }

                    NaviService.NaviSettings.SaveSettingsToPreference();

                    NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.configuration_apply_ok));

                    SetConfigurationValue();
                }
                catch (System.Exception ex)
                {
                    NaviService.ShowToastMsg(NaviFormActivity.GetString(Resource.String.setting_firestore_apply_fail));
                }
                finally
                {
                    // 완료되면 Progress 다시 숨기기.
                    NaviFormActivity.FindViewById(Resource.Id.LL_Empty).Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// 업로드를 희망하는지를 묻는 다이얼로그 표시
        /// </summary>
        private void ShowUploadDialog()
        {
            AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(NaviFormActivity);

            View view = (NaviFormActivity.GetSystemService(Context.LayoutInflaterService) as LayoutInflater).Inflate(Resource.Layout.edittext_dialog_view, null);

            // 텍스트 하나, help 하나.
            TextView edittext1 = view.FindViewById<TextView>(Resource.Id.EditText1);
            TextView edittext2 = view.FindViewById<TextView>(Resource.Id.EditText2);

            edittext1.Hint = NaviFormActivity.GetString(Resource.String.configuration_name);

            // edittext2는 숨김.
            edittext2.Visibility = ViewStates.Gone;

            // 설정의 유형에 따라 이름이 선택됨.
            switch (CurrentConfigurationType)
            {
                case ConfigurationTypeEnum.Gnss:
                    edittext1.Text = NaviService.NaviSettings.CurrentGnssSetting.FirestoreSavedName;
                    break;

                case ConfigurationTypeEnum.GnssCorrection:
                    edittext1.Text = NaviService.NaviSettings.CurrentGnssCorrectionSetting.FirestoreSavedName;
                    break;

                case ConfigurationTypeEnum.Imu:
                    edittext1.Text = NaviService.NaviSettings.CurrentImuSetting.FirestoreSavedName;
                    break;

                case ConfigurationTypeEnum.Vehicle:
                    edittext1.Text = NaviService.NaviSettings.CurrentVehicleSetting.FirestoreSavedName;
                    break;

                case ConfigurationTypeEnum.AutoSteer:
                    edittext1.Text = NaviService.NaviSettings.CurrentAutoSteerSetting.FirestoreSavedName;
                    break;

                case ConfigurationTypeEnum.Implement:
                    edittext1.Text = NaviService.NaviSettings.CurrentImplementSetting.FirestoreSavedName;
                    break;
            }

            dialog.SetTitle(NaviFormActivity.GetString(Resource.String.configuration_upload));

            dialog.SetView(view);

            dialog.SetPositiveButton(Android.Resource.String.Ok, (dsender, de) =>
            {
                // 인터넷 확인 필요.
                if (!NetworkUtility.CheckInternetIsAvailable())
                {
                    NaviFormActivity.ShowAlartDialog(String.Empty, NaviFormActivity.GetString(Resource.String.ntrip_internet_disconnect));
                    return;
                }

                // 이름이 없으면 이름 입력 요청하고 종료.
                if (string.IsNullOrEmpty(edittext1.Text))
                {
                    NaviFormActivity.ShowAlartDialog(String.Empty, NaviFormActivity.GetString(Resource.String.configuration_name_empty));
                    return;
                }

                // 파이어스토어에서 같은 이름이 있는지 확인.
                ShowSameNameConfirmDialogIfNeeded(edittext1.Text);
            });

            dialog.SetNegativeButton(Android.Resource.String.Cancel, (dsender, de) =>
            {
                return;
            });

            dialog.Show();
        }

        /// <summary>
        /// 같은 이름의 환경설정이 있으면 덮어쓸 것인지를 묻는 메시지.
        /// </summary>
        private void ShowSameNameConfirmDialogIfNeeded(string name)
        {
            List<NaviSettingsBase> sameNameItems = new List<NaviSettingsBase>();

            switch (CurrentConfigurationType)
            {
                case ConfigurationTypeEnum.Gnss:
                    NaviService.NaviSettings.GnssSettings?.Where(item => item.Name == name)?.ToList()?.ForEach(item => sameNameItems.Add(item));
                    break;

                case ConfigurationTypeEnum.GnssCorrection:
                    NaviService.NaviSettings.GnssCorrectionSettings?.Where(item => item.Name == name)?.ToList()?.ForEach(item => sameNameItems.Add(item));
                    break;

                case ConfigurationTypeEnum.Imu:
                    NaviService.NaviSettings.ImuSettings?.Where(item => item.Name == name)?.ToList()?.ForEach(item => sameNameItems.Add(item));
                    break;

                case ConfigurationTypeEnum.Vehicle:
                    NaviService.NaviSettings.VehicleSettings?.Where(item => item.Name == name)?.ToList()?.ForEach(item => sameNameItems.Add(item));
                    break;

                case ConfigurationTypeEnum.AutoSteer:
                    NaviService.NaviSettings.AutoSteerSettings?.Where(item => item.Name == name)?.ToList()?.ForEach(item => sameNameItems.Add(item));
                    break;

                case ConfigurationTypeEnum.Implement:
                    NaviService.NaviSettings.ImplementSettings?.Where(item => item.Name == name)?.ToList()?.ForEach(item => sameNameItems.Add(item));
                    break;
            }

            // 이름이 같은게 있는 경우.
            if (sameNameItems != null && sameNameItems.Count() > 0)
            {
                string documentPath = string.Empty;

                if (sameNameItems.Count() == 1)
                {
                    // 이름이 일치하는 항목이 하나인 경우에는, 이 항목의 가독 경로를 구하여, 업데이트함 ReadOnly한 관리자 계정이 있기 때문에, Document Path가 필요함.
                    documentPath = sameNameItems.FirstOrDefault()?.DocumentPath;
                }
                else
                {
                    // 이름이 일치하는 항목이 여러개인 경우에는, 업데이트 할 지 여부 선택 메시지를 표시하지 않음.
                    NaviFormActivity.ShowAlartDialog(string.Empty, NaviFormActivity.GetString(Resource.String.setting_firestore_apply_multiple_items_with_the_same_name));

                    return;
                }

                if (!string.IsNullOrEmpty(documentPath))
                {
                    AndroidX.AppCompat.App.AlertDialog.Builder dialog2 = new AndroidX.AppCompat.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.AlertDialogCustom);

                    // 동일 이름 항목이 존재합니다.\n덮어쓰시겠습니까?
                    dialog2.SetMessage(NaviFormActivity.GetString(Resource.String.known_issue_Do_you_want_to_overwrite_it));

                    dialog2.SetPositiveButton(Android.Resource.String.Ok, (sender, args) => { MakeBackupToFire(name, documentPath); });

                    dialog2.SetNegativeButton(Android.Resource.String.Cancel, (sender2, args2) => { return; });

                    dialog2.Create().Show();
                }
                else
                {
                    // 이름이 일치하지만, 가독 경로가 없는 경우에는 오류 메시지 표시함.
                    NaviFormActivity.ShowAlartDialog(string.Empty, "Document path error. Change the name to create as new file.");
                }
            }
            else
            {
                // 이름일 일치하는 항목이 없는 경우에는 바로 파이어스토어에 추가함.
                MakeBackupToFire(name);
            }
        }

        /// <summary>
        /// 지정한 이름으로 파이어스토어에 업로드
        /// </summary>
        /// <param name="name"></param>
        /// <param name="documentPath">문서 경로가 있으면 있는 경로에 덮어씀.</param>
        private void MakeBackupToFire(string name, string documentPath = null)
        {
            Task.Run(async () =>
            {
                switch (CurrentConfigurationType)
                {
                    case ConfigurationTypeEnum.Gnss:
                        NaviService.NaviSettings.CurrentGnssSetting.Name = name;
                        NaviService.NaviSettings.CurrentGnssSetting.FirestoreSavedName = name;
                        await NaviService.NaviSettings.CurrentGnssSetting.UploadToFireStore(NaviService.FirestoreService, false, documentPath);
                        break;

                    case ConfigurationTypeEnum.GnssCorrection:
                        NaviService.NaviSettings.CurrentGnssCorrectionSetting.Name = name;
                        NaviService.NaviSettings.CurrentGnssCorrectionSetting.FirestoreSavedName = name;
                        await NaviService.NaviSettings.CurrentGnssCorrectionSetting.UploadToFireStore(NaviService.FirestoreService, false, documentPath);
                        break;

                    case ConfigurationTypeEnum.Imu:
                        NaviService.NaviSettings.CurrentImuSetting.Name = name;
                        NaviService.NaviSettings.CurrentImuSetting.FirestoreSavedName = name;
                        await NaviService.NaviSettings.CurrentImuSetting.UploadToFireStore(NaviService.FirestoreService, false, documentPath);
                        break;

                    case ConfigurationTypeEnum.Vehicle:
                        NaviService.NaviSettings.CurrentVehicleSetting.Name = name;
                        NaviService.NaviSettings.CurrentVehicleSetting.FirestoreSavedName = name;
                        await NaviService.NaviSettings.CurrentVehicleSetting.UploadToFireStore(NaviService.FirestoreService, false, documentPath);
                        break;

                    case ConfigurationTypeEnum.AutoSteer:
                        NaviService.NaviSettings.CurrentAutoSteerSetting.Name = name;
                        NaviService.NaviSettings.CurrentAutoSteerSetting.FirestoreSavedName = name;
                        await NaviService.NaviSettings.CurrentAutoSteerSetting.UploadToFireStore(NaviService.FirestoreService, false, documentPath);
                        break;

                    case ConfigurationTypeEnum.Implement:
                        NaviService.NaviSettings.CurrentImplementSetting.Name = name;
                        NaviService.NaviSettings.CurrentImplementSetting.FirestoreSavedName = name;
                        await NaviService.NaviSettings.CurrentImplementSetting.UploadToFireStore(NaviService.FirestoreService, false, documentPath);
                        break;
                }

                SetConfigurationValue();
            });
        }

        #endregion Configuration

        #endregion Private Methods

        #endregion Methods
    }
}
