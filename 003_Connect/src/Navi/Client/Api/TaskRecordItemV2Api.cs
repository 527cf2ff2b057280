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
    public partial class TaskRecordItemV2Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskRecordItemV2Api"/> class.
        /// </summary>
        public TaskRecordItemV2Api(String basePath)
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
        /// PUT /v2/taskRecordItems/{geoInfoKey}/metaData
        /// </summary>
        public RemoteTaskRecordItem UpdateTaskRecordMetaDataUsingPUT(string geoInfoKey, string lastModifiedDateTime, UpdateMetaDataRequest request)
        {
            ApiResponse<RemoteTaskRecordItem> localVarResponse = UpdateTaskRecordMetaDataUsingPUTWithHttpInfo(geoInfoKey, lastModifiedDateTime, request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// PUT /v2/taskRecordItems/{geoInfoKey}/metaData
        /// </summary>
        public ApiResponse<RemoteTaskRecordItem> UpdateTaskRecordMetaDataUsingPUTWithHttpInfo(string geoInfoKey, string lastModifiedDateTime, UpdateMetaDataRequest request)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling TaskRecordItemV2Api->UpdateTaskRecordMetaDataUsingPUT");
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling TaskRecordItemV2Api->UpdateTaskRecordMetaDataUsingPUT");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            if (lastModifiedDateTime != null) localVarQueryParams.Add(new KeyValuePair<String, String>("lastModifiedDateTime", this.Configuration.ApiClient.ParameterToString(lastModifiedDateTime)));

            return this.Configuration.ApiClient.Invoke<RemoteTaskRecordItem>(this.Configuration, ExceptionFactory, "UpdateTaskRecordMetaDataUsingPUT", "/v2/taskRecordItems/{geoInfoKey}/metaData", Method.PUT, localVarPathParams, localVarQueryParams, request);
        }
    }
}
