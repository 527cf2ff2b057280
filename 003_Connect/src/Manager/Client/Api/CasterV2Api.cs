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
    public partial class CasterV2Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="CasterV2Api"/> class.
        /// </summary>
        public CasterV2Api(String basePath)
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
        /// POST /v2/caster/clients/{clientName}
        /// </summary>
        public CreateClientResponse CreateClientByNameUsingPOST1(CreateClientRequest request, string clientName)
        {
            ApiResponse<CreateClientResponse> localVarResponse = CreateClientByNameUsingPOST1WithHttpInfo(request, clientName);
            return localVarResponse.Data;
        }

        /// <summary>
        /// POST /v2/caster/clients/{clientName}
        /// </summary>
        public ApiResponse<CreateClientResponse> CreateClientByNameUsingPOST1WithHttpInfo(CreateClientRequest request, string clientName)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling CasterV2Api->CreateClientByNameUsingPOST1");
            // verify the required parameter 'clientName' is set
            if (clientName == null)
                throw new ApiException(400, "Missing required parameter 'clientName' when calling CasterV2Api->CreateClientByNameUsingPOST1");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("clientName", this.Configuration.ApiClient.ParameterToString(clientName));

            return this.Configuration.ApiClient.Invoke<CreateClientResponse>(this.Configuration, ExceptionFactory, "CreateClientByNameUsingPOST1", "/v2/caster/clients/{clientName}", Method.POST, localVarPathParams, null, request);
        }

        /// <summary>
        /// POST /v2/caster/clients
        /// </summary>
        public CreateClientResponse CreateClientUsingPOST1()
        {
            ApiResponse<CreateClientResponse> localVarResponse = CreateClientUsingPOST1WithHttpInfo();
            return localVarResponse.Data;
        }

        /// <summary>
        /// POST /v2/caster/clients
        /// </summary>
        public ApiResponse<CreateClientResponse> CreateClientUsingPOST1WithHttpInfo()
        {

            return this.Configuration.ApiClient.Invoke<CreateClientResponse>(this.Configuration, ExceptionFactory, "CreateClientUsingPOST1", "/v2/caster/clients", Method.POST);
        }
    }
}
