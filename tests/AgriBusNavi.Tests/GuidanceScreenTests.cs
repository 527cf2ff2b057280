using System.Globalization;
using System.Text;
using Aid.AgriBusNavi;
using Aid.IsoNetwork.VT.View;
using Android.App;
using Aid.AgriBusCore;
using Android.Bluetooth;
using Android.Content;
using Android.Widget;
using Stubs.Servers;
using Xunit;
using static AgriBusNavi.Tests.AppFixture;
using Aid.Rtcm;
using MessageTypeEnum = Aid.AgriBusCore.MessageTypeEnum;
using SectionStatusEnum = Aid.AgriBusNavi.Guidance.SectionGuidanceManager.SectionStatusEnum;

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
        /// VT font size codes 0-14 (6x8 up to 128x192) give the font's height as the text size.
        /// </summary>
        [Theory]
        [InlineData(0, 8)]
        [InlineData(5, 24)]
        [InlineData(14, 192)]
        public void VtFontSizeCodesGiveTheFontHeights(int code, float height)
        {
            var getFontSize = typeof(VTObjectViewRenderer).GetMethod("GetFontSize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var font = new Aid.IsoNetwork.VT.Objects.FontAttributes { FontSize = (byte)code };
            Assert.Equal(height, (float)getFontSize.Invoke(null, new object[] { font, 1f }));
        }

        /// <summary>
        /// Text in the middle or at the bottom of its box has its baseline half or all of the room
        /// left below the text further down than at the top.
        /// </summary>
        [Theory]
        [InlineData(Aid.IsoNetwork.VT.Justification.VerticalValue.PositionMiddle, 25f)]
        [InlineData(Aid.IsoNetwork.VT.Justification.VerticalValue.PositionBottom, 40f)]
        public void VtTextIsPlacedInItsBoxByItsVerticalJustification(Aid.IsoNetwork.VT.Justification.VerticalValue vertical, float offsetY)
        {
            var getStringOffset = typeof(VTObjectViewRenderer).GetMethod("GetStringOffset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var args = new object[] { new Android.Graphics.RectF(0, 0, 100, 40), new Android.Graphics.Paint(), 10f, new Aid.IsoNetwork.VT.Justification { Vertical = vertical }, 0f, 0f };
            getStringOffset.Invoke(null, args);
            Assert.Equal(offsetY, (float)args[5]);
        }

        /// <summary>
        /// An ellipse or polygon whose line attributes are not in the pool is drawn with its fill
        /// and no outline, as a rectangle is.
        /// </summary>
        [Fact]
        public void VtShapesWithoutLineAttributesAreDrawn()
        {
            var pool = new Aid.IsoNetwork.VT.VTObjectPool();
            pool.Add(new Aid.IsoNetwork.VT.Objects.FillAttributes { ObjectID = 20, FillColour = 12 });
            var ellipse = new Aid.IsoNetwork.VT.Objects.OutputEllipse { ObjectID = 1, Width = 40, Height = 20, FillAttributes = 20 };
            var polygon = new Aid.IsoNetwork.VT.Objects.OutputPolygon { ObjectID = 2, Width = 40, Height = 20, FillAttributes = 20 };
            polygon.PointList.Contents.AddRange(new[] { new Aid.IsoNetwork.VT.Point(0, 0), new Aid.IsoNetwork.VT.Point(40, 0), new Aid.IsoNetwork.VT.Point(20, 20) });
            var renderer = new VTObjectViewRenderer(pool);
            using var canvas = new Android.Graphics.Canvas(Android.Graphics.Bitmap.CreateBitmap(100, 100, Android.Graphics.Bitmap.Config.Argb8888));
            renderer.RenderObject(ellipse, new Aid.IsoNetwork.VT.Point(), 1f, canvas);
            renderer.RenderObject(polygon, new Aid.IsoNetwork.VT.Point(), 1f, canvas);
        }

        /// <summary>
        /// A picture graphic's leftmost pixel is the most significant bit of a monochrome byte and
        /// the high nibble of a four-bit colour byte.
        /// </summary>
        [Theory]
        [InlineData(Aid.IsoNetwork.VT.GraphicsObjectFormat.Monochrome, 0xC2, new byte[] { 1, 1, 0, 0, 0, 0, 1, 0 })]
        [InlineData(Aid.IsoNetwork.VT.GraphicsObjectFormat.FourBitColour, 0x1C, new byte[] { 1, 12 })]
        public void VtPictureGraphicPixelsRunFromTheHighBits(Aid.IsoNetwork.VT.GraphicsObjectFormat format, byte raw, byte[] codes)
        {
            var picture = new Aid.IsoNetwork.VT.Objects.PictureGraphic { ObjectID = 1, Width = (ushort)codes.Length, ActualWidth = (ushort)codes.Length, ActualHeight = 1, Format = format, RawData = new[] { raw } };
            var renderer = new VTObjectViewRenderer(new Aid.IsoNetwork.VT.VTObjectPool());
            using var canvas = new Android.Graphics.Canvas(Android.Graphics.Bitmap.CreateBitmap(100, 100, Android.Graphics.Bitmap.Config.Argb8888));
            renderer.RenderObject(picture, new Aid.IsoNetwork.VT.Point(), 1f, canvas);
            var pixels = new int[codes.Length];
            ((Android.Graphics.Bitmap)picture.CachedBitmap).GetPixels(pixels, 0, codes.Length, 0, 0, codes.Length, 1);
            Assert.Equal(codes.Select(code => (int)VTObjectViewRenderer.GetColorFrom(code)), pixels);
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
    /// A vehicle driving north at 2 m/s (south with North false) on the central meridian of UTM
    /// zone 54, as the device stand-in streams it: GGA (RTK fixed) and RMC ten times a second, East
    /// metres off the meridian, with the device's own Status frame after each pair. Given a path, it
    /// drives that instead: its place in metres east and north of the start and its true course after
    /// each distance driven.
    /// </summary>
    internal sealed class FieldDrive : IDisposable
    {
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly Task _feed;
        public double East { get; set; }
        public bool North { get; set; } = true;
        /// <summary>While false, the tractor stands where it is.</summary>
        public bool Moving { get; set; } = true;
        public byte[] Status { get; set; } = new byte[0];
        /// <summary>Where the device last said the tractor is.</summary>
        public Aid.GeoInfo.LatLonPoint Sent { get; private set; }

        public FieldDrive(GnssDeviceServer server, Func<double, (double East, double North, double Course)> path = null)
        {
            double lat = 35.0, distance = 0;
            _feed = Task.Run(async () =>
            {
                while (!_stop.IsCancellationRequested)
                {
                    lat += Moving ? (North ? 0.2 : -0.2) / 110950.0 : 0;
                    distance += Moving ? 0.2 : 0;
                    var (east, course) = (East, North ? 0.0 : 180.0);
                    if (path != null)
                    {
                        (double pathEast, double pathNorth, course) = path(distance);
                        (east, lat) = (East + pathEast, 35.0 + pathNorth / 110950.0);
                    }
                    string time = DateTime.UtcNow.ToString("HHmmss.ff", CultureInfo.InvariantCulture);
                    Sent = new Aid.GeoInfo.LatLonPoint(lat, 141.0 + east / 91290.0);
                    string position = Degrees(lat, "00") + ",N," + Degrees(Sent.Lon, "000") + ",E";
                    try
                    {
                        server.Send(Encoding.ASCII.GetBytes(Sentence($"GPGGA,{time},{position},4,12,0.8,10.0,M,30.0,M,1.0,0000") + Sentence($"GPRMC,{time},A,{position},{(Moving ? "3.888" : "0.000")},{course.ToString("0.0", CultureInfo.InvariantCulture)},131226,,,A")).Concat(Status).ToArray());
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

        /// <summary>
        /// Signed in on a paid plan, with the device reached over Bluetooth, the setting panel gives
        /// the implement four sections; driving back half a width beside the worked strip, the
        /// sections over it switch off and the others stay on. The device reports a steering
        /// controller: the safe-use notice comes first, the auto-steer button engages only once it
        /// is dismissed, and the device then receives steer commands that say so. Given a forward
        /// gear target and no implement switch target, the device is told neutral.
        /// </summary>
        [Fact]
        public void SectionsOverWorkedGroundSwitchOffAndEngagedAutoSteerSendsSteerCommands()
        {
            const string address = "00:11:22:33:44:55";
            var service = _app.App.NaviService;
            var home = _app.Home();
            var (gnss, implement) = (service.NaviSettings.CurrentGnssSetting, service.NaviSettings.CurrentImplementSetting);
            var (source, device, bluetooth) = (gnss.GnssSource, gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable);
            var (useSections, sections, widths) = (implement.UseSectionControl, implement.NumOfSections, implement.SectionWidthList.ToList());
            using var server = new GnssDeviceServer();
            BluetoothAdapter.Pair(address, "AgriBus-G3Mini", server.Port);
            _app.Server.AddAccount("sections@field.example", "paid-pass", "Standard");
            try
            {
                service.ConnectSession.SignIn("sections@field.example", "paid-pass");
                WaitUntil(() => service.AccountManager.MyPlan == Aid.AgriBusConnect.PlanEnum.Standard);
                // The device as the service's Bluetooth route reads it, with Bluetooth on.
                (gnss.GnssSource, gnss.BluetoothDeviceAddress) = (GnssSourceEnum.Gplus, address);
                OnMain(() => home.StartNaviFormActivity());
                var navi = WaitFor(() => ActivityThread.Top as NaviFormActivity);
                Assert.True(server.WaitConnectedAsync().Wait(TimeSpan.FromSeconds(30)));
                // Where an earlier drive left the guidance: its implement's jump from there to this
                // drive counts as worked area, so point A and the area it starts from wait for this
                // drive's position.
                var earlier = service.GuidanceController.AutoDriveModule.MobileStatus.Position;
                using var drive = new FieldDrive(server);

                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton1).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.implement_icon).PerformClick());
                OnMain(() => navi.FindViewById<CompoundButton>(Resource.Id.use_section_guidance_switch_compat).Checked = true);
                OnMain(() => navi.FindViewById(Resource.Id.section_guidance_num_of_sections).PerformClick());
                var picker = Showing<AndroidX.AppCompat.App.AlertDialog>(Resource.Id.numberPicker_Int);
                OnMain(() => picker.FindViewById<NumberPicker>(Resource.Id.numberPicker_Int).Value = 4);
                OnMain(() => picker.GetButton((int)DialogButtonType.Positive).PerformClick());
                var control = service.GuidanceController.SectionGuidanceManager;
                // An A-B line along the first strip, by the A and B buttons.
                WaitUntil(() => service.CurrentGnssStatus.PositionStatus.IsActive && (service.GuidanceController.AutoDriveModule.MobileStatus.Position - earlier).L > 0);
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton4).PerformLongClick());
                double workedArea = service.GuidanceController.ImplementModule.WorkedArea;
                WaitUntil(() => implement.UseSectionControl && control.CurrentSectionControlData.NumOfSections == 4 && service.GuidanceController.ImplementModule.WorkedArea > workedArea + 100);
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton5).PerformClick());
                Assert.True(service.GuidanceController.AutoDriveModule.RefLine.RefLineExists);
                (drive.North, drive.East) = (false, implement.WorkWidth / 2);
                var overWorkedOnTheRight = new[] { SectionStatusEnum.On, SectionStatusEnum.On, SectionStatusEnum.Off, SectionStatusEnum.Off };
                WaitUntil(() => control.CurrentSectionControlData.SectionStatus.Take(4).SequenceEqual(overWorkedOnTheRight));

                var steerStatus = new byte[14];
                steerStatus[0] = (byte)AutoDriveSteerTypeEnum.KubotaRobot;
                steerStatus[2] = (byte)AutoDriveConnectionStatusEnum.Connected;
                drive.Status = GnssDeviceServer.Frame((ushort)MessageTypeEnum.AutoDriveSteerStatus, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.AutoDrive, steerStatus);
                var notice = WaitFor(() => navi.SupportFragmentManager.FindFragmentByTag("AutoSteerSafeUse") as AutoSteerSafeUseDialogFragment);
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton7).PerformClick());
                Assert.Equal(AutoDriveControlCommandEnum.Off, service.AutoDriveSteerControl);
                OnMain(() => ((AndroidX.AppCompat.App.AlertDialog)notice.Dialog).GetButton((int)DialogButtonType.Positive).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton7).PerformClick());
                Assert.Equal(AutoDriveControlCommandEnum.On, service.AutoDriveSteerControl);
                WaitUntil(() => SteerCommandsReceived(server).Any(command => command.Control == AutoDriveControlCommandEnum.On));
                // A forward gear target with no implement switch target: the device is told neutral.
                service.GuidanceController.AutoDriveModule.GearPosition.TargetValue = 1;
                WaitUntil(() => FramesReceived(server, MessageTypeEnum.AutoDriveSpeedAndDirectionCommand).Any(command => command.BinaryData[AgriBusMessage.PayloadStartIndex] == (byte)AutoDriveDirectionEnum.Neutral));
            }
            finally
            {
                service.GuidanceController.AutoDriveModule.GearPosition.TargetValue = null;
                (gnss.GnssSource, gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable) = (source, device, bluetooth);
                (implement.UseSectionControl, implement.NumOfSections, implement.SectionWidthList) = (useSections, sections, widths);
                implement.SetSectionWidthListToPrefs();
                (service.IsNoticedAutoDriveSafeUse, service.IsDismissedAutoDriveSafeUse) = (false, false);
                BluetoothAdapter.Unpair(address);
                service.ConnectSession.SignOut();
            }
        }

        /// <summary>
        /// In feet, a 6 m implement given four sections on the setting panel gets 1.5 m sections.
        /// </summary>
        [Fact]
        public void SectionCountInFeetSplitsTheWorkWidthInMetres()
        {
            _app.Home();
            var settings = _app.App.NaviService.NaviSettings;
            var implement = settings.CurrentImplementSetting;
            var before = (settings.BasicSettings.Unit, implement.WorkWidth, implement.UseSectionControl, implement.NumOfSections, implement.SectionWidthList.ToList());
            try
            {
                (settings.BasicSettings.Unit, implement.WorkWidth) = (AgriBusNaviFirestoreSettings.UnitEnum.Imperial, 6);
                var navi = _app.GuidanceScreen();
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton1).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.implement_icon).PerformClick());
                OnMain(() => navi.FindViewById<CompoundButton>(Resource.Id.use_section_guidance_switch_compat).Checked = true);
                OnMain(() => navi.FindViewById(Resource.Id.section_guidance_num_of_sections).PerformClick());
                var picker = Showing<AndroidX.AppCompat.App.AlertDialog>(Resource.Id.numberPicker_Int);
                OnMain(() => picker.FindViewById<NumberPicker>(Resource.Id.numberPicker_Int).Value = 4);
                OnMain(() => picker.GetButton((int)DialogButtonType.Positive).PerformClick());
                Assert.Equal(4, implement.NumOfSections);
                Assert.Equal(1.5, implement.SectionWidthList[0], 2);
                Assert.NotEqual(Android.Graphics.Color.Red, navi.FindViewById<TextView>(Resource.Id.sum_sections).CurrentTextColor);
            }
            finally
            {
                (settings.BasicSettings.Unit, implement.WorkWidth, implement.UseSectionControl, implement.NumOfSections, implement.SectionWidthList) = before;
                implement.SetSectionWidthListToPrefs();
            }
        }

        /// <summary>
        /// The frames of <paramref name="type"/> the device has received, read with the app's
        /// decoder. The decoder keeps only its newest few dozen frames, so the bytes are fed to it a
        /// few frames at a time.
        /// </summary>
        internal static List<AgriBusMessage> FramesReceived(GnssDeviceServer server, MessageTypeEnum type)
        {
            var decoder = new MessageDecoder();
            var frames = new List<AgriBusMessage>();
            foreach (var bytes in server.ReceivedBytes.Chunk(64))
            {
                decoder.AppendByteArray(bytes);
                while (decoder.GetNextMessage(out IBinaryMessage message))
                {
                    if (message is AgriBusMessage frame && frame.MessageType == type)
                    {
                        frames.Add(frame);
                    }
                }
            }
            return frames;
        }

        /// <summary>
        /// The control command and the steering angle (degrees, left positive) of each steer command
        /// the device has received.
        /// </summary>
        internal static List<(AutoDriveControlCommandEnum Control, double SteerAngle)> SteerCommandsReceived(GnssDeviceServer server) =>
            FramesReceived(server, MessageTypeEnum.AutoDriveSteerCommand)
                .Select(command => ((AutoDriveControlCommandEnum)command.BinaryData[AgriBusMessage.PayloadStartIndex + 1], BitConverter.ToInt16(command.BinaryData, AgriBusMessage.PayloadStartIndex + 6) / 100.0)).ToList();

        /// <summary>
        /// While the tractor records, the track colour button shows the implement's colour and the
        /// three colour buttons the others in their order (so the screen's timer gets through its
        /// work-state step); a colour index chosen elsewhere (the watch) takes its colour out of them;
        /// the track colour button opens the colour buttons around it.
        /// </summary>
        [Fact]
        public void TrackColourButtonsShowTheImplementColourAndTheOthers()
        {
            using var server = new GnssDeviceServer();
            var navi = _app.GuidanceScreen();
            _app.UseTcpDevice(server);
            var implement = _app.App.NaviService.GuidanceController.ImplementModule;
            using var drive = new FieldDrive(server);
            int[] colours = new[] { Resource.Color.erasor_line_color_1, Resource.Color.erasor_line_color_4, Resource.Color.erasor_line_color_2, Resource.Color.erasor_line_color_3 }.Select(id => (int)navi.Resources.GetColor(id)).ToArray();
            int[] buttons = { Resource.Id.GuidanceFormButton13, Resource.Id.LocusFillColorButton1, Resource.Id.LocusFillColorButton2, Resource.Id.LocusFillColorButton3 };
            int[] Shown() => buttons.Select(id => (navi.FindViewById<ImageView>(id).ColorFilter as Android.Graphics.PorterDuffColorFilter)?.Color ?? 0).ToArray();
            try
            {
                WaitUntil(() => implement.IsWorking && Shown().SequenceEqual(colours));
                implement.Index = 2;
                WaitUntil(() => Shown().SequenceEqual(new[] { colours[2], colours[0], colours[1], colours[3] }));

                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton13).PerformClick());
                var open = (int)navi.Resources.GetDimension(Resource.Dimension.locus_fill_button_open_size);
                Assert.All(buttons.Skip(1), id => Assert.Equal(open, ((AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams)navi.FindViewById(id).LayoutParameters).CircleRadius));
                Assert.Equal(1, navi.FindViewById(Resource.Id.LocusFillButtonLayoutBackground).Alpha);
            }
            finally
            {
                implement.Index = 0;
            }
        }

        /// <summary>
        /// Driving exactly along an A-B line 0.59 degrees west of the zone's central meridian (grid
        /// convergence -0.34 degrees there), the RMC course of 30.0 degrees true is the line's grid
        /// direction, so the heading offset stays under 0.05 degrees.
        /// </summary>
        [Fact]
        public void DrivingAlongAnABLineOffTheCentralMeridianShowsNoHeadingOffset()
        {
            using var server = new GnssDeviceServer();
            var navi = _app.GuidanceScreen();
            _app.UseTcpDevice(server);
            var service = _app.App.NaviService;
            double course = 30 * Math.PI / 180;
            var drive = new FieldDrive(server, distance => (distance * Math.Sin(course), distance * Math.Cos(course), 30.0)) { East = -54000 };
            var autoDrive = service.GuidanceController.AutoDriveModule;
            Aid.Geometry.Vector3 Off() => autoDrive.MobileStatus.Position - drive.Sent.ToUtmPoint();
            try
            {
                // Point A once the app's heading has settled on this drive's course and its position,
                // held back while the heading turned, has come from the earlier drive's to this one's.
                WaitUntil(() => service.CurrentGnssStatus.PositionStatus.IsActive && Math.Abs(autoDrive.MobileStatus.Heading + 30) < 0.5 && Off().X * Off().X + Off().Y * Off().Y < 25);
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton4).PerformLongClick());
                var pointA = autoDrive.MobileStatus.Position;
                WaitUntil(() => (autoDrive.MobileStatus.Position - pointA).L > 6);
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton5).PerformClick());

                Assert.True(autoDrive.RefLine.RefLineExists);
                Thread.Sleep(2000);
                Assert.InRange(service.HeadingError.Value, -0.05, 0.05);
            }
            finally
            {
                // The tests after find no line (the reference-line dialog offers its direction) and
                // no fix far from their field.
                autoDrive.ClearRefLine();
                drive.Dispose();
                WaitUntil(() => !service.CurrentGnssStatus.PositionStatus.IsActive);
            }
        }

        /// <summary>
        /// On an A-B line heading north, with the device reached over Bluetooth as the G2 and its
        /// steering controller engaged, the left turn button starts a U-turn. Driving the turn's
        /// circles and chord the device is steered by the turn's own angle, and the turn ends on the
        /// line it leads to, heading south, with the auto-steer still engaged.
        /// </summary>
        [Fact]
        public void UTurnFromTheTurnButtonEndsOnTheNextLineWithAutoSteerEngaged()
        {
            const string address = "00:11:22:33:44:77";
            var service = _app.App.NaviService;
            var home = _app.Home();
            var gnss = service.NaviSettings.CurrentGnssSetting;
            var (source, device, bluetooth) = (gnss.GnssSource, gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable);
            // The turn's circles have the settings' radius; the line it leads to lies the skipped
            // intervals to the left. The tractor drives north until it reaches the circles' centres.
            var steer = service.NaviSettings.CurrentAutoSteerSetting;
            double r = steer.TurningRadius, width = (steer.TurningSkipPath + 1) * service.NaviSettings.CurrentImplementSetting.GuidanceInterval, turnAt = double.MaxValue;
            double arc = Math.PI / 2 * r, chord = width - 2 * r;
            (double, double, double) UTurn(double d)
            {
                double start = turnAt, a = (d - start) / r;
                if (d < start) return (0, d, 0);
                if (d < start + arc) return (-r + r * Math.Cos(a), start + r * Math.Sin(a), 360 - a * 180 / Math.PI);
                if (d < start + arc + chord) return (-r - (d - start - arc), start + r, 270);
                double b = (d - start - chord) / r;
                if (d < start + 2 * arc + chord) return (r - width + r * Math.Cos(b), start + r * Math.Sin(b), 360 - b * 180 / Math.PI);
                return (-width, start - (d - start - 2 * arc - chord), 180);
            }
            using var server = new GnssDeviceServer();
            BluetoothAdapter.Pair(address, "AgriBus-G2", server.Port);
            try
            {
                (gnss.GnssSource, gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable) = (GnssSourceEnum.G2, address, true);
                OnMain(() => home.StartNaviFormActivity());
                var navi = WaitFor(() => ActivityThread.Top as NaviFormActivity);
                Assert.True(server.WaitConnectedAsync().Wait(TimeSpan.FromSeconds(30)));
                // The fix of an earlier drive lapses first, so point A is set where this tractor is.
                WaitUntil(() => !service.CurrentGnssStatus.PositionStatus.IsActive);
                using var drive = new FieldDrive(server, UTurn);
                var autoDrive = service.GuidanceController.AutoDriveModule;
                WaitUntil(() => service.CurrentGnssStatus.PositionStatus.IsActive && Math.Abs(autoDrive.MobileStatus.Heading) < 0.5);
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton4).PerformLongClick());
                var pointA = autoDrive.MobileStatus.Position;
                WaitUntil(() => (autoDrive.MobileStatus.Position - pointA).L > 2);
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton5).PerformClick());
                var steerStatus = new byte[14];
                steerStatus[0] = (byte)AutoDriveSteerTypeEnum.KubotaRobot;
                steerStatus[2] = (byte)AutoDriveConnectionStatusEnum.Connected;
                drive.Status = GnssDeviceServer.Frame((ushort)MessageTypeEnum.AutoDriveSteerStatus, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.AutoDrive, steerStatus);
                var notice = WaitFor(() => navi.SupportFragmentManager.FindFragmentByTag("AutoSteerSafeUse") as AutoSteerSafeUseDialogFragment);
                OnMain(() => ((AndroidX.AppCompat.App.AlertDialog)notice.Dialog).GetButton((int)DialogButtonType.Positive).PerformClick());
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton7).PerformClick());
                Assert.Equal(AutoDriveControlCommandEnum.On, service.AutoDriveSteerControl);

                // Pressed 0.2 m right of the line, the turn's first circle lies a radius left of the
                // tractor, and the line it leads to lies the skipped intervals left of the A-B line.
                drive.East = 0.2;
                WaitUntil(() => Math.Abs(autoDrive.CrossTrackErrorActual) > 0.15);
                OnMain(() => navi.FindViewById(Resource.Id.TurnLeftButton).PerformClick());
                var turn = service.TurnGuidanceController;
                var start = new Aid.GeoInfo.LatLonPoint(35.0, 141.0, 0).ToUtmPoint();
                turnAt = (turn.C1 - start).Y;
                Assert.Equal(0.2 - r, (turn.C1 - start).X, 1);
                Assert.Equal(-width, (turn.TargetRefLine - start).X, 1);
                WaitUntil(() => turn.IsTurning);
                drive.East = 0;
                WaitUntil(() => !turn.IsTurning && autoDrive.Quadrant == 2 && Math.Abs(autoDrive.CrossTrackErrorActual) < 0.1);
                Assert.Equal(AutoDriveControlCommandEnum.On, service.AutoDriveSteerControl);
                var engaged = SteerCommandsReceived(server).SkipWhile(command => command.Control != AutoDriveControlCommandEnum.On).ToList();
                Assert.All(engaged, command => Assert.Equal(AutoDriveControlCommandEnum.On, command.Control));
                Assert.Contains(engaged, command => command.SteerAngle > 45);
            }
            finally
            {
                service.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
                // The fix and the steering controller lapse before the notice is put back, so the
                // tests after find neither (nor the notice shown again).
                WaitUntil(() => !service.CurrentGnssStatus.PositionStatus.IsActive && service.AutoDriveSteerConnectionStatus != AutoDriveConnectionStatusEnum.Connected);
                (gnss.GnssSource, gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable) = (source, device, bluetooth);
                (service.IsNoticedAutoDriveSafeUse, service.IsDismissedAutoDriveSafeUse) = (false, false);
                BluetoothAdapter.Unpair(address);
            }
        }
    }
}
