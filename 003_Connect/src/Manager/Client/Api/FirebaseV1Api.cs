using System;
using System.Collections.Generic;
using RestSharp.Portable;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;

namespace Connect.Manager.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public partial class FirebaseV1Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirebaseV1Api"/> class.
        /// </summary>
        public FirebaseV1Api(String basePath)
        {
            this.Configuration = new Configuration { BasePath = basePath };

            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        public String GetBasePath()
        {
            return this.Configuration.ApiClient.RestClient.BaseUrl.ToString();
        }

        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        public Configuration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public ExceptionFactory ExceptionFactory
        {
            get
            {
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// GET /v1/firebase/customToken
        /// </summary>
        public FirebaseCustomTokenResponse GetCustomTokenUsingGET()
        {
            ApiResponse<FirebaseCustomTokenResponse> localVarResponse = GetCustomTokenUsingGETWithHttpInfo();
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v1/firebase/customToken
        /// </summary>
        public ApiResponse<FirebaseCustomTokenResponse> GetCustomTokenUsingGETWithHttpInfo()
        {

            return this.Configuration.ApiClient.Invoke<FirebaseCustomTokenResponse>(this.Configuration, ExceptionFactory, "GetCustomTokenUsingGET", "/v1/firebase/customToken", Method.GET);
        }
    }
}
