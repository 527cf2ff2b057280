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
    public partial class CasterV1Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="CasterV1Api"/> class.
        /// </summary>
        public CasterV1Api(String basePath)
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
        /// POST /v1/caster/youcors
        /// </summary>
        public SetUpYouCorsResponse SetUpYouCorsUsingPOST(SetUpYouCorsRequest request)
        {
            ApiResponse<SetUpYouCorsResponse> localVarResponse = SetUpYouCorsUsingPOSTWithHttpInfo(request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// POST /v1/caster/youcors
        /// </summary>
        public ApiResponse<SetUpYouCorsResponse> SetUpYouCorsUsingPOSTWithHttpInfo(SetUpYouCorsRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling CasterV1Api->SetUpYouCorsUsingPOST");

            return this.Configuration.ApiClient.Invoke<SetUpYouCorsResponse>(this.Configuration, ExceptionFactory, "SetUpYouCorsUsingPOST", "/v1/caster/youcors", Method.POST, null, null, request);
        }
    }
}
