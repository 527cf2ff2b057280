using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// CreateClientRequest
    /// </summary>
    [DataContract]
    public partial class CreateClientRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateClientRequest" /> class.
        /// </summary>
        public CreateClientRequest(string password = default(string))
        {
            this.Password = password;
        }

        [DataMember(Name="password", EmitDefaultValue=false)]
        public string Password { get; set; }
    }
}
