/*
 * Gathers the sign-in details for an OAuth login into one JSON body: account names, email, device
 * description, app and locale fields, a secret hash and the news opt-in. Each value is optional
 * and is serialized under its DataMember name, with nulls left out.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// OAuthLoginRequest
    /// </summary>
    [DataContract]
    public partial class OAuthLoginRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OAuthLoginRequest" /> class.
        /// </summary>
        public OAuthLoginRequest(string appId = default(string), string deviceId = default(string), string deviceManufacturer = default(string), string deviceModel = default(string), string deviceVersion = default(string), string email = default(string), string language = default(string), string nickname = default(string), string region = default(string), string secretHash = default(string), bool? sendMeNews = default(bool?), string username = default(string), string zoneinfo = default(string))
        {
            // Parameters map one to one onto properties in the same order; every one is optional,
            // so a value left unset stays null and does not appear in the body.
            this.AppId = appId;
            this.DeviceId = deviceId;
            this.DeviceManufacturer = deviceManufacturer;
            this.DeviceModel = deviceModel;
            this.DeviceVersion = deviceVersion;
            this.Email = email;
            this.Language = language;
            this.Nickname = nickname;
            this.Region = region;
            this.SecretHash = secretHash;
            this.SendMeNews = sendMeNews;
            this.Username = username;
            this.Zoneinfo = zoneinfo;
        }

        [DataMember(Name="appId", EmitDefaultValue=false)]
        public string AppId { get; set; }

        [DataMember(Name="deviceId", EmitDefaultValue=false)]
        public string DeviceId { get; set; }

        [DataMember(Name="deviceManufacturer", EmitDefaultValue=false)]
        public string DeviceManufacturer { get; set; }

        [DataMember(Name="deviceModel", EmitDefaultValue=false)]
        public string DeviceModel { get; set; }

        [DataMember(Name="deviceVersion", EmitDefaultValue=false)]
        public string DeviceVersion { get; set; }

        [DataMember(Name="email", EmitDefaultValue=false)]
        public string Email { get; set; }

        [DataMember(Name="language", EmitDefaultValue=false)]
        public string Language { get; set; }

        [DataMember(Name="nickname", EmitDefaultValue=false)]
        public string Nickname { get; set; }

        [DataMember(Name="region", EmitDefaultValue=false)]
        public string Region { get; set; }

        /// <summary>
        /// Sent as given under secretHash; nothing here computes or checks it.
        /// </summary>
        [DataMember(Name="secretHash", EmitDefaultValue=false)]
        public string SecretHash { get; set; }

        /// <summary>
        /// Unlike the string fields, this bool? separates no answer (null, omitted) from an
        /// explicit false, which is written as "sendMeNews": false.
        /// </summary>
        [DataMember(Name="sendMeNews", EmitDefaultValue=false)]
        public bool? SendMeNews { get; set; }

        [DataMember(Name="username", EmitDefaultValue=false)]
        public string Username { get; set; }

        /// <summary>
        /// The JSON key is all lower case, zoneinfo, unlike the camel-case keys above; renaming the
        /// DataMember would change what the server receives.
        /// </summary>
        [DataMember(Name="zoneinfo", EmitDefaultValue=false)]
        public string Zoneinfo { get; set; }
    }
}
