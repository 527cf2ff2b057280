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
    public partial class UserV3Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserV3Api"/> class.
        /// </summary>
        public UserV3Api(String basePath)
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
        /// POST /v3/user/signup
        /// </summary>
        public TokenResponse SimpleSignUpAndSignInUsingPOST(SimpleSignUpAndSignInRequest request)
        {
            ApiResponse<TokenResponse> localVarResponse = SimpleSignUpAndSignInUsingPOSTWithHttpInfo(request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// POST /v3/user/signup
        /// </summary>
        public ApiResponse<TokenResponse> SimpleSignUpAndSignInUsingPOSTWithHttpInfo(SimpleSignUpAndSignInRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling UserV3Api->SimpleSignUpAndSignInUsingPOST");

            return this.Configuration.ApiClient.Invoke<TokenResponse>(this.Configuration, ExceptionFactory, "SimpleSignUpAndSignInUsingPOST", "/v3/user/signup", Method.POST, null, null, request);
        }

        /// <summary>
        /// PUT /v3/user/systemOfUnits
        /// </summary>
        public void UpdateSystemOfUnitsUsingPUT(UpdateSystemOfUnitsRequest request)
        {
            UpdateSystemOfUnitsUsingPUTWithHttpInfo(request);
        }

        /// <summary>
        /// PUT /v3/user/systemOfUnits
        /// </summary>
        public ApiResponse<Object> UpdateSystemOfUnitsUsingPUTWithHttpInfo(UpdateSystemOfUnitsRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling UserV3Api->UpdateSystemOfUnitsUsingPUT");

            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "UpdateSystemOfUnitsUsingPUT", "/v3/user/systemOfUnits", Method.PUT, null, null, request);
        }
    }
}
