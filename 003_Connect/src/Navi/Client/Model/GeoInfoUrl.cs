using System;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// GeoInfoUrl
    /// </summary>
    [DataContract]
    public partial class GeoInfoUrl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeoInfoUrl" /> class.
        /// </summary>
        public GeoInfoUrl(string url = default(string))
        {
            this.Url = url;
        }

        [DataMember(Name="url", EmitDefaultValue=false)]
        public string Url { get; set; }
    }
}
