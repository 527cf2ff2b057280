using System.Globalization;
using System.Text;
using Aid.AgriBusCore;
using Aid.AgriBusNavi;
using Aid.Navigation;
using Aid.Geometry;
using Android.App;
using Android.Bluetooth;
using Android.Gms.Extensions;
using Android.Content;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
using Stubs.Servers;
using Xunit;
using static AgriBusNavi.Tests.AppFixture;
using Resource = Aid.AgriBusNavi.Resource;
using VehicleSettingsStatusEnum = Aid.AgriBusNavi.VehicleSettingsAssistant.VehicleSettingsStatusEnum;

namespace AgriBusNavi.Tests
{
    /// <summary>The guidance screen's setting panel, status dialog and vehicle setup wizard.</summary>
    [Collection("App")]
    public class GuidanceScreenPanelTests
    {
        private readonly AppFixture _app;
        private readonly HomeActivity _home;
        private readonly AgriBusNaviService _service;

        /// <summary>An RTK fixed position of 8 satellites as the device sends it.</summary>
        private const string Gga = "$GPGGA,092750.000,5321.6802,N,00630.3372,W,4,8,1.03,61.7,M,55.2,M,,*73\r\n";

        /// <summary>Its speed and course: standing still.</summary>
        private const string Rmc = "$GPRMC,092750.000,A,5321.6802,N,00630.3372,W,0.00,0.0,131226,,,A*49\r\n";

        public GuidanceScreenPanelTests(AppFixture app)
        {
            _app = app;
            _home = app.Home();
            _service = AgriBusNaviService.Instance;
        }

        /// <summary>
        /// Each category of the setting panel opens its page from its icon, and a value typed there
        /// reaches the service's settings, and the antenna and mounting reach the device the service
        /// reads; the page shows the stored value back.
        /// </summary>
        [Fact]
        public void SettingPanelPagesWriteTheServiceSettingsAndTheDevice()
        {
            var settings = _service.NaviSettings;
            var (antenna, width, mounting, wheelBase) = (settings.CurrentVehicleSetting.GnssAntennaPosition, settings.CurrentImplementSetting.WorkWidth, settings.CurrentImuSetting.MountingAttitude, settings.CurrentAutoSteerSetting.WheelBase);
            var (host, port, hokurenPassword) = (settings.CurrentGnssCorrectionSetting.Host, settings.CurrentGnssCorrectionSetting.Port, settings.CurrentGnssCorrectionSetting.HokurenPassword);
            using var server = new GnssDeviceServer();
            var device = _app.UseTcpDevice(server);
            OnMain(() => _home.StartNaviFormActivity());
            var navi = WaitFor(() => ActivityThread.Top as NaviFormActivity);
            void Open(int icon) => OnMain(() => navi.FindViewById(icon).PerformClick());
            void Type(int field, string text) => OnMain(() => navi.FindViewById<TextView>(field).Text = text);
            string Shown(int field) => OnMain(() => navi.FindViewById<TextView>(field).Text);
            try
            {
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton1).PerformClick());

                Open(Resource.Id.vehicle_icon);
                Type(Resource.Id.antennaPositionYEditText, "1.25");
                Assert.Equal(new Vector3(antenna.X, 1.25, antenna.Z), settings.CurrentVehicleSetting.GnssAntennaPosition);

                Open(Resource.Id.implement_icon);
                Type(Resource.Id.w_edit_text, "3.5");
                Assert.Equal(3.5, settings.CurrentImplementSetting.WorkWidth, 3);
                Assert.Equal(3.5 / settings.CurrentImplementSetting.NumOfSections, settings.CurrentImplementSetting.SectionWidthList[0], 3);

                Open(Resource.Id.imu_icon);
                Type(Resource.Id.edittext_interpolate_roll, "2.5");
                Assert.Equal(2.5, settings.CurrentImuSetting.MountingAttitude.Y, 3);
                server.Send(Encoding.ASCII.GetBytes(Gga));
                WaitUntil(() => device.GnssAntennaPosFromRefPoint.Y == 1.25 && device.MountingAttitude.Y == 2.5);

                Open(Resource.Id.auto_steer_icon);
                Type(Resource.Id.AutoSteerWheelBaseEditText, "2.45");
                Assert.Equal(2.45, settings.CurrentAutoSteerSetting.WheelBase, 3);

                Open(Resource.Id.gnss_correction_icon);
                Type(Resource.Id.gnss_correction_port, "2101");
                WaitUntil(() => settings.CurrentGnssCorrectionSetting.Port == 2101);
                // A page opened again with no regional password stored shows none, not the one shown before.
                settings.CurrentGnssCorrectionSetting.HokurenPassword = AidCryptoUtility.Encrypt("old-pass");
                Open(Resource.Id.gnss_correction_icon);
                Assert.Equal("old-pass", Shown(Resource.Id.gnss_correction_hokuren_password));
                settings.CurrentGnssCorrectionSetting.HokurenPassword = string.Empty;
                Open(Resource.Id.gnss_correction_icon);
                Assert.Equal(string.Empty, Shown(Resource.Id.gnss_correction_hokuren_password));

                Open(Resource.Id.gps_icon);
                Assert.True(OnMain(() => navi.FindViewById<RadioButton>(Resource.Id.SettingGnssSourceTcpPort).Checked));
                OnMain(() => navi.FindViewById(Resource.Id.SettingGnssSourceInternal).PerformClick());
                Assert.Equal(GnssSourceEnum.Internal, settings.CurrentGnssSetting.GnssSource);

                // Back on a page, the stored values are shown again.
                Open(Resource.Id.vehicle_icon);
                Assert.Equal(1.25f.ToString("F3"), Shown(Resource.Id.antennaPositionYEditText));
                Open(Resource.Id.auto_steer_icon);
                Assert.Equal(2.45f.ToString("F2"), Shown(Resource.Id.AutoSteerWheelBaseEditText));
            }
            finally
            {
                settings.CurrentVehicleSetting.SetGnssAntennaPosition(antenna);
                OnMain(() => navi.FindViewById(Resource.Id.implement_icon).PerformClick());
                OnMain(() => navi.FindViewById<TextView>(Resource.Id.w_edit_text).Text = width.ToString("F2"));
                settings.CurrentImuSetting.SetMountingAttitude(mounting);
                settings.CurrentAutoSteerSetting.WheelBase = wheelBase;
                settings.CurrentGnssCorrectionSetting.Host = host;
                settings.CurrentGnssCorrectionSetting.Port = port;
                settings.CurrentGnssCorrectionSetting.HokurenPassword = hokurenPassword;
            }
        }

        /// <summary>
        /// A tap on another implement profile in the implement dialog makes it the current one and
        /// shows its name.
        /// </summary>
        [Fact]
        public async Task TappedImplementProfileBecomesTheCurrentOne()
        {
            var navi = _app.GuidanceScreen();
            var settings = _service.NaviSettings;
            var firestore = _service.FirestoreService;
            var (current, before) = (settings.CurrentImplementSetting, await Xamarin.Essentials.SecureStorage.GetAsync("CurrentImplementSettingDocumentId"));
            string id = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var document = new NaviImplementSettingsDocument(firestore.CurrentSessionId) { Name = "ハロー", Caption = "", SectionWidthList = new List<double> { 2.0 } };
            await settings.GetSettingDocumentReference(firestore.CurrentSessionId, "navi_settings_implement", id).Set(document.ConvertToHashMap());
            await settings.LoadImplementSettings(firestore.SessionIds, false);
            var fragment = new ImplementSettingDialogFragment();
            try
            {
                OnMain(() => fragment.Show(navi.SupportFragmentManager, "ImplementSettingDialog"));
                var recycler = WaitFor(() => fragment.Dialog?.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.dialog_implement_setting_dialog_fragment_recycler_view));
                int row = settings.ImplementSettings.FindIndex(setting => setting.Id == id);
                OnMain(() => recycler.GetChildAt(row).PerformClick());
                WaitUntil(() => settings.CurrentImplementSetting.Id == id);
                WaitUntil(() => OnMain(() => fragment.Dialog.FindViewById<TextView>(Resource.Id.implement_setting_dialog_layout_implement_name).Text) == "ハロー");
            }
            finally
            {
                OnMain(() => fragment.Dismiss());
                if (before == null) Xamarin.Essentials.SecureStorage.Remove("CurrentImplementSettingDocumentId"); else await Xamarin.Essentials.SecureStorage.SetAsync("CurrentImplementSettingDocumentId", before);
                await settings.GetSettingDocumentReference(firestore.CurrentSessionId, "navi_settings_implement", id).Delete();
                await settings.LoadImplementSettings(firestore.SessionIds, false);
                settings.CurrentImplementSetting = current;
            }
        }

        /// <summary>
        /// Back on the setting panel turns the screen back to the guidance form; back there asks
        /// whether to finish guidance instead of closing the screen.
        /// </summary>
        [Fact]
        public void BackOnTheSettingPanelReturnsToTheGuidanceForm()
        {
            OnMain(() => _home.StartNaviFormActivity());
            var navi = WaitFor(() => ActivityThread.Top as NaviFormActivity);
            var flipper = navi.FindViewById<ViewFlipper>(Resource.Id.NaviFormViewFlipper);
            OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton1).PerformClick());
            Assert.Equal(navi.SettingsForm, flipper.CurrentView);

            OnMain(() => navi.OnBackPressed());
            Assert.Equal(Resource.Id.GuidanceForm, flipper.CurrentView.Id);
            Assert.False(navi.IsFinishing);
            OnMain(() => navi.OnBackPressed());
            Assert.False(navi.IsFinishing);
            Assert.NotEmpty(OnMain(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().ToList()));
        }

        /// <summary>
        /// Runs <paramref name="job"/> on the guidance screen with the device stand-in paired over
        /// Bluetooth as <paramref name="deviceName"/> and reached as <paramref name="gnssSource"/>;
        /// the source, the pairing and the safe-use notice are put back after.
        /// </summary>
        private void WithDeviceOverBluetooth(GnssSourceEnum gnssSource, string deviceName, Action<NaviFormActivity, GnssDeviceServer> job)
        {
            const string address = "00:11:22:33:44:66";
            var gnss = _service.NaviSettings.CurrentGnssSetting;
            var (source, paired, bluetooth) = (gnss.GnssSource, gnss.BluetoothDeviceAddress, _service.IsBluetoothAvailable);
            using var server = new GnssDeviceServer();
            BluetoothAdapter.Pair(address, deviceName, server.Port);
            try
            {
                (gnss.GnssSource, gnss.BluetoothDeviceAddress, _service.IsBluetoothAvailable) = (gnssSource, address, true);
                OnMain(() => _home.StartNaviFormActivity());
                var navi = WaitFor(() => ActivityThread.Top as NaviFormActivity);
                Assert.True(server.WaitConnectedAsync().Wait(TimeSpan.FromSeconds(30)));
                job(navi, server);
            }
            finally
            {
                _service.StopBluetoothSpp();
                (gnss.GnssSource, gnss.BluetoothDeviceAddress, _service.IsBluetoothAvailable) = (source, paired, bluetooth);
                (_service.IsNoticedAutoDriveSafeUse, _service.IsDismissedAutoDriveSafeUse) = (false, false);
                BluetoothAdapter.Unpair(address);
            }
        }

        /// <summary>
        /// Runs <paramref name="job"/> on the guidance screen with the device stand-in reached over
        /// Bluetooth as the G2, reporting a connected steering controller with its motor and a
        /// tractor standing still every 100 ms (a speed left by an earlier drive would start the
        /// automatic steering centre).
        /// </summary>
        private void WithSteeringControllerOverBluetooth(Action<NaviFormActivity, GnssDeviceServer> job)
        {
            using var stop = new CancellationTokenSource();
            WithDeviceOverBluetooth(GnssSourceEnum.G2, "AgriBus-G2", (navi, server) =>
            {
                var steer = new byte[14];
                steer[0] = (byte)AutoDriveSteerTypeEnum.KubotaRobot;
                steer[2] = (byte)AutoDriveConnectionStatusEnum.Connected;
                byte[] Status(MessageTypeEnum type, byte[] payload) => GnssDeviceServer.Frame((ushort)type, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.AutoDrive, payload);
                var status = Status(MessageTypeEnum.AutoDriveSteerStatus, steer).Concat(Status(MessageTypeEnum.AutoSteerMotorStatus, new byte[16])).Concat(Encoding.ASCII.GetBytes(Gga + Rmc)).ToArray();
                Task.Run(async () =>
                {
                    while (!stop.IsCancellationRequested)
                    {
                        server.Send(status);
                        await Task.Delay(100);
                    }
                });
                WaitUntil(() => _service.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected && _service.AgriBusDevice.AutoSteerMotorStatus.Available);
                job(navi, server);
                stop.Cancel();
            });
        }

        /// <summary>
        /// With a steering controller on the device, the auto-steer page's centre button, confirmed,
        /// sends the steering centre to the device, which acks it (one command, no resend).
        /// </summary>
        [Fact]
        public void AutoSteerPageSendsTheSteeringCentreToTheDevice()
        {
            WithSteeringControllerOverBluetooth((navi, server) =>
            {
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton1).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.auto_steer_icon).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.AutoSteerCenterCalButton).PerformClick());
                var confirm = WaitFor(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().LastOrDefault());
                OnMain(() => confirm.GetButton((int)DialogButtonType.Positive).PerformClick());

                WaitUntil(() => server.ReceivedMessageTypes.Contains((ushort)MessageTypeEnum.AutoSteerMotorSettingsCommand));
                // Without an ack the command would be sent again after a second.
                Thread.Sleep(1500);
                Assert.Single(server.ReceivedMessageTypes.ToArray(), type => type == (ushort)MessageTypeEnum.AutoSteerMotorSettingsCommand);
            });
        }

        /// <summary>
        /// With a Hexagon steering controller whose encoder stands at 10, the centre button sends
        /// the steering limits trimmed to the encoder's range: 0 and 110 for the default 20
        /// degrees, not a lower limit wrapped round past 65535.
        /// </summary>
        [Fact]
        public void AutoSteerPageSendsHexagonSteeringLimitsWithinTheEncoderRange()
        {
            using var stop = new CancellationTokenSource();
            WithDeviceOverBluetooth(GnssSourceEnum.G2, "AgriBus-G2", (navi, server) =>
            {
                var steer = new byte[14];
                steer[0] = (byte)AutoDriveSteerTypeEnum.Hexagon;
                steer[2] = (byte)AutoDriveConnectionStatusEnum.Connected;
                var hxgn = new byte[22];
                hxgn[2] = 10;    // encoder position
                hxgn[18] = 0x05; // encoder settings acceptable and enabled
                byte[] Status(MessageTypeEnum type, byte[] payload) => GnssDeviceServer.Frame((ushort)type, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.AutoDrive, payload);
                var status = Status(MessageTypeEnum.AutoDriveSteerStatus, steer).Concat(Status(MessageTypeEnum.HxgnSteerStatus, hxgn)).Concat(Encoding.ASCII.GetBytes(Gga + Rmc)).ToArray();
                Task.Run(async () =>
                {
                    while (!stop.IsCancellationRequested)
                    {
                        server.Send(status);
                        await Task.Delay(100);
                    }
                });
                WaitUntil(() => _service.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected && _service.AgriBusDevice.HxgnSteerStatus.Available);
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton1).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.auto_steer_icon).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.AutoSteerCenterCalButton).PerformClick());
                var confirm = WaitFor(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().LastOrDefault());
                OnMain(() => confirm.GetButton((int)DialogButtonType.Positive).PerformClick());

                WaitUntil(() => server.ReceivedMessageTypes.Contains((ushort)MessageTypeEnum.HxgnSteerSettingsCommand));
                stop.Cancel();
                var sent = server.ReceivedBytes;
                int at = Enumerable.Range(0, sent.Length - 26).First(i => sent[i + 1] == 24 && BitConverter.ToUInt16(sent, i + 3) == (ushort)MessageTypeEnum.HxgnSteerSettingsCommand);
                Assert.Equal((10, 0, 110), (BitConverter.ToUInt16(sent, at + 16), BitConverter.ToUInt16(sent, at + 20), BitConverter.ToUInt16(sent, at + 24)));
                // The controller's status runs out before the next test's device speaks.
                WaitUntil(() => !_service.AgriBusDevice.HxgnSteerStatus.Available);
            });
        }

        /// <summary>
        /// For the G2, the status dialog has the auto-steer page, which shows the steering
        /// controller the device reports.
        /// </summary>
        [Fact]
        public void StatusDialogShowsTheAutoSteerStatisticsOfTheDevice()
        {
            WithSteeringControllerOverBluetooth((navi, server) =>
            {
                OnMain(() => navi.FindViewById(Resource.Id.StatusTapArea).PerformClick());
                var status = WaitFor(() => navi.SupportFragmentManager.FindFragmentByTag("StatusDialog") as StatusDialogFragment);
                var pages = WaitFor(() => status.Dialog?.FindViewById<ViewPager2>(Resource.Id.viewpager2));
                OnMain(() => pages.CurrentItem = StatusDialogFragment.AutoSteerPage);
                var page = WaitFor(() => navi.SupportFragmentManager.Fragments.OfType<AutoSteerStatsDetailFragment>().FirstOrDefault()?.View);
                WaitUntil(() => page.FindViewById<TextView>(Resource.Id.autosteerconnectiontext).Text == navi.GetString(Resource.String.label_connected));
                Assert.Equal("AutoSteer/K Robot", OnMain(() => page.FindViewById<TextView>(Resource.Id.autosteertypetext).Text));
            });
        }

        /// <summary>
        /// With the G+ reached over Bluetooth and a Keya controller on it, the correction page's
        /// send reaches the device, which acks it (one command, no resend); an A-B line from the
        /// reference-line dialogs and engaged auto-steer then send the device steer commands that
        /// say so.
        /// </summary>
        [Fact]
        public void GPlusTakesTheCorrectionSettingsAndTheSteerCommandsForItsKeya()
        {
            WithDeviceOverBluetooth(GnssSourceEnum.Gplus, "AgriBus-GPlus", (navi, server) =>
            {
                using var drive = new FieldDrive(server);
                var steer = new byte[14];
                steer[0] = (byte)AutoDriveSteerTypeEnum.KeyaRevA;
                steer[2] = (byte)AutoDriveConnectionStatusEnum.Connected;
                drive.Status = GnssDeviceServer.Frame((ushort)MessageTypeEnum.AutoDriveSteerStatus, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.AutoDrive, steer);
                WaitUntil(() => _service.AgriBusDevice.Activated && _service.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected && _service.AgriBusDevice.AutoDriveSteerType == AutoDriveSteerTypeEnum.KeyaRevA);

                int Sent() => server.ReceivedMessageTypes.ToArray().Count(type => type == (ushort)MessageTypeEnum.GnssCorrectionServiceSettings);
                // The link's connect sends them first (resent after a second when the link's stream
                // was not yet open).
                WaitUntil(() => Sent() > 0);
                int sent = Sent();
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton1).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.gnss_correction_icon).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.gnss_correction_completed).PerformClick());
                WaitUntil(() => Sent() == sent + 1);
                // Without an ack the settings would be sent again after a second.
                Thread.Sleep(1500);
                Assert.Equal(sent + 1, Sent());

                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton3).PerformClick());
                Dialog Showing(int viewId) => WaitFor(() => Dialog.Showing.FirstOrDefault(dialog => dialog.FindViewById(viewId) != null));
                OnMain(() => Showing(Resource.Id.ref_gg_line_page_setting_image).FindViewById(Resource.Id.ref_gg_line_page_setting_image).PerformClick());
                OnMain(() => Showing(Resource.Id.RefLineSettingDialogRefDirection).FindViewById(Resource.Id.RefLineSettingDialogRefDirection).PerformClick());
                OnMain(() => ((AndroidX.AppCompat.App.AlertDialog)Showing(Resource.Id.numberPicker_Int)).GetButton((int)DialogButtonType.Positive).PerformClick());
                var notice = WaitFor(() => navi.SupportFragmentManager.FindFragmentByTag("AutoSteerSafeUse") as AutoSteerSafeUseDialogFragment);
                OnMain(() => ((AndroidX.AppCompat.App.AlertDialog)notice.Dialog).GetButton((int)DialogButtonType.Positive).PerformClick());
                // Engaged once the guidance steers by the line.
                WaitUntil(() => _service.GuidanceController.AutoDriveModule.SteeringAngleTargetValueEnabled);
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton7).PerformClick());
                Assert.Equal(AutoDriveControlCommandEnum.On, _service.AutoDriveSteerControl);
                WaitUntil(() => GuidanceScreenAppTests.SteerCommandsReceived(server).Any(command => command.Control == AutoDriveControlCommandEnum.On));
            });
        }

        /// <summary>
        /// On a phone in Japanese, with Hokuren on the receiver chosen on the correction page, a G2
        /// linked over Bluetooth takes the correction settings with that source and the Hokuren
        /// credentials, asks for its firmware by itself and, after the reply, gets the NMEA output
        /// settings; a G mini R linked after it asks for its firmware and gets the reply to its
        /// authentication request.
        /// </summary>
        [Fact]
        public void LinkedReceiverGetsTheRequestsAndSettingsOfItsKind()
        {
            var navi = _app.GuidanceScreen();
            var app = _app.App;
            var correction = _service.NaviSettings.CurrentGnssCorrectionSetting;
            var gnss = _service.NaviSettings.CurrentGnssSetting;
            var before = (correction.DataSource, correction.HokurenPort, correction.HokurenUserName, correction.HokurenPassword, gnss.GnssSource, gnss.BluetoothDeviceAddress, _service.IsBluetoothAvailable);
            var culture = CultureInfo.CurrentCulture;
            using var g2 = new GnssDeviceServer();
            using var gMiniR = new GnssDeviceServer();
            BluetoothAdapter.Pair("00:11:22:33:44:88", "AgriBus-G2", g2.Port);
            BluetoothAdapter.Pair("00:11:22:33:44:99", "AgriBus-GMiniR", gMiniR.Port);
            bool Received(GnssDeviceServer server, MessageTypeEnum type) => server.ReceivedMessageTypes.ToArray().Contains((ushort)type);
            byte[] Frame(MessageTypeEnum type, MessageFunctionEnum function, AddressEnum source, byte[] payload) => GnssDeviceServer.Frame((ushort)type, (byte)function, (byte)AddressEnum.Navi, (byte)source, payload);
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
                app.Resources.Configuration.Locale = Java.Util.Locale.Default;
                app.CheckLocale();
                correction.DataSource = GnssCorrectionDataSourceEnum.NtripV1OnDevice;
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton1).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.gnss_correction_icon).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.gnss_correction_hokuren_switch).PerformClick());
                OnMain(() => navi.FindViewById<EditText>(Resource.Id.gnss_correction_hokuren_port).Text = "2102");
                OnMain(() => navi.FindViewById<EditText>(Resource.Id.gnss_correction_hokuren_password).Text = "secret");
                OnMain(() => navi.FindViewById<EditText>(Resource.Id.gnss_correction_hokuren_user).Text = "hokuren");
                WaitUntil(() => correction.DataSource == GnssCorrectionDataSourceEnum.HokurenOnDevice && correction.HokurenUserName == "hokuren");

                (gnss.GnssSource, gnss.BluetoothDeviceAddress, _service.IsBluetoothAvailable) = (GnssSourceEnum.G2, "00:11:22:33:44:88", true);
                WaitUntil(() => Received(g2, MessageTypeEnum.GnssCorrectionServiceSettings) && Received(g2, MessageTypeEnum.DeviceFwVersion));
                var settings = new GnssCorrectionSettingsMessage(MessageFunctionEnum.Command);
                settings.OverWriteWith(GuidanceScreenAppTests.FramesReceived(g2, MessageTypeEnum.GnssCorrectionServiceSettings).Last());
                Assert.Equal((GnssCorrectionDataSourceEnum.Hokkaido, (ushort)2102, "hokuren", "secret"), (settings.DataSource, settings.Port, settings.UserName, settings.Password));
                Assert.False(Received(g2, MessageTypeEnum.SerialSetting));
                g2.Send(Frame(MessageTypeEnum.DeviceFwVersion, MessageFunctionEnum.Value, AddressEnum.MCU1, new byte[] { 2, 4, 1, 0, 0, 0, 0, 0 })
                    .Concat(Frame(MessageTypeEnum.DeviceFwVersion, MessageFunctionEnum.Value, AddressEnum.MCU2, new byte[] { 2, 4, 1, 0, 0, 0, 0, 0 })).ToArray());
                WaitUntil(() => Received(g2, MessageTypeEnum.SerialSetting));

                (gnss.GnssSource, gnss.BluetoothDeviceAddress) = (GnssSourceEnum.GMiniRSeries, "00:11:22:33:44:99");
                WaitUntil(() => Received(gMiniR, MessageTypeEnum.DeviceFwVersion));
                gMiniR.Send(Frame(MessageTypeEnum.DeviceAuthentication, MessageFunctionEnum.Request, AddressEnum.GPlus, new byte[16]));
                WaitUntil(() => Received(gMiniR, MessageTypeEnum.DeviceAuthentication));
            }
            finally
            {
                _app.Home();
                _service.StopBluetoothSpp();
                (correction.DataSource, correction.HokurenPort, correction.HokurenUserName, correction.HokurenPassword, gnss.GnssSource, gnss.BluetoothDeviceAddress, _service.IsBluetoothAvailable) = before;
                CultureInfo.CurrentCulture = culture;
                app.Resources.Configuration.Locale = Java.Util.Locale.Default;
                app.CheckLocale();
                BluetoothAdapter.Unpair("00:11:22:33:44:88");
                BluetoothAdapter.Unpair("00:11:22:33:44:99");
            }
        }

        /// <summary>
        /// The status area opens the status dialog, whose GNSS page shows what the device stand-in
        /// reports over TCP: an RTK fix of 8 satellites at HDOP 1.03, and the link receiving. Its
        /// feedback form posts a ticket with that status to the help-desk stand-in.
        /// </summary>
        [Fact]
        public void StatusDialogShowsTheGnssStatisticsOfTheDevice()
        {
            using var server = new GnssDeviceServer();
            _app.UseTcpDevice(server);
            OnMain(() => _home.StartNaviFormActivity());
            var navi = WaitFor(() => ActivityThread.Top as NaviFormActivity);
            server.Send(Encoding.ASCII.GetBytes(Gga));
            WaitUntil(() => _service.CurrentGnssStatus.GnssStatus == GnssProperties.GnssStatusEnum.RtkFix);

            OnMain(() => navi.FindViewById(Resource.Id.StatusTapArea).PerformClick());
            var page = WaitFor(() => navi.SupportFragmentManager.Fragments.OfType<GnssStatsDetailFragment>().FirstOrDefault()?.View);
            string Row(int id) => page.FindViewById<TextView>(id).Text;
            // The page is refreshed with the screen's timer; the link's packet flag is set once the
            // device's bytes are handled, just after the fix that they carry.
            WaitUntil(() => Row(Resource.Id.gnssStatusText) == "FIX" && Row(Resource.Id.tcpDataReceivingText2) == navi.GetString(Resource.String.PACKET));
            Assert.Equal("8", Row(Resource.Id.numOfSatsText));
            Assert.Contains("1.03", Row(Resource.Id.hdopAccText));
            Assert.StartsWith(navi.GetString(Resource.String.RECEIVING), Row(Resource.Id.tcpRunningText2));

            using var helpDesk = new HelpDeskServer("").Start();
            var ticketsUrl = StatusDialogFragment.HelpDeskTicketsUrl;
            StatusDialogFragment.HelpDeskTicketsUrl = helpDesk.TicketsUrl;
            try
            {
                var status = WaitFor(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().LastOrDefault());
                OnMain(() => status.GetButton((int)DialogButtonType.Neutral).PerformClick());
                var form = WaitFor(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().FirstOrDefault(dialog => dialog.FindViewById(Resource.Id.etName) != null));
                OnMain(() =>
                {
                    form.FindViewById<EditText>(Resource.Id.etName).Text = "Driver";
                    form.FindViewById<EditText>(Resource.Id.etMail).Text = "driver@field.example";
                    form.FindViewById<EditText>(Resource.Id.etContent).Text = "No fix at the gate";
                    form.GetButton((int)DialogButtonType.Positive).PerformClick();
                });
                var body = helpDesk.Tickets.Single()["comment"]["body"].ToString();
                Assert.Contains("GNSS Source : Port", body);
                Assert.Contains("GNSS Status : FIX", body);
                Assert.Contains("Satellites : 8", body);
            }
            finally
            {
                StatusDialogFragment.HelpDeskTicketsUrl = ticketsUrl;
            }
        }

        /// <summary>
        /// The wizard opens once over the guidance screen. Its antenna page starts the assistant with
        /// the height and offset typed there; "continue" is offered once the tractor stands still;
        /// after 10 m of the outward trip the wizard turns one page, to stopping; cancelling stops
        /// the assistant and the screen.
        /// </summary>
        [Fact]
        public void VehicleSetupWizardRunsItsStepsFromItsDialog()
        {
            var assistant = _service.GuidanceController.VehicleSettingsAssistant;
            var antenna = _service.NaviSettings.CurrentVehicleSetting.GnssAntennaPosition;
            using var server = new GnssDeviceServer();
            _app.UseTcpDevice(server);
            using var drive = new FieldDrive(server) { Moving = false };
            OnMain(() => _home.StartVehicleConfigurationAssistant());
            var navi = WaitFor(() => ActivityThread.Top as NaviFormActivity);
            var pager = WaitFor(() => navi.AssistantDialog?.View?.FindViewById<ViewPager2>(Resource.Id.pager));
            try
            {
                WaitUntil(() => pager.FindViewById(Resource.Id.VSAWPageCommandButton) != null);
                Assert.Single(OnMain(() => Dialog.Showing.ToList()));
                string Message() => OnMain(() => pager.FindViewById<TextView>(Resource.Id.VSAWPageMessage).Text);
                void Press(int id) => OnMain(() => pager.FindViewById(id).PerformClick());

                Assert.Equal(navi.GetString(Resource.String.vsaw_first_page), Message());
                Press(Resource.Id.VSAWPageCommandButton);
                Assert.Equal(navi.GetString(Resource.String.vsaw_antenna_position), Message());
                OnMain(() => pager.FindViewById<NumericalEditText>(Resource.Id.VSAWPageAntennaPositionY).Value = 1.5f);
                OnMain(() => pager.FindViewById<NumericalEditText>(Resource.Id.VSAWPageAntennaPositionZ).Value = 2.5f);
                Press(Resource.Id.VSAWPageCommandButton);
                Assert.Equal((1.5f, 2.5f), (navi.AntennaPositionY, navi.AntennaPositionZ));
                Assert.Equal(navi.GetString(Resource.String.vsaw_wait_set_start_point), Message());

                WaitUntil(() => pager.FindViewById(Resource.Id.VSAWPageCommandButton).Enabled);
                Press(Resource.Id.VSAWPageCommandButton);
                Assert.Equal(navi.GetString(Resource.String.vsaw_outward_trip), Message());
                drive.Moving = true;
                var stopping = navi.GetString(Resource.String.vsaw_stop_outward_trip);
                WaitUntil(() => assistant.CurrentStatus == VehicleSettingsStatusEnum.StopOutwardTrip && pager.FindViewById<TextView>(Resource.Id.VSAWPageMessage)?.Text == stopping);
                Assert.Equal(stopping, Message());

                Press(Resource.Id.VSAWPageCancelButton);
                WaitUntil(() => ActivityThread.Top == _home);
                Assert.Equal(VehicleSettingsStatusEnum.WaitStart, assistant.CurrentStatus);
            }
            finally
            {
                assistant.Cancel();
                _service.NaviSettings.CurrentVehicleSetting.SetGnssAntennaPosition(antenna);
            }
        }
    }
}
