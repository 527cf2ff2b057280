using System.Globalization;
using System.Text;
using Aid.AgriBusNavi;
using Aid.IsoNetwork.VT.View;
using Android.App;
using Android.Content;
using Stubs.Servers;
using Xunit;
using static AgriBusNavi.Tests.AppFixture;

namespace AgriBusNavi.Tests
{
    public class GuidanceScreenTests
    {
        /// <summary>
        /// VT colour codes: 0-15 the standard colours, 16-231 the 6x6x6 cube in steps of 0x33, the rest black.
        /// </summary>
        [Theory]
        [InlineData(0, 0x00, 0x00, 0x00)]
        [InlineData(1, 0xFF, 0xFF, 0xFF)]
        [InlineData(12, 0xFF, 0x00, 0x00)]
        [InlineData(15, 0x00, 0x00, 0x99)]
        [InlineData(16, 0x00, 0x00, 0x00)]
        [InlineData(16 + 36 * 5 + 6 * 2 + 1, 0xFF, 0x66, 0x33)]
        [InlineData(231, 0xFF, 0xFF, 0xFF)]
        [InlineData(240, 0x00, 0x00, 0x00)]
        public void VtColourCodesGiveThePaletteColours(int code, int r, int g, int b)
        {
            var color = VTObjectViewRenderer.GetColorFrom((byte)code);
            Assert.Equal((r, g, b), ((int)color.R, (int)color.G, (int)color.B));
        }

        /// <summary>
        /// A task record's points are saved with their section states and read back with them, so
        /// the guidance map can draw the sections of a record it fetches.
        /// </summary>
        [Fact]
        public void TaskRecordPointsKeepTheirSectionStatesThroughTheBlob()
        {
            var shape = new Aid.GeoInfo.Points();
            var sections0 = shape.AddNumericAttributeInfo("SectionStatusList0", "", "0", "");
            var sections3 = shape.AddNumericAttributeInfo("SectionStatusList3", "", "0", "");
            var point = shape.AddNew(new Aid.GeoInfo.LatLonPoint(35.0, 139.0, 0));
            shape.SetNumericAttributeValue(point, sections0, 0b1011);
            shape.SetNumericAttributeValue(point, sections3, 0b0100);

            byte[] blob = Aid.AgriBusConnect.FirestoreUtility.GetTaskRecordItemsGeometriesBlob(new System.Collections.Generic.List<Aid.GeoInfo.GeoPoint> { point }, shape);
            var document = new Aid.AgriBusNavi.TaskRecordItemGeoDocument { GeoPointsBytes = blob };

            Assert.Equal(0b1011, document.GeoPoints[0].SectionStatusList0);
            Assert.Equal(0, document.GeoPoints[0].SectionStatusList1);
            Assert.Equal(0b0100, document.GeoPoints[0].SectionStatusList3);
        }
    }

    /// <summary>
    /// A vehicle driving north at 2 m/s on the central meridian of UTM zone 54, as the device
    /// stand-in streams it: GGA (RTK fixed) and RMC ten times a second, East metres off the meridian.
    /// </summary>
    internal sealed class FieldDrive : IDisposable
    {
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly Task _feed;
        public double East { get; set; }

        public FieldDrive(GnssDeviceServer server)
        {
            double lat = 35.0;
            _feed = Task.Run(async () =>
            {
                while (!_stop.IsCancellationRequested)
                {
                    lat += 0.2 / 110950.0;
                    string time = DateTime.UtcNow.ToString("HHmmss.ff", CultureInfo.InvariantCulture);
                    string position = Degrees(lat, "00") + ",N," + Degrees(141.0 + East / 91290.0, "000") + ",E";
                    try
                    {
                        server.Send(Encoding.ASCII.GetBytes(Sentence($"GPGGA,{time},{position},4,12,0.8,10.0,M,30.0,M,1.0,0000") + Sentence($"GPRMC,{time},A,{position},3.888,0.0,131226,,,A")));
                    }
                    catch (IOException)
                    {
                        // The app closes the link when guidance ends.
                        break;
                    }
                    await Task.Delay(100);
                }
            });
        }

        private static string Degrees(double value, string format)
        {
            double degrees = Math.Floor(value);
            return degrees.ToString(format, CultureInfo.InvariantCulture) + ((value - degrees) * 60).ToString("00.0000000", CultureInfo.InvariantCulture);
        }

        private static string Sentence(string body) => "$" + body + "*" + body.Aggregate(0, (sum, c) => sum ^ c).ToString("X2") + "\r\n";

        public void Dispose()
        {
            _stop.Cancel();
            _feed.Wait();
        }
    }

    [Collection("App")]
    public class GuidanceScreenAppTests
    {
        private readonly AppFixture _app;

        public GuidanceScreenAppTests(AppFixture app)
        {
            _app = app;
        }

        private static T Showing<T>(int viewId) where T : Dialog => WaitFor(() => Dialog.Showing.OfType<T>().FirstOrDefault(dialog => dialog.FindViewById(viewId) != null));

        /// <summary>
        /// With the device streaming, an A-B line is made from the reference-line dialogs at the
        /// vehicle's place, heading north; the light bar shows the cross-track error of the
        /// guidance core, plus to the right of the line and minus to the left; the worked area
        /// grows while recording; finishing leads to the after-finish summary.
        /// </summary>
        [Fact]
        public void DrivingByAnABLineFromTheDialogShowsTheCrossTrackErrorAndEndsInTheSummary()
        {
            using var server = new GnssDeviceServer();
            var navi = _app.GuidanceScreen();
            _app.UseTcpDevice(server);
            var service = _app.App.NaviService;
            using var drive = new FieldDrive(server);
            WaitUntil(() => service.CurrentGnssStatus.PositionStatus.IsActive);

            OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton3).PerformClick());
            var list = Showing<Dialog>(Resource.Id.ref_gg_line_page_setting_image);
            OnMain(() => list.FindViewById(Resource.Id.ref_gg_line_page_setting_image).PerformClick());
            var setting = Showing<Dialog>(Resource.Id.RefLineSettingDialogRefDirection);
            OnMain(() => setting.FindViewById(Resource.Id.RefLineSettingDialogRefDirection).PerformClick());
            var picker = Showing<AndroidX.AppCompat.App.AlertDialog>(Resource.Id.numberPicker_Int);
            OnMain(() => picker.GetButton((int)DialogButtonType.Positive).PerformClick());
            var autoDrive = service.GuidanceController.AutoDriveModule;
            Assert.True(autoDrive.RefLine.RefLineExists);
            Assert.Equal(0, autoDrive.RefLine.RefDirection);

            foreach (double east in new[] { 1.0, -1.0 })
            {
                drive.East = east;
                WaitUntil(() => Math.Abs(autoDrive.CrossTrackErrorActual - east) < 0.1 && navi.LightBarView.IsValid && Math.Abs(navi.LightBarView.SideError - east * 100) < 10);
            }
            var record = WaitFor(() => service.CurrentTaskRecord);
            WaitUntil(() => record.Distance > 1);
            double workedArea = record.WorkedArea;
            WaitUntil(() => record.WorkedArea > workedArea + 1);

            OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton0).PerformClick());
            var finish = WaitFor(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().FirstOrDefault());
            OnMain(() => finish.GetButton((int)DialogButtonType.Positive).PerformClick());
            WaitFor(() => ActivityThread.Top as AfterFinishNaviFormActivity);
        }
    }
}
