namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Represents an interface for interacting with an API client.
    /// </summary>
    public interface IApiClient
    {
        /// <summary>
        /// Gets the geo item client.
        /// </summary>
        IGeoItemClient GeoItemClient { get; }

        /// <summary>
        /// Gets the manager client.
        /// </summary>
        IAgriBusManagerClient ManagerClient { get; }
    }
}
