/*
 * Combines sign-up and sign-in fields in one request: app and device identity, credentials with a
 * secret hash, locale settings, a news flag and user metadata. All thirteen constructor arguments
 * default to null and are copied into same-named properties without checks. Each property is
 * serialized under its camelCase data-member name and omitted while null, so only the fields a
 * caller sets reach the output. Its fields include every field of PublishTokenRequest and add
 * language, region, sendMeNews and zoneinfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// SimpleSignUpAndSignInRequest
    /// </summary>
    [DataContract]
    public partial class SimpleSignUpAndSignInRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleSignUpAndSignInRequest" /> class.
        /// </summary>
        public SimpleSignUpAndSignInRequest(string appId = default(string), string deviceId = default(string), string deviceManufacturer = default(string), string deviceModel = default(string), string deviceVersion = default(string), string email = default(string), string language = default(string), string password = default(string), string region = default(string), string secretHash = default(string), bool? sendMeNews = default(bool?), Dictionary<string, Object> userMetadata = default(Dictionary<string, Object>), string zoneinfo = default(string))
        {
            this.AppId = appId;
            this.DeviceId = deviceId;
            this.DeviceManufacturer = deviceManufacturer;
            this.DeviceModel = deviceModel;
            this.DeviceVersion = deviceVersion;
            this.Email = email;
            this.Language = language;
            this.Password = password;
            this.Region = region;
            // The password and secret hash are stored as given; this class does no hashing or
            // validation.
            this.SecretHash = secretHash;
            // A false flag is still written, because omission applies only to null for this
            // nullable bool.
            this.SendMeNews = sendMeNews;
            // The dictionary is kept by reference, so the request reflects any later edits the
            // caller makes to it.
            this.UserMetadata = userMetadata;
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

        [DataMember(Name="password", EmitDefaultValue=false)]
        public string Password { get; set; }

        [DataMember(Name="region", EmitDefaultValue=false)]
        public string Region { get; set; }

        [DataMember(Name="secretHash", EmitDefaultValue=false)]
        public string SecretHash { get; set; }

        [DataMember(Name="sendMeNews", EmitDefaultValue=false)]
        public bool? SendMeNews { get; set; }

        [DataMember(Name="userMetadata", EmitDefaultValue=false)]
        public Dictionary<string, Object> UserMetadata { get; set; }

        [DataMember(Name="zoneinfo", EmitDefaultValue=false)]
        public string Zoneinfo { get; set; }
    }
}
