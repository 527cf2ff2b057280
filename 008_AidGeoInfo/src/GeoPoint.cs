/*
 * Represents one sampled point that keeps a latitude/longitude and a UTM position in step and
 * stamps creation and modification times. Assigning either coordinate property converts and stores
 * the other, then updates the modification time and raises PointChanged with the new and previous
 * UTM positions through one shared helper. ToString writes a tab-separated row in HeaderString's
 * column order, and Restore reads such rows back by column name, so the two work as a pair. After
 * Restore, ToString prints the dates that were read rather than the modification time bumped by
 * the restore itself.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

using Aid.Geometry;
using Aid.Utility;
using Aid.Utility.Common;

namespace Aid.GeoInfo
{
    /// <summary>
    /// サンプリング点。
    /// </summary>
    [DataContract]
    public sealed class GeoPoint
    {
        private const Char TabChar = '\t';
        private const Char CRChar = '\r';
        private const Char LFChar = '\n';
        private const String TabString = "\t";
        private const String CRLFString = "\r\n";

        /// <summary>
        /// Column names follow the order ToString writes: the two dates, then LatLonPoint's three
        /// values, then UTM X, Y and zone.
        /// </summary>
        public const String HeaderString = "CreatedDateTime" + TabString + "ModifiedDateTime" + TabString + "Lat" + TabString + "Lon" + TabString + "Z" + TabString + "UtmX" + TabString + "UtmY" + TabString + "UtmZone";

        /// <summary>
        /// Backing delegate for PointChanged; the explicit add and remove accessors combine into
        /// it, and it is null while nobody is subscribed.
        /// </summary>
        private EventHandler<GeoPointPositionChangedMessagingEventArgs> _PositionChanged;

        [DataMember]
        private DateTime _CreatedDateTime = DateTimeProxy.Now;

        [DataMember]
        private DateTime _ModifiedDateTime = DateTimeProxy.Now;

        [DataMember]
        private LatLonPoint _LatLonPoint;

        [DataMember]
        private UtmPoint _UtmPoint;

        /// <summary>
        /// Set at the end of Restore and cleared by UpdateModifiedDateTime; while set, ToString
        /// prints restoredCreatedDateTime and restoredModifiedDateTime instead of the live date
        /// fields.
        /// </summary>
        private Boolean restored = false;
        /// <summary>
        /// Dates are kept as DateTime.ToBinary values so their Kind survives the round trip through
        /// DateTime.FromBinary in ToString.
        /// </summary>
        private Int64 restoredCreatedDateTime = 0;
        private Int64 restoredModifiedDateTime = 0;

        /// <summary>
        /// ポイント座標が変更されたとき発生する。
        /// </summary>
        public event EventHandler<GeoPointPositionChangedMessagingEventArgs> PointChanged
        {
            add { _PositionChanged += value; }
            remove { _PositionChanged -= value; }
        }

        /// <summary>
        /// Initializes a new instance of the GeoPoint class.
        /// </summary>
        public GeoPoint()
        {
            // Going through the property also fills _UtmPoint and raises PointChanged, though no
            // handler can be attached yet.
            this.LatLonPoint = LatLonPoint.Zero;
        }

        /// <summary>
        /// Initializes a new instance of the GeoPoint class.
        /// </summary>
        public GeoPoint(GeoPoint basePoint)
        {
            // Only the two coordinates are copied, straight into the fields, so no event fires and
            // the dates are those set when this instance is created.
            _LatLonPoint = basePoint.LatLonPoint;
            _UtmPoint = basePoint.UtmPoint;
        }

        /// <summary>
        /// Initializes a new instance of the GeoPoint class.
        /// </summary>
        public GeoPoint(Double lat, Double lon, Double alt)
        {
            this.LatLonPoint = new LatLonPoint(lat, lon, alt);
        }

        /// <summary>
        /// 生成日時(UTC)
        /// </summary>
        public DateTime CreatedDateTime { get { return _CreatedDateTime; } }

        /// <summary>
        /// 更新日時(UTC)
        /// </summary>
        public DateTime ModifiedDateTime { get { return _ModifiedDateTime; } }

        public LatLonPoint LatLonPoint
        {
            get { return _LatLonPoint; }
            set
            {
                var lastUtmPoint = _UtmPoint;

                // 座標値設定とUtmPoint更新
                _LatLonPoint = value;
                // The UTM value is recomputed with the zone worked out from the new
                // latitude/longitude. The modification time and the event follow even when the
                // value did not change.
                _UtmPoint = _LatLonPoint.ToUtmPoint();

                UpdateModifiedDateTimeAndSendPositionChangedMessage(_UtmPoint, lastUtmPoint);
            }
        }

        public UtmPoint UtmPoint
        {
            get { return _UtmPoint; }
            set
            {
                var lastUtmPoint = _UtmPoint;

                // 座標値設定とLatLonPoint更新
                _UtmPoint = value;
                // The reverse conversion keeps both representations in step; as with LatLonPoint,
                // an unchanged value still updates the date and raises the event.
                _LatLonPoint = _UtmPoint.ToLatLonPoint();

                UpdateModifiedDateTimeAndSendPositionChangedMessage(_UtmPoint, lastUtmPoint);
            }
        }

        /// <summary>
        /// 内容をgeoPointで上書きする。
        /// </summary>
        /// <param name="geoPoint">上書きする値</param>
        public void OverWriteWith(GeoPoint geoPoint)
        {
            var lastUtmPoint = _UtmPoint;
            _UtmPoint = geoPoint.UtmPoint;
            _LatLonPoint = geoPoint.LatLonPoint;

            // Unlike the property setters, this stamps the date and notifies listeners only when
            // the UTM position actually differs.
            if (_UtmPoint != lastUtmPoint)
            {
                UpdateModifiedDateTimeAndSendPositionChangedMessage(_UtmPoint, lastUtmPoint);
            }
        }

        private void UpdateModifiedDateTime()
        {
            // 最終更新日時設定
            this._ModifiedDateTime = DateTimeProxy.Now;
            restored = false;
        }

        private void UpdateModifiedDateTimeAndSendPositionChangedMessage(UtmPoint newPosition, UtmPoint oldPosition)
        {
            // 最終更新日時設定
            UpdateModifiedDateTime();

            // 位置変更のメッセージ送信
            if (_PositionChanged != null)
            {
                // Both positions are passed, so handlers can compare old and new without keeping
                // their own copy.
                _PositionChanged(this, new GeoPointPositionChangedMessagingEventArgs(newPosition, oldPosition));
            }
        }

        /// <summary>
        /// オーバーライド。
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            var stb = new StringBuilder();
            if (restored == false)
            {
                stb.Append(UTCDateTime.ToUTCString(_CreatedDateTime)).Append(TabString);
                stb.Append(UTCDateTime.ToUTCString(_ModifiedDateTime)).Append(TabString);
            }
            else
            {
                // FromBinary brings back the dates saved in Restore. The coordinate assignment
                // there has already overwritten _ModifiedDateTime with the current time.
                var crtDt = DateTime.FromBinary(restoredCreatedDateTime);
                stb.Append(UTCDateTime.ToUTCString(crtDt)).Append(TabString);
                var moDt = DateTime.FromBinary(restoredModifiedDateTime);
                stb.Append(UTCDateTime.ToUTCString(moDt)).Append(TabString);
            }
            // LatLonPoint.ToString already emits lat, lon and Z separated by tabs, filling three
            // header columns at once.
            stb.Append(_LatLonPoint.ToString()).Append(TabString);
            stb.Append(_UtmPoint.X.ToString(CultureInfo.InvariantCulture)).Append(TabString);
            stb.Append(_UtmPoint.Y.ToString(CultureInfo.InvariantCulture)).Append(TabString);
            stb.Append(_UtmPoint.Zone.ZoneString);

            return stb.ToString();
        }

        public void Restore(String names, String vals)
        {
            if (String.IsNullOrEmpty(names)) { throw new ArgumentException("項目名をnullまたは空白にすることはできません。"); }
            if (String.IsNullOrEmpty(vals)) { throw new ArgumentException("項目名に対応する情報をnullまたは空白にすることはできません。"); }

            // Leading and trailing tabs are trimmed before splitting, so "\tLat\tLon\t" yields
            // just Lat and Lon; names and values then pair up by position.
            this.Restore(names.Trim(TabChar).Split(TabChar), vals.Trim(TabChar).Split(TabChar));
        }

        public void Restore(String[] names, String[] vals)
        {
            // Gps原始データフラグ
            var inLatLonFlg = false;
            var lat = 0.0;
            var lon = 0.0;
            // UTM座標系フラグ
            var inUtmFlg = false;
            var utmX = 0.0;
            var utmY = 0.0;
            var z = 0.0;
            var utmZone = String.Empty;
            // Move座標系原始データフラグ
            var inMoveFlg = false;
            var moveRotZ = 0.0;
            var moveX = 0.0;
            var moveY = 0.0;
            var moveZ = 0.0;
            // Columns that are missing keep the current dates.
            restoredCreatedDateTime = _CreatedDateTime.ToBinary();
            restoredModifiedDateTime = _ModifiedDateTime.ToBinary();

            // Columns pair by index up to the shorter array. Names are matched case-insensitively
            // after ToUpper, and unknown names are ignored.
            for (Int32 i = 0; i < Math.Min(names.Length, vals.Length); i++)
            {
                var name = names[i];
                var val = vals[i];
                try
                {
                    switch (name.ToUpper())
                    {
                        case "CREATEDDATETIME":
                            // Values ending in Z go through UTCDateTime.ToLocalDateTime; anything
                            // else is parsed with the invariant culture.
                            if (val.EndsWith("Z", StringComparison.Ordinal)) { _CreatedDateTime = UTCDateTime.ToLocalDateTime(val); }
                            else { _CreatedDateTime = Convert.ToDateTime(val, CultureInfo.InvariantCulture); }
                            restoredCreatedDateTime = _CreatedDateTime.ToBinary();
                            break;
                        case "MODIFIEDDATETIME":
                            if (val.EndsWith("Z", StringComparison.Ordinal)) { _ModifiedDateTime = UTCDateTime.ToLocalDateTime(val); }
                            else { _ModifiedDateTime = Convert.ToDateTime(val, CultureInfo.InvariantCulture); }
                            restoredModifiedDateTime = _ModifiedDateTime.ToBinary();
                            break;
                        case "LAT":
                            // A flag is set only after its conversion succeeds, so an unparsable
                            // Lat leaves lat at 0 and does not by itself select the
                            // latitude/longitude path.
                            lat = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            inLatLonFlg = true;
                            break;
                        case "LON":
                            lon = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            inLatLonFlg = true;
                            break;
                        case "UTMX":
                            utmX = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            inUtmFlg = true;
                            break;
                        case "UTMY":
                            utmY = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            inUtmFlg = true;
                            break;
                        case "Z":
                            z = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        case "UTMZONE":
                            utmZone = val;
                            inUtmFlg = true;
                            break;
                        case "MOVEROTATEAROUNDAXISZ":
                            moveRotZ = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            inMoveFlg = true;
                            break;
                        case "MOVEX":
                            moveX = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            inMoveFlg = true;
                            break;
                        case "MOVEY":
                            moveY = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            inMoveFlg = true;
                            break;
                        case "MOVEZ":
                            moveZ = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            inMoveFlg = true;
                            break;
                    }
                }
                catch (InvalidCastException)
                { }
                catch(FormatException)
                { }
            }

            // Latitude/longitude wins when any of its columns parsed, and UTM is used only
            // otherwise. A row with neither resets the point to LatLonPoint.Zero, and Z serves as
            // the height in every case.
            if (inLatLonFlg)
            {
                // LatLonを反映
                this.LatLonPoint = new LatLonPoint(lat, lon, z);
            }
            else if (inUtmFlg)
            {
                // UtmPointを反映
                this.UtmPoint = new UtmPoint(utmX, utmY, z, new UtmZone(utmZone));
            }
            else
            {
                this.LatLonPoint = LatLonPoint.Zero;
            }

            // The offset (moveX, moveY, moveZ) is multiplied by the Z-axis rotation matrix for
            // moveRotZ degrees. It is then added through the UtmPoint setter, which raises
            // PointChanged a second time.
            if (inMoveFlg)
            {
                // Moveを反映
                var mV = Matrix3.RotateAroundAxisZ(moveRotZ * Calc.DegreeToRadian) * new Vector3(moveX, moveY, moveZ);
                this.UtmPoint += mV;
            }

            // Set last, after the setters above have cleared it, so the dates read from the row
            // are the ones ToString prints.
            restored = true;
        }
    }
}
