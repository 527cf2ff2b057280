using System;
using System.Collections.Generic;

namespace Connect.Manager.Client.Client
{
    /// <summary>
    /// Represents a set of configuration settings
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Default creation of exceptions for a given method name and response object
        /// </summary>
        public static readonly ExceptionFactory DefaultExceptionFactory = (methodName, response) =>
        {
            int status = (int)response.StatusCode;
            if (status >= 400)
            {
                // The status name ends the message, where the app's sign-in screens read it.
                return new ApiException(status,
                    String.Format("Error calling {0}: {1}, status code: {2}", methodName, response.Content, response.StatusCode),
                    response.Content);
            }
            return null;
        };

        private string _basePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration" /> class
        /// </summary>
        public Configuration()
        {
            DefaultHeader = new Dictionary<string, string>();
            BasePath = "http://localhost/";
        }

        /// <summary>
        /// Gets the API client; a new one is made whenever the base path is set.
        /// </summary>
        public virtual ApiClient ApiClient { get; private set; }

        /// <summary>
        /// Gets or sets the base path for API access.
        /// </summary>
        public virtual string BasePath
        {
            get { return _basePath; }
            set
            {
                _basePath = value;
                ApiClient = new ApiClient(_basePath);
            }
        }

        /// <summary>
        /// Gets or sets the default header.
        /// </summary>
        public virtual IDictionary<string, string> DefaultHeader { get; set; }

        /// <summary>
        /// Add default header.
        /// </summary>
        /// <param name="key">Header field name.</param>
        /// <param name="value">Header field value.</param>
        public void AddDefaultHeader(string key, string value)
        {
            DefaultHeader[key] = value;
        }
    }

    /// <summary>
    /// The configuration the Manager builder creates.
    /// </summary>
    public class ManagerConfiguration : Configuration
    {
    }
}
