/*
 * Builds a Sync API client of type T from a base URL and access token. Each Build creates a fresh
 * configuration, so later setter calls do not change clients that were already built.
 */
using System;
using System.Globalization;
using Connect.Sync.Client.Client;

namespace Aid.AgriBusConnect.Sync
{
    public class SyncApiBuilder<T> where T : IApiAccessor
    {
        private string BaseUrl;
        private string AccessToken;

        public SyncApiBuilder<T> WithBaseUrl(string baseUrl)
        {
            this.BaseUrl = baseUrl;
            return this;
        }

        public SyncApiBuilder<T> WithAccessToken(string accessToken)
        {
            this.AccessToken = accessToken;
            return this;
        }

        public T Build()
        {
            SyncConfiguration _config = new SyncConfiguration();
            _config.BasePath = BaseUrl;

            // Authorization is sent as "Bearer " plus the token, and only when a non-empty token
            // was supplied.
            if (!String.IsNullOrEmpty(AccessToken))
            {
                _config.AddDefaultHeader("Authorization", "Bearer " + AccessToken);
            }

            string lang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            _config.AddDefaultHeader("X-AID-Lang", lang);

            // The base URL is passed both to the constructor and to the configuration's BasePath.
            T t = (T)Activator.CreateInstance(typeof(T), BaseUrl);
            t.Configuration = _config;
            return t;
        }
    }
}
