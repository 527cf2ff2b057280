/*
 * Fluent builder that creates a Manager client API of type T with a base path, an optional Bearer
 * token and a language header taken from the current culture.
 */
using System;
using System.Globalization;
using Connect.Manager.Client.Client;

namespace Aid.AgriBusConnect.Manager
{
    public class ManagerApiBuilder<T> where T : IApiAccessor
    {
        private string BaseUrl;
        private string AccessToken;

        public ManagerApiBuilder<T> WithBaseUrl(string baseUrl)
        {
            this.BaseUrl = baseUrl;
            return this;
        }

        public ManagerApiBuilder<T> WithAccessToken(string accessToken)
        {
            this.AccessToken = accessToken;
            return this;
        }

        public T Build()
        {
            ManagerConfiguration _config = new ManagerConfiguration();
            _config.BasePath = BaseUrl;

            // A null or empty token adds no Authorization header, so the resulting client sends
            // requests without credentials.
            if (!String.IsNullOrEmpty(AccessToken))
            {
                _config.AddDefaultHeader("Authorization", "Bearer " + AccessToken);
            }

            string lang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            _config.AddDefaultHeader("X-AID-Lang", lang);

            // T needs a public constructor that takes one string. The configuration it creates is
            // then replaced with the one built here.
            T t = (T)Activator.CreateInstance(typeof(T), BaseUrl);
            t.Configuration = _config;
            return t;
        }
    }
}
