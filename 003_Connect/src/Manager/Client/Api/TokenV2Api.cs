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
    public partial class TokenV2Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenV2Api"/> class.
        /// </summary>
        public TokenV2Api(String basePath)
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
        /// POST /v2/token/oauth
        /// </summary>
        public TokenResponse OAuthLoginUsingPOST(OAuthLoginRequest request)
        {
            ApiResponse<TokenResponse> localVarResponse = OAuthLoginUsingPOSTWithHttpInfo(request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// POST /v2/token/oauth
        /// </summary>
        public ApiResponse<TokenResponse> OAuthLoginUsingPOSTWithHttpInfo(OAuthLoginRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling TokenV2Api->OAuthLoginUsingPOST");

            return this.Configuration.ApiClient.Invoke<TokenResponse>(this.Configuration, ExceptionFactory, "OAuthLoginUsingPOST", "/v2/token/oauth", Method.POST, null, null, request);
        }

        /// <summary>
        /// POST /v2/token
        /// </summary>
        public TokenResponse PublishTokenUsingPOST1(PublishTokenRequest request)
        {
            ApiResponse<TokenResponse> localVarResponse = PublishTokenUsingPOST1WithHttpInfo(request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// POST /v2/token
        /// </summary>
        public ApiResponse<TokenResponse> PublishTokenUsingPOST1WithHttpInfo(PublishTokenRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling TokenV2Api->PublishTokenUsingPOST1");

            return this.Configuration.ApiClient.Invoke<TokenResponse>(this.Configuration, ExceptionFactory, "PublishTokenUsingPOST1", "/v2/token", Method.POST, null, null, request);
        }

        /// <summary>
        /// POST /v2/token/refresh
        /// </summary>
        public TokenResponse RefreshTokenUsingPOST1(RefreshTokenRequest request)
        {
            ApiResponse<TokenResponse> localVarResponse = RefreshTokenUsingPOST1WithHttpInfo(request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// POST /v2/token/refresh
        /// </summary>
        public ApiResponse<TokenResponse> RefreshTokenUsingPOST1WithHttpInfo(RefreshTokenRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling TokenV2Api->RefreshTokenUsingPOST1");

            return this.Configuration.ApiClient.Invoke<TokenResponse>(this.Configuration, ExceptionFactory, "RefreshTokenUsingPOST1", "/v2/token/refresh", Method.POST, null, null, request);
        }
    }
}
