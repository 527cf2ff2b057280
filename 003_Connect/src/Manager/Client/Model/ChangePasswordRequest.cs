/*
 * Carries the current and new password for a password change as a JSON body keyed currentPassword
 * and newPassword.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// ChangePasswordRequest
    /// </summary>
    [DataContract]
    public partial class ChangePasswordRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordRequest" /> class.
        /// </summary>
        public ChangePasswordRequest(string currentPassword = default(string), string newPassword = default(string))
        {
            // Neither value is checked here; a null one is left out of the JSON rather than sent
            // as null.
            this.CurrentPassword = currentPassword;
            this.NewPassword = newPassword;
        }

        [DataMember(Name="currentPassword", EmitDefaultValue=false)]
        public string CurrentPassword { get; set; }

        [DataMember(Name="newPassword", EmitDefaultValue=false)]
        public string NewPassword { get; set; }
    }
}
