/*
 * Carries one reference line item as a data contract: identifying strings, timestamps kept as
 * plain strings, a nested GeoInfoUrl, and nullable numbers for widths, offsets, direction, trims
 * and start and end indices. The constructor only copies each of its 29 optional arguments into
 * the matching property, with no checks and no derived values. When serialized, only DataMember
 * properties appear, each under its camelCase key, and any property still null is left out.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// RemoteRefLineItem
    /// </summary>
    [DataContract]
    public partial class RemoteRefLineItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteRefLineItem" /> class.
        /// </summary>
        public RemoteRefLineItem(string caption = default(string), string createdDateTime = default(string), bool? deleted = default(bool?), string description = default(string), string fieldItemKey = default(string), string fieldName = default(string), string geoInfoKey = default(string), GeoInfoUrl geoInfoUrl = default(GeoInfoUrl), double? guidanceInterval = default(double?), double? implementLeftWorkWidth = default(double?), double? implementRightWorkWidth = default(double?), string lastModifiedDateTime = default(string), double? length = default(double?), double? maxSideOffset = default(double?), string metaDataUpdatedAt = default(string), double? minSideOffset = default(double?), string name = default(string), double? refDirection = default(double?), double? refDirectionTrim = default(double?), int? refLineEndIndex = default(int?), int? refLineStartIndex = default(int?), string refLineType = default(string), double? refPointTrimX = default(double?), double? refPointTrimY = default(double?), double? refPointTrimZ = default(double?), double? sightPointOffsetX = default(double?), double? sightPointOffsetY = default(double?), double? sightPointOffsetZ = default(double?), string username = default(string))
        {
            // Arguments are all optional and null by default, so a caller can name just the known
            // ones, as in new RemoteRefLineItem(name: "A", length: 120.0), and the other 27
            // properties stay null.
            this.Caption = caption;
            this.CreatedDateTime = createdDateTime;
            this.Deleted = deleted;
            this.Description = description;
            this.FieldItemKey = fieldItemKey;
            this.FieldName = fieldName;
            this.GeoInfoKey = geoInfoKey;
            this.GeoInfoUrl = geoInfoUrl;
            this.GuidanceInterval = guidanceInterval;
            this.ImplementLeftWorkWidth = implementLeftWorkWidth;
            this.ImplementRightWorkWidth = implementRightWorkWidth;
            this.LastModifiedDateTime = lastModifiedDateTime;
            this.Length = length;
            this.MaxSideOffset = maxSideOffset;
            this.MetaDataUpdatedAt = metaDataUpdatedAt;
            this.MinSideOffset = minSideOffset;
            this.Name = name;
            this.RefDirection = refDirection;
            this.RefDirectionTrim = refDirectionTrim;
            this.RefLineEndIndex = refLineEndIndex;
            this.RefLineStartIndex = refLineStartIndex;
            this.RefLineType = refLineType;
            this.RefPointTrimX = refPointTrimX;
            this.RefPointTrimY = refPointTrimY;
            this.RefPointTrimZ = refPointTrimZ;
            this.SightPointOffsetX = sightPointOffsetX;
            this.SightPointOffsetY = sightPointOffsetY;
            this.SightPointOffsetZ = sightPointOffsetZ;
            this.Username = username;
        }

        [DataMember(Name="caption", EmitDefaultValue=false)]
        public string Caption { get; set; }

        /// <summary>
        /// Timestamps are plain strings: no format is parsed or checked here, so whatever text is
        /// set goes out unchanged.
        /// </summary>
        [DataMember(Name="createdDateTime", EmitDefaultValue=false)]
        public string CreatedDateTime { get; set; }

        /// <summary>
        /// A false value is still written, because the default of bool? is null; only a null
        /// deleted flag is omitted.
        /// </summary>
        [DataMember(Name="deleted", EmitDefaultValue=false)]
        public bool? Deleted { get; set; }

        [DataMember(Name="description", EmitDefaultValue=false)]
        public string Description { get; set; }

        [DataMember(Name="fieldItemKey", EmitDefaultValue=false)]
        public string FieldItemKey { get; set; }

        [DataMember(Name="fieldName", EmitDefaultValue=false)]
        public string FieldName { get; set; }

        [DataMember(Name="geoInfoKey", EmitDefaultValue=false)]
        public string GeoInfoKey { get; set; }

        /// <summary>
        /// Written as a nested object holding its own url key; if null, the geoInfoUrl key is
        /// dropped entirely.
        /// </summary>
        [DataMember(Name="geoInfoUrl", EmitDefaultValue=false)]
        public GeoInfoUrl GeoInfoUrl { get; set; }

        [DataMember(Name="guidanceInterval", EmitDefaultValue=false)]
        public double? GuidanceInterval { get; set; }

        /// <summary>
        /// The left and right widths are separate nullable values; the class neither sums them nor
        /// requires both, so one side can be sent while the other is omitted.
        /// </summary>
        [DataMember(Name="implementLeftWorkWidth", EmitDefaultValue=false)]
        public double? ImplementLeftWorkWidth { get; set; }

        [DataMember(Name="implementRightWorkWidth", EmitDefaultValue=false)]
        public double? ImplementRightWorkWidth { get; set; }

        [DataMember(Name="lastModifiedDateTime", EmitDefaultValue=false)]
        public string LastModifiedDateTime { get; set; }

        /// <summary>
        /// A length of 0.0 is still emitted, since only null counts as the default for double?.
        /// </summary>
        [DataMember(Name="length", EmitDefaultValue=false)]
        public double? Length { get; set; }

        /// <summary>
        /// Minimum and maximum side offsets are stored independently; nothing here checks that the
        /// minimum is not greater than the maximum.
        /// </summary>
        [DataMember(Name="maxSideOffset", EmitDefaultValue=false)]
        public double? MaxSideOffset { get; set; }

        [DataMember(Name="metaDataUpdatedAt", EmitDefaultValue=false)]
        public string MetaDataUpdatedAt { get; set; }

        [DataMember(Name="minSideOffset", EmitDefaultValue=false)]
        public double? MinSideOffset { get; set; }

        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }

        [DataMember(Name="refDirection", EmitDefaultValue=false)]
        public double? RefDirection { get; set; }

        [DataMember(Name="refDirectionTrim", EmitDefaultValue=false)]
        public double? RefDirectionTrim { get; set; }

        /// <summary>
        /// Start and end indices are independent int? values; no check keeps start below end or
        /// keeps either inside any range.
        /// </summary>
        [DataMember(Name="refLineEndIndex", EmitDefaultValue=false)]
        public int? RefLineEndIndex { get; set; }

        [DataMember(Name="refLineStartIndex", EmitDefaultValue=false)]
        public int? RefLineStartIndex { get; set; }

        /// <summary>
        /// The line type is free text, not an enum, so any string is accepted and written as is.
        /// </summary>
        [DataMember(Name="refLineType", EmitDefaultValue=false)]
        public string RefLineType { get; set; }

        /// <summary>
        /// The X, Y and Z parts are separate nullables, so a point with only X set, say to 0.5,
        /// serializes with refPointTrimX alone and no Y or Z keys.
        /// </summary>
        [DataMember(Name="refPointTrimX", EmitDefaultValue=false)]
        public double? RefPointTrimX { get; set; }

        [DataMember(Name="refPointTrimY", EmitDefaultValue=false)]
        public double? RefPointTrimY { get; set; }

        [DataMember(Name="refPointTrimZ", EmitDefaultValue=false)]
        public double? RefPointTrimZ { get; set; }

        /// <summary>
        /// The sight point offset follows the same rule: each axis appears only when set, so a
        /// partial triple is possible.
        /// </summary>
        [DataMember(Name="sightPointOffsetX", EmitDefaultValue=false)]
        public double? SightPointOffsetX { get; set; }

        [DataMember(Name="sightPointOffsetY", EmitDefaultValue=false)]
        public double? SightPointOffsetY { get; set; }

        [DataMember(Name="sightPointOffsetZ", EmitDefaultValue=false)]
        public double? SightPointOffsetZ { get; set; }

        [DataMember(Name="username", EmitDefaultValue=false)]
        public string Username { get; set; }
    }
}
