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
        private readonly AppFixture _app;
        private readonly HomeActivity _home;
        private readonly AgriBusNaviService _service;

        public GuidanceScreenPanelTests(AppFixture app)
        {
            _app = app;
            _home = app.Home();
            _service = AgriBusNaviService.Instance;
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
