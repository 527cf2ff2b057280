/*
 * Immutable latitude/longitude/height value with value equality, tab-separated text
 * round-tripping, NMEA GGA sentence output and conversion to UTM. ToString and RestoreFromString
 * share the three-column tab layout named by HeaderString. The ToUtmPoint overloads fill in the
 * default reference ellipsoid and a zone derived from the point itself, then meet in the overload
 * that does the transverse Mercator arithmetic.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

using Aid.Utility;
using Aid.Utility.Common;

namespace Aid.GeoInfo
{
    [DataContract]
    public struct LatLonPoint
    {
        /// <summary>
        /// Defaults used by the parameterless ToNmeaString for the GGA quality, satellite count,
        /// dilution of precision, DGPS age and station id fields.
        /// </summary>
        private const Int32 DefaultGpsStatus = 2;
        private const Int32 DefaultNumOfSat = 10;
        private const Double DefaultDop = 1.0;
        private const Double DefaultAgeOfDgpsDataRec = 1.0;
        private const Int32 DefaultBaseStationId = 5555;

        public const String HeaderString = "Lat" + "\t" + "Lon" + "\t" + "Z";

        /// <summary>
        /// Being a struct, each read of Zero hands out a copy of this value.
        /// </summary>
        private static LatLonPoint _Zero = new LatLonPoint(0.0, 0.0, 0.0);

        [DataMember]
        private Double _Lat;
        [DataMember]
        private Double _Lon;
        [DataMember]
        private Double _Z;

        public static LatLonPoint Zero { get { return _Zero; } }

        public LatLonPoint(Double lat, Double lon, Double z = 0.0)
        {
            _Lat = lat;
            _Lon = lon;
            _Z = z;
        }

        public Double Lat { get { return _Lat; } }

        public Double Lon { get { return _Lon; } }

        public Double Z { get { return _Z; } }

        public override String ToString()
        {
            return this.Lat.ToString(CultureInfo.InvariantCulture) + "\t" + this.Lon.ToString(CultureInfo.InvariantCulture) + "\t" + this.Z.ToString(CultureInfo.InvariantCulture);
        }

        public String ToNmeaString()
        {
            return ToNmeaString(DefaultGpsStatus, DefaultNumOfSat, DefaultDop, DefaultAgeOfDgpsDataRec, DefaultBaseStationId);
        }

        /// <summary>
        /// Builds a GGA sentence stamped with the current UTC time. Latitude and longitude are
        /// written as absolute values with an N/S or E/W letter chosen by sign, so -35.5 gets S and
        /// 0 gets N. Height is written in metres, geoid separation is always 0, and the finished
        /// text is passed through NmeaChecksum.AddChecksum.
        /// </summary>
        public String ToNmeaString(Int32 gpsStatus, Int32 numOfSat, Double dop, Double ageOfDgpsDataRec, Int32 baseStationId)
        {
            return NmeaChecksum.AddChecksum
            (
                String.Format
                (
                    CultureInfo.InvariantCulture,
                    "$GPGGA,{0:HHmmss.ff},{1:0000.000000},{2},{3:00000.000000},{4},{5},{6:00},{7:0.0},{8:0.00},M,{9:0.00},M,{10:0.0},{11:0000}",
                    DateTimeProxy.Now.ToUniversalTime(),
                    Calc.ToDegreeMinutes(Math.Abs(this.Lat)), Math.Sign(Lat) >= 0 ? "N" : "S",      // 緯度, 南北
                    Calc.ToDegreeMinutes(Math.Abs(this.Lon)), Math.Sign(Lon) >= 0 ? "E" : "W",      // 経度, 東西
                    gpsStatus, numOfSat,                            // 取得状態, 使用している衛星数
                    dop,                                            // 位置精度低下率（DOP）
                    this.Z,                                         // 楕円体高
                    0,                                              // 標高差
                    ageOfDgpsDataRec,                               // PRC及びRRCデータを受信した経過時間
                    baseStationId                                   // DGPS基準局ID
                )
            );
        }

        /// <summary>
        /// 文字列から LatLonPointを復元する。
        /// </summary>
        /// <param name="str">文字列表現から LatLonPointを得るためのtab区切り済みデータ。</param>
        public static LatLonPoint RestoreFromString(String str)
        {
            // At least three tab-separated tokens are needed, and only the first three are read. A
            // token that fails to parse becomes 0 instead of raising, so "1.5\tx\t3" gives (1.5,
            // 0, 3).
            if (String.IsNullOrEmpty(str)) { throw new ArgumentException("Argument is null or empty."); }

            var lat = 0.0;
            var lon = 0.0;
            var z = 0.0;
            var tokens = str.Split('\t');
            if (tokens.Length < 3) { throw new ArgumentException("At least 3 elements is needed."); }
            for (Int32 i = 0; i < tokens.Length; i++)
            {
                if (tokens[i] == null) { throw new ArgumentException("There is some null elements in token."); }
            }
            try { lat = Convert.ToDouble(tokens[0], CultureInfo.InvariantCulture); }
            catch (FormatException) { }
            try { lon = Convert.ToDouble(tokens[1], CultureInfo.InvariantCulture); }
            catch (FormatException) { }
            try { z = Convert.ToDouble(tokens[2], CultureInfo.InvariantCulture); }
            catch (FormatException) { }

            return new LatLonPoint(lat, lon, z);
        }

        #region overrides

        /// <summary>
        /// ハッシュ値を取得する。
        /// </summary>
        /// <returns>このインスタンスのハッシュ値</returns>
        /// <seealso cref="System.ValueType.GetHashCode()" />
        public override Int32 GetHashCode()
        {
            // Combines by XOR the same three fields that operator == compares.
            return this._Lat.GetHashCode() ^ this._Lon.GetHashCode() ^ this._Z.GetHashCode();
        }

        /// <summary>
        /// この値型とオブジェクトとが同じであるかどうかを判断します。
        /// </summary>
        /// <param name="obj">この値型と比較するオブジェクト</param>
        /// <returns>objがこの値型と同じであればtrue、それ以外であればfalse</returns>
        public override Boolean Equals(Object obj)
        {
            // obj が LatLonPoint であれば、演算子オーバーロードの結果を戻り値に利用する。
            if (obj is LatLonPoint)
            {
                var other = (LatLonPoint)obj;
                return this == other;
            }
            return false;
        }

        #endregion

        #region Convert

        public UtmPoint ToUtmPoint()
        {
            // Converts with the default reference ellipsoid and a zone derived from this point.
            return this.ToUtmPoint(RefEllipsoid.Default);
        }

        /// <summary>
        /// Uses the given zone instead of the point's own, with the default ellipsoid.
        /// </summary>
        public UtmPoint ToUtmPoint(UtmZone zone)
        {
            return this.ToUtmPoint(zone, RefEllipsoid.Default);
        }

        public UtmPoint ToUtmPoint(RefEllipsoid refEllipsoid)
        {
            var zone = new UtmZone(this);
            return ToUtmPoint(zone, refEllipsoid);
        }

        /// <summary>
        /// Transverse Mercator series expansion. Here n is the radius of curvature in the prime
        /// vertical, t is tan squared of phi, and c is the second eccentricity squared times cos
        /// squared of phi. A is the longitude offset from the zone's reference meridian scaled by
        /// cos phi.
        /// </summary>
        public UtmPoint ToUtmPoint(UtmZone zone, RefEllipsoid refEllipsoid)
        {
            if (refEllipsoid == null) { throw new ArgumentNullException("refEllipsoid"); }

            // UTM座標系での原点スケール因数[-]
            var k0 = 0.9996;
            var a = refEllipsoid.EquatorialRadius;

            // 離心率の二乗
            var e = refEllipsoid.EccentricitySquared;
            // Turns the first eccentricity squared into the second eccentricity squared, e / (1 -
            // e).
            var e2 = e / (1.0 - e);

            var phi = Lat * Calc.DegreeToRadian;
            // Example: a longitude of 190 gives (Int32)(370 / 360) = 1, so 190 + 180 - 360 - 180 =
            // -170 degrees.
            var lambda = (Lon + 180.0 - ((Int32)((Lon + 180.0) / 360.0)) * 360 - 180.0) * Calc.DegreeToRadian; // [-180, 180]に正規化後、ラジアンに変換
            // Reference meridian of the target zone, which may differ from the point's own zone
            // when one is passed in.
            var lambdaD = zone.RefLon * Calc.DegreeToRadian;

            var w = 1.0 - e * Math.Pow(Math.Sin(phi), 2.0);
            var n = a * Math.Sqrt(1.0 / w);
            var t = Math.Pow(Math.Tan(phi), 2.0);
            var c = e2 * Math.Cos(phi) * Math.Cos(phi);
            var A = Math.Cos(phi) * (lambda - lambdaD);

            var e2_2 = e * e;
            var e2_3 = e2_2 * e;

            // 赤道から緯度phiまで測定した子午線に沿った弧の長さ [m]
            double s = a * ((1.0 - e / 4.0 - 3.0 * e2_2 / 64.0 - 5.0 * e2_3 / 256.0) * phi
                    - (3.0 * e / 8.0 + 3.0 * e2_2 / 32.0 + 45.0 * e2_3 / 1024.0) * Math.Sin(2.0 * phi)
                    + (15.0 * e2_2 / 256.0 + 45.0 * e2_3 / 1024.0) * Math.Sin(4.0 * phi)
                    - (35.0 * e2_3 / 3072.0) * Math.Sin(6.0 * phi));

            // 東
            var x = (Double)(k0 * n * (A
                                     + (1.0 - t + c) * A * A * A / 6.0
                                     + (5.0 - 18.0 * t + t * t + 72.0 * c - 58.0 * e2) * A * A * A * A * A / 120.0
                                     ) + 500000.0);

            // The easting above adds the 500000 m false easting, so points west of the reference
            // meridian stay positive. The northing is the scaled meridian arc plus the series
            // correction, giving 0 at the equator before the southern offset below.
            var y = (Double)(k0 * (s
                                 + n * Math.Tan(phi) * (A * A / 2.0
                                                      + (5.0 - t + 9.0 * c + 4.0 * c * c) * A * A * A * A / 24.0
                                                      + (61.0 - 58.0 * t + t * t + 600.0 * c - 330.0 * e2) * A * A * A * A * A * A / 720.0)
                                 ));

            if (Lat < 0)
            {
                // 南半球の場合はさらに 10,000,000 m (赤道から南極までの距離)加算する
                y += 10000000.0;
            }

            // UTM座標上の位置を設定
            return new UtmPoint(x, y, this.Z, zone);
        }

        #endregion

        #region operators

        /// <summary>
        /// Exact comparison of all three doubles with no tolerance, so values that differ only by
        /// rounding after a conversion round trip are unequal.
        /// </summary>
        public static Boolean operator ==(LatLonPoint llp1, LatLonPoint llp2)
        {
            return (llp1.Lat == llp2.Lat &&
                    llp1.Lon == llp2.Lon &&
                    llp1.Z == llp2.Z);
        }

        public static Boolean operator !=(LatLonPoint llp1, LatLonPoint llp2)
        {
            return !(llp1 == llp2);
        }

        #endregion
    }
}
