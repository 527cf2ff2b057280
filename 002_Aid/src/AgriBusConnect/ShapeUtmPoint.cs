/*
 * Holds one UTM corner of a shape's bounds, with its zone kept as a string. It can be converted to
 * latitude and longitude or to a Java map for a Firestore document.
 */
using Aid.GeoInfo;
using Java.Util;
using Newtonsoft.Json;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Firestoreのドキュメントに保存する形状の範囲のUTM座標
    /// </summary>
    public class ShapeUtmPoint
    {
        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }

        [JsonProperty("z")]
        public double Z { get; set; }

        [JsonProperty("utm_zone")]
        public string UtmZone { get; set; }

        /// <summary>
        /// Lets the JSON reader create an empty point and then fill in the properties.
        /// </summary>
        public ShapeUtmPoint()
        {
        }

        public ShapeUtmPoint(double x, double y, double z, string utmZone)
        {
            X = x;
            Y = y;
            Z = z;
            UtmZone = utmZone;
        }

        public LatLonPoint ToLatLonPoint()
        {
            // The zone string is parsed by UtmZone's constructor on every call, so UtmZone must
            // hold a form that constructor accepts.
            return new UtmPoint(X, Y, Z, new Aid.GeoInfo.UtmZone(UtmZone)).ToLatLonPoint();
        }

        public HashMap ConvertToHashMap()
        {
            var map = new HashMap();
            map.Put("x", X);
            map.Put("y", Y);
            map.Put("z", Z);
            map.Put("utm_zone", UtmZone);
            return map;
        }
    }
}
