/*
 * Describes profile edits (language, nickname, news opt-in and system of units). Because null
 * members are omitted from the JSON, a caller sends only the fields it sets.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// EditUserRequest
    /// </summary>
    [DataContract]
    public partial class EditUserRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditUserRequest" /> class.
        /// </summary>
        public EditUserRequest(string language = default(string), string nickname = default(string), bool? sendMeNews = default(bool?), string systemOfUnits = default(string))
        {
            this.Language = language;
            this.Nickname = nickname;
            this.SendMeNews = sendMeNews;
            this.SystemOfUnits = systemOfUnits;
        }

        [DataMember(Name="language", EmitDefaultValue=false)]
        public string Language { get; set; }

        [DataMember(Name="nickname", EmitDefaultValue=false)]
        public string Nickname { get; set; }

        /// <summary>
        /// As a bool?, null leaves sendMeNews out of the body while false is still written, so the
        /// option can be turned off explicitly.
        /// </summary>
        [DataMember(Name="sendMeNews", EmitDefaultValue=false)]
        public bool? SendMeNews { get; set; }

        [DataMember(Name="systemOfUnits", EmitDefaultValue=false)]
        public string SystemOfUnits { get; set; }
    }
}
