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
    public partial class RefLineItemV1Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="RefLineItemV1Api"/> class.
        /// </summary>
        public RefLineItemV1Api(String basePath)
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
        /// PUT /v1/refLineItems/{geoInfoKey}
        /// </summary>
        public void SaveRefLineItem(string geoInfoKey, SaveRefLineItemRequest request)
        {
            SaveRefLineItemWithHttpInfo(geoInfoKey, request);
        }

        /// <summary>
        /// PUT /v1/refLineItems/{geoInfoKey}
        /// </summary>
        public ApiResponse<Object> SaveRefLineItemWithHttpInfo(string geoInfoKey, SaveRefLineItemRequest request)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling RefLineItemV1Api->SaveRefLineItem");
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling RefLineItemV1Api->SaveRefLineItem");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));

            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "SaveRefLineItem", "/v1/refLineItems/{geoInfoKey}", Method.PUT, localVarPathParams, null, request);
        }

        /// <summary>
        /// PUT /v1/refLineItems/{geoInfoKey}/deleted
        /// </summary>
        public void SetDeletedUsingPUT(string geoInfoKey, bool? deleted)
        {
            SetDeletedUsingPUTWithHttpInfo(geoInfoKey, deleted);
        }

        /// <summary>
        /// PUT /v1/refLineItems/{geoInfoKey}/deleted
        /// </summary>
        public ApiResponse<Object> SetDeletedUsingPUTWithHttpInfo(string geoInfoKey, bool? deleted)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling RefLineItemV1Api->SetDeletedUsingPUT");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            if (deleted != null) localVarQueryParams.Add(new KeyValuePair<String, String>("deleted", this.Configuration.ApiClient.ParameterToString(deleted)));

            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "SetDeletedUsingPUT", "/v1/refLineItems/{geoInfoKey}/deleted", Method.PUT, localVarPathParams, localVarQueryParams);
        }
    }
}
