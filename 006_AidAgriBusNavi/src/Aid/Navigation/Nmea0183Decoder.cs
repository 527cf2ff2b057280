/*
 * Decodes one NMEA 0183 sentence at a time into a GnssProperties instance. DecodeMessage trims the
 * sentence, optionally checks its checksum, and splits the text between '$' and '*' at commas. It
 * then picks a decoder from the last three letters of the address field, so GGA sentences from any
 * talker, such as GP or GN, are accepted. Malformed numbers or missing fields return false rather
 * than throwing. Values written before the failure stay written.
 */
using System;
using System.Globalization;

using Aid.GeoInfo;
using Aid.Utility;

namespace Aid.Navigation
{
    /// <summary>
    /// NMEA 0183 の文（GGA、RMC、VTG、HDT）を解読して GnssProperties に反映します。
    /// </summary>
    public static class Nmea0183Decoder
    {
        /// <summary>
        /// One knot is 1852 m per hour, so 10 knots gives 10 × 1852 / 3600 ≈ 5.14 m/s.
        /// </summary>
        private const double KnotToMeterPerSecond = 1852.0 / 3600.0;

        /// <summary>
        /// 1 文を解読します。
        /// </summary>
        /// <param name="properties">反映先</param>
        /// <param name="message">NMEA 文</param>
        /// <param name="checkSum">チェックサムを検査するかどうか</param>
        /// <returns>解読して反映したかどうか</returns>
        public static bool DecodeMessage(GnssProperties properties, string message, bool checkSum)
        {
            if (properties == null || string.IsNullOrEmpty(message))
            {
                return false;
            }
            message = message.Trim();
            // Runs on the trimmed sentence, so a trailing line ending does not affect the checksum
            // test.
            if (!message.StartsWith("$") || (checkSum && !NmeaChecksum.IsChecksumValid(message)))
            {
                return false;
            }
            var star = message.IndexOf('*');
            // For "$GNGGA,123519,…*47", fields[0] is "GNGGA" and the checksum is left out. Without
            // a '*', everything after '$' is split.
            var fields = (star < 0 ? message.Substring(1) : message.Substring(1, star - 1)).Split(',');
            // An address field needs at least a two-letter talker plus the three-letter sentence
            // type.
            if (fields[0].Length < 5)
            {
                return false;
            }
            try
            {
                switch (fields[0].Substring(fields[0].Length - 3))
                {
                    case "GGA":
                        return DecodeGga(properties, message, fields);
                    case "RMC":
                        return DecodeRmc(properties, fields);
                    case "VTG":
                        return DecodeVtg(properties, fields);
                    case "HDT":
                        if (fields[1].Length == 0)
                        {
                            return false;
                        }
                        // HDT gives degrees clockwise from true north, and ToHeading turns this
                        // into the counterclockwise convention, so 90 becomes -90. Unlike
                        // SetVelocity, no UTM grid conversion is applied here.
                        properties.MultiAntennaHeading = ToHeading(Parse(fields[1]));
                        return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
            {
            }
            // Both unknown sentence types and the parse errors caught above end here.
            return false;
        }

        private static bool DecodeGga(GnssProperties properties, string message, string[] fields)
        {
            // An empty quality field counts as 0. The number is cast straight to the enum, so 4
            // becomes RtkFix.
            var quality = fields[6].Length == 0 ? 0 : int.Parse(fields[6], CultureInfo.InvariantCulture);
            properties.GnssStatus = (GnssProperties.GnssStatusEnum)quality;
            properties.NumOfSats = fields[7].Length == 0 ? 0 : int.Parse(fields[7], CultureInfo.InvariantCulture);
            properties.Hdop = fields[8].Length == 0 ? 0 : Parse(fields[8]);
            // Keeps the whole trimmed sentence, including its checksum part.
            properties.LastGxggaMessage = message;
            properties.GxggaMessageRxStatus.Update();
            SetTime(properties, fields[1], null);
            // Without a fix or coordinates, the position and PositionStatus keep their old values,
            // but the sentence still counts as decoded.
            if (quality == 0 || fields[2].Length == 0 || fields[4].Length == 0)
            {
                return true;
            }
            // Fields 3 and 5 hold the hemisphere letters, and S or W makes the value negative.
            var lat = ToDegree(fields[2], fields[3]);
            var lon = ToDegree(fields[4], fields[5]);
            // 楕円体高はアンテナ高にジオイド高を加えたもの
            var alt = (fields[9].Length == 0 ? 0 : Parse(fields[9])) + (fields[11].Length == 0 ? 0 : Parse(fields[11]));
            properties.LatLonPoint = new LatLonPoint(lat, lon, alt);
            properties.PositionStatus.Update();
            return true;
        }

        private static bool DecodeRmc(GnssProperties properties, string[] fields)
        {
            SetTime(properties, fields[1], fields[9]);
            // Any status other than "A" keeps the old speed and heading, but the time and date
            // above have already been applied.
            if (fields[2] != "A")
            {
                return true;
            }
            // Field 7 is the speed over ground in knots, and field 8 is the course over ground in
            // degrees.
            SetVelocity(properties, fields[7].Length == 0 ? 0 : Parse(fields[7]) * KnotToMeterPerSecond, fields[8]);
            return true;
        }

        private static bool DecodeVtg(GnssProperties properties, string[] fields)
        {
            if (fields[7].Length == 0)
            {
                return false;
            }
            // Field 7 is the speed in km/h, so 36 km/h gives 10 m/s. Field 1 is the true course.
            SetVelocity(properties, Parse(fields[7]) / 3.6, fields[1]);
            return true;
        }

        /// <summary>
        /// 対地針路（北から時計回り）は、止まっているときは方位として使いません。
        /// 真北からの針路を、誘導が比べる UTM の方眼北からの方位にします（子午線収束角）。
        /// </summary>
        private static void SetVelocity(GnssProperties properties, double velocity, string course)
        {
            properties.SingleAntennaVelocity = (float)velocity;
            // At zero speed, or with an empty course, the previous heading is kept. The grid
            // conversion uses the current UtmPoint, which is whatever position the last GGA
            // sentence set.
            if (course.Length != 0 && 0 < velocity)
            {
                properties.SingleAntennaHeading = (float)DirectionUtility.CalDirectionUtm((float)Parse(course), properties.UtmPoint);
            }
        }

        private static void SetTime(GnssProperties properties, string time, string date)
        {
            if (time.Length < 6)
            {
                return;
            }
            // Without a date, the day of the previous UtcDateTime is kept, so a GGA time just
            // after midnight stays on the old day until an RMC date arrives.
            var day = properties.UtcDateTime.Date;
            if (date != null && date.Length == 6)
            {
                // The RMC date is ddmmyy. The day comes from the first two digits and the month
                // from the next two, and the year is 2000 plus the last two.
                day = new DateTime(2000 + int.Parse(date.Substring(4, 2)), int.Parse(date.Substring(2, 2)), int.Parse(date.Substring(0, 2)), 0, 0, 0, DateTimeKind.Utc);
            }
            // The time is hhmmss with optional fractional seconds, so "123519.50" gives 12 h, 35
            // min and 19.5 s.
            var seconds = Parse(time.Substring(4));
            properties.UtcDateTime = DateTime.SpecifyKind(day, DateTimeKind.Utc)
                .AddHours(int.Parse(time.Substring(0, 2)))
                .AddMinutes(int.Parse(time.Substring(2, 2)))
                .AddSeconds(seconds);
        }

        /// <summary>
        /// 北から時計回りの角度を、北から反時計回りの (-180, 180] の方位にします。
        /// </summary>
        private static float ToHeading(double clockwise)
        {
            // Both remainders are needed. For 370, 370 % 360 is 10, then 360 - 10 is 350, giving
            // -10. For -90, C#'s remainder keeps -90, then 450 % 360 gives 90.
            var heading = (360 - clockwise % 360) % 360;
            return (float)(180 < heading ? heading - 360 : heading);
        }

        private static double ToDegree(string value, string hemisphere)
        {
            var raw = Parse(value);
            // NMEA coordinates are degrees and minutes, so 3507.5 gives 35 + 7.5 / 60 = 35.125
            // degrees.
            var degree = Math.Floor(raw / 100);
            var result = degree + (raw - degree * 100) / 60;
            return (hemisphere == "S" || hemisphere == "W") ? -result : result;
        }

        private static double Parse(string value)
        {
            // The invariant culture makes a decimal point parse the same under any device locale.
            return double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
