/*
 * Describes one settings entry by key, with a deleted flag and two timestamps held as long
 * integers. The Sync settings List and Save calls return it, parsed from their JSON response
 * bodies.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Sync.Client.Model
{
    /// <summary>
    /// SettingsInfo
    /// </summary>
    [DataContract]
    public partial class SettingsInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsInfo" /> class.
        /// </summary>
        public SettingsInfo(bool? deleted = default(bool?), string key = default(string), long? lastModifiedDateTimeLong = default(long?), long? metaDataUpdatedAtLong = default(long?))
        {
            this.Deleted = deleted;
            this.Key = key;
            this.LastModifiedDateTimeLong = lastModifiedDateTimeLong;
            this.MetaDataUpdatedAtLong = metaDataUpdatedAtLong;
        }

        /// <summary>
        /// The flag is nullable, so a response without this key leaves it null rather than false.
        /// Callers must tell null apart from false.
        /// </summary>
        [DataMember(Name="deleted", EmitDefaultValue=false)]
        public bool? Deleted { get; set; }

        [DataMember(Name="key", EmitDefaultValue=false)]
        public string Key { get; set; }

        /// <summary>
        /// The long values are stored exactly as received; nothing here converts them.
        /// </summary>
        [DataMember(Name="lastModifiedDateTimeLong", EmitDefaultValue=false)]
        public long? LastModifiedDateTimeLong { get; set; }

        [DataMember(Name="metaDataUpdatedAtLong", EmitDefaultValue=false)]
        public long? MetaDataUpdatedAtLong { get; set; }
    }
}
