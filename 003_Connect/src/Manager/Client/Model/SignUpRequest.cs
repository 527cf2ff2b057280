/*
 * Collects sign-up fields: email, password, nickname, language, region, zoneinfo, a news opt-in
 * flag and a metadata dictionary. The constructor copies each optional argument into its property
 * without checks. Serialization through the data-contract attributes uses the camelCase names and
 * skips any property that is null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// SignUpRequest
    /// </summary>
    [DataContract]
    public partial class SignUpRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignUpRequest" /> class.
        /// </summary>
        public SignUpRequest(string email = default(string), string language = default(string), Dictionary<string, Object> metadata = default(Dictionary<string, Object>), string nickname = default(string), string password = default(string), string region = default(string), bool? sendMeNews = default(bool?), string zoneinfo = default(string))
        {
            this.Email = email;
            this.Language = language;
            // Metadata is stored by reference rather than copied.
            this.Metadata = metadata;
            this.Nickname = nickname;
            this.Password = password;
            this.Region = region;
            // SendMeNews is nullable, so its default for omission is null. A value of false is
            // still written as false, and only an unset flag is dropped.
            this.SendMeNews = sendMeNews;
            this.Zoneinfo = zoneinfo;
        }

        [DataMember(Name="email", EmitDefaultValue=false)]
        public string Email { get; set; }

        [DataMember(Name="language", EmitDefaultValue=false)]
        public string Language { get; set; }

        [DataMember(Name="metadata", EmitDefaultValue=false)]
        public Dictionary<string, Object> Metadata { get; set; }

        [DataMember(Name="nickname", EmitDefaultValue=false)]
        public string Nickname { get; set; }

        [DataMember(Name="password", EmitDefaultValue=false)]
        public string Password { get; set; }

        [DataMember(Name="region", EmitDefaultValue=false)]
        public string Region { get; set; }

        [DataMember(Name="sendMeNews", EmitDefaultValue=false)]
        public bool? SendMeNews { get; set; }

        /// <summary>
        /// The wire name is zoneinfo in all lower case, matching the constructor argument rather
        /// than the Zoneinfo property.
        /// </summary>
        [DataMember(Name="zoneinfo", EmitDefaultValue=false)]
        public string Zoneinfo { get; set; }
    }
}
