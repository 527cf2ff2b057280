/*
 * Holds the signed-in user's profile and token state and round-trips it as JSON through
 * Newtonsoft. Because the class is a DataContract, only [DataMember] properties are serialised.
 * The access token therefore stays out of the JSON and lives in platform secure storage under a
 * fixed key. The constructor that takes a TokenResponse writes that token to storage and copies
 * the refresh token, the expiry times and the profile. The time helpers turn the stored UTC
 * strings into local time, compare them with DateTime.Now, and report conversion failures to App
 * Center.
 */
using Aid.Utility;
using Android.App;
using Android.Content;
using Android.Util;
using AndroidX.AppCompat.App;
using Connect.Manager.Client.Model;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Runtime;
using System.Runtime.Serialization;
using Xamarin.Essentials;

namespace Aid.AgriBusConnect
{
    [DataContract]
    public class UserAndTokenInfo
    {
        [DataMember]
        public String Username { get; set; }
        [DataMember]
        public String Name { get; set; }
        [DataMember]
        public String Nickname { get; set; }
        [DataMember]
        public String Email { get; set; }
        [DataMember]
        public String Language { get; set; }
        [DataMember]
        public String Region { get; set; }
        [DataMember]
        public String Zoneinfo { get; set; }
        [DataMember]
        public bool SendMeNews { get; set; }
        [DataMember]
        public String CalclatedPlan { get; set; }

        /// <summary>
        /// Reads secure storage synchronously on every access. Returns null when the key is absent
        /// or the storage read throws.
        /// </summary>
        public String AccessToken
        {
            get
            {
                return GetValueFromSecureStorage(SecureStorageKey.AccessToken).Result;
            }
        }

        [DataMember]
        public String RefreshToken { get; set; } = String.Empty;
        [DataMember]
        public String AccessTokenExpiredAtUtc { get; set; }
        [DataMember]
        public String RefreshTokenExpiredAtUtc { get; set; }
        [DataMember]
        public String LastTokenFetchedAtAtUtc { get; set; }

        public UserAndTokenInfo()
        {

        }

        /// <summary>
        /// Stamps the fetch time with the current clock so HasLoggedInWithinSeconds can measure
        /// from it. Profile fields are copied only when the response includes UserInfo.
        /// </summary>
        public UserAndTokenInfo(TokenResponse tokenResponse)
        {
            SaveToSecureStorage(SecureStorageKey.AccessToken, tokenResponse.AccessToken);
            RefreshToken = tokenResponse.RefreshToken;
            AccessTokenExpiredAtUtc = tokenResponse.AccessTokenExpiredAt;
            RefreshTokenExpiredAtUtc = tokenResponse.RefreshTokenExpiredAt;

            LastTokenFetchedAtAtUtc = UTCDateTime.ToUTCString(DateTime.Now);

            var userInfo = tokenResponse.UserInfo;
            if (userInfo != null)
            {
                Username = userInfo.Username;
                Name = userInfo.Name;
                Nickname = userInfo.Nickname;
                Email = userInfo.Email;
                Language = userInfo.Language;
                Region = userInfo.Region;
                Zoneinfo = userInfo.Zoneinfo;

                // The server-calculated plan wins; otherwise the plan comes from the user's
                // purchase info.
                if (userInfo.CalclatedPlan != null)
                {
                    CalclatedPlan = userInfo.CalclatedPlan.ToString();
                }
                else
                {
                    CalclatedPlan = userInfo.PurchaseInfo.Plan.ToString();
                }
                // A null SendMeNews makes .Value throw, and the catch turns that into false.
                try
                {
                    SendMeNews = userInfo.SendMeNews.Value;
                }
                catch
                {
                    SendMeNews = false;
                }
            }
        }

        private static class SecureStorageKey
        {
            public const string AccessToken = "aid_access_token";
        }

        /// <summary>
        /// Example: with seconds = 60 and a local time of 10:00:00, the cutoff is 09:59:00, so a
        /// fetch at 09:59:30 gives true and one at 09:58:59 gives false. A conversion failure is
        /// logged and gives false.
        /// </summary>
        public bool HasLoggedInWithinSeconds(int seconds)
        {
            if (LastTokenFetchedAtAtUtc == null)     //サインアウトする時にnull した
            {
                return false;
            }
            try
            {
                var lastTokenFetchedAtAtLocal = UTCDateTime.ToLocalDateTime(LastTokenFetchedAtAtUtc);
                var now = DateTime.Now;
                var expiredDateTime = now.AddSeconds(-seconds);
                return lastTokenFetchedAtAtLocal > expiredDateTime;
            }
            catch (System.Exception ex)
            {
                Log.Error(GetType().Name, "Probably, Bad DateTime Format", ex.StackTrace);
                Crashes.TrackError(ex);
            }
            return false;
        }

        /// <summary>
        /// Any conversion failure yields DateTime.MinValue, which is earlier than any current time.
        /// </summary>
        public DateTime GetAccessTokenExpiredAt()
        {
            DateTime ate;
            try
            {
                ate = UTCDateTime.ToLocalDateTime(AccessTokenExpiredAtUtc);
            }
            catch (Exception ex)
            {
                ate = DateTime.MinValue;
                Crashes.TrackError(ex);
            }
            return ate;
        }

        /// <summary>
        /// A missing expiry or one that fails to convert counts as expired, so callers fall back to
        /// a full login.
        /// </summary>
        public bool IsRefreshTokenExpired()
        {
            if (RefreshTokenExpiredAtUtc == null)
            {
                return true;
            }
            try
            {
                var ate = UTCDateTime.ToLocalDateTime(RefreshTokenExpiredAtUtc);
                return DateTime.Now > ate;
            }
            catch (System.Exception ex)
            {
                Log.Error(GetType().Name, "Probably, Bad DateTime Format", ex.StackTrace);
                Crashes.TrackError(ex);
            }
            return true;
        }

        /// <summary>
        /// Restores only the [DataMember] properties; AccessToken is still read from secure
        /// storage.
        /// </summary>
        public static UserAndTokenInfo FromJson(string json)
        {
            return JsonConvert.DeserializeObject<UserAndTokenInfo>(json);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        /// <summary>
        /// Any exception from secure storage is swallowed, and the method returns null.
        /// </summary>
        private async System.Threading.Tasks.Task<string> GetValueFromSecureStorage(string key)
        {
            try
            {
                return await SecureStorage.GetAsync(key);
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Storage errors are swallowed, so a failed write leaves the previous stored value, or
        /// none.
        /// </summary>
        private async void SaveToSecureStorage(string key, string value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value);
            }
            catch (System.Exception)
            {
            }

        }
    }
}
