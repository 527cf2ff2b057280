using Aid.AgriBusNavi;
using Aid.Geometry;
using Android.App;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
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
        private readonly HomeActivity _home;
        private readonly AgriBusNaviService _service;

        public GuidanceScreenPanelTests(AppFixture app)
        {
            _home = app.Home();
            _service = AgriBusNaviService.Instance;
        }

        /// <summary>
        /// Each category of the setting panel opens its page from its icon, and a value typed there
        /// reaches the service's settings; the page shows the stored value back.
        /// </summary>
        [Fact]
        public void SettingPanelPagesWriteTheServiceSettings()
        {
            var settings = _service.NaviSettings;
            var (antenna, width, mounting, wheelBase) = (settings.CurrentVehicleSetting.GnssAntennaPosition, settings.CurrentImplementSetting.WorkWidth, settings.CurrentImuSetting.MountingAttitude, settings.CurrentAutoSteerSetting.WheelBase);
            var (host, port, source) = (settings.CurrentGnssCorrectionSetting.Host, settings.CurrentGnssCorrectionSetting.Port, settings.CurrentGnssSetting.GnssSource);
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

                Open(Resource.Id.auto_steer_icon);
                Type(Resource.Id.AutoSteerWheelBaseEditText, "2.45");
                Assert.Equal(2.45, settings.CurrentAutoSteerSetting.WheelBase, 3);

                Open(Resource.Id.gnss_correction_icon);
                Type(Resource.Id.gnss_correction_port, "2101");
                WaitUntil(() => settings.CurrentGnssCorrectionSetting.Port == 2101);

                Open(Resource.Id.gps_icon);
                OnMain(() => navi.FindViewById(Resource.Id.SettingGnssSourceTcpPort).PerformClick());
                Assert.Equal(GnssSourceEnum.TcpServer, settings.CurrentGnssSetting.GnssSource);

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
                settings.CurrentGnssSetting.GnssSource = source;
            }
        }

        /// <summary>
        /// The wizard opens once over the guidance screen; its antenna page starts the assistant, its
        /// "continue" waits for the assistant, and cancelling stops the assistant and the screen.
        /// </summary>
        [Fact]
        public void VehicleSetupWizardStepsThroughItsPagesAndCancelStopsTheAssistant()
        {
            var assistant = _service.GuidanceController.VehicleSettingsAssistant;
            var antenna = _service.NaviSettings.CurrentVehicleSetting.GnssAntennaPosition;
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
                Assert.NotEqual(VehicleSettingsStatusEnum.WaitStart, assistant.CurrentStatus);
                Assert.Equal(navi.GetString(Resource.String.vsaw_wait_set_start_point), Message());
                Assert.False(OnMain(() => pager.FindViewById(Resource.Id.VSAWPageCommandButton).Enabled));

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
