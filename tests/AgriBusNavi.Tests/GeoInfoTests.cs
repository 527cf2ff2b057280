/*
 * Tests the geographic layer end to end: latitude/longitude and UTM conversion, NMEA GGA output,
 * shape geometry, vectorized shapes, attribute grids with interpolation and row and column edits,
 * ring buffering, TSV persistence, and reading a shapefile set. Test shapes are given as metre
 * offsets from one UTM origin in zone 54S, so expected areas, lengths and indexes can be worked
 * out by hand. The shapefile, projection text and dBase table are written byte by byte into memory
 * streams, so the readers run without files on disk. Tests that change process-wide state, namely
 * the time proxy and the current culture, restore it in finally blocks.
 */
using System.Globalization;
using System.IO;
using System.Text;
using Aid.GeoInfo;
using Aid.GeoInfo.ArcShape;
using Aid.Geometry;
using Aid.Utility;
using Aid.Utility.Common;
using Xunit;
using Points = Aid.GeoInfo.Points;

namespace AgriBusNavi.Tests
{
    // Expected coordinates come from an independent Krüger-series Transverse Mercator computation.
    public class GeoInfoTests
    {
        /// <summary>
        /// Shared zone for every offset; the Tokyo conversion is asserted to land in this same
        /// zone.
        /// </summary>
        static readonly UtmZone Zone54 = new UtmZone("54S");
        /// <summary>
        /// At(30, 10) is easting 388030 and northing 3949010, close to the Tokyo reference point,
        /// so distances between test points are plain metres.
        /// </summary>
        static UtmPoint At(double e, double n) => new UtmPoint(388000 + e, 3949000 + n, 0, Zone54);

        /// <summary>
        /// Appends the offsets in order and returns the same instance typed as given, so callers
        /// use Polygon or Polyline members without a cast.
        /// </summary>
        static T Build<T>(T shape, params (double e, double n)[] points) where T : Shape
        {
            foreach (var p in points)
            {
                shape.AddNew(At(p.e, p.n));
            }
            return shape;
        }

        /// <summary>
        /// The tolerance is absolute and symmetric: Near(5000, x, 1e-6) accepts x from 4999.999999
        /// to 5000.000001.
        /// </summary>
        static void Near(double expected, double actual, double tolerance) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

        [Fact]
        public void LatLonAndUtmConvertBothWays()
        {
            var tokyo = new LatLonPoint(35.681236, 139.767125, 10);
            var u = tokyo.ToUtmPoint();
            Assert.Equal("54S", u.Zone.ZoneString);
            // A zone built from a latitude and longitude must compare equal to one parsed from its
            // zone string.
            Assert.Equal(Zone54, new UtmZone(35.68, 139.77));
            Near(388435.687, u.X, 0.01);
            Near(3949293.978, u.Y, 0.01);
            // Forcing the western neighbour zone puts the point far east of that zone's central
            // meridian, giving an easting above 900 km, so the tolerance is looser here.
            var u53 = tokyo.ToUtmPoint(new UtmZone("53S"));
            Near(931532.237, u53.X, 0.05);
            Near(3959079.025, u53.Y, 0.05);
            // Moving a point between zones must agree with projecting the latitude and longitude
            // straight into the target zone.
            var changed = u.ChangeZone(new UtmZone("53S"));
            Near(u53.X, changed.X, 0.01);
            var back = u.ToLatLonPoint();
            Near(35.681236, back.Lat, 1e-8);
            Near(139.767125, back.Lon, 1e-8);
            // Easting 500000 is the false easting, so this point sits on zone 54's central
            // meridian of 141 degrees.
            var center = new UtmPoint(500000, 3950000, 0, Zone54).ToLatLonPoint();
            Near(35.6939148, center.Lat, 1e-7);
            Near(141.0, center.Lon, 1e-9);
            // Subtracting UTM points gives a vector in metres: the second point lies about 1177 m
            // east and 958 m north of Tokyo.
            var d = new LatLonPoint(35.69, 139.78, 0).ToUtmPoint() - u;
            Near(1177.207, d.X, 0.01);
            Near(957.527, d.Y, 0.01);
        }

        [Fact]
        public void GgaSentenceHas24HourTimeWithHundredths()
        {
            // The proxy is static, so the clock is set to playback here and put back to real time
            // in finally, whatever the assertions do.
            DateTimeProxy.ProxyType = DateTimeProxy.ProxyTypeEnum.Playback;
            try
            {
                // 15:04:05.670 must print as "150405.67", with 24-hour hours and two digits of
                // hundredths.
                DateTimeProxy.UtcNow = new System.DateTime(2024, 5, 1, 15, 4, 5, 670, System.DateTimeKind.Utc);
                var gga = new LatLonPoint(35.681236, 139.767125, 10).ToNmeaString();
                // 0.681236 degrees times 60 is 40.87416 minutes, giving 3540.874160; 0.767125
                // times 60 is 46.0275, giving 13946.027500. Only the text before the checksum is
                // compared, so the checksum is checked on its own next.
                Assert.StartsWith("$GPGGA,150405.67,3540.874160,N,13946.027500,E,2,10,1.0,10.00,M,0.00,M,1.0,5555*", gga);
                Assert.True(NmeaChecksum.IsChecksumValid(gga));
            }
            finally
            {
                DateTimeProxy.ProxyType = DateTimeProxy.ProxyTypeEnum.Real;
            }
        }

        [Fact]
        public void PolygonAreaContainsAndDirectionOfLongestSide()
        {
            // A 100 by 50 m rectangle, so its area is 5000 square metres.
            var polygon = Build(new Polygon(), (0, 0), (100, 0), (100, 50), (0, 50));
            Near(5000, polygon.AreaXY, 1e-6);
            Assert.True(polygon.Contains(At(50, 25)));
            Assert.False(polygon.Contains(At(150, 25)));
            // The two longest edges are the 100 m ones, both running east-west; the test expects
            // 270 as the direction taken from them.
            polygon.SetRefDirectionFromLongestLine();
            Near(270, polygon.RefDirection, 1e-9);
        }

        [Fact]
        public void PolylineLengthNearestPointAndIntersection()
        {
            // An L-shaped line going 100 m east, then 100 m north, so its length is 200.
            var line = Build(new Polyline(), (0, 0), (100, 0), (100, 100));
            Near(200, line.LengthXY, 1e-6);
            var direction = Vector3.Zero;
            // The nearest point lies on the first segment; the second segment's ratio must not leak in.
            var nearest = line.GetNearestPointOnShape(At(30, 10), out double index, ref direction, out Vector3 offset).Value;
            Near(0.3, index, 1e-9);
            Near(30, (nearest - At(0, 0)).X, 1e-6);
            Near(-10, offset.Y, 1e-6);
            // The square spans x 20 to 60 and y -20 to 20, so it straddles the first segment; the
            // second line stays at y of 50 or more and misses it.
            var square = Build(new Polygon(), (20, -20), (60, -20), (60, 20), (20, 20));
            Assert.True(line.Intersects(square));
            Assert.False(Build(new Polyline(), (0, 50), (50, 90)).Intersects(square));
        }

        [Fact]
        public void VectorizedShapesWithOtherReferencePointsAreTestedInOneFrame()
        {
            var square = Build(new Polygon(), (0, 0), (100, 0), (100, 100), (0, 100));
            var inside = Build(new Points(), (40, 40), (60, 60));
            // The polygon's vectors are measured from (0, 0) and the points' vectors from (50,
            // 50). Relative to their own reference the points are (-10, -10) and (10, 10), which
            // would fall outside the square if both frames were not brought together first.
            var polygon = new VectorizedPolygon(square, At(0, 0), Matrix3.Identity);
            var rotation = Matrix3.RotateAroundAxisZ(0.3);
            var points = new VectorizedPolyline(inside, At(50, 50), Matrix3.Identity);
            Assert.True(points.IsContainedIn(polygon));
            Assert.True(points.IsIncludedIn(polygon));
            // Both shapes use the same 0.3 radian rotation, so both points still fall inside and
            // both indexes are returned.
            var rotated = new VectorizedPolyline(inside, At(50, 50), rotation, true);
            Assert.Equal(new[] { 0, 1 }, rotated.GetContainingPointIndexes(new VectorizedPolygon(square, At(0, 0), rotation)));
            // A new reference point keeps each vector on the map point it stands for.
            rotated.UpdateRefUtmPoint(At(0, 0));
            // After the reference moves, the stored vector for the first point changes, but
            // mapping it back must still give the map point (40, 40).
            Near(0, (rotated.GetOriginalPointOf(rotated[0]).Value - At(40, 40)).L, 1e-6);
            // A point at x 150 lies east of the square's 100 m edge, so it is not included.
            Assert.False(new VectorizedPolyline(Build(new Points(), (150, 40)), At(50, 50), Matrix3.Identity).IsIncludedIn(polygon));
        }

        [Fact]
        public void GridOverPolygonFindsCellsAcrossRowAndColumnChanges()
        {
            var field = Build(new Polygon(), (0, 0), (100, 0), (100, 50), (0, 50));
            // 10 m cells over the 100 by 50 m field give 10 columns and 5 rows.
            var grid = new GridPoints(null, field, 0.0, new Vector3(10, 10, 0));
            Assert.Equal(10, grid.ColumnSize);
            Assert.Equal(5, grid.RowSize);
            var yield = grid.AddNumericAttributeInfo("Yield", "kg", "0", "Yield");
            for (int c = 0; c < grid.ColumnSize; c++)
            {
                for (int r = 0; r < grid.RowSize; r++)
                {
                    // The value is the column times 10, so column 2 holds 20 and column 3 holds
                    // 30. Yield varies only from west to east.
                    grid.SetNumericAttributeValue(grid[c, r], yield, c * 10);
                }
            }
            // The assertions place column 2 at x 25 and column 3 at x 35. At x 30, halfway between
            // them, bilinear gives 25, and the nearest-neighbour result of 30 shows the tie going
            // to column 3.
            Assert.Same(grid[2, 1], grid.GetNearestPoint(At(25, 15)));
            Near(25, new BilinearInterpolator().Interpolate(grid, At(30, 15), yield), 1e-4);
            Near(30, new NearestNeighborInterpolator().Interpolate(grid, At(30, 15), yield), 1e-9);

            var cell = grid[2, 1];
            // Removing the top row lowers each row index by one, and the inserted column raises
            // each column index by one, so cell [2,1] becomes [3,0].
            grid.RemoveRow(0, 1, GridPoints.RowReferencePosition.Top);
            grid.InsertColumn(0, 1, GridPoints.ColumnReferencePosition.Right);
            Assert.Equal(4, grid.RowSize);
            Assert.Equal(11, grid.ColumnSize);
            Assert.Same(cell, grid[3, 0]);
            // Nearest-point lookup must follow the reindexing, and the cell keeps its value of 20.
            Assert.Same(cell, grid.GetNearestPoint(At(25, 15)));
            Assert.Equal(20f, grid.GetNumericAttributeValue(cell, yield));
            // A grid's points come from its layout, so adding a loose point is refused.
            Assert.Throws<System.InvalidOperationException>(() => grid.Add(new GeoPoint()));
        }

        [Fact]
        public void RingBufferKeepsTheNewestPoints()
        {
            // With capacity 3 and five adds, the two oldest points drop out. Index 0 holds the
            // oldest point kept and index 2 the newest.
            var ring = new RingBufferedPoints(3);
            var last = new GeoPoint[5];
            for (int i = 0; i < 5; i++)
            {
                last[i] = new GeoPoint(35.0 + i * 0.001, 139.0, 0);
                ring.Add(last[i]);
            }
            Assert.Equal(3, ring.Count);
            Assert.Same(last[2], ring[0]);
            Assert.Same(last[4], ring[2]);
        }

        [Fact]
        public void ShapesAreSavedAsTsvAndRestored()
        {
            var polygon = Build(new Polygon(), (0, 0), (100, 0), (100, 50), (0, 50));
            var heading = polygon.AddNumericAttributeInfo("Heading", "deg", "0.0", "Heading");
            polygon.SetNumericAttributeValue(polygon[1], heading, 12.5f);
            polygon.RefDirection = 33;
            var restored = new Polygon();
            // The shape is written with ToString as TSV text and decoded back. Points, reference
            // direction, attribute values and the attribute's maximum statistic must all survive.
            restored.Restore(TabSeparatedValuesHandler.DecodeTsvStringToRestore(polygon.ToString(), 0));
            Assert.Equal(4, restored.Count);
            Near(polygon[2].LatLonPoint.Lat, restored[2].LatLonPoint.Lat, 1e-12);
            Near(5000, restored.AreaXY, 1e-3);
            Assert.Equal(33, restored.RefDirection);
            Assert.Equal(12.5f, restored.GetNumericAttributeValueFromName(restored[1], "Heading"));
            Assert.Equal(12.5f, restored.GetNumericAttributeInfo("Heading").StatInfo.MaxValue);

            // 25 m cells over the same 100 by 50 m field give 4 columns and 2 rows, which the
            // restored grid must reproduce.
            var grid = new GridPoints(null, polygon, 0.0, new Vector3(25, 25, 0));
            var rate = grid.AddNumericAttributeInfo("Rate", "kg/ha", "0", "Rate");
            grid.SetNumericAttributeValue(grid[3, 1], rate, 40f);
            var restoredGrid = new GridPoints();
            restoredGrid.Restore(TabSeparatedValuesHandler.DecodeTsvStringToRestore(grid.ToString(), 0));
            Assert.Equal(4, restoredGrid.ColumnSize);
            Assert.Equal(2, restoredGrid.RowSize);
            Assert.Equal(40f, restoredGrid.GetNumericAttributeValueFromName(restoredGrid[3, 1], "Rate"));
            // The restored cell must sit within a millimetre of the original cell's position.
            Near(0, (restoredGrid[3, 1].UtmPoint - grid[3, 1].UtmPoint).L, 1e-3);
        }

        #region shapefile set made here
        /// <summary>
        /// Projection text for UTM zone 54: central meridian 141, false easting 500000, scale
        /// 0.9996, WGS 1984 spheroid.
        /// </summary>
        const string UtmPrj = "PROJCS[\"WGS_1984_UTM_Zone_54N\",GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",141.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        /// <summary>
        /// Japanese plane zone 9: origin at latitude 36 and central meridian 139.8333, with no
        /// false easting and a GRS 1980 spheroid.
        /// </summary>
        const string JgdPrj = "PROJCS[\"JGD_2000_Japan_Zone_9\",GEOGCS[\"GCS_JGD_2000\",DATUM[\"D_JGD_2000\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",0.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",139.8333333333333],PARAMETER[\"Scale_Factor\",0.9999],PARAMETER[\"Latitude_Of_Origin\",36.0],UNIT[\"Meter\",1.0]]";

        /// <summary>
        /// The shapefile format stores the file code, file length and record headers big-endian.
        /// BinaryWriter writes little-endian, so these values are byte-reversed first.
        /// </summary>
        static void BigEndian(BinaryWriter w, int value) => w.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(value));

        // Shape file of Z records without the optional M block; each record is (type, content).
        static MemoryStream ShapeFile(int type, params byte[][] contents)
        {
            // The length counts the 100-byte header plus an 8-byte header per record and is stored
            // in 16-bit words. One 28-byte PointZ record gives 136 bytes, which is written as 68.
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            int length = 100;
            foreach (var c in contents) length += 8 + c.Length;
            // File code 9994 and five unused integers come first. Version 1000 and the shape type
            // follow little-endian, then eight bounding-box doubles, all left at zero.
            BigEndian(w, 9994);
            for (int i = 0; i < 5; i++) BigEndian(w, 0);
            BigEndian(w, length / 2);
            w.Write(1000);
            w.Write(type);
            for (int i = 0; i < 8; i++) w.Write(0.0);
            for (int i = 0; i < contents.Length; i++)
            {
                // Record numbers start at 1, and the content length is also given in words.
                BigEndian(w, i + 1);
                BigEndian(w, contents[i].Length / 2);
                w.Write(contents[i]);
            }
            // Rewound so the reader starts at the file code.
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// The delegate writes into a buffer first, so the content length is known before its
        /// record header is written.
        /// </summary>
        static byte[] Record(System.Action<BinaryWriter> write)
        {
            var ms = new MemoryStream();
            write(new BinaryWriter(ms));
            return ms.ToArray();
        }

        static MemoryStream ShiftJisDbf(string name)
        {
            var sjis = Encoding.GetEncoding("shift_jis");
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // dBase III header: a version byte and three date bytes, then one record. The header
            // is 32 bytes plus two 32-byte field descriptors plus a terminator, 97 bytes. A record
            // is a 1-byte deletion flag plus 20 plus 8 bytes.
            w.Write((byte)3); w.Write((byte)124); w.Write((byte)1); w.Write((byte)1);
            w.Write(1);
            w.Write((short)(32 + 32 * 2 + 1));
            w.Write((short)(1 + 20 + 8));
            w.Write(new byte[20]);
            foreach (var (field, type, size, decimals) in new[] { ("NAME", 'C', 20, 0), ("AREA", 'N', 8, 1) })
            {
                var fieldName = new byte[11];
                Encoding.ASCII.GetBytes(field).CopyTo(fieldName, 0);
                // Each descriptor is 32 bytes: an 11-byte name, the type, 4 reserved bytes, the
                // size, the decimals and 14 reserved bytes.
                w.Write(fieldName); w.Write((byte)type); w.Write(new byte[4]); w.Write((byte)size); w.Write((byte)decimals); w.Write(new byte[14]);
            }
            // 0x0D ends the descriptors; the space that follows is the first record's not-deleted
            // flag.
            w.Write((byte)0x0D);
            w.Write((byte)' ');
            var text = sjis.GetBytes(name);
            // Padding is counted in encoded bytes, not characters. The four characters take two
            // Shift-JIS bytes each, 8 bytes in all, so 12 spaces fill the 20-byte field.
            w.Write(text); w.Write(Encoding.ASCII.GetBytes(new string(' ', 20 - text.Length)));
            // The numeric field is right-aligned in 8 bytes with one decimal.
            w.Write(Encoding.ASCII.GetBytes("   123.4"));
            w.Write((byte)0x1A);
            ms.Position = 0;
            return ms;
        }
        #endregion

        [Fact]
        public void ShapefileSetIsReadAndConvertedToLatLon()
        {
            var points = new ArcShape();
            // Type 11 is PointZ: X, Y and Z with no M. The point lies 7000 m west and 35000 m
            // south of the zone 9 origin.
            points.LoadShapesFrom(ShapeFile(11, Record(w => { w.Write(11); w.Write(-7000.0); w.Write(-35000.0); w.Write(12.5); })));
            points.LoadCoordinateSystemFrom(new MemoryStream(Encoding.ASCII.GetBytes(JgdPrj)));
            var point = (ArcPointZ)Assert.IsType<ArcPointZShape>(Assert.Single(points.ShapeCollection)).Point;
            Assert.Equal(12.5, point.Z);
            var jgd = Assert.IsType<ProjectedCoordinateSystem>(points.CoordinateSystem);
            var latLon = CoordinateSystemConverter.ProjcsToGeogcs(point, jgd, jgd.GeographicCoordinateSystem);
            Near(35.6845035, latLon.Y, 1e-6);
            Near(139.7559967, latLon.X, 1e-6);
            // Going through the built-in zone 9 definition must agree with the parsed projection
            // text.
            var zone9 = CoordinateSystemConverter.ProjcsToGeogcs(point, Jgd2000.Zone(9).ProjectedCoordinateSystem, Jgd2000.GeographicCoordinateSystem);
            Near(latLon.X, zone9.X, 1e-7);

            var polygon = new ArcShape();
            polygon.LoadShapesFrom(ShapeFile(15, Record(w =>
            {
                // PolygonZ content: bounding box, one part, four points, a part start of 0, then
                // XY pairs, then the Z range and Z values, with no M block.
                w.Write(15); w.Write(499990.0); w.Write(3949990.0); w.Write(500010.0); w.Write(3950010.0);
                w.Write(1); w.Write(4); w.Write(0);
                foreach (var (x, y) in new[] { (499990.0, 3949990.0), (500010.0, 3949990.0), (500010.0, 3950010.0), (499990.0, 3949990.0) }) { w.Write(x); w.Write(y); }
                w.Write(1.0); w.Write(4.0);
                foreach (var z in new[] { 1.0, 2.0, 3.0, 4.0 }) w.Write(z);
            })));
            polygon.LoadAttributeFrom(ShiftJisDbf("北の圃場"));
            polygon.LoadCoordinateSystemFrom(new MemoryStream(Encoding.ASCII.GetBytes(UtmPrj)));
            var ring = Assert.IsType<ArcPolygonZShape>(Assert.Single(polygon.ShapeCollection)).PointCollection;
            Assert.Equal(4, ring.Count);
            Assert.Equal(3.0, ((ArcPointZ)ring[2]).Z);
            // With the M block left out, M reads as 0.
            Assert.Equal(0.0, ((ArcPointZ)ring[0]).M);
            Assert.Equal("北の圃場", ((string)polygon.Attribute.Records[0].Fields[0]).Trim());
            Assert.Equal(123.4m, polygon.Attribute.Records[0].Fields[1]);
            // Saved with a second record of a shorter name, the table reads back record by record.
            var added = new dBaseRecord(2);
            added.Fields[0] = "南";
            added.Fields[1] = 5m;
            polygon.Attribute.Records.Add(added);
            var saved = new MemoryStream();
            // The table is written with a second record whose name is one character, so reading it
            // back checks that each record keeps its fixed width.
            polygon.Attribute.SaveTo(saved);
            var reread = new dBase();
            reread.LoadFrom(new MemoryStream(saved.ToArray()));
            Assert.Equal(new object[] { "北の圃場", 123.4m, "南", 5m },
                new object[] { ((string)reread.Records[0].Fields[0]).Trim(), reread.Records[0].Fields[1], ((string)reread.Records[1].Fields[0]).Trim(), reread.Records[1].Fields[1] });
            var utm = (ProjectedCoordinateSystem)polygon.CoordinateSystem;
            // The point on the central meridian must give the same latitude and longitude as the
            // UtmPoint conversion above.
            var corner = CoordinateSystemConverter.ProjcsToGeogcs(new ArcPointZ(500000, 3950000, 0, 0), utm, utm.GeographicCoordinateSystem);
            Near(141.0, corner.X, 1e-7);
            Near(35.6939148, corner.Y, 1e-6);

            var created = ProjectedCoordinateSystem.CreateUtmCoordinateSystem(35.68, 139.77);
            Assert.Equal("WGS_1984_UTM_Zone_54S", created.Name);
            // Geographic input takes X as longitude and Y as latitude. The result must match the
            // UtmPoint projection of Tokyo.
            var projected = CoordinateSystemConverter.GeogcsToProjcs(new ArcPointZ(139.767125, 35.681236, 0, 0), GeographicCoordinateSystem.Wgs1984, created, out _, out _);
            Near(388435.687, projected.X, 0.01);
            Near(3949293.978, projected.Y, 0.01);
            Assert.IsType<ProjectedCoordinateSystem>(ArcShapeCoordinateSystem.From(JgdPrj));

            // A track with the optional M block left out ends the file.
            var track = new ArcShape();
            // Type 23 PolyLineM with only box, part and XY data. The reader must stop at the
            // record's end without reading an M range.
            track.LoadShapesFrom(ShapeFile(23, Record(w =>
            {
                w.Write(23); w.Write(0.0); w.Write(0.0); w.Write(10.0); w.Write(10.0);
                w.Write(1); w.Write(2); w.Write(0);
                w.Write(0.0); w.Write(0.0); w.Write(10.0); w.Write(10.0);
            })));
            Assert.Equal(2, Assert.IsType<ArcPolyLineMShape>(Assert.Single(track.ShapeCollection)).PointCollection.Count);

            // The same set read on a phone whose culture writes decimals with a comma.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // German formatting uses a comma as the decimal separator. Parsing the projection
                // text and the dBase numeric field must not depend on it, so the results must
                // match the earlier ones.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var german = (ProjectedCoordinateSystem)ArcShapeCoordinateSystem.From(JgdPrj);
                var germanLatLon = CoordinateSystemConverter.ProjcsToGeogcs(point, german, german.GeographicCoordinateSystem);
                Near(latLon.Y, germanLatLon.Y, 1e-7);
                Near(latLon.X, germanLatLon.X, 1e-7);
                var attribute = new dBase();
                attribute.LoadFrom(ShiftJisDbf("北の圃場"));
                Assert.Equal(123.4m, attribute.Records[0].Fields[1]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
