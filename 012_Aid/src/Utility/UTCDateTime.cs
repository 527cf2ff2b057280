/*
 * Converts between DateTime values and UTC text with millisecond precision, parsing back to local
 * time.
 */
using System;
using System.Globalization;

namespace Aid.Utility
{
    public class UTCDateTime
    {
        public const string MILLISEC_FORMAT = @"yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

        /// <summary>
        /// ToUniversalTime treats an input of Unspecified kind as local.
        /// </summary>
        public static string ToUTCString(DateTime localTime)
        {
            return localTime.ToUniversalTime().ToString(MILLISEC_FORMAT, CultureInfo.InvariantCulture);
        }

        public static DateTime ToLocalDateTimeOrDefault(string utcTimeString)
        {
            if (utcTimeString == null)
            {
                // Only null gets the default; a malformed string still throws from
                // ToLocalDateTime.
                return DateTime.MinValue.ToLocalTime();
            }

            return ToLocalDateTime(utcTimeString);
        }

        public static DateTime ToLocalDateTime(string utcTimeString)
        {
            if (utcTimeString == null)
            {
                throw new ArgumentNullException();
            }

            // ParseExact yields Unspecified kind because the Z is a quoted literal, and
            // ToLocalTime then treats the value as UTC. A mismatched string throws
            // FormatException.
            return DateTime.ParseExact(utcTimeString, MILLISEC_FORMAT, CultureInfo.InvariantCulture).ToLocalTime();
        }

        public static DateTime FromUTCStringToLocalDateTime(string utcTimeString)
        {
            if (utcTimeString == null)
            {
                throw new ArgumentNullException();
            }

            return DateTime.ParseExact(utcTimeString, MILLISEC_FORMAT, CultureInfo.InvariantCulture).ToLocalTime();
        }
    }
}
