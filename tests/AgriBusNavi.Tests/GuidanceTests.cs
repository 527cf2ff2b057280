/*
 * Exercises the guidance code end to end. A position source the tests set by hand feeds the
 * tractor, implement and auto-drive modules, joined as the app joins them. The tests then read
 * back reference lines, cross-track and heading errors, steering angles, worked area and track
 * points. Each step moves the source to a grid offset from a fixed origin and runs each module
 * once, so state kept between steps (point A, a recorded curve, the steering integral) builds up
 * in call order. Other tests cover NMEA decoding, IMU attitude, stored values, colour scales,
 * north conversions and the heading particle filter, and the app's own controller.
 */
using Aid.AgriBusNavi;
using Aid.AgriBusNavi.Guidance;
using Aid.GeoInfo;
using Aid.Geometry;
using Aid.Navigation;
using Aid.Utility;
using Xunit;

namespace AgriBusNavi.Tests
{
    public class GuidanceTests
    {
        /// <summary>
        /// A position and attitude source fed with positions the test makes.
        /// </summary>
        internal class PositionSource : IPositionAndAttitudeHandler
        {
            /// <summary>
            /// Set directly by the tests before each step; Update leaves them alone, so the modules
            /// see exactly the pose that was set.
            /// </summary>
            public UtmPoint Position { get; set; }
            public float Heading { get; set; }
            /// <summary>
            /// 2 m/s unless a test sets it; the velocity built below and the cache radius in the
            /// app tests both come from it.
            /// </summary>
            public float Speed { get; set; } = 2;

            /// <summary>
            /// Both GNSS property objects stay at their defaults; no test in this class fills them.
            /// </summary>
            public GnssProperties CalculatedGnssProperties { get; } = new GnssProperties();
            public GnssProperties GnssPropertiesSource { get; } = new GnssProperties();
            public Vector3 GnssAntennaPosFromRefPoint { get; set; }
            public Attitude GnssAntennaAttitudeOffset { get; set; }
            /// <summary>
            /// Fixed at forward; the backward case is only tried directly on
            /// EstimateSteerAngleFromGyroValue.
            /// </summary>
            public MobileStatus.DirectionEnum Direction => MobileStatus.DirectionEnum.Forward;
            public bool UseGeoMagHeading { get; set; }
            public float MagOffset { get; set; }
            public ImuSourceEnum ImuSource { get; set; }
            public double SingleAntennaHeadingLowPassFilterRatio { get; set; }
            public double ImuAccelLowPassFilterRatio { get; set; }
            public double ImuAccelCompressionFilterRatio { get; set; }
            public double ImuGyroLowPassFilterRatio { get; set; }

            /// <summary>
            /// Does nothing, so the elapsed time passed to the modules never moves the source
            /// between steps.
            /// </summary>
            public void Update(ulong elapsedTime)
            {
            }

            public void UpdateMobileStatus(MobileStatus mobileStatus, Vector3 refPositionOffset)
            {
                // Copies the set pose into the module's status and marks it active; the heading is
                // used both as the yaw of the attitude and to turn the velocity.
                mobileStatus.Position = this.Position;
                mobileStatus.Heading = this.Heading;
                mobileStatus.Angle = new Attitude(0, 0, this.Heading);
                // Velocity is the speed along +Y (grid north) turned about Z by the heading.
                // Headings count anticlockwise, so heading 90 turns (0, 2, 0) into about (-2, 0,
                // 0), westward, which is how the limit test drives west with heading 90.
                mobileStatus.Velocity = Matrix3.RotateAroundAxisZ(this.Heading * Calc.DegreeToRadian) * new Vector3(0, this.Speed, 0);
                mobileStatus.IsActive = true;
            }

            /// <summary>
            /// Returns the set heading with level roll and pitch and no offset, so whatever
            /// forecast time is asked, the estimate is the last set pose.
            /// </summary>
            public void EstimatePositionAndAttitude(double forecastTime, out float heading, out float roll, out float pitch, out Vector3 positionOffset)
            {
                heading = this.Heading;
                roll = 0;
                pitch = 0;
                positionOffset = Vector3.Zero;
            }
        }

        /// <summary>
        /// The grid point every test position is offset from; it is also the reference for the map
        /// view and the north conversions.
        /// </summary>
        internal static readonly UtmPoint Origin = new LatLonPoint(35.0, 139.0, 0).ToUtmPoint();

        /// <summary>
        /// The modules joined as GuidanceController joins them, with the default auto-steer settings
        /// of NaviAutoSteerSettingsDocument and a 10 m guidance interval.
        /// </summary>
        private class Guidance
        {
            public PositionSource Source { get; } = new PositionSource();
            public TractorModule Tractor { get; } = new TractorModule();
            /// <summary>
            /// A 4 m work width: each metre driven while working adds 4 m2 in the area test.
            /// </summary>
            public ImplementModule Implement { get; } = new ImplementModule() { WorkWidth = 4 };
            /// <summary>
            /// No settings document is passed; the values are set one by one instead, with 10 m
            /// between parallel lines, a 20 degree cap on the steering angle and a 4 degree dead
            /// zone that shows in the last step of the A-B line test.
            /// </summary>
            public AutoDriveModule AutoDrive { get; } = new AutoDriveModule(null)
            {
                RefLineType = RefLineItem.RefLineTypeEnum.Straight,
                GuidanceInterval = 10,
                MaxSteeringAngleOnWorking = 20,
                SteerDeadZone = 4,
                WheelBase = 2.5,
                SightPointOffset = 3.0,
                AdvanceTime = 0,
                SteeringAnglePGain = 1.0,
                SteeringAngleIGain = 0.3,
            };

            /// <summary>
            /// Both the implement and the auto-drive take the tractor as their parent module.
            /// </summary>
            public Guidance()
            {
                this.Implement.ParentMobileModule = this.Tractor;
                this.AutoDrive.ParentMobileModule = this.Tractor;
            }

            /// <summary>
            /// Places the source x metres east and y metres north of Origin with the given heading,
            /// then runs one step of 100 for tractor, implement and auto-drive in that order,
            /// parent first. Each call counts as a further step, for distance and track points
            /// alike.
            /// </summary>
            public void DriveTo(double x, double y, float heading)
            {
                this.Source.Position = Origin + new Vector3(x, y, 0);
                this.Source.Heading = heading;
                this.Tractor.DoTasks(100, this.Source);
                this.Implement.DoTasks(100, this.Source);
                this.AutoDrive.DoTasks(100, this.Source);
            }
        }

        [Fact]
        public void DrivingParallelToAnABLineGivesCrossTrackHeadingErrorAndSteeringAngle()
        {
            // Point A is taken at the origin heading north; the twenty one-metre steps before
            // point B give a 20 m line, far past the 0.5 m that the next test shows is refused.
            var g = new Guidance();
            g.DriveTo(0, 0, 0);
            Assert.True(g.AutoDrive.SetPointA());
            for (int y = 1; y <= 20; y++)
            {
                g.DriveTo(0, y, 0);
            }
            Assert.True(g.AutoDrive.SetPointB());
            Assert.True(g.AutoDrive.RefLine.RefLineExists);
            // Heading 0 is grid north, so a line driven due north trims to direction 0.
            Assert.Equal(0, g.AutoDrive.RefLine.TrimmedRefDirection, 3);
            // A map painter given only the B marker draws the line and that marker at its end.
            var view = new Aid.GeoInfo.View.ViewParameter { RefUtmPoint = Origin, RefScreenPoint = new System.Drawing.PointF(200, 200), PixelPerMeter = 10, ScreenSize = new System.Drawing.Size(400, 400) };
            // With 10 pixels a metre and Origin at the centre of a 400 by 400 screen, the 20 m
            // line spans 200 pixels; the rendering area is derived from these values before
            // drawing.
            view.UpdateRenderingArea();
            // Only the B marker bitmap is given and the last two arguments are null and default;
            // the test passes as long as drawing throws nothing.
            new Aid.AgriBusNavi.Views.RefLinePainter { RefPointBOnMap = Android.Graphics.Bitmap.CreateBitmap(8, 8, Android.Graphics.Bitmap.Config.Argb8888) }
                .DrawRefLines(new Android.Graphics.Canvas(Android.Graphics.Bitmap.CreateBitmap(400, 400, Android.Graphics.Bitmap.Config.Argb8888)), view, g.AutoDrive.RefLine, null, default);

            // 0.3 m right of the A-B line, heading along it: steer left.
            g.DriveTo(0.3, 25, 0);
            // Cross-track error is positive on the driver's right: heading north, x = 0.3 is 0.3 m
            // east of the line at x = 0.
            Assert.Equal(0.3, g.AutoDrive.CrossTrackErrorActual, 3);
            Assert.Equal(0, g.AutoDrive.HeadingOffset, 3);
            // Quadrant 0 is driving the same way as A to B; the return trip below gives 2.
            Assert.Equal(0, g.AutoDrive.Quadrant);
            // Kept as the reference magnitude: the later cases with the same 0.3 m error on the
            // other side must give exactly its negative.
            var left = g.AutoDrive.SteeringAngle.TargetValue.Value;
            Assert.InRange(left, 1, 20);

            // 0.3 m left of the next parallel line, 10 m to the east: steer right as much.
            g.DriveTo(9.7, 30, 0);
            // x = 9.7 is nearer the parallel line at x = 10 than the A-B line, so the error is
            // taken from that line: 9.7 - 10 = -0.3.
            Assert.Equal(-0.3, g.AutoDrive.CrossTrackErrorActual, 3);
            Assert.Equal(-left, g.AutoDrive.SteeringAngle.TargetValue.Value, 3);

            // On the line but turned 5 degrees to the left: steer right.
            g.DriveTo(10, 35, 5);
            // Heading 5 is 5 degrees anticlockwise of the line's 0, so the offset is +5 and the
            // correction is a negative, rightward angle.
            Assert.Equal(5, g.AutoDrive.HeadingOffset, 3);
            Assert.True(g.AutoDrive.SteeringAngle.TargetValue.Value < 0);

            // Coming back the other way, 0.3 m east of the line is on the driver's left: steer right.
            g.DriveTo(10.3, 30, 180);
            // Heading 180 runs against A to B. x = 10.3 is east of the line at 10, which for a
            // driver heading south is the left, hence -0.3 and the same angle as the first
            // left-side case.
            Assert.Equal(2, g.AutoDrive.Quadrant);
            Assert.Equal(-0.3, g.AutoDrive.CrossTrackErrorActual, 3);
            Assert.Equal(-left, g.AutoDrive.SteeringAngle.TargetValue.Value, 3);

            // The angle sent to an auto-steer that does not take settings adds the dead zone.
            g.AutoDrive.ResetGainedOffsetIntegral();
            // The integral is cleared first so the earlier steps add nothing; the value is the
            // last target, -left, pushed 4 degrees further in its own direction by the dead zone.
            Assert.Equal(-left - 4, g.AutoDrive.GetSteeringAngleTargetValue(true, true, false).Value, 3);
        }

        [Fact]
        public void PointBTooCloseToPointAIsRefused()
        {
            var g = new Guidance();
            g.DriveTo(0, 0, 0);
            Assert.True(g.AutoDrive.SetPointA());
            // Only 0.5 m from A, so SetPointB returns false and no line is made.
            g.DriveTo(0, 0.5, 0);
            Assert.False(g.AutoDrive.SetPointB());
            Assert.False(g.AutoDrive.RefLine.RefLineExists);
            // Without a line there is no steering target at all, rather than a zero one.
            Assert.Null(g.AutoDrive.SteeringAngle.TargetValue);
        }

        [Fact]
        public void SteeringAngleIsLimitedToTheMaximumOnWorking()
        {
            var g = new Guidance();
            // Direction 90 makes a line running west through Origin.
            g.AutoDrive.CreateRefLineFromDirection(90, Origin);
            // Heading west along the line, 3 m north of it (on the driver's right).
            g.DriveTo(-5, 3, 90);
            // Heading west, north is the driver's right, so y = 3 gives +3 m.
            Assert.Equal(3, g.AutoDrive.CrossTrackErrorActual, 3);
            // The 3 m error asks for more than the cap, so the angle is cut to
            // MaxSteeringAngleOnWorking, 20.
            Assert.Equal(20, g.AutoDrive.SteeringAngle.TargetValue.Value, 3);
        }

        [Fact]
        public void CurvedLineIsRecordedBetweenAAndBAndFollowed()
        {
            var g = new Guidance();
            // Set before point A so the path from A to B is kept as a curve.
            g.AutoDrive.RefLineType = RefLineItem.RefLineTypeEnum.Curved;
            g.DriveTo(0, 0, 0);
            g.AutoDrive.SetPointA();
            // North for 10 m, then east for 10 m.
            for (int y = 1; y <= 10; y++)
            {
                g.DriveTo(0, y, 0);
            }
            for (int x = 1; x <= 10; x++)
            {
                // Heading -90 is east, clockwise from north.
                g.DriveTo(x, 10, -90);
            }
            Assert.True(g.AutoDrive.SetPointB());
            // On the eastward leg along y = 10, 0.4 m south: heading east that is the right, so
            // +0.4, and the local line heading is the leg's -90, not the first leg's 0.
            g.DriveTo(6, 9.6, -90);
            Assert.Equal(-90, g.AutoDrive.RefLineHeading, 3);
            Assert.Equal(0.4, g.AutoDrive.CrossTrackErrorActual, 3);
        }

        /// <summary>
        /// 45.8366 deg/s is 0.8 rad/s; over 2 m/s that is 0.4 /m, and 0.4 times the 2.5 m wheel
        /// base is 1, the tangent of 45 degrees.
        /// </summary>
        [Fact]
        public void SteerAngleIsEstimatedFromTheYawRate()
        {
            // 2.5 m wheel base, 2 m/s and a yaw rate of 45.84 deg/s is a curvature of 0.4 /m: 45 degrees.
            Assert.Equal(45, AutoDriveModule.EstimateSteerAngleFromGyroValue(45.8366, 2, MobileStatus.DirectionEnum.Forward, 2.5).Value, 2);
            // Reversing flips the sign for the same yaw rate and speed.
            Assert.Equal(-45, AutoDriveModule.EstimateSteerAngleFromGyroValue(45.8366, 2, MobileStatus.DirectionEnum.Backward, 2.5).Value, 2);
            // Standing still: straight when not turning, full lock when turning on the spot.
            Assert.Equal(0, AutoDriveModule.EstimateSteerAngleFromGyroValue(0, 0, MobileStatus.DirectionEnum.Forward, 2.5).Value, 3);
            // With no speed, any yaw rate gives 90 degrees.
            Assert.Equal(90, AutoDriveModule.EstimateSteerAngleFromGyroValue(10, 0, MobileStatus.DirectionEnum.Forward, 2.5).Value, 3);
        }

        [Fact]
        public void WorkingImplementCountsAreaAndRecordsItsTrack()
        {
            var g = new Guidance();
            g.DriveTo(0, 0, 0);
            // Two steps with the implement not working: distance counts, area does not.
            g.DriveTo(0, 5, 0);
            Assert.Equal(0, g.Implement.WorkedArea);
            // From here each step adds 1 m driven at 4 m width.
            g.Implement.IsWorking = true;
            for (int y = 6; y <= 10; y++)
            {
                g.DriveTo(0, y, 0);
            }
            // Distance counts all 10 m from y = 0, worked or not, while area counts only the five
            // working metres: 5 × 4 = 20.
            Assert.Equal(10, g.Implement.Distance, 3);
            Assert.Equal(20, g.Implement.WorkedArea, 3);
            var shape = g.Implement.TrackModule.Shape;
            // One track point per working step, y = 6 to 10; the earlier steps left none.
            Assert.Equal(5, shape.Count);
            // Each point carries the work width as a numeric attribute.
            Assert.Equal(4, shape.GetNumericAttributeValueFromName(shape[4], "WorkWidth"));
        }

        [Fact]
        public void SectionBoundariesFollowTheSectionWidths()
        {
            var implement = new ImplementModule();
            // Three sections of 1, 1 and 2 m; the fourth width, 5, lies past the count and is not
            // used.
            implement.UpdateSectionSettings(true, 3, new double[] { 1, 1, 2, 5 }, 4);
            Assert.Equal(3, implement.SectionSettings.NumOfSections);
            // Boundaries as fractions of the 4 m width: cumulative 0, 1, 2 and 4 m over 4.
            Assert.Equal(new[] { 0, 0.25, 0.5, 1 }, implement.SectionSettings.PositionRatio[0..4]);
            // With section control off the count falls to one, whose boundaries are the two ends,
            // 0 and 1.
            implement.UpdateSectionSettings(false, 3, new double[] { 1, 1, 2 }, 4);
            Assert.Equal(1, implement.SectionSettings.NumOfSections);
            Assert.Equal(1, implement.SectionSettings.PositionRatio[1]);
        }

        /// <summary>
        /// Counts track point events and keeps the last one for the attribute checks.
        /// </summary>
        private class TrackPointCatcher : ITrackPointHandler
        {
            public int Count { get; private set; }
            public TrackPointAddedEventArgs Last { get; private set; }

            public void OnAppendTrackPoint(object sender, TrackPointAddedEventArgs e)
            {
                this.Count++;
                this.Last = e;
            }
        }

        [Fact]
        public void TaskRecorderRecordsTrackPointsWithTheirAttributes()
        {
            var g = new Guidance();
            // Two attribute infos; the values set below are what each recorded point carries.
            var isWorking = new NumericAttributeInfo("IsWorking", "", "0", "", 0, 100);
            var speed = new NumericAttributeInfo("Speed", "m/s", "0.00", "", 1, 2001);
            // The recorder takes its position from the implement as its parent module.
            var recorder = new TaskControllerModule(new[] { isWorking, speed }) { ParentMobileModule = g.Implement };
            var catcher = new TrackPointCatcher();
            recorder.TrackPointHandler = catcher;
            recorder.TrackPointAttribute[isWorking] = 1;
            recorder.TrackPointAttribute[speed] = 2;

            // A step before any track is created records nothing.
            g.DriveTo(0, 0, 0);
            recorder.DoTasks(100, g.Source);
            Assert.Equal(0, catcher.Count);

            // From here the steps go in 0.5 m from y = 0 to 2.5.
            recorder.CreateAndSetNewTrack();
            for (int i = 0; i < 6; i++)
            {
                g.DriveTo(0, i * 0.5, 0);
                recorder.DoTasks(100, g.Source);
            }
            // A point every metre: at 0, 1 and 2 m.
            Assert.Equal(3, recorder.TrackModule.Shape.Count);
            // The handler is called once for each point added to the shape.
            Assert.Equal(3, catcher.Count);
            // Elements follow the order the infos were passed in, so index 1 is the speed set to
            // 2.
            Assert.Equal(2, catcher.Last.AttributeElements[1]);
            Assert.Equal(1, recorder.TrackModule.Shape.GetNumericAttributeValue(catcher.Last.Point, isWorking));
        }

        [Fact]
        public void NmeaSentencesFillTheGnssProperties()
        {
            var properties = new GnssProperties();
            // The checksum is computed over the built sentence, so only its fields decide the
            // outcome; fix quality 4 is read as RtkFix.
            Assert.True(Nmea0183Decoder.DecodeMessage(properties, NmeaChecksum.AddChecksum("$GPGGA,012345.00,3500.000000,N,13900.000000,E,4,12,0.8,40.0,M,30.0,M,1.0,0000"), true));
            Assert.Equal(GnssProperties.GnssStatusEnum.RtkFix, properties.GnssStatus);
            Assert.Equal(12, properties.NumOfSats);
            Assert.Equal(35.0, properties.LatLonPoint.Lat, 6);
            Assert.Equal(139.0, properties.LatLonPoint.Lon, 6);
            // Z is the 40 m altitude plus the 30 m geoid separation.
            Assert.Equal(70.0, properties.LatLonPoint.Z, 3);
            Assert.True(properties.PositionStatus.IsActive);
            Assert.True(properties.GxggaMessageRxStatus.IsActive);

            // 3.8877 knots is 2 m/s; a course of 90 (east) is a heading of -90 from true north,
            // -91.147 from grid north here, west of zone 54's central meridian.
            Assert.True(Nmea0183Decoder.DecodeMessage(properties, NmeaChecksum.AddChecksum("$GPRMC,012346.00,A,3500.000000,N,13900.000000,E,3.8877,90.0,131226,,,D"), true));
            Assert.Equal(2.0, properties.SingleAntennaVelocity, 3);
            Assert.Equal(-91.147, properties.SingleAntennaHeading.Value, 3);
            Assert.Equal(new System.DateTime(2026, 12, 13, 1, 23, 46, System.DateTimeKind.Utc), properties.UtcDateTime);

            // A sentence with its checksum field written by hand rather than computed by
            // AddChecksum is refused.
            Assert.False(Nmea0183Decoder.DecodeMessage(properties, "$GPGGA,012345.00,3500.0,N,13900.0,E,4,12,0.8,40.0,M,30.0,M,,*00", true));
        }

        [Fact]
        public void GravityOfAnImuOnItsSideGivesTheMountingAttitude()
        {
            // Mounted on its right face, with its top as the device face.
            var converter = new ImuDimensionConverter() { MountingFace = ImuMountingFaceEnum.Right, DeviceFace = ImuDeviceFaceEnum.Top };
            // Mounted on its right face (its X axis down) on a vehicle pitched up 10 degrees.
            var attitude = converter.CalcAttitude(new Vector3(System.Math.Cos(10 * Calc.DegreeToRadian), System.Math.Sin(10 * Calc.DegreeToRadian), 0));
            // Gravity tilted 10 degrees toward the sensor's Y axis reads as a 10 degree X angle
            // and no Y angle.
            Assert.Equal(10, attitude.X, 3);
            Assert.Equal(0, attitude.Y, 3);
        }

        [Fact]
        public void EctValuesAreStoredEncryptedAndReadBack()
        {
            var context = new Android.Content.ContextWrapper(null);
            // Removes any file left by an earlier run so the first manager starts empty.
            context.DeleteFile("ect.crp");
            var ect = new EctManager();
            ect.Init(context);
            ect.Update("GnssCorrection", "secret-password");

            // A second manager reading the same file must get back the value the first one wrote.
            var reloaded = new EctManager();
            reloaded.Init(context);
            Assert.Equal("secret-password", reloaded.Get("GnssCorrection"));
            // The stored file must not hold the value as plain text.
            Assert.DoesNotContain("secret-password", System.IO.File.ReadAllText(System.IO.Path.Combine(context.FilesDir.AbsolutePath, "ect.crp")));
        }

        [Fact]
        public void TrackColourScalesFollowTheAttributeValues()
        {
            var shape = new Points();
            // Both attributes get the same values, 1 and 3, so only their scales differ.
            var speed = shape.AddNumericAttributeInfo("Speed", "m/s", "0.00", "");
            var height = shape.AddNumericAttributeInfo("Height", "m", "0.00", "");
            foreach (var value in new[] { 1f, 3f })
            {
                var point = shape.AddNew(Origin);
                shape.SetNumericAttributeValue(point, speed, value);
                shape.SetNumericAttributeValue(point, height, value);
            }
            // Colour infos shared app-wide, keyed by attribute name.
            var colors = Aid.AgriBusNavi.GeoInfoItemColorAttributes.AttributeColorInfoDictionary;
            // Speed runs from 0 to the fastest recorded, height from the lowest to the highest.
            Assert.Equal(0.5, colors["Speed"].GetRatio(speed.StatInfo, 1.5), 6);
            // Height scale 1 to 3: (1.5 - 1) / 2 = 0.25.
            Assert.Equal(0.25, colors["Height"].GetRatio(height.StatInfo, 1.5), 6);
            // The guidance error is coloured on a fixed scale of 0 to 1 m.
            Assert.Equal(0.5, colors["GuidanceError"].GetRatio(speed.StatInfo, 0.5), 6);
        }

        [Fact]
        public void DirectionsTurnBetweenGridAndTrueNorth()
        {
            // West of zone 54's central meridian (141E) grid north lies 1.147 degrees east of true
            // north, so a bearing of 90 (east) is a grid direction of -91.147 anticlockwise.
            var utm = Aid.Utility.DirectionUtility.CalDirectionUtm(90, Origin);
            Assert.Equal(-91.147, utm, 2);
            // Converting back gives the starting bearing, so the two conversions undo each other
            // at this point.
            Assert.Equal(90, Aid.Utility.DirectionUtility.CalDirectionWgs84((float)utm, Origin), 3);
        }

        /// <summary>
        /// The filter as PositionAndAttitudeHandler sets it up: 100 particles of (heading, delta yaw).
        /// </summary>
        private static HeadingParticleFilter CreateHeadingFilter()
        {
            // The three arrays are passed as PositionAndAttitudeHandler passes them, each with one
            // entry per state value.
            return new HeadingParticleFilter(100, new double[] { 360, 1 }, new double[] { 0, -1 }, new double[] { 10, 0.2 });
        }

        [Fact]
        public void ParticleFilterEstimatesHeadingFromSuccessivePositions()
        {
            var filter = CreateHeadingFilter();
            // A tractor driving at 2 m/s; the heading comes from each pair of positions, counted
            // anticlockwise from north as the guidance does.
            double x = 0, y = 0;
            // Forty steps of 2 m on one fixed course.
            for (int i = 0; i < 40; i++)
            {
                // dx = -2 sin 300° ≈ +1.732 and dy = 2 cos 300° = 1, so each step moves about 60
                // degrees east of north.
                double nx = x - 2 * System.Math.Sin(300 * System.Math.PI / 180);
                double ny = y + 2 * System.Math.Cos(300 * System.Math.PI / 180);
                // atan2(-1.732, 1) is -60 degrees; adding 360 and taking the remainder gives 300,
                // the heading fed in every step.
                var heading = (float)((System.Math.Atan2(-(nx - x), ny - y) * 180 / System.Math.PI + 360) % 360);
                x = nx;
                y = ny;
                // Each step runs predict, weight, measure, resample and weight again, so the
                // particles are weighted when Measure is read after the loop.
                filter.Predict(0);
                filter.Weight(heading, 2.0f, heading);
                filter.Measure();
                filter.Resample();
                filter.Weight(heading, 2.0f, heading);
            }
            // X[0] is the heading part of the estimate; it must land within 10 degrees of 300.
            var result = filter.Measure().X[0];
            Assert.InRange(result, 290, 310);
        }

        [Fact]
        public void ParticleWeightsAllZeroAreSpreadEvenly()
        {
            var filter = CreateHeadingFilter();
            // All 100 weights zeroed, so their sum is zero.
            filter.Particles.ForEach(p => p.Weight = 0);
            filter.Normalize();
            // Normalize spreads them evenly instead: 1 / 100 = 0.01 each.
            Assert.All(filter.Particles, p => Assert.Equal(0.01, p.Weight, 9));
        }
    }

    /// <summary>
    /// The guidance classes in the running app, as its service joins them: the settings documents
    /// it holds, its device and its auto-steer control. Each test drives a guidance controller of
    /// its own, as the service's positioning task drives its one.
    /// </summary>
    [Collection("App")]
    public class GuidanceAppTests
    {
        /// <summary>
        /// The app's single service; its settings documents are shared by every test in the
        /// collection, so tests that change them put them back.
        /// </summary>
        private readonly AgriBusNaviService Service;

        public GuidanceAppTests(AppFixture app)
        {
            app.Home();
            this.Service = AgriBusNaviService.Instance;
        }

        /// <summary>
        /// As Guidance.DriveTo, but one Update of the whole controller with 100 as elapsed time.
        /// </summary>
        private static void DriveTo(GuidanceController controller, GuidanceTests.PositionSource source, double x, double y, float heading)
        {
            source.Position = GuidanceTests.Origin + new Vector3(x, y, 0);
            source.Heading = heading;
            controller.Update(100, source, false);
        }

        [Fact]
        public void SectionsOverWorkedGroundSwitchOffAndTheOverlapFollows()
        {
            // The implement setting is shared, so its four values are copied first and restored in
            // finally whatever the outcome.
            var implement = this.Service.NaviSettings.CurrentImplementSetting;
            var saved = (implement.WorkWidth, implement.UseSectionControl, implement.NumOfSections, implement.SectionWidthList.ToArray());
            try
            {
                // A 4 m implement of four 1 m sections.
                implement.WorkWidth = 4;
                implement.UseSectionControl = true;
                implement.NumOfSections = 4;
                // Replaces the first four widths; the list must already hold at least four
                // entries.
                implement.SectionWidthList.RemoveRange(0, 4);
                implement.SectionWidthList.InsertRange(0, new double[] { 1, 1, 1, 1 });
                // Created only after the settings are changed, so the four 1 m sections are the
                // ones it uses.
                var controller = new GuidanceController();
                var source = new GuidanceTests.PositionSource();
                controller.ImplementModule.IsWorking = true;
                // A track must exist for worked ground to be recorded, as the recorder test shows.
                controller.TaskRecorderModule.CreateAndSetNewTrack();

                // A strip worked northwards, then back southwards 3 m to the east of it: the metre
                // on the driver's right runs over the strip.
                for (int y = 0; y <= 10; y++)
                {
                    // With the 4 m width centred on the path, the strip covers x from -2 to 2; the
                    // return pass at x = 3 covers 1 to 5, so only the metre from 1 to 2 lies over
                    // it.
                    DriveTo(controller, source, 0, y, 0);
                }
                // Turns to head south at the top of the strip before the cache is filled.
                DriveTo(controller, source, 3, 10, 180);
                // Cache radius 4 × 1.3 + 2 × 2.0 = 9.2 m at 2 m/s, which reaches back over the
                // strip's points.
                controller.SectionGuidanceManager.UpdateTrackPointCache(controller.ImplementModule.WorkWidth * 1.3 + controller.ImplementModule.MobileStatus.Velocity.L * 2.0);
                DriveTo(controller, source, 3, 8.5, 180);
                var on = SectionGuidanceManager.SectionStatusEnum.On;
                var off = SectionGuidanceManager.SectionStatusEnum.Off;
                // Sections are listed from the driver's left; heading south that is east first, so
                // the fourth, westmost section is the one over the strip.
                Assert.Equal(new[] { on, on, on, off }, controller.SectionGuidanceManager.CurrentSectionControlData.SectionStatus[0..4]);
                // One more metre south, to 7.5, so 2.5 m has been driven since the turn at 10.
                DriveTo(controller, source, 3, 7.5, 180);

                // A quarter of the 2.5 m southwards, 10 m2, was worked twice.
                Assert.Equal(2.5, controller.ImplementModule.OverlappedArea, 3);
            }
            finally
            {
                (implement.WorkWidth, implement.UseSectionControl, implement.NumOfSections, _) = saved;
                // Widths restored after the scalar values, from the array copied before the test.
                implement.SectionWidthList.Clear();
                implement.SectionWidthList.AddRange(saved.Item4);
            }
        }

        [Fact]
        public void GroundCrossedWithTheImplementLiftedLeavesTheSectionsOn()
        {
            var implement = this.Service.NaviSettings.CurrentImplementSetting;
            var saved = (implement.WorkWidth, implement.UseSectionControl, implement.NumOfSections, implement.SectionWidthList.ToArray());
            try
            {
                implement.WorkWidth = 4;
                implement.UseSectionControl = true;
                implement.NumOfSections = 4;
                implement.SectionWidthList.RemoveRange(0, 4);
                implement.SectionWidthList.InsertRange(0, new double[] { 1, 1, 1, 1 });
                var controller = new GuidanceController();
                var source = new GuidanceTests.PositionSource();
                controller.TaskRecorderModule.CreateAndSetNewTrack();

                // A strip worked northwards with the implement lifted from 3 m to 8 m, then back
                // southwards 3 m to the east of it: beside the lifted part nothing was worked.
                for (int y = 0; y <= 10; y++)
                {
                    // Working only below 3 m and from 8 m on, leaving a gap from 3 to 8.
                    controller.ImplementModule.IsWorking = y < 3 || 8 <= y;
                    DriveTo(controller, source, 0, y, 0);
                }
                DriveTo(controller, source, 3, 10, 180);
                controller.SectionGuidanceManager.UpdateTrackPointCache(controller.ImplementModule.WorkWidth * 1.3 + controller.ImplementModule.MobileStatus.Velocity.L * 2.0);
                // y = 5.5 lies beside the gap, where nothing was worked, so no section switches
                // off.
                DriveTo(controller, source, 3, 5.5, 180);
                var on = SectionGuidanceManager.SectionStatusEnum.On;
                Assert.Equal(new[] { on, on, on, on }, controller.SectionGuidanceManager.CurrentSectionControlData.SectionStatus[0..4]);
            }
            finally
            {
                (implement.WorkWidth, implement.UseSectionControl, implement.NumOfSections, _) = saved;
                implement.SectionWidthList.Clear();
                implement.SectionWidthList.AddRange(saved.Item4);
            }
        }

        [Fact]
        public void VehicleSetupWizardStepsOnOnlyWhenContinueIsOffered()
        {
            var vehicle = this.Service.NaviSettings.CurrentVehicleSetting;
            // Kept so finally can restore it on the shared vehicle setting.
            var antenna = vehicle.GnssAntennaPosition;
            try
            {
                var controller = new GuidanceController();
                var wizard = controller.VehicleSettingsAssistant;
                // Standing still for the start-point step.
                var source = new GuidanceTests.PositionSource() { Speed = 0 };
                wizard.Start(vehicle, this.Service.NaviSettings.CurrentImuSetting);
                DriveTo(controller, source, 0, 0, 0);
                // The first step after Start waits for the start point.
                Assert.Equal(VehicleSettingsAssistant.VehicleSettingsStatusEnum.WaitSetStartPoint, wizard.CurrentStatus);

                // A press before the step offers to continue is not taken.
                wizard.Continue();
                // Polls for up to 10 s of wall-clock time, stepping the controller every 100 ms,
                // until the wizard offers to continue.
                var until = System.DateTime.Now.AddSeconds(10);
                while (!wizard.ContinueAvailable && System.DateTime.Now < until)
                {
                    System.Threading.Thread.Sleep(100);
                    DriveTo(controller, source, 0, 0, 0);
                }
                Assert.True(wizard.ContinueAvailable);
                // Still at the same step, so the early press was dropped.
                Assert.Equal(VehicleSettingsAssistant.VehicleSettingsStatusEnum.WaitSetStartPoint, wizard.CurrentStatus);
                wizard.Continue();
                DriveTo(controller, source, 0, 0, 0);
                // One step after the accepted press, the wizard is on the outward trip.
                Assert.Equal(VehicleSettingsAssistant.VehicleSettingsStatusEnum.OutwardTrip, wizard.CurrentStatus);
                // Cancelled so the wizard does not stay running.
                wizard.Cancel();
            }
            finally
            {
                vehicle.SetGnssAntennaPosition(antenna);
            }
        }
    }
}
