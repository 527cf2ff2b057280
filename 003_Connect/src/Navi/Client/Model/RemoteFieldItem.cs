/*
 * Carries one field item as a data contract of nine optional members: text and timestamp strings,
 * a nullable deleted flag and a nested GeoInfoUrl. Only the DataMember properties are serialized,
 * each under its camelCase key, and any member still null is dropped from the output.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// RemoteFieldItem
    /// </summary>
    [DataContract]
    public partial class RemoteFieldItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteFieldItem" /> class.
        /// </summary>
        public RemoteFieldItem(string caption = default(string), string createdDateTime = default(string), bool? deleted = default(bool?), string geoInfoKey = default(string), GeoInfoUrl geoInfoUrl = default(GeoInfoUrl), string lastModifiedDateTime = default(string), string metaDataUpdatedAt = default(string), string name = default(string), string username = default(string))
        {
            // All nine arguments default to null, so a call that names only some of them leaves
            // the rest unset and absent when serialized.
            this.Caption = caption;
            this.CreatedDateTime = createdDateTime;
            this.Deleted = deleted;
            this.GeoInfoKey = geoInfoKey;
            this.GeoInfoUrl = geoInfoUrl;
            this.LastModifiedDateTime = lastModifiedDateTime;
            this.MetaDataUpdatedAt = metaDataUpdatedAt;
            this.Name = name;
            this.Username = username;
        }

        [DataMember(Name="caption", EmitDefaultValue=false)]
        public string Caption { get; set; }

        [DataMember(Name="createdDateTime", EmitDefaultValue=false)]
        public string CreatedDateTime { get; set; }

        /// <summary>
        /// Because the default of bool? is null, not false, an explicit false is still written as
        /// deleted: false; only null is omitted.
        /// </summary>
        [DataMember(Name="deleted", EmitDefaultValue=false)]
        public bool? Deleted { get; set; }

        [DataMember(Name="geoInfoKey", EmitDefaultValue=false)]
        public string GeoInfoKey { get; set; }

        /// <summary>
        /// Serialized as a nested object with its own url key; a null value drops the whole
        /// geoInfoUrl key.
        /// </summary>
        [DataMember(Name="geoInfoUrl", EmitDefaultValue=false)]
        public GeoInfoUrl GeoInfoUrl { get; set; }

        [DataMember(Name="lastModifiedDateTime", EmitDefaultValue=false)]
        public string LastModifiedDateTime { get; set; }

        [DataMember(Name="metaDataUpdatedAt", EmitDefaultValue=false)]
        public string MetaDataUpdatedAt { get; set; }

        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }

        [DataMember(Name="username", EmitDefaultValue=false)]
        public string Username { get; set; }
    }
}
