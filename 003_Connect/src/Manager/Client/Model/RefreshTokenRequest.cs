/*
 * Holds the fields sent with a refresh token: device details, email, the token itself and user
 * metadata. Each is an optional constructor argument copied straight into a property. Every
 * property has a camelCase wire name and is left out of the output while it is null, so new
 * RefreshTokenRequest() serializes with no fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// RefreshTokenRequest
    /// </summary>
    [DataContract]
    public partial class RefreshTokenRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RefreshTokenRequest" /> class.
        /// </summary>
        public RefreshTokenRequest(string deviceId = default(string), string deviceManufacturer = default(string), string deviceModel = default(string), string deviceVersion = default(string), string email = default(string), string refreshToken = default(string), Dictionary<string, Object> userMetadata = default(Dictionary<string, Object>))
        {
            this.DeviceId = deviceId;
            this.DeviceManufacturer = deviceManufacturer;
            this.DeviceModel = deviceModel;
            this.DeviceVersion = deviceVersion;
            this.Email = email;
            // The token string is stored as given. An empty string is still written; only null is
            // omitted.
            this.RefreshToken = refreshToken;
            // The metadata dictionary is kept by reference, so changes the caller makes to it
            // afterwards appear in this request.
            this.UserMetadata = userMetadata;
        }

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

        [DataMember(Name="refreshToken", EmitDefaultValue=false)]
        public string RefreshToken { get; set; }

        [DataMember(Name="userMetadata", EmitDefaultValue=false)]
        public Dictionary<string, Object> UserMetadata { get; set; }
    }
}
