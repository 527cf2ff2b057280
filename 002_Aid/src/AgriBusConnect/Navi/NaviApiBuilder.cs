/*
 * Chains base URL and access token setters; Build then creates a Navi API client of type T
 * configured with those values and a current-culture language header.
 */
using System;
using System.Globalization;
using Connect.Navi.Client.Client;

namespace Aid.AgriBusConnect.Navi
{
    public class NaviApiBuilder<T> where T : IApiAccessor
    {
        private string BaseUrl;
        private string AccessToken;

        public NaviApiBuilder<T> WithBaseUrl(string baseUrl)
        {
            this.BaseUrl = baseUrl;
            return this;
        }

        public NaviApiBuilder<T> WithAccessToken(string accessToken)
        {
            this.AccessToken = accessToken;
            return this;
        }

        public T Build()
        {
            NaviConfiguration _config = new NaviConfiguration();
            _config.BasePath = BaseUrl;

            if (!String.IsNullOrEmpty(AccessToken))
            {
                _config.AddDefaultHeader("Authorization", "Bearer " + AccessToken);
            }

            // TwoLetterISOLanguageName gives, for example, "ja" for ja-JP, and that code is sent
            // as X-AID-Lang on every request.
            string lang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            _config.AddDefaultHeader("X-AID-Lang", lang);

            // Activator fails if T lacks a constructor that takes a single string.
            T t = (T)Activator.CreateInstance(typeof(T), BaseUrl);
            t.Configuration = _config;
            return t;
        }
    }
}
