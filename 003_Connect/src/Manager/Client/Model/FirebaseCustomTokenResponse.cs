using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// FirebaseCustomTokenResponse
    /// </summary>
    [DataContract]
    public partial class FirebaseCustomTokenResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FirebaseCustomTokenResponse" /> class.
        /// </summary>
        public FirebaseCustomTokenResponse(string customToken = default(string))
        {
            this.CustomToken = customToken;
        }

        [DataMember(Name="customToken", EmitDefaultValue=false)]
        public string CustomToken { get; set; }
    }
}
