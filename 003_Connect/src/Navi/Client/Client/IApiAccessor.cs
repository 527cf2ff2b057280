using System;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;

namespace Connect.Navi.Client.Client
{
    /// <summary>
    /// Represents configuration aspects required to interact with the API endpoints.
    /// </summary>
    public interface IApiAccessor
    {
        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the Configuration</value>
        Configuration Configuration { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        String GetBasePath();

        /// <summary>
        /// Gets or sets the "thrower" which is used to throw exceptions for non successful responses.
        /// </summary>
        ExceptionFactory ExceptionFactory { get; set; }

    }
}
