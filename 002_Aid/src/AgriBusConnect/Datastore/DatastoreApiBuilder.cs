using System;
using Connect.Datastore.Client.Client;

namespace Aid.AgriBusConnect.Datastore
{
    /// <summary>
    /// Builder class for constructing API clients with specified configurations.
    /// </summary>
    /// <typeparam name="T">Type of the API client to be built.</typeparam>
    public class DatastoreApiBuilder<T> where T : IApiAccessor
    {
        /// <summary>
        /// Base URL for the API endpoint.
        /// </summary>
        private string BaseUrl;

        /// <summary>
        /// Access token for authentication.
        /// </summary>
        private string AccessToken;

        /// <summary>
        /// Sets the base URL for the API endpoint.
        /// </summary>
        /// <param name="baseUrl">Base URL to use for API requests.</param>
        /// <returns>Builder instance configured with specified base URL.</returns>
        public DatastoreApiBuilder<T> WithBaseUrl(string baseUrl)
        {
            BaseUrl = baseUrl;
            return this;
        }

        /// <summary>
        /// Sets the access token for authentication.
        /// </summary>
        /// <param name="accessToken">Access token to use for authentication.</param>
        /// <returns>Builder instance configured with specified access token.</returns>
        public DatastoreApiBuilder<T> WithAccessToken(string accessToken)
        {
            AccessToken = accessToken;
            return this;
        }

        /// <summary>
        /// Builds and configures an API client instance based on provided settings.
        /// </summary>
        /// <returns>Constructed API client instance.</returns>
        public T Build()
        {
            var config = new DatastoreConfiguration();
            config.BasePath = BaseUrl;

            if (!string.IsNullOrEmpty(AccessToken))
            {
                // The Authorization header is added only when a token is set, so an empty or null
                // token builds a client that sends unauthenticated requests.
                config.AddDefaultHeader("Authorization", $"Bearer {AccessToken}");
            }
            // The language header follows the device culture at build time, so a client built
            // before a language change keeps sending the old code.
            string lang = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            config.AddDefaultHeader("X-AID-Lang", lang);

            // T must have a public constructor taking a single string base URL; otherwise
            // Activator throws at runtime, not at compile time.
            var api = (T)Activator.CreateInstance(typeof(T), BaseUrl);
            // The configuration is assigned after construction and replaces whatever the
            // constructor set up from the base URL alone.
            api.Configuration = config;
            return api;
        }
    }

}
