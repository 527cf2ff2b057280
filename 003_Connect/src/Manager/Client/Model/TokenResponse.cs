/*
 * Holds token data: access and refresh tokens, each with an expiry kept as plain text, plus a
 * nested UserInfo. Properties are serialized under camelCase names and omitted while null.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// TokenResponse
    /// </summary>
    [DataContract]
    public partial class TokenResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TokenResponse" /> class.
        /// </summary>
        public TokenResponse(string accessToken = default(string), string accessTokenExpiredAt = default(string), string refreshToken = default(string), string refreshTokenExpiredAt = default(string), UserInfo userInfo = default(UserInfo))
        {
            this.AccessToken = accessToken;
            // Expiry times are strings, and nothing here parses them, so comparing them as times
            // requires parsing them first.
            this.AccessTokenExpiredAt = accessTokenExpiredAt;
            this.RefreshToken = refreshToken;
            this.RefreshTokenExpiredAt = refreshTokenExpiredAt;
            // UserInfo is held by reference, and while it is null the whole userInfo object is
            // left out.
            this.UserInfo = userInfo;
        }

        [DataMember(Name="accessToken", EmitDefaultValue=false)]
        public string AccessToken { get; set; }

        [DataMember(Name="accessTokenExpiredAt", EmitDefaultValue=false)]
        public string AccessTokenExpiredAt { get; set; }

        [DataMember(Name="refreshToken", EmitDefaultValue=false)]
        public string RefreshToken { get; set; }

        [DataMember(Name="refreshTokenExpiredAt", EmitDefaultValue=false)]
        public string RefreshTokenExpiredAt { get; set; }

        [DataMember(Name="userInfo", EmitDefaultValue=false)]
        public UserInfo UserInfo { get; set; }
    }
}
