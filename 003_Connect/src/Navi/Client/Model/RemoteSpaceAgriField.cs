/*
 * Describes one field as a data contract of five identifier and link strings plus a nested
 * BoundingBox; the constructor copies its six optional arguments into properties, and any property
 * left null is omitted when serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// RemoteSpaceAgriField
    /// </summary>
    [DataContract]
    public partial class RemoteSpaceAgriField
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteSpaceAgriField" /> class.
        /// </summary>
        public RemoteSpaceAgriField(string areaId = default(string), BoundingBox boundingBox = default(BoundingBox), string farmId = default(string), string fieldId = default(string), string localImageUrl = default(string), string sceneId = default(string))
        {
            this.AreaId = areaId;
            this.BoundingBox = boundingBox;
            this.FarmId = farmId;
            this.FieldId = fieldId;
            this.LocalImageUrl = localImageUrl;
            this.SceneId = sceneId;
        }

        [DataMember(Name="areaId", EmitDefaultValue=false)]
        public string AreaId { get; set; }

        /// <summary>
        /// The box is written as a nested object whose own null sides are omitted too, so a box
        /// with only east set serializes as a boundingBox object holding just the east key.
        /// </summary>
        [DataMember(Name="boundingBox", EmitDefaultValue=false)]
        public BoundingBox BoundingBox { get; set; }

        [DataMember(Name="farmId", EmitDefaultValue=false)]
        public string FarmId { get; set; }

        [DataMember(Name="fieldId", EmitDefaultValue=false)]
        public string FieldId { get; set; }

        /// <summary>
        /// The local image URL is a plain string; no URL format is checked here.
        /// </summary>
        [DataMember(Name="localImageUrl", EmitDefaultValue=false)]
        public string LocalImageUrl { get; set; }

        [DataMember(Name="sceneId", EmitDefaultValue=false)]
        public string SceneId { get; set; }
    }
}
