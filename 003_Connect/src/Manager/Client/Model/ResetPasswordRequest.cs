using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// ResetPasswordRequest
    /// </summary>
    [DataContract]
    public partial class ResetPasswordRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordRequest" /> class.
        /// </summary>
        public ResetPasswordRequest(string email = default(string))
        {
            this.Email = email;
        }

        [DataMember(Name="email", EmitDefaultValue=false)]
        public string Email { get; set; }
    }
}
