/*
 * Builds Datastore API clients from one stored access token and a fixed base URL. Each
 * CreateV1AgriBusApi call makes a new V1AgriBusNAVIApi through DatastoreApiBuilder, which adds a
 * bearer header only when the token is non-empty.
 */
using Connect.Datastore.Client.Api;

namespace Aid.AgriBusConnect.Datastore
{
    public class DatastoreClient
    {
        /// <summary>
        /// Access token for authentication.
        /// </summary>
        private string AccessToken;

        public string BaseUrl { get; } = "https://datastore.example/";

        public DatastoreClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        /// <summary>
        /// Creates an instance of IV1AgriBusNAVIApi.
        /// </summary>
        /// <returns>IV1AgriBusNAVIApi.</returns>
        public IV1AgriBusNAVIApi CreateV1AgriBusApi()
        {
            var builder = new DatastoreApiBuilder<V1AgriBusNAVIApi>();
            // The two With calls may come in either order, since only Build reads them.
            return builder.WithAccessToken(AccessToken).WithBaseUrl(BaseUrl).Build();
        }
    }
}
