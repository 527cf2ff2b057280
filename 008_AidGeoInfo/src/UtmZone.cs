/*
 * Describes a UTM zone by number and latitude-band letter, together with its central meridian and
 * a cached hash. A zone is built either by parsing a string such as "32U", or by computing the
 * number and letter from a latitude and longitude, including the Norway and Svalbard number
 * exceptions. An unparseable string falls back to zone 31N. The string form, hash and reference
 * longitude are derived once when the zone is set and then stored, and they are also written when
 * the zone is serialized.
 */
namespace Aid.GeoInfo
{
    #region using

    using System;
    using System.Text.RegularExpressions;
    using System.Runtime.Serialization;

    #endregion using

    [DataContract]
    public struct UtmZone
    {
        #region static

        /// <summary>
        /// Built from latitude 0 and longitude 0. This yields number 31 and letter N, with RefLon
        /// 3.
        /// </summary>
        public static readonly UtmZone Zero = new UtmZone(0.0, 0.0);

        #endregion static

        #region data

        /// <summary>
        /// Every field, including the derived string and hash, is serialized, so deserialized
        /// values are used as stored rather than recomputed.
        /// </summary>
        [DataMember(Name = "string")]
        private string _ZoneString;
        [DataMember(Name = "number")]
        private int _ZoneNumber;
        [DataMember(Name = "letter")]
        private char _ZoneLetter;
        [DataMember(Name = "lat")]
        private double _RefLat;
        [DataMember(Name = "lon")]
        private double _RefLon;
        [DataMember(Name = "hash")]
        private int _HashCode;

        #endregion data

        #region property

        public string ZoneString
        {
            get
            {
                return _ZoneString;
            }
            // Replaces the whole zone from text in the same way as the string constructor,
            // recomputing every derived field.
            set
            {
                string zoneNumberString, zoneLetterString;
                DecodeUtmZoneString(value, out zoneNumberString, out zoneLetterString);
                // A failed parse leaves both parts empty, so any unrecognised text becomes zone
                // 31N instead of throwing.
                if (string.IsNullOrEmpty(zoneNumberString) || string.IsNullOrEmpty(zoneLetterString))
                {
                    _ZoneNumber = 31;
                    _ZoneLetter = 'N';
                    _ZoneString = "31N";
                    _RefLat = 0;
                    _RefLon = (_ZoneNumber - 1) * 6 - 180 + 3;  // +3 puts origin in middle of zone
                    _HashCode = _ZoneNumber * 256 + (int)_ZoneLetter;
                }
                else
                {
                    _ZoneNumber = int.Parse(zoneNumberString);
                    _ZoneLetter = zoneLetterString.ToCharArray()[0];
                    // The number is padded to two digits, so input "5n" is stored as "05N".
                    _ZoneString = _ZoneNumber.ToString().PadLeft(2, '0') + _ZoneLetter.ToString();
                    _RefLat = 0;
                    _RefLon = (_ZoneNumber - 1) * 6 - 180 + 3;  // +3 puts origin in middle of zone
                    _HashCode = _ZoneNumber * 256 + (int)_ZoneLetter;
                }
            }
        }

        public int ZoneNumber
        {
            get
            {
                return _ZoneNumber;
            }
        }

        public char ZoneLetter
        {
            get
            {
                return _ZoneLetter;
            }
        }

        public double RefLat
        {
            get
            {
                return _RefLat;
            }
        }

        public double RefLon
        {
            get
            {
                return _RefLon;
            }
        }

        #endregion property

        #region methods

        #region struct constructor

        /// <summary>
        /// Input is upper-cased before matching, so case does not matter. A null string throws when
        /// ToUpper is called on it.
        /// </summary>
        public UtmZone(string zone)
        {
            string zoneNumberString, zoneLetterString;
            DecodeUtmZoneString(zone, out zoneNumberString, out zoneLetterString);
            if (string.IsNullOrEmpty(zoneNumberString) || string.IsNullOrEmpty(zoneLetterString))
            {
                _ZoneNumber = 31;
                _ZoneLetter = 'N';
                _ZoneString = "31N";
                _RefLat = 0;
                _RefLon = (_ZoneNumber - 1) * 6 - 180 + 3;  // +3 puts origin in middle of zone
                _HashCode = _ZoneNumber * 256 + (int)_ZoneLetter;
            }
            else
            {
                _ZoneNumber = int.Parse(zoneNumberString);
                _ZoneLetter = zoneLetterString.ToCharArray()[0];
                _ZoneString = _ZoneNumber.ToString().PadLeft(2, '0') + _ZoneLetter.ToString();
                _RefLat = 0;
                _RefLon = (_ZoneNumber - 1) * 6 - 180 + 3;  // +3 puts origin in middle of zone
                _HashCode = _ZoneNumber * 256 + (int)_ZoneLetter;
            }
        }
        public UtmZone(LatLonPoint p)
            : this(p.Lat, p.Lon)
        {
        }
        public UtmZone(double lat, double lon)
        {
            // Wraps longitudes of 180 and above back into range. For example, 190 gives 370, one
            // whole turn is removed, and the result is -170, which falls in zone 2.
            lon = lon + 180 - (int)((lon + 180) / 360) * 360 - 180; // make sure the longitude is between -180.00 .. 179.9

            // Six-degree zones numbered from 1 starting at -180. For example, longitude 10 gives
            // (int)(190/6)+1 = 32.
            int zoneNumber = (int)((lon + 180) / 6) + 1;
            // Widens zone 32 over 3 to 12 degrees east between latitudes 56 and 64.
            if (lat >= 56.0 && lat < 64.0 && lon >= 3.0 && lon < 12.0)
            {
                zoneNumber = 32;
            }
            // Special zones for Svalbard
            if (lat >= 72.0 && lat < 84.0)
            {
                if (lon >= 0.0 && lon < 9.0)
                {
                    zoneNumber = 31;
                }
                else if (lon >= 9.0 && lon < 21.0)
                {
                    zoneNumber = 33;
                }
                else if (lon >= 21.0 && lon < 33.0)
                {
                    zoneNumber = 35;
                }
                else if (lon >= 33.0 && lon < 42.0)
                {
                    zoneNumber = 37;
                }
            }
            char zoneLetter;
            if (84.0 >= lat && lat >= 72.0) zoneLetter = 'X';
            else if (72.0 > lat && lat >= 64.0) zoneLetter = 'W';
            else if (64.0 > lat && lat >= 56.0) zoneLetter = 'V';
            else if (56.0 > lat && lat >= 48.0) zoneLetter = 'U';
            else if (48.0 > lat && lat >= 40.0) zoneLetter = 'T';
            else if (40.0 > lat && lat >= 32.0) zoneLetter = 'S';
            else if (32.0 > lat && lat >= 24.0) zoneLetter = 'R';
            else if (24.0 > lat && lat >= 16.0) zoneLetter = 'Q';
            else if (16.0 > lat && lat >= 8.0) zoneLetter = 'P';
            else if (8.0 > lat && lat >= 0.0) zoneLetter = 'N';
            else if (0.0 > lat && lat >= -8.0) zoneLetter = 'M';
            else if (-8.0 > lat && lat >= -16.0) zoneLetter = 'L';
            else if (-16.0 > lat && lat >= -24.0) zoneLetter = 'K';
            else if (-24.0 > lat && lat >= -32.0) zoneLetter = 'J';
            else if (-32.0 > lat && lat >= -40.0) zoneLetter = 'H';
            else if (-40.0 > lat && lat >= -48.0) zoneLetter = 'G';
            else if (-48.0 > lat && lat >= -56.0) zoneLetter = 'F';
            else if (-56.0 > lat && lat >= -64.0) zoneLetter = 'E';
            else if (-64.0 > lat && lat >= -72.0) zoneLetter = 'D';
            else if (-72.0 > lat && lat >= -80.0) zoneLetter = 'C';
            else zoneLetter = 'Z'; // outside UTM limits
            _ZoneNumber = zoneNumber;
            _ZoneLetter = zoneLetter;
            _ZoneString = _ZoneNumber.ToString().PadLeft(2, '0') + _ZoneLetter.ToString();
            _RefLat = 0;
            // The central meridian of the zone. For example, zone 31 gives 30*6-180+3 = 3 degrees.
            _RefLon = (_ZoneNumber - 1) * 6 - 180 + 3;  // +3 puts origin in middle of zone
            // Packs the number and letter into one int. For example, 31N gives 31*256 + 78 = 8014;
            // because letter codes are below 256, distinct non-negative pairs give distinct
            // values.
            _HashCode = _ZoneNumber * 256 + (int)_ZoneLetter;
        }

        #endregion struct constructor

        public override string ToString()
        {
            return ZoneString;
        }

        public override int GetHashCode()
        {
            return _HashCode;
        }

        /// <summary>
        /// Compares the cached hashes rather than the strings, while == compares ZoneString. Both
        /// agree for zones built by the constructors.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is UtmZone))
            {
                return false;
            }

            UtmZone other = (UtmZone)obj;

            bool result = false;
            if (GetHashCode() == other.GetHashCode())
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        private static void DecodeUtmZoneString(string zone, out string zoneNumberString, out string zoneLetterString)
        {
            Regex regex = new Regex("^(?<ZoneNumber>(0?[1-9]|[1-5]?\\d|60))(?<ZoneLetter>[CDEFGHJKLMNPQRSTUVWX])$");
            Match match = regex.Match(zone.ToUpper());
            zoneNumberString = match.Groups["ZoneNumber"].Value;
            zoneLetterString = match.Groups["ZoneLetter"].Value;
        }

        #region == op

        /// <summary>
        /// Compares the stored strings, so "5N" and "05N" are equal because both are stored as
        /// "05N".
        /// </summary>
        public static bool operator ==(UtmZone z1, UtmZone z2)
        {
            if (z1.ZoneString == z2.ZoneString)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool operator !=(UtmZone z1, UtmZone z2)
        {
            if (z1.ZoneString != z2.ZoneString)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion == op

        #endregion methods
    }
}
