/*
 * Builds the geo point message sent over MQTT and turns it into compact JSON. The GeoPointJson
 * constructor copies the session fields. For anonymous users it then coarsens the position to a
 * grid and masks direction values before building the attribute list. ToJson serializes with
 * shared settings whose contract resolver applies UnderbarRemovedSnakeCaseNamingStrategy to member
 * names, and MQTTPublisher sends the result.
 */
using Aid.GeoInfo;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace Aid.AgriBusConnect
{
    public class MQTTJson
    {
        /// <summary>
        /// MQTTJson only groups the nested types and the shared serializer settings.
        /// </summary>
        private MQTTJson()
        {
        }

        /// <summary>
        /// Shared by every ToJson call. Names given by JsonProperty keep their stated form, since
        /// Json.NET naming strategies leave specified names alone by default.
        /// </summary>
        static readonly DefaultContractResolver ContractResolver = new DefaultContractResolver()
        {
            NamingStrategy = new UnderbarRemovedSnakeCaseNamingStrategy()
        };

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings()
        {
            ContractResolver = ContractResolver,
            Formatting       = Formatting.None
        };

        public class GeoPointFloatAttribute
        {
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("value")]
            public float Value { get; set; }
            [JsonProperty("unit")]
            public string Unit { get; set; }
        }

        public class GeoPointJson
        {
            /// <summary>
            /// Grid size in UTM units for anonymous positions. As a const, it is not serialized.
            /// </summary>
            public const int GridOrder = 5000;
            /// <summary>
            /// A public field, which Json.NET's default contract resolver still serializes.
            /// </summary>
            public List<GeoPointFloatAttribute> Attributes;
            public bool IsSignIn { get; set; }
            public string Username { get; set; }
            public string DeviceId { get; set; }
            public string Locale { get; set; }
            public int GnssSourceId { get; set; }
            public int AutoSteerTypeId { get; set; }
            public int AutoDriveTypeId { get; set; }
            public string TrackKey { get; set; }
            public string FieldKey { get; set; }
            public double Covered { get; set; }
            public GeoPoint GeoPoint { get; set; }

            public GeoPointJson(bool isSignIn, string username, string deviceId, string locale, int gnssSourceId, int autoSteerTypeId, string trackKey, string fieldKey, List<KeyValuePair<string, NumericAttributeInfo>> attrInfo, NumericAttributeElement attrElems, GeoPoint currentTrackPoint, double covered)
            {
                this.IsSignIn          = isSignIn;
                this.Username          = username;
                this.DeviceId          = deviceId;
                this.Locale            = locale;
                this.GnssSourceId      = gnssSourceId;
                this.AutoSteerTypeId   = autoSteerTypeId;
                // Always 0, because no constructor parameter feeds it.
                this.AutoDriveTypeId   = 0;
                this.TrackKey          = trackKey;
                this.FieldKey          = fieldKey;
                this.Covered           = covered;

                if (this.IsSignIn)
                {
                    this.GeoPoint = currentTrackPoint;
                }
                else
                {
                    // アノニマスの場合、緯度経度をグリッド単位に丸めて秘密性を確保する
                    var utm = currentTrackPoint.UtmPoint;
                    // Each coordinate is truncated to a multiple of GridOrder. X 512345.6 gives
                    // (int)102.47 = 102, times 5000 = 510000, and Z 37.2 gives 0. The zone is kept
                    // so the conversion back uses the same zone.
                    var gridUtm = new UtmPoint((int)(utm.X / GridOrder) * GridOrder, (int)(utm.Y / GridOrder) * GridOrder, (int)(utm.Z / GridOrder) * GridOrder, utm.Zone);
                    var grid = gridUtm.ToLatLonPoint();
                    this.GeoPoint = new GeoPoint(grid.Lat, grid.Lon, grid.Z);
                }
                this.Attributes = new List<GeoPointFloatAttribute>();
                // Attributes are added only when both collections have the same count. Otherwise
                // the list stays empty rather than partly filled.
                if (attrInfo.Count == attrElems.Count)
                {
                    for (int i = 0; i < attrInfo.Count; i++)
                    {
                        var numericAttrInfo = attrInfo[i].Value;
                        string name = numericAttrInfo.Name;
                        string unit = numericAttrInfo.Unit;
                        // Values are looked up by each info's AttributeIndex, not by the loop
                        // position i.
                        float value = attrElems[numericAttrInfo.AttributeIndex];
                        if (!this.IsSignIn)
                        {
                            // Heading is zeroed for anonymous users so direction is not sent.
                            if (name == Aid.AgriBusNavi.Guidance.GuidanceController.HeadingInfoName)
                            {
                                value = 0f;
                            }
                            else if (name == Aid.AgriBusNavi.Guidance.GuidanceController.GyroZInfoName)
                            {
                                // Gyroz の送信を絶対値を送るようにします（方向性は、秘匿性の為に送らない）
                                value = Math.Abs(value);
                            }
                        }
                        var jsonAttr = new GeoPointFloatAttribute();
                        jsonAttr.Name  = name;
                        jsonAttr.Unit  = unit;
                        jsonAttr.Value = value;
                        this.Attributes.Add(jsonAttr);
                    }
                }
            }

            /// <summary>
            /// Compact single-line JSON built with the shared Settings.
            /// </summary>
            public string ToJson()
            {
                return JsonConvert.SerializeObject(this, Settings);
            }
        }
    }
}
