/*
 * Holds eleven optional members of a field item request as a data contract: area and length
 * numbers, name and caption, a geo info key, three timestamp strings, two shape point strings and
 * Base64EncordedGzipTsv. The constructor copies each argument into its property, and any member
 * left null is omitted from the serialized request.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// SaveFieldItemRequest
    /// </summary>
    [DataContract]
    public partial class SaveFieldItemRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveFieldItemRequest" /> class.
        /// </summary>
        public SaveFieldItemRequest(double? area = default(double?), string base64EncordedGzipTsv = default(string), string caption = default(string), string createdDateTime = default(string), string geoInfoKey = default(string), string lastModifiedDateTime = default(string), double? length = default(double?), string metaDataUpdatedAt = default(string), string name = default(string), string shapeMaxUtmPointJson = default(string), string shapeMinUtmPointJson = default(string))
        {
            // All arguments default to null; an area of 0.0 is still written, since only null
            // counts as the default for double?.
            this.Area = area;
            this.Base64EncordedGzipTsv = base64EncordedGzipTsv;
            this.Caption = caption;
            this.CreatedDateTime = createdDateTime;
            this.GeoInfoKey = geoInfoKey;
            this.LastModifiedDateTime = lastModifiedDateTime;
            this.Length = length;
            this.MetaDataUpdatedAt = metaDataUpdatedAt;
            this.Name = name;
            this.ShapeMaxUtmPointJson = shapeMaxUtmPointJson;
            this.ShapeMinUtmPointJson = shapeMinUtmPointJson;
        }

        [DataMember(Name="area", EmitDefaultValue=false)]
        public double? Area { get; set; }

        /// <summary>
        /// Base64EncordedGzipTsv is one string stored exactly as given; this class neither encodes
        /// nor checks its content, so callers must supply it ready to send.
        /// </summary>
        [DataMember(Name="base64EncordedGzipTsv", EmitDefaultValue=false)]
        public string Base64EncordedGzipTsv { get; set; }

        [DataMember(Name="caption", EmitDefaultValue=false)]
        public string Caption { get; set; }

        [DataMember(Name="createdDateTime", EmitDefaultValue=false)]
        public string CreatedDateTime { get; set; }

        [DataMember(Name="geoInfoKey", EmitDefaultValue=false)]
        public string GeoInfoKey { get; set; }

        [DataMember(Name="lastModifiedDateTime", EmitDefaultValue=false)]
        public string LastModifiedDateTime { get; set; }

        [DataMember(Name="length", EmitDefaultValue=false)]
        public double? Length { get; set; }

        [DataMember(Name="metaDataUpdatedAt", EmitDefaultValue=false)]
        public string MetaDataUpdatedAt { get; set; }

        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }

        /// <summary>
        /// The two shape point members are strings, so any text set here is written as a quoted,
        /// escaped JSON string rather than as a nested object.
        /// </summary>
        [DataMember(Name="shapeMaxUtmPointJson", EmitDefaultValue=false)]
        public string ShapeMaxUtmPointJson { get; set; }

        [DataMember(Name="shapeMinUtmPointJson", EmitDefaultValue=false)]
        public string ShapeMinUtmPointJson { get; set; }
    }
}
