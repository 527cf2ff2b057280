using System;
using System.Runtime.Serialization;

namespace Connect.Sync.Client.Model
{
    /// <summary>
    /// Setting
    /// </summary>
    [DataContract]
    public partial class Setting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Setting" /> class.
        /// </summary>
        public Setting(string json = default(string))
        {
            this.Json = json;
        }

        [DataMember(Name="json", EmitDefaultValue=false)]
        public string Json { get; set; }
    }
}
