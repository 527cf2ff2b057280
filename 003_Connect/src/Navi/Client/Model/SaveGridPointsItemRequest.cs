/*
 * A plain data model for a save-grid-points request: every value is optional, set through the
 * constructor's named arguments or the public setters, and never checked or converted. The
 * DataContract and DataMember attributes give each member a camelCase wire name, and
 * EmitDefaultValue=false asks serializers that honor these attributes to leave out members still
 * at null. ToJson sends the object through Newtonsoft.Json for transport, and ToString gives a
 * readable dump for logs. Equals and GetHashCode compare all members by value, so two separately
 * built requests with the same contents are equal and hash alike.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{ 
    /// <summary>
    /// Because the class carries DataContract, serializers that honor it include only the members
    /// marked DataMember and use each Name given there instead of the C# property name, so renaming
    /// a property does not change the wire format but changing a Name does.
    /// </summary>
    [DataContract]
        public class SaveGridPointsItemRequest :  IEquatable<SaveGridPointsItemRequest>
    { 

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveGridPointsItemRequest" /> class.
        /// </summary>
        /// <param name="base64EncordedGzipTsv">Base64EncordedGzipTsv.</param>
        /// <param name="caption">Caption.</param>
        /// <param name="columnSize">ColumnSize.</param>
        /// <param name="createdDateTime">CreatedDateTime.</param>
        /// <param name="description">Description.</param>
        /// <param name="fieldItemKey">FieldItemKey.</param>
        /// <param name="fieldName">FieldName.</param>
        /// <param name="geoInfoKey">GeoInfoKey.</param>
        /// <param name="gridDirection">GridDirection.</param>
        /// <param name="gridSizeX">GridSizeX.</param>
        /// <param name="gridSizeY">GridSizeY.</param>
        /// <param name="gridSizeZ">GridSizeZ.</param>
        /// <param name="lastModifiedDateTime">LastModifiedDateTime.</param>
        /// <param name="maxSideOffset">MaxSideOffset.</param>
        /// <param name="metaDataUpdatedAt">MetaDataUpdatedAt.</param>
        /// <param name="minSideOffset">MinSideOffset.</param>
        /// <param name="name">Name.</param>
        /// <param name="refDirection">RefDirection.</param>
        /// <param name="rowSize">RowSize.</param>
        /// <param name="shapeMaxUtmPointJson">ShapeMaxUtmPointJson.</param>
        /// <param name="shapeMinUtmPointJson">ShapeMinUtmPointJson.</param>
        public SaveGridPointsItemRequest(string base64EncordedGzipTsv = null, string caption = null, int? columnSize = null, string createdDateTime = null, string description = null, string fieldItemKey = null, string fieldName = null, string geoInfoKey = null, double? gridDirection = null, double? gridSizeX = null, double? gridSizeY = null, double? gridSizeZ = null, string lastModifiedDateTime = null, double? maxSideOffset = null, string metaDataUpdatedAt = null, double? minSideOffset = null, string name = null, double? refDirection = null, int? rowSize = null, string shapeMaxUtmPointJson = null, string shapeMinUtmPointJson = null)
        {
            // Every parameter defaults to null, so a caller can name only what it needs, for
            // example new SaveGridPointsItemRequest(name: "a", rowSize: 3), and all other members
            // stay null. The payload string is stored exactly as passed: this class performs no
            // Base64 encoding or gzip compression, so the caller must supply text that is already
            // encoded.
            this.Base64EncordedGzipTsv = base64EncordedGzipTsv;
            this.Caption = caption;
            // ColumnSize and RowSize are nullable ints, so null (not sent) stays distinct from 0,
            // and nothing here checks the range, so negative counts pass through unchanged.
            this.ColumnSize = columnSize;
            // The timestamp members CreatedDateTime, LastModifiedDateTime and MetaDataUpdatedAt
            // are kept as strings, so no date parsing or format check happens here and any text is
            // accepted.
            this.CreatedDateTime = createdDateTime;
            this.Description = description;
            this.FieldItemKey = fieldItemKey;
            this.FieldName = fieldName;
            this.GeoInfoKey = geoInfoKey;
            // The direction, grid size and side-offset members are nullable doubles; null means
            // the value is absent, which is separate from 0.0, and no unit or bounds checks are
            // applied.
            this.GridDirection = gridDirection;
            this.GridSizeX = gridSizeX;
            this.GridSizeY = gridSizeY;
            this.GridSizeZ = gridSizeZ;
            this.LastModifiedDateTime = lastModifiedDateTime;
            this.MaxSideOffset = maxSideOffset;
            this.MetaDataUpdatedAt = metaDataUpdatedAt;
            this.MinSideOffset = minSideOffset;
            this.Name = name;
            this.RefDirection = refDirection;
            this.RowSize = rowSize;
            // The shape point members hold JSON text as opaque strings; they are not parsed or
            // validated, and under JSON serialization they are written as string values rather
            // than as nested objects.
            this.ShapeMaxUtmPointJson = shapeMaxUtmPointJson;
            this.ShapeMinUtmPointJson = shapeMinUtmPointJson;
        }
        
        /// <summary>
        /// Gets or Sets Base64EncordedGzipTsv
        /// </summary>
        [DataMember(Name="base64EncordedGzipTsv", EmitDefaultValue=false)]
        public string Base64EncordedGzipTsv { get; set; }

        /// <summary>
        /// Gets or Sets Caption
        /// </summary>
        [DataMember(Name="caption", EmitDefaultValue=false)]
        public string Caption { get; set; }

        /// <summary>
        /// Gets or Sets ColumnSize
        /// </summary>
        [DataMember(Name="columnSize", EmitDefaultValue=false)]
        public int? ColumnSize { get; set; }

        /// <summary>
        /// Gets or Sets CreatedDateTime
        /// </summary>
        [DataMember(Name="createdDateTime", EmitDefaultValue=false)]
        public string CreatedDateTime { get; set; }

        /// <summary>
        /// Gets or Sets Description
        /// </summary>
        [DataMember(Name="description", EmitDefaultValue=false)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or Sets FieldItemKey
        /// </summary>
        [DataMember(Name="fieldItemKey", EmitDefaultValue=false)]
        public string FieldItemKey { get; set; }

        /// <summary>
        /// Gets or Sets FieldName
        /// </summary>
        [DataMember(Name="fieldName", EmitDefaultValue=false)]
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or Sets GeoInfoKey
        /// </summary>
        [DataMember(Name="geoInfoKey", EmitDefaultValue=false)]
        public string GeoInfoKey { get; set; }

        /// <summary>
        /// Gets or Sets GridDirection
        /// </summary>
        [DataMember(Name="gridDirection", EmitDefaultValue=false)]
        public double? GridDirection { get; set; }

        /// <summary>
        /// Gets or Sets GridSizeX
        /// </summary>
        [DataMember(Name="gridSizeX", EmitDefaultValue=false)]
        public double? GridSizeX { get; set; }

        /// <summary>
        /// Gets or Sets GridSizeY
        /// </summary>
        [DataMember(Name="gridSizeY", EmitDefaultValue=false)]
        public double? GridSizeY { get; set; }

        /// <summary>
        /// Gets or Sets GridSizeZ
        /// </summary>
        [DataMember(Name="gridSizeZ", EmitDefaultValue=false)]
        public double? GridSizeZ { get; set; }

        /// <summary>
        /// Gets or Sets LastModifiedDateTime
        /// </summary>
        [DataMember(Name="lastModifiedDateTime", EmitDefaultValue=false)]
        public string LastModifiedDateTime { get; set; }

        /// <summary>
        /// Gets or Sets MaxSideOffset
        /// </summary>
        [DataMember(Name="maxSideOffset", EmitDefaultValue=false)]
        public double? MaxSideOffset { get; set; }

        /// <summary>
        /// Gets or Sets MetaDataUpdatedAt
        /// </summary>
        [DataMember(Name="metaDataUpdatedAt", EmitDefaultValue=false)]
        public string MetaDataUpdatedAt { get; set; }

        /// <summary>
        /// Gets or Sets MinSideOffset
        /// </summary>
        [DataMember(Name="minSideOffset", EmitDefaultValue=false)]
        public double? MinSideOffset { get; set; }

        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets RefDirection
        /// </summary>
        [DataMember(Name="refDirection", EmitDefaultValue=false)]
        public double? RefDirection { get; set; }

        /// <summary>
        /// Gets or Sets RowSize
        /// </summary>
        [DataMember(Name="rowSize", EmitDefaultValue=false)]
        public int? RowSize { get; set; }

        /// <summary>
        /// Gets or Sets ShapeMaxUtmPointJson
        /// </summary>
        [DataMember(Name="shapeMaxUtmPointJson", EmitDefaultValue=false)]
        public string ShapeMaxUtmPointJson { get; set; }

        /// <summary>
        /// Gets or Sets ShapeMinUtmPointJson
        /// </summary>
        [DataMember(Name="shapeMinUtmPointJson", EmitDefaultValue=false)]
        public string ShapeMinUtmPointJson { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // The dump has one "  Name: value" line per member between a header line and a closing
            // brace, in declaration order, which gives a fixed layout that is easy to diff in
            // logs.
            var sb = new StringBuilder();
            sb.Append("class SaveGridPointsItemRequest {\n");
            // The full payload string is appended as is, so the dump can be very long when a large
            // grid is attached.
            sb.Append("  Base64EncordedGzipTsv: ").Append(Base64EncordedGzipTsv).Append("\n");
            sb.Append("  Caption: ").Append(Caption).Append("\n");
            // ColumnSize has no StringBuilder overload of its own, so it is boxed and goes through
            // Append(object); a null value appends nothing and leaves "  ColumnSize: " followed
            // directly by the newline.
            sb.Append("  ColumnSize: ").Append(ColumnSize).Append("\n");
            sb.Append("  CreatedDateTime: ").Append(CreatedDateTime).Append("\n");
            sb.Append("  Description: ").Append(Description).Append("\n");
            sb.Append("  FieldItemKey: ").Append(FieldItemKey).Append("\n");
            sb.Append("  FieldName: ").Append(FieldName).Append("\n");
            sb.Append("  GeoInfoKey: ").Append(GeoInfoKey).Append("\n");
            // The double members are formatted by their own ToString under the current culture, so
            // a grid direction of 1.5 may print as "1,5" on some machines; this text is for
            // reading only, not for parsing back.
            sb.Append("  GridDirection: ").Append(GridDirection).Append("\n");
            sb.Append("  GridSizeX: ").Append(GridSizeX).Append("\n");
            sb.Append("  GridSizeY: ").Append(GridSizeY).Append("\n");
            sb.Append("  GridSizeZ: ").Append(GridSizeZ).Append("\n");
            sb.Append("  LastModifiedDateTime: ").Append(LastModifiedDateTime).Append("\n");
            sb.Append("  MaxSideOffset: ").Append(MaxSideOffset).Append("\n");
            sb.Append("  MetaDataUpdatedAt: ").Append(MetaDataUpdatedAt).Append("\n");
            sb.Append("  MinSideOffset: ").Append(MinSideOffset).Append("\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            sb.Append("  RefDirection: ").Append(RefDirection).Append("\n");
            sb.Append("  RowSize: ").Append(RowSize).Append("\n");
            sb.Append("  ShapeMaxUtmPointJson: ").Append(ShapeMaxUtmPointJson).Append("\n");
            sb.Append("  ShapeMinUtmPointJson: ").Append(ShapeMinUtmPointJson).Append("\n");
            // The closing brace line ends in "\n" like every member line, so the returned string
            // always ends with a newline.
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // JsonConvert honors the DataContract attributes, so the output uses the camelCase
            // names and, with EmitDefaultValue=false, leaves out members that are null; for
            // example, a request with only Name "a" set serializes to an object with a single
            // "name" property. The method is virtual so derived types can change the format.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast yields null for null or for an object of an unrelated type, and the
            // typed overload then returns false; an instance of a derived class passes the cast
            // and is compared on these members only.
            return this.Equals(input as SaveGridPointsItemRequest);
        }

        /// <summary>
        /// Returns true if SaveGridPointsItemRequest instances are equal
        /// </summary>
        /// <param name="input">Instance of SaveGridPointsItemRequest to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(SaveGridPointsItemRequest input)
        {
            // A null argument is never equal, even when every member of this instance is null.
            if (input == null)
                return false;

            // For each member the first test, ==, succeeds when both sides are null or the values
            // match (for strings this is ordinal and case-sensitive, so "A" and "a" differ). The
            // second test covers the remaining case where this side is non-null. For example,
            // Caption "x" against null fails ==, and then "x".Equals(null) is false, so the whole
            // result is false. For doubles, NaN == NaN is false but double's Equals treats NaN as
            // equal to NaN, so two NaN grid sizes still compare equal through the second clause.
            // Comparisons are exact with no tolerance, so 0.1 + 0.2 and 0.3 are unequal.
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
                    this.ColumnSize == input.ColumnSize ||
                    (this.ColumnSize != null &&
                    this.ColumnSize.Equals(input.ColumnSize))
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
                    this.GridDirection == input.GridDirection ||
                    (this.GridDirection != null &&
                    this.GridDirection.Equals(input.GridDirection))
                ) && 
                (
                    this.GridSizeX == input.GridSizeX ||
                    (this.GridSizeX != null &&
                    this.GridSizeX.Equals(input.GridSizeX))
                ) && 
                (
                    this.GridSizeY == input.GridSizeY ||
                    (this.GridSizeY != null &&
                    this.GridSizeY.Equals(input.GridSizeY))
                ) && 
                (
                    this.GridSizeZ == input.GridSizeZ ||
                    (this.GridSizeZ != null &&
                    this.GridSizeZ.Equals(input.GridSizeZ))
                ) && 
                (
                    this.LastModifiedDateTime == input.LastModifiedDateTime ||
                    (this.LastModifiedDateTime != null &&
                    this.LastModifiedDateTime.Equals(input.LastModifiedDateTime))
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
                    this.RowSize == input.RowSize ||
                    (this.RowSize != null &&
                    this.RowSize.Equals(input.RowSize))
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
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // unchecked makes the repeated multiplication wrap on int overflow instead of
            // throwing, even when the project compiles in a checked context.
            unchecked // Overflow is fine, just wrap
            {
                // The hash starts at 41, and each non-null member in declaration order folds in as
                // hash * 59 + memberHash. With every member null the result is 41; with only one
                // member set whose hash is h, it is 41 * 59 + h = 2419 + h. Because the members
                // are mutable, changing one after the object has been stored as a key in a
                // dictionary or hash set changes its hash and makes it unfindable.
                int hashCode = 41;
                // Each member is tested for null before its GetHashCode call, and a null member
                // contributes nothing at all. Because of this, two objects whose only set members
                // are Caption "x" and Name "x" respectively can share a hash; Equals still tells
                // them apart.
                if (this.Base64EncordedGzipTsv != null)
                    hashCode = hashCode * 59 + this.Base64EncordedGzipTsv.GetHashCode();
                if (this.Caption != null)
                    hashCode = hashCode * 59 + this.Caption.GetHashCode();
                if (this.ColumnSize != null)
                    hashCode = hashCode * 59 + this.ColumnSize.GetHashCode();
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
                // The double hashes come from the underlying double values, so two NaN members
                // hash alike, which is consistent with Equals treating them as equal.
                if (this.GridDirection != null)
                    hashCode = hashCode * 59 + this.GridDirection.GetHashCode();
                if (this.GridSizeX != null)
                    hashCode = hashCode * 59 + this.GridSizeX.GetHashCode();
                if (this.GridSizeY != null)
                    hashCode = hashCode * 59 + this.GridSizeY.GetHashCode();
                if (this.GridSizeZ != null)
                    hashCode = hashCode * 59 + this.GridSizeZ.GetHashCode();
                if (this.LastModifiedDateTime != null)
                    hashCode = hashCode * 59 + this.LastModifiedDateTime.GetHashCode();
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
                if (this.RowSize != null)
                    hashCode = hashCode * 59 + this.RowSize.GetHashCode();
                if (this.ShapeMaxUtmPointJson != null)
                    hashCode = hashCode * 59 + this.ShapeMaxUtmPointJson.GetHashCode();
                if (this.ShapeMinUtmPointJson != null)
                    hashCode = hashCode * 59 + this.ShapeMinUtmPointJson.GetHashCode();
                // Equal objects have the same null pattern and equal values member by member, so
                // they pass through the same fold and produce the same hash, which keeps the
                // Equals and GetHashCode contract.
                return hashCode;
            }
        }
    }
}
