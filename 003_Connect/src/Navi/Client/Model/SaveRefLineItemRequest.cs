using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace Connect.Navi.Client.Model {
    /// <summary>
    /// Save ReferenceLine Item.
    /// </summary>
    [DataContract]
    public class SaveRefLineItemRequest :  IEquatable<SaveRefLineItemRequest>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveRefLineItemRequest" /> class.
        /// </summary>
        /// <param name="base64EncordedGzipTsv">Compressed TSV.</param>
        /// <param name="caption">Display name.</param>
        /// <param name="createdDateTime">Date of creation.</param>
        /// <param name="description">Description.</param>
        /// <param name="fieldItemKey">FieldItemKey.</param>
        /// <param name="fieldName">FieldName.</param>
        /// <param name="geoInfoKey">GeoInfoKey.</param>
        /// <param name="guidanceInterval">Optimum guidance width .</param>
        /// <param name="implementLeftWorkWidth">Working part of the agricultural implement(left).</param>
        /// <param name="implementRightWorkWidth">Working part of the agricultural implement(right).</param>
        /// <param name="lastModifiedDateTime">Date of latest change.</param>
        /// <param name="length">Distance of ReferenceLine.</param>
        /// <param name="maxSideOffset">MaxSideOffset.</param>
        /// <param name="metaDataUpdatedAt">DateTime when the metadata was updated.</param>
        /// <param name="minSideOffset">MinSideOffset.</param>
        /// <param name="name">Name.</param>
        /// <param name="refDirection">Orientation of ReferenceLine.</param>
        /// <param name="refDirectionTrim">RefDirectionTrim.</param>
        /// <param name="refLineEndIndex">RefLineEndIndex.</param>
        /// <param name="refLineStartIndex">RefLineStartIndex.</param>
        /// <param name="refLineType">RefLineType.</param>
        /// <param name="refPointTrimX">X coordinate of RefPointTrim.</param>
        /// <param name="refPointTrimY">Y coordinate of RefPointTrim.</param>
        /// <param name="refPointTrimZ">Z coordinate of RefPointTrim.</param>
        /// <param name="shapeMaxUtmPointJson">Coordinates of the upper right corner of the REF line in UTM format.</param>
        /// <param name="shapeMinUtmPointJson">Coordinates of the lower left corner of the REF line in UTM format.</param>
        /// <param name="sightPointOffsetX">Position of SightPoint in X axis.</param>
        /// <param name="sightPointOffsetY">Position of SightPoint in Y axis.</param>
        /// <param name="sightPointOffsetZ">Position of SightPoint in Z axis.</param>
        public SaveRefLineItemRequest(string base64EncordedGzipTsv = null, string caption = null, string createdDateTime = null, string description = null, string fieldItemKey = null, string fieldName = null, string geoInfoKey = null, double? guidanceInterval = null, double? implementLeftWorkWidth = null, double? implementRightWorkWidth = null, string lastModifiedDateTime = null, double? length = null, double? maxSideOffset = null, string metaDataUpdatedAt = null, double? minSideOffset = null, string name = null, double? refDirection = null, double? refDirectionTrim = null, int? refLineEndIndex = null, int? refLineStartIndex = null, string refLineType = null, double? refPointTrimX = null, double? refPointTrimY = null, double? refPointTrimZ = null, string shapeMaxUtmPointJson = null, string shapeMinUtmPointJson = null, double? sightPointOffsetX = null, double? sightPointOffsetY = null, double? sightPointOffsetZ = null)
        {
            // Every argument is optional and stored as given, with no validation of ranges,
            // formats or start/end index order. A request built with no arguments serializes to an
            // empty JSON object.
            this.Base64EncordedGzipTsv = base64EncordedGzipTsv;
            this.Caption = caption;
            this.CreatedDateTime = createdDateTime;
            this.Description = description;
            this.FieldItemKey = fieldItemKey;
            this.FieldName = fieldName;
            this.GeoInfoKey = geoInfoKey;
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
            // The start and end indexes are kept as given. Nothing here checks that the start
            // index lies before the end index or that either is non-negative.
            this.RefLineEndIndex = refLineEndIndex;
            this.RefLineStartIndex = refLineStartIndex;
            this.RefLineType = refLineType;
            this.RefPointTrimX = refPointTrimX;
            this.RefPointTrimY = refPointTrimY;
            this.RefPointTrimZ = refPointTrimZ;
            // The corner points are stored as JSON text, not parsed. Equality and hashing compare
            // them character by character.
            this.ShapeMaxUtmPointJson = shapeMaxUtmPointJson;
            this.ShapeMinUtmPointJson = shapeMinUtmPointJson;
            this.SightPointOffsetX = sightPointOffsetX;
            this.SightPointOffsetY = sightPointOffsetY;
            this.SightPointOffsetZ = sightPointOffsetZ;
        }
        
        /// <summary>
        /// Compressed TSV
        /// </summary>
        /// <value>Compressed TSV</value>
        [DataMember(Name="base64EncordedGzipTsv", EmitDefaultValue=false)]
        public string Base64EncordedGzipTsv { get; set; }

        /// <summary>
        /// Display name
        /// </summary>
        /// <value>Display name</value>
        [DataMember(Name="caption", EmitDefaultValue=false)]
        public string Caption { get; set; }

        /// <summary>
        /// Date of creation
        /// </summary>
        /// <value>Date of creation</value>
        [DataMember(Name="createdDateTime", EmitDefaultValue=false)]
        public string CreatedDateTime { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        /// <value>Description</value>
        [DataMember(Name="description", EmitDefaultValue=false)]
        public string Description { get; set; }

        /// <summary>
        /// FieldItemKey
        /// </summary>
        /// <value>FieldItemKey</value>
        [DataMember(Name="fieldItemKey", EmitDefaultValue=false)]
        public string FieldItemKey { get; set; }

        /// <summary>
        /// FieldName
        /// </summary>
        /// <value>FieldName</value>
        [DataMember(Name="fieldName", EmitDefaultValue=false)]
        public string FieldName { get; set; }

        /// <summary>
        /// GeoInfoKey
        /// </summary>
        /// <value>GeoInfoKey</value>
        [DataMember(Name="geoInfoKey", EmitDefaultValue=false)]
        public string GeoInfoKey { get; set; }

        /// <summary>
        /// Optimum guidance width 
        /// </summary>
        /// <value>Optimum guidance width </value>
        [DataMember(Name="guidanceInterval", EmitDefaultValue=false)]
        public double? GuidanceInterval { get; set; }

        /// <summary>
        /// Working part of the agricultural implement(left)
        /// </summary>
        /// <value>Working part of the agricultural implement(left)</value>
        [DataMember(Name="implementLeftWorkWidth", EmitDefaultValue=false)]
        public double? ImplementLeftWorkWidth { get; set; }

        /// <summary>
        /// Working part of the agricultural implement(right)
        /// </summary>
        /// <value>Working part of the agricultural implement(right)</value>
        [DataMember(Name="implementRightWorkWidth", EmitDefaultValue=false)]
        public double? ImplementRightWorkWidth { get; set; }

        /// <summary>
        /// Date of latest change
        /// </summary>
        /// <value>Date of latest change</value>
        [DataMember(Name="lastModifiedDateTime", EmitDefaultValue=false)]
        public string LastModifiedDateTime { get; set; }

        /// <summary>
        /// Distance of ReferenceLine
        /// </summary>
        /// <value>Distance of ReferenceLine</value>
        [DataMember(Name="length", EmitDefaultValue=false)]
        public double? Length { get; set; }

        /// <summary>
        /// MaxSideOffset
        /// </summary>
        /// <value>MaxSideOffset</value>
        [DataMember(Name="maxSideOffset", EmitDefaultValue=false)]
        public double? MaxSideOffset { get; set; }

        /// <summary>
        /// DateTime when the metadata was updated
        /// </summary>
        /// <value>DateTime when the metadata was updated</value>
        [DataMember(Name="metaDataUpdatedAt", EmitDefaultValue=false)]
        public string MetaDataUpdatedAt { get; set; }

        /// <summary>
        /// MinSideOffset
        /// </summary>
        /// <value>MinSideOffset</value>
        [DataMember(Name="minSideOffset", EmitDefaultValue=false)]
        public double? MinSideOffset { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        /// <value>Name</value>
        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }

        /// <summary>
        /// Orientation of ReferenceLine
        /// </summary>
        /// <value>Orientation of ReferenceLine</value>
        [DataMember(Name="refDirection", EmitDefaultValue=false)]
        public double? RefDirection { get; set; }

        /// <summary>
        /// RefDirectionTrim
        /// </summary>
        /// <value>RefDirectionTrim</value>
        [DataMember(Name="refDirectionTrim", EmitDefaultValue=false)]
        public double? RefDirectionTrim { get; set; }

        /// <summary>
        /// RefLineEndIndex
        /// </summary>
        /// <value>RefLineEndIndex</value>
        [DataMember(Name="refLineEndIndex", EmitDefaultValue=false)]
        public int? RefLineEndIndex { get; set; }

        /// <summary>
        /// RefLineStartIndex
        /// </summary>
        /// <value>RefLineStartIndex</value>
        [DataMember(Name="refLineStartIndex", EmitDefaultValue=false)]
        public int? RefLineStartIndex { get; set; }

        /// <summary>
        /// RefLineType
        /// </summary>
        /// <value>RefLineType</value>
        [DataMember(Name="refLineType", EmitDefaultValue=false)]
        public string RefLineType { get; set; }

        /// <summary>
        /// X coordinate of RefPointTrim
        /// </summary>
        /// <value>X coordinate of RefPointTrim</value>
        [DataMember(Name="refPointTrimX", EmitDefaultValue=false)]
        public double? RefPointTrimX { get; set; }

        /// <summary>
        /// Y coordinate of RefPointTrim
        /// </summary>
        /// <value>Y coordinate of RefPointTrim</value>
        [DataMember(Name="refPointTrimY", EmitDefaultValue=false)]
        public double? RefPointTrimY { get; set; }

        /// <summary>
        /// Z coordinate of RefPointTrim
        /// </summary>
        /// <value>Z coordinate of RefPointTrim</value>
        [DataMember(Name="refPointTrimZ", EmitDefaultValue=false)]
        public double? RefPointTrimZ { get; set; }

        /// <summary>
        /// Coordinates of the upper right corner of the REF line in UTM format
        /// </summary>
        /// <value>Coordinates of the upper right corner of the REF line in UTM format</value>
        [DataMember(Name="shapeMaxUtmPointJson", EmitDefaultValue=false)]
        public string ShapeMaxUtmPointJson { get; set; }

        /// <summary>
        /// Coordinates of the lower left corner of the REF line in UTM format
        /// </summary>
        /// <value>Coordinates of the lower left corner of the REF line in UTM format</value>
        [DataMember(Name="shapeMinUtmPointJson", EmitDefaultValue=false)]
        public string ShapeMinUtmPointJson { get; set; }

        /// <summary>
        /// Position of SightPoint in X axis
        /// </summary>
        /// <value>Position of SightPoint in X axis</value>
        [DataMember(Name="sightPointOffsetX", EmitDefaultValue=false)]
        public double? SightPointOffsetX { get; set; }

        /// <summary>
        /// Position of SightPoint in Y axis
        /// </summary>
        /// <value>Position of SightPoint in Y axis</value>
        [DataMember(Name="sightPointOffsetY", EmitDefaultValue=false)]
        public double? SightPointOffsetY { get; set; }

        /// <summary>
        /// Position of SightPoint in Z axis
        /// </summary>
        /// <value>Position of SightPoint in Z axis</value>
        [DataMember(Name="sightPointOffsetZ", EmitDefaultValue=false)]
        public double? SightPointOffsetZ { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Null properties print as an empty value after the label, not as "null". Numbers are
            // formatted with the current culture, so the decimal separator can differ between
            // machines. This text is for display only. Use ToJson for data.
            var sb = new StringBuilder();
            sb.Append("class SaveRefLineItemRequest {\n");
            sb.Append("  Base64EncordedGzipTsv: ").Append(Base64EncordedGzipTsv).Append("\n");
            sb.Append("  Caption: ").Append(Caption).Append("\n");
            sb.Append("  CreatedDateTime: ").Append(CreatedDateTime).Append("\n");
            sb.Append("  Description: ").Append(Description).Append("\n");
            sb.Append("  FieldItemKey: ").Append(FieldItemKey).Append("\n");
            sb.Append("  FieldName: ").Append(FieldName).Append("\n");
            sb.Append("  GeoInfoKey: ").Append(GeoInfoKey).Append("\n");
            sb.Append("  GuidanceInterval: ").Append(GuidanceInterval).Append("\n");
            sb.Append("  ImplementLeftWorkWidth: ").Append(ImplementLeftWorkWidth).Append("\n");
            sb.Append("  ImplementRightWorkWidth: ").Append(ImplementRightWorkWidth).Append("\n");
            sb.Append("  LastModifiedDateTime: ").Append(LastModifiedDateTime).Append("\n");
            sb.Append("  Length: ").Append(Length).Append("\n");
            sb.Append("  MaxSideOffset: ").Append(MaxSideOffset).Append("\n");
            sb.Append("  MetaDataUpdatedAt: ").Append(MetaDataUpdatedAt).Append("\n");
            sb.Append("  MinSideOffset: ").Append(MinSideOffset).Append("\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            sb.Append("  RefDirection: ").Append(RefDirection).Append("\n");
            sb.Append("  RefDirectionTrim: ").Append(RefDirectionTrim).Append("\n");
            sb.Append("  RefLineEndIndex: ").Append(RefLineEndIndex).Append("\n");
            sb.Append("  RefLineStartIndex: ").Append(RefLineStartIndex).Append("\n");
            sb.Append("  RefLineType: ").Append(RefLineType).Append("\n");
            sb.Append("  RefPointTrimX: ").Append(RefPointTrimX).Append("\n");
            sb.Append("  RefPointTrimY: ").Append(RefPointTrimY).Append("\n");
            sb.Append("  RefPointTrimZ: ").Append(RefPointTrimZ).Append("\n");
            sb.Append("  ShapeMaxUtmPointJson: ").Append(ShapeMaxUtmPointJson).Append("\n");
            sb.Append("  ShapeMinUtmPointJson: ").Append(ShapeMinUtmPointJson).Append("\n");
            sb.Append("  SightPointOffsetX: ").Append(SightPointOffsetX).Append("\n");
            sb.Append("  SightPointOffsetY: ").Append(SightPointOffsetY).Append("\n");
            sb.Append("  SightPointOffsetZ: ").Append(SightPointOffsetZ).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Newtonsoft honours the DataContract and DataMember attributes, so only the members
            // listed are written, under their camel-case names. Because EmitDefaultValue is false,
            // null properties are left out of the JSON entirely rather than written as null. A
            // receiver therefore cannot tell an unset value from one cleared on purpose.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // An argument of another type becomes null through the as cast and so compares as not
            // equal. A derived class instance passes the cast, so only the fields declared here
            // are compared.
            return this.Equals(input as SaveRefLineItemRequest);
        }

        /// <summary>
        /// Returns true if SaveRefLineItemRequest instances are equal
        /// </summary>
        /// <param name="input">Instance of SaveRefLineItemRequest to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(SaveRefLineItemRequest input)
        {
            // A null argument is never equal. Comparing an instance with itself still goes through
            // every field.
            if (input == null)
                return false;

            // Each field matches when both are null or, through the second branch, when Equals
            // agrees. For double? the second branch matters: NaN == NaN is false, but Equals
            // returns true, so two requests that both carry NaN still compare equal. String
            // comparison is ordinal and case-sensitive. Date and JSON fields are plain strings, so
            // the same instant or point written in a different format counts as different.
            return 
                (
                    this.Base64EncordedGzipTsv == input.Base64EncordedGzipTsv ||
                    (this.Base64EncordedGzipTsv != null &&
                    this.Base64EncordedGzipTsv.Equals(input.Base64EncordedGzipTsv))
                ) && 
                (
                    this.Caption == input.Caption ||
                    (this.Caption != null &&
                    this.Caption.Equals(input.Caption))
                ) && 
                (
                    this.CreatedDateTime == input.CreatedDateTime ||
                    (this.CreatedDateTime != null &&
                    this.CreatedDateTime.Equals(input.CreatedDateTime))
                ) && 
                (
                    this.Description == input.Description ||
                    (this.Description != null &&
                    this.Description.Equals(input.Description))
                ) && 
                (
                    this.FieldItemKey == input.FieldItemKey ||
                    (this.FieldItemKey != null &&
                    this.FieldItemKey.Equals(input.FieldItemKey))
                ) && 
                (
                    this.FieldName == input.FieldName ||
                    (this.FieldName != null &&
                    this.FieldName.Equals(input.FieldName))
                ) && 
                (
                    this.GeoInfoKey == input.GeoInfoKey ||
                    (this.GeoInfoKey != null &&
                    this.GeoInfoKey.Equals(input.GeoInfoKey))
                ) && 
                (
                    this.GuidanceInterval == input.GuidanceInterval ||
                    (this.GuidanceInterval != null &&
                    this.GuidanceInterval.Equals(input.GuidanceInterval))
                ) && 
                (
                    this.ImplementLeftWorkWidth == input.ImplementLeftWorkWidth ||
                    (this.ImplementLeftWorkWidth != null &&
                    this.ImplementLeftWorkWidth.Equals(input.ImplementLeftWorkWidth))
                ) && 
                (
                    this.ImplementRightWorkWidth == input.ImplementRightWorkWidth ||
                    (this.ImplementRightWorkWidth != null &&
                    this.ImplementRightWorkWidth.Equals(input.ImplementRightWorkWidth))
                ) && 
                (
                    this.LastModifiedDateTime == input.LastModifiedDateTime ||
                    (this.LastModifiedDateTime != null &&
                    this.LastModifiedDateTime.Equals(input.LastModifiedDateTime))
                ) && 
                (
                    this.Length == input.Length ||
                    (this.Length != null &&
                    this.Length.Equals(input.Length))
                ) && 
                (
                    this.MaxSideOffset == input.MaxSideOffset ||
                    (this.MaxSideOffset != null &&
                    this.MaxSideOffset.Equals(input.MaxSideOffset))
                ) && 
                (
                    this.MetaDataUpdatedAt == input.MetaDataUpdatedAt ||
                    (this.MetaDataUpdatedAt != null &&
                    this.MetaDataUpdatedAt.Equals(input.MetaDataUpdatedAt))
                ) && 
                (
                    this.MinSideOffset == input.MinSideOffset ||
                    (this.MinSideOffset != null &&
                    this.MinSideOffset.Equals(input.MinSideOffset))
                ) && 
                (
                    this.Name == input.Name ||
                    (this.Name != null &&
                    this.Name.Equals(input.Name))
                ) && 
                (
                    this.RefDirection == input.RefDirection ||
                    (this.RefDirection != null &&
                    this.RefDirection.Equals(input.RefDirection))
                ) && 
                (
                    this.RefDirectionTrim == input.RefDirectionTrim ||
                    (this.RefDirectionTrim != null &&
                    this.RefDirectionTrim.Equals(input.RefDirectionTrim))
                ) && 
                (
                    this.RefLineEndIndex == input.RefLineEndIndex ||
                    (this.RefLineEndIndex != null &&
                    this.RefLineEndIndex.Equals(input.RefLineEndIndex))
                ) && 
                (
                    this.RefLineStartIndex == input.RefLineStartIndex ||
                    (this.RefLineStartIndex != null &&
                    this.RefLineStartIndex.Equals(input.RefLineStartIndex))
                ) && 
                (
                    this.RefLineType == input.RefLineType ||
                    (this.RefLineType != null &&
                    this.RefLineType.Equals(input.RefLineType))
                ) && 
                (
                    this.RefPointTrimX == input.RefPointTrimX ||
                    (this.RefPointTrimX != null &&
                    this.RefPointTrimX.Equals(input.RefPointTrimX))
                ) && 
                (
                    this.RefPointTrimY == input.RefPointTrimY ||
                    (this.RefPointTrimY != null &&
                    this.RefPointTrimY.Equals(input.RefPointTrimY))
                ) && 
                (
                    this.RefPointTrimZ == input.RefPointTrimZ ||
                    (this.RefPointTrimZ != null &&
                    this.RefPointTrimZ.Equals(input.RefPointTrimZ))
                ) && 
                (
                    this.ShapeMaxUtmPointJson == input.ShapeMaxUtmPointJson ||
                    (this.ShapeMaxUtmPointJson != null &&
                    this.ShapeMaxUtmPointJson.Equals(input.ShapeMaxUtmPointJson))
                ) && 
                (
                    this.ShapeMinUtmPointJson == input.ShapeMinUtmPointJson ||
                    (this.ShapeMinUtmPointJson != null &&
                    this.ShapeMinUtmPointJson.Equals(input.ShapeMinUtmPointJson))
                ) && 
                (
                    this.SightPointOffsetX == input.SightPointOffsetX ||
                    (this.SightPointOffsetX != null &&
                    this.SightPointOffsetX.Equals(input.SightPointOffsetX))
                ) && 
                (
                    this.SightPointOffsetY == input.SightPointOffsetY ||
                    (this.SightPointOffsetY != null &&
                    this.SightPointOffsetY.Equals(input.SightPointOffsetY))
                ) && 
                (
                    this.SightPointOffsetZ == input.SightPointOffsetZ ||
                    (this.SightPointOffsetZ != null &&
                    this.SightPointOffsetZ.Equals(input.SightPointOffsetZ))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Unchecked wrapping is intended: with 29 fields the running product passes the int
            // range after a few steps, and a checked build would otherwise throw OverflowException
            // here.
            unchecked // Overflow is fine, just wrap
            {
                // A null field adds nothing to the hash, so an all-null request hashes to 41, and
                // a request with only Caption set hashes to 41 * 59 + Caption's hash, which is
                // 2419 plus that hash. Equal requests therefore always get equal hashes, because
                // Equals also treats null as matching only null.
                int hashCode = 41;
                // String hashes can differ between processes on .NET Core, so this value must not
                // be stored or sent elsewhere. Every property is settable, so changing one after
                // the object is placed in a HashSet or used as a dictionary key makes it
                // unfindable there.
                if (this.Base64EncordedGzipTsv != null)
                    hashCode = hashCode * 59 + this.Base64EncordedGzipTsv.GetHashCode();
                if (this.Caption != null)
                    hashCode = hashCode * 59 + this.Caption.GetHashCode();
                if (this.CreatedDateTime != null)
                    hashCode = hashCode * 59 + this.CreatedDateTime.GetHashCode();
                if (this.Description != null)
                    hashCode = hashCode * 59 + this.Description.GetHashCode();
                if (this.FieldItemKey != null)
                    hashCode = hashCode * 59 + this.FieldItemKey.GetHashCode();
                if (this.FieldName != null)
                    hashCode = hashCode * 59 + this.FieldName.GetHashCode();
                if (this.GeoInfoKey != null)
                    hashCode = hashCode * 59 + this.GeoInfoKey.GetHashCode();
                // Nullable doubles hash through their boxed value. NaN hashes consistently, which
                // matches the Equals step that treats NaN as equal to NaN.
                if (this.GuidanceInterval != null)
                    hashCode = hashCode * 59 + this.GuidanceInterval.GetHashCode();
                if (this.ImplementLeftWorkWidth != null)
                    hashCode = hashCode * 59 + this.ImplementLeftWorkWidth.GetHashCode();
                if (this.ImplementRightWorkWidth != null)
                    hashCode = hashCode * 59 + this.ImplementRightWorkWidth.GetHashCode();
                if (this.LastModifiedDateTime != null)
                    hashCode = hashCode * 59 + this.LastModifiedDateTime.GetHashCode();
                if (this.Length != null)
                    hashCode = hashCode * 59 + this.Length.GetHashCode();
                if (this.MaxSideOffset != null)
                    hashCode = hashCode * 59 + this.MaxSideOffset.GetHashCode();
                if (this.MetaDataUpdatedAt != null)
                    hashCode = hashCode * 59 + this.MetaDataUpdatedAt.GetHashCode();
                if (this.MinSideOffset != null)
                    hashCode = hashCode * 59 + this.MinSideOffset.GetHashCode();
                if (this.Name != null)
                    hashCode = hashCode * 59 + this.Name.GetHashCode();
                if (this.RefDirection != null)
                    hashCode = hashCode * 59 + this.RefDirection.GetHashCode();
                if (this.RefDirectionTrim != null)
                    hashCode = hashCode * 59 + this.RefDirectionTrim.GetHashCode();
                if (this.RefLineEndIndex != null)
                    hashCode = hashCode * 59 + this.RefLineEndIndex.GetHashCode();
                if (this.RefLineStartIndex != null)
                    hashCode = hashCode * 59 + this.RefLineStartIndex.GetHashCode();
                if (this.RefLineType != null)
                    hashCode = hashCode * 59 + this.RefLineType.GetHashCode();
                if (this.RefPointTrimX != null)
                    hashCode = hashCode * 59 + this.RefPointTrimX.GetHashCode();
                if (this.RefPointTrimY != null)
                    hashCode = hashCode * 59 + this.RefPointTrimY.GetHashCode();
                if (this.RefPointTrimZ != null)
                    hashCode = hashCode * 59 + this.RefPointTrimZ.GetHashCode();
                if (this.ShapeMaxUtmPointJson != null)
                    hashCode = hashCode * 59 + this.ShapeMaxUtmPointJson.GetHashCode();
                if (this.ShapeMinUtmPointJson != null)
                    hashCode = hashCode * 59 + this.ShapeMinUtmPointJson.GetHashCode();
                if (this.SightPointOffsetX != null)
                    hashCode = hashCode * 59 + this.SightPointOffsetX.GetHashCode();
                if (this.SightPointOffsetY != null)
                    hashCode = hashCode * 59 + this.SightPointOffsetY.GetHashCode();
                if (this.SightPointOffsetZ != null)
                    hashCode = hashCode * 59 + this.SightPointOffsetZ.GetHashCode();
                return hashCode;
            }
        }
    }
}
