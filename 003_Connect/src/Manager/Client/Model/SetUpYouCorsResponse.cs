using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// SetUpYouCorsResponse
    /// </summary>
    [DataContract]
    public partial class SetUpYouCorsResponse
    {
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        public virtual string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
