/*
 * Holds the fields of a token request: an app id, device details, email, password, a secret hash
 * and free-form user metadata, all set up for serialization through data-contract attributes. The
 * constructor only copies its optional arguments into properties, so new PublishTokenRequest()
 * leaves every field null. Each property maps to a camelCase wire name and is left out of the
 * output while it is null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// PublishTokenRequest
    /// </summary>
    [DataContract]
    public partial class PublishTokenRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PublishTokenRequest" /> class.
        /// </summary>
        public PublishTokenRequest(string appId = default(string), string deviceId = default(string), string deviceManufacturer = default(string), string deviceModel = default(string), string deviceVersion = default(string), string email = default(string), string password = default(string), string secretHash = default(string), Dictionary<string, Object> userMetadata = default(Dictionary<string, Object>))
        {
            // Arguments are assigned as given, with no checks. An empty string is kept and written
            // out, since only null values are skipped.
            this.AppId = appId;
            this.DeviceId = deviceId;
            this.DeviceManufacturer = deviceManufacturer;
            this.DeviceModel = deviceModel;
            this.DeviceVersion = deviceVersion;
            this.Email = email;
            this.Password = password;
            this.SecretHash = secretHash;
            // The dictionary reference is stored, not copied, so later edits the caller makes to
            // the same dictionary also change this request.
            this.UserMetadata = userMetadata;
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

        [DataMember(Name="password", EmitDefaultValue=false)]
        public string Password { get; set; }

        [DataMember(Name="secretHash", EmitDefaultValue=false)]
        public string SecretHash { get; set; }

        [DataMember(Name="userMetadata", EmitDefaultValue=false)]
        public Dictionary<string, Object> UserMetadata { get; set; }
    }
}
