/*
 * Carries a small set of sign-up fields: email, nickname and locale settings, with no password
 * field. The constructor copies its optional arguments without checks, and each property is
 * serialized under its camelCase name only while it is non-null.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// SimpleSignUpRequest
    /// </summary>
    [DataContract]
    public partial class SimpleSignUpRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleSignUpRequest" /> class.
        /// </summary>
        public SimpleSignUpRequest(string email = default(string), string language = default(string), string nickname = default(string), string region = default(string), string zoneinfo = default(string))
        {
            // Email stays null if it is not passed and is then absent from the output; nothing
            // here requires it to be set.
            this.Email = email;
            this.Language = language;
            this.Nickname = nickname;
            this.Region = region;
            this.Zoneinfo = zoneinfo;
        }

        [DataMember(Name="email", EmitDefaultValue=false)]
        public string Email { get; set; }

        [DataMember(Name="language", EmitDefaultValue=false)]
        public string Language { get; set; }

        [DataMember(Name="nickname", EmitDefaultValue=false)]
        public string Nickname { get; set; }

        [DataMember(Name="region", EmitDefaultValue=false)]
        public string Region { get; set; }

        [DataMember(Name="zoneinfo", EmitDefaultValue=false)]
        public string Zoneinfo { get; set; }
    }
}
