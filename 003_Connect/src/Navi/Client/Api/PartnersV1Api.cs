using System;
using System.Collections.Generic;
using RestSharp.Portable;
using Connect.Navi.Client.Client;
using Connect.Navi.Client.Model;

namespace Connect.Navi.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public partial class PartnersV1Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="PartnersV1Api"/> class.
        /// </summary>
        public PartnersV1Api(String basePath)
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
        /// GET /v1/partners/spaceAgri/fields
        /// </summary>
        public List<RemoteSpaceAgriField> GetSpaceAgriFields()
        {
            ApiResponse<List<RemoteSpaceAgriField>> localVarResponse = GetSpaceAgriFieldsWithHttpInfo();
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v1/partners/spaceAgri/fields
        /// </summary>
        public ApiResponse<List<RemoteSpaceAgriField>> GetSpaceAgriFieldsWithHttpInfo()
        {

            return this.Configuration.ApiClient.Invoke<List<RemoteSpaceAgriField>>(this.Configuration, ExceptionFactory, "GetSpaceAgriFields", "/v1/partners/spaceAgri/fields", Method.GET);
        }
    }
}
