/*
 * Tests that field outlines from a shapefile set or a KML document become named polygon modules at
 * the right place, and that a path is generated over a field once its margin is taken off.
 * WriteShapefileSet builds the .shp, .prj and .dbf files in a fresh temporary folder, using the
 * LittleEndian and BigEndian helpers for the mixed byte orders, and returns the .shp path that
 * ArcShapeFileHandler.LoadFrom reads. Square supplies the four corners of each ring. Coordinates
 * are checked by converting them back to latitude/longitude or forward again to the plane with the
 * app's own converters.
 */
using System.Buffers.Binary;
using System.Text;
using Aid.AgriBusNavi;
using Aid.GeoInfo;
using Aid.GeoInfo.ArcShape;
using Xunit;

namespace AgriBusNavi.Tests
{
    // Fields on the map: shapefile import into fields, the map edit screen and the Google Maps stand-in.
    public class FieldsOnMapTests
    {
        /// <summary>
        /// WKT text read from the .prj; its Central_Meridian of 141 matches the zone built from
        /// longitude 141 in the first test.
        /// </summary>
        private const string UtmZone54Prj = "PROJCS[\"WGS_1984_UTM_Zone_54N\",GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",141.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";

        // Japanese plane rectangular zone IX (origin 36°N 139°50'E) on JGD2000.
        internal const string JgdZone9Prj = "PROJCS[\"JGD_2000_Japan_Zone_9\",GEOGCS[\"GCS_JGD_2000\",DATUM[\"D_JGD_2000\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",0.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",139.8333333333333],PARAMETER[\"Scale_Factor\",0.9999],PARAMETER[\"Latitude_Of_Origin\",36.0],UNIT[\"Meter\",1.0]]";

        /// <summary>Writes a shapefile set (.shp polygons of closed rings, .prj, Shift-JIS .dbf with ID and NAME) and returns the .shp path.</summary>
        internal static string WriteShapefileSet(string prj, params (string Name, (double X, double Y)[][] Rings)[] records)
        {
            // Every call gets its own folder, so tests that run side by side do not overwrite each
            // other's files.
            string folder = Directory.CreateTempSubdirectory("shp").FullName;
            string shpPath = Path.Combine(folder, "fields.shp");
            File.WriteAllText(Path.ChangeExtension(shpPath, ".prj"), prj);

            var body = new MemoryStream();
            int number = 1;
            foreach (var record in records)
            {
                // Each ring is closed by repeating its first point, so a four-corner Square is
                // stored as five points.
                var rings = record.Rings.Select(ring => ring.Append(ring[0]).ToArray()).ToArray();
                var points = rings.SelectMany(ring => ring).ToArray();
                var content = new List<byte>();
                content.AddRange(LittleEndian(5));
                // The record's bounding box is written as Xmin, Ymin, Xmax, Ymax, taken over the
                // points of all its rings.
                foreach (double value in new[] { points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y) }) content.AddRange(BitConverter.GetBytes(value));
                content.AddRange(LittleEndian(rings.Length));
                content.AddRange(LittleEndian(points.Length));
                int start = 0;
                // Part starts are point offsets into the shared point list: two closed squares of
                // five points give 0 and 5.
                foreach (var ring in rings) { content.AddRange(LittleEndian(start)); start += ring.Length; }
                foreach (var (x, y) in points) { content.AddRange(BitConverter.GetBytes(x)); content.AddRange(BitConverter.GetBytes(y)); }
                // Record headers are big-endian, unlike the little-endian content. The content
                // length counts 16-bit words: one closed square gives 4+32+4+4+4+80 = 128 bytes,
                // so 64 words, and two squares give 212 bytes, so 106 words.
                body.Write(BigEndian(number++));
                body.Write(BigEndian(content.Count / 2));
                body.Write(content.ToArray());
            }
            // The 100-byte main header is written after the body because the file length it holds
            // depends on the body.
            var header = new byte[100];
            BinaryPrimitives.WriteInt32BigEndian(header, 9994);
            // The file length, like the record lengths, is in 16-bit words and includes the
            // 100-byte header.
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(24), (100 + (int)body.Length) / 2);
            // Version and shape type are little-endian. Shape type 5 matches the polygon type
            // written at the start of each record.
            BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(28), 1000);
            BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(32), 5);
            File.WriteAllBytes(shpPath, header.Concat(body.ToArray()).ToArray());

            // On .NET, code-page encodings such as shift_jis are only available after this
            // provider has been registered.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var sjis = Encoding.GetEncoding("shift_jis");
            var dbf = new MemoryStream();
            var dbfHeader = new byte[32];
            dbfHeader[0] = 3;
            BinaryPrimitives.WriteInt32LittleEndian(dbfHeader.AsSpan(4), records.Length);
            // Header length = 32-byte header + two 32-byte field descriptors + the 0x0D terminator
            // = 97. Record length = 1 deletion-flag byte + 4 for ID + 20 for NAME = 25.
            BinaryPrimitives.WriteInt16LittleEndian(dbfHeader.AsSpan(8), 32 + 2 * 32 + 1);
            BinaryPrimitives.WriteInt16LittleEndian(dbfHeader.AsSpan(10), 1 + 4 + 20);
            dbf.Write(dbfHeader);
            foreach (var (name, type, length) in new[] { ("ID", 'N', 4), ("NAME", 'C', 20) })
            {
                var descriptor = new byte[32];
                Encoding.ASCII.GetBytes(name).CopyTo(descriptor, 0);
                descriptor[11] = (byte)type;
                // The field length at offset 16 must match the widths that the record loop writes.
                descriptor[16] = (byte)length;
                dbf.Write(descriptor);
            }
            dbf.WriteByte(0x0D);
            for (int i = 0; i < records.Length; i++)
            {
                // Each record begins with a blank deletion flag. The ID follows, right-aligned in
                // four characters, so record 1 becomes "   1".
                dbf.WriteByte((byte)' ');
                dbf.Write(Encoding.ASCII.GetBytes((i + 1).ToString().PadLeft(4)));
                var name = sjis.GetBytes(records[i].Name);
                // Names are padded with spaces to 20 bytes after Shift-JIS encoding. A name longer
                // than 20 bytes makes the Repeat count negative, and Enumerable.Repeat throws.
                dbf.Write(name.Concat(Enumerable.Repeat((byte)' ', 20 - name.Length)).ToArray());
            }
            dbf.WriteByte(0x1A);
            File.WriteAllBytes(Path.ChangeExtension(shpPath, ".dbf"), dbf.ToArray());
            return shpPath;
        }

        private static byte[] LittleEndian(int value) { var bytes = new byte[4]; BinaryPrimitives.WriteInt32LittleEndian(bytes, value); return bytes; }
        private static byte[] BigEndian(int value) { var bytes = new byte[4]; BinaryPrimitives.WriteInt32BigEndian(bytes, value); return bytes; }

        /// <summary>
        /// The corners run up, across and down, which is clockwise when X is east and Y is north.
        /// The ring is left open; WriteShapefileSet closes it.
        /// </summary>
        private static (double X, double Y)[] Square(double x, double y, double size) => new[] { (x, y), (x, y + size), (x + size, y + size), (x + size, y) };

        [Fact]
        public void ShapefileInUtmGivesOneFieldPerRingNamedFromTheChosenShiftJisField()
        {
            // Two rings of one record, their corners placed from latitude/longitude through the app's own UTM conversion.
            var zone = new UtmZone(43.0, 141.0);
            // The corners are placed through the same UTM conversion that the import reverses, so
            // reading them back should give 43.0/141.0 to six decimals.
            var corner = new LatLonPoint(43.0, 141.0).ToUtmPoint(zone);
            var farCorner = new LatLonPoint(43.01, 141.01).ToUtmPoint(zone);
            string shp = WriteShapefileSet(UtmZone54Prj, ("北の畑", new[] { Square(corner.X, corner.Y, 100), Square(farCorner.X, farCorner.Y, 50) }));

            var arcShape = ArcShapeFileHandler.LoadFrom(shp, out var result);
            Assert.Equal(ArcShapeFileHandler.ImportResult.Success, result);
            // Column index 1 is NAME, because ID is column 0 in the .dbf written above.
            var modules = ArcShapeFileHandler.ConvertToGeoInfoModuleListFrom(arcShape, 1, -1);

            // One field a ring, each on its own shape: the ring's four corners, the closing copy left out, and its own area.
            Assert.Equal(2, modules.Count);
            Assert.All(modules, module => Assert.Equal("北の畑", module.Name));
            var shapes = modules.Select(module => Assert.IsType<Aid.GeoInfo.Polygon>(module.Shape)).ToList();
            Assert.All(shapes, shape => Assert.Equal(4, shape.Count));
            Assert.Equal(43.0, shapes[0][0].LatLonPoint.Lat, 6);
            Assert.Equal(141.0, shapes[0][0].LatLonPoint.Lon, 6);
            Assert.Equal(43.01, shapes[1][0].LatLonPoint.Lat, 6);
            Assert.Equal(141.01, shapes[1][0].LatLonPoint.Lon, 6);
            // Abs is used so that the check depends only on size and not on ring orientation: 100
            // m × 100 m gives 10000 m².
            Assert.Equal(100 * 100, System.Math.Abs(shapes[0].AreaXY), 0);
            Assert.Equal(50 * 50, System.Math.Abs(shapes[1].AreaXY), 0);
            // No field chosen: the fields are numbered.
            Assert.Equal("#0", ArcShapeFileHandler.ConvertToGeoInfoModuleListFrom(arcShape, -1, -1)[0].Name);
            // A missing .prj is told apart from a broken set.
            File.Delete(Path.ChangeExtension(shp, ".prj"));
            // With the .prj gone, loading returns null, and the result says a file is missing.
            Assert.Null(ArcShapeFileHandler.LoadFrom(shp, out result));
            Assert.Equal(ArcShapeFileHandler.ImportResult.MissingFileError, result);
        }

        [Fact]
        public void ShapefileInJapanesePlaneRectangularZoneLandsWhereItsCoordinatesSay()
        {
            // 1 km east and 2 km north of the zone's origin (36°N, 139°50'E).
            string shp = WriteShapefileSet(JgdZone9Prj, ("南", new[] { Square(1000, 2000, 100) }), ("西", new[] { Square(-3000, -500, 100) }));

            var modules = ArcShapeFileHandler.ConvertToGeoInfoModuleListFrom(ArcShapeFileHandler.LoadFrom(shp, out _), 1, -1);

            Assert.Equal(new[] { "南", "西" }, modules.Select(module => module.Name));
            var first = modules[0].Shape[0].LatLonPoint;
            // The expected values use rough metres-per-degree figures near 36°N: 2000/110950 ≈
            // 0.0180° north and 1000/90160 ≈ 0.0111° east. The check is therefore to three
            // decimals only.
            Assert.Equal(36.0 + 2000 / 110_950.0, first.Lat, 3);
            Assert.Equal(139.8333333 + 1000 / 90_160.0, first.Lon, 3);
            // Back to the plane through the app's own forward conversion: the corner is where the file put it.
            var plane = CoordinateSystemConverter.GeogcsToProjcs(new ArcPointZ(first.Lon, first.Lat, 0, 0), Jgd2000.GeographicCoordinateSystem, (ProjectedCoordinateSystem)ArcShapeCoordinateSystem.From(JgdZone9Prj), out _, out _);
            Assert.Equal(1000, plane.X, 2);
            Assert.Equal(2000, plane.Y, 2);
        }
        [Fact]
        public void KmlPlacemarksBecomeFieldsWithoutTheClosingPoint()
        {
            // KML coordinates are lon,lat,alt triples. The fifth triple repeats the first and
            // closes the ring.
            string kml = "<kml xmlns=\"http://www.opengis.net/kml/2.2\"><Document><Placemark><name>東の畑</name><Polygon><outerBoundaryIs><LinearRing><coordinates>141.0,43.0,0 141.001,43.0,0 141.001,43.001,0 141.0,43.001,0 141.0,43.0,0</coordinates></LinearRing></outerBoundaryIs></Polygon></Placemark></Document></kml>";

            var modules = new KmlGeoInfoModuleFileHandler().Import(new MemoryStream(Encoding.UTF8.GetBytes(kml)));

            var module = Assert.Single(modules);
            Assert.Equal("東の畑", module.Name);
            Assert.IsType<Aid.GeoInfo.Polygon>(module.Shape);
            Assert.Equal(4, module.Shape.Count);
            // Index 2 is the third corner, where both coordinates are 0.001 beyond the start.
            Assert.Equal(43.001, module.Shape[2].LatLonPoint.Lat, 9);
            Assert.Equal(141.001, module.Shape[2].LatLonPoint.Lon, 9);
            Assert.True(KmlGeoInfoModuleFileHandler.IsSuitableForMime("application/vnd.google-earth.kml+xml"));
        }
        [Fact]
        public void CreatedPathRunsToAndFroOverTheFieldDrawnInByTheMargin()
        {
            var zone = new UtmZone(43.0, 141.0);
            var rectangle = new Aid.GeoInfo.Polygon();
            // Corners east of 500000 are moved 40 m further east, which stretches the 60 m square
            // into a 100 m × 60 m rectangle.
            foreach (var (x, y) in Square(500000, 4760000, 60).Select(p => (p.X + (p.X > 500000 ? 40 : 0), p.Y)))
            {
                rectangle.AddNew(new UtmPoint(x, y, 0, zone));
            }
            var creator = new Aid.DPath.Model.PathCreatorConcrete { Margin = 0.5, WorkWidth = 10 };

            var reduced = creator.CreateReducedField(new FieldItem(new GeoInfoModule(rectangle) { Name = "A" }, "user", "session"));
            var path = creator.CreatePathForPowerHallow(reduced);

            // A 0.5 m margin on every side leaves 99 m × 59 m = 5841 m².
            Assert.Equal(99 * 59, System.Math.Abs(((Aid.GeoInfo.Polygon)reduced.Module.Shape).AreaXY), 0);
            Assert.Equal(RefLineItem.RefLineTypeEnum.Robot, path.RefLineType);
            var points = Enumerable.Range(0, path.Module.Shape.Count).Select(i => path.Module.Shape[i].UtmPoint).ToList();
            // Nine tracks 10 m apart, northward then southward, each turn a half circle of seven points.
            Assert.Equal(9 * 2 + 8 * 7, points.Count);
            Assert.Equal(500005.5, points[0].X, 3);
            Assert.Equal(4760000.5, points[0].Y, 3);
            Assert.Equal(4760059.5, points[1].Y, 3);
            Assert.Equal(500015.5, points[9].X, 3);
            Assert.Equal(4760000.5, points[10].Y, 3);
            // Point 5 lies mid-turn, so it bulges north of the reduced field's north edge.
            Assert.True(points[5].Y > 4760059.5);
        }
    }
}
