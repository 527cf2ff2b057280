/*
 * Holds a metadata update: a caption, a name, a timestamp string and a map of string properties.
 * Each value is written under its DataMember key and omitted when null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// UpdateMetaDataRequest
    /// </summary>
    [DataContract]
    public partial class UpdateMetaDataRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateMetaDataRequest" /> class.
        /// </summary>
        public UpdateMetaDataRequest(string caption = default(string), string metaDataUpdatedAt = default(string), Dictionary<string, string> properties = default(Dictionary<string, string>), string name = default(string))
        {
            this.Caption = caption;
            this.MetaDataUpdatedAt = metaDataUpdatedAt;
            // The dictionary is stored by reference, not copied. Changes the caller makes to it
            // after construction therefore appear when the request is serialized. An empty
            // dictionary, unlike null, is still written.
            this.Properties = properties;
            this.Name = name;
        }

        [DataMember(Name="caption", EmitDefaultValue=false)]
        public string Caption { get; set; }

        [DataMember(Name="metaDataUpdatedAt", EmitDefaultValue=false)]
        public string MetaDataUpdatedAt { get; set; }

        [DataMember(Name="properties", EmitDefaultValue=false)]
        public Dictionary<string, string> Properties { get; set; }

        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }
    }
}
