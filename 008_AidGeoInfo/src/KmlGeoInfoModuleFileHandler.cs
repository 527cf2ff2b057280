/*
 * Parses a KML document and turns each Placemark that has a coordinates element into one
 * GeoInfoModule. Placemarks without coordinates are skipped. The nearest enclosing geometry
 * element decides the shape type, and a ring is counted as its polygon. Only the first coordinates
 * element found in a placemark is read.
 */
namespace Aid.GeoInfo {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// KMLファイルからモジュールを取り込む
    /// Each placemark becomes one module named after it: a polygon's outer ring, a line string or a point.
    /// </summary>
    public class KmlGeoInfoModuleFileHandler {
        private const string KmlMimeType = "application/vnd.google-earth.kml+xml";

        /// <summary>
        /// KMLのMIMEタイプかどうか
        /// </summary>
        public static bool IsSuitableForMime(string mimeType) {
            // Compares without regard to case; a null type gives false.
            return string.Equals(mimeType, KmlMimeType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ストリームからモジュールを読み込む
        /// </summary>
        public List<GeoInfoModule> Import(Stream stream) {
            var list = new List<GeoInfoModule>();
            var document = XDocument.Load(stream);
            // Elements are matched by local name, so KML with or without its namespace is read.
            foreach (var placemark in document.Descendants().Where(element => element.Name.LocalName == "Placemark")) {
                var coordinates = placemark.Descendants().FirstOrDefault(element => element.Name.LocalName == "coordinates");
                if (coordinates == null) {
                    continue;
                }
                var geometry = coordinates.Ancestors().First(element => element.Name.LocalName is "Polygon" or "LineString" or "LinearRing" or "Point");
                // A LinearRing inside a Polygon counts as that Polygon; a lone ring falls to the
                // default case and becomes a Polyline.
                geometry = geometry.Name.LocalName == "LinearRing" ? geometry.Ancestors().FirstOrDefault(element => element.Name.LocalName == "Polygon") ?? geometry : geometry;
                Shape shape = geometry.Name.LocalName switch {
                    "Polygon" => new Polygon(),
                    "Point" => new Points(),
                    _ => new Polyline(),
                };

                // Tuples are split on any whitespace, then on commas: "1.5,2.5,3 4.5,5.5" gives
                // [1.5, 2.5, 3] and [4.5, 5.5].
                var points = coordinates.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                    .Select(tuple => tuple.Split(',').Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToArray())
                    .ToList();
                // 閉じたリングの最後の点（始点の複製）は取り込まない
                if (shape is Polygon && points.Count > 1 && points[0].SequenceEqual(points[points.Count - 1])) {
                    points.RemoveAt(points.Count - 1);
                }
                foreach (var point in points) {
                    // KML gives longitude first, so index 1 is the latitude; a missing third value
                    // becomes 0.
                    shape.AddNew(new LatLonPoint(point[1], point[0], point.Length > 2 ? point[2] : 0));
                }
                if (shape is Polygon polygon) {
                    // Runs after all points are added, so the direction is taken from the whole
                    // ring.
                    polygon.SetRefDirectionFromLongestLine();
                }

                var module = new GeoInfoModule(shape);
                // Only a direct name child counts; without one, the name is empty.
                module.Name = placemark.Elements().FirstOrDefault(element => element.Name.LocalName == "name")?.Value ?? string.Empty;
                list.Add(module);
            }
            return list;
        }
    }
}
