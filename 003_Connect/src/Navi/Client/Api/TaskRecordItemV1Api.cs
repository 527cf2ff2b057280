/*
 * Exposes the endpoints under /v1/taskRecordItems as blocking calls: reading one item by key,
 * listing items, saving an item and marking one deleted. Every WithHttpInfo method validates
 * required arguments, renders values with ApiClient.ParameterToString and sends them through
 * ApiClient.Invoke. Invoke adds the Configuration's default headers and an Accept of
 * application/json, throws whatever ExceptionFactory builds from the response, and otherwise
 * deserializes the JSON. The plain methods call their WithHttpInfo pair and return Data or
 * nothing.
 */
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
    public partial class TaskRecordItemV1Api : IApiAccessor
    {
        /// <summary>
        /// Initial value that produces no exception for any response; the constructor overwrites
        /// it.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskRecordItemV1Api"/> class.
        /// </summary>
        public TaskRecordItemV1Api(String basePath)
        {
            // basePath goes into the new Configuration's BasePath; the ApiClient used by every
            // method is read from this Configuration on each call.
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
                // A null factory passes this check and reaches Invoke, which then skips the error
                // check; a combined delegate throws here on every call.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// GET /v1/taskRecordItems/{geoInfoKey}
        /// </summary>
        public RemoteTaskRecordItem GetTaskRecordItemUsingGET(string geoInfoKey, string lastModifiedDateTime)
        {
            // Data holds the deserialized item, or null when the server sends an empty body.
            ApiResponse<RemoteTaskRecordItem> localVarResponse = GetTaskRecordItemUsingGETWithHttpInfo(geoInfoKey, lastModifiedDateTime);
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v1/taskRecordItems/{geoInfoKey}
        /// </summary>
        public ApiResponse<RemoteTaskRecordItem> GetTaskRecordItemUsingGETWithHttpInfo(string geoInfoKey, string lastModifiedDateTime)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling TaskRecordItemV1Api->GetTaskRecordItemUsingGET");
            var localVarPathParams = new Dictionary<String, String>();
            // Fills the {geoInfoKey} segment; for key "T7" the request path becomes
            // /v1/taskRecordItems/T7.
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            // Sent only when non-null and, being a string, passed as is rather than ISO formatted.
            if (lastModifiedDateTime != null) localVarQueryParams.Add(new KeyValuePair<String, String>("lastModifiedDateTime", this.Configuration.ApiClient.ParameterToString(lastModifiedDateTime)));

            // A JSON parse failure in Deserialize surfaces as ApiException with status 500.
            return this.Configuration.ApiClient.Invoke<RemoteTaskRecordItem>(this.Configuration, ExceptionFactory, "GetTaskRecordItemUsingGET", "/v1/taskRecordItems/{geoInfoKey}", Method.GET, localVarPathParams, localVarQueryParams);
        }

        /// <summary>
        /// GET /v1/taskRecordItems
        /// </summary>
        public List<RemoteTaskRecordItem> ListTaskRecordItemsUsingGET(string mode, string since)
        {
            ApiResponse<List<RemoteTaskRecordItem>> localVarResponse = ListTaskRecordItemsUsingGETWithHttpInfo(mode, since);
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v1/taskRecordItems
        /// </summary>
        public ApiResponse<List<RemoteTaskRecordItem>> ListTaskRecordItemsUsingGETWithHttpInfo(string mode, string since)
        {
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            if (mode != null) localVarQueryParams.Add(new KeyValuePair<String, String>("mode", this.Configuration.ApiClient.ParameterToString(mode)));
            // since is a string too, so its text is sent exactly as given; with mode and since
            // both null the request is a bare /v1/taskRecordItems.
            if (since != null) localVarQueryParams.Add(new KeyValuePair<String, String>("since", this.Configuration.ApiClient.ParameterToString(since)));

            // Path parameters are null here; Invoke replaces null path and query collections with
            // empty ones so CallApi can loop over them.
            return this.Configuration.ApiClient.Invoke<List<RemoteTaskRecordItem>>(this.Configuration, ExceptionFactory, "ListTaskRecordItemsUsingGET", "/v1/taskRecordItems", Method.GET, null, localVarQueryParams);
        }

        /// <summary>
        /// PUT /v1/taskRecordItems/{geoInfoKey}
        /// </summary>
        public void SaveTaskRecordItem(string geoInfoKey, SaveTaskRecordItemRequest request)
        {
            // Exceptions come through; the response object is discarded.
            SaveTaskRecordItemWithHttpInfo(geoInfoKey, request);
        }

        /// <summary>
        /// PUT /v1/taskRecordItems/{geoInfoKey}
        /// </summary>
        public ApiResponse<Object> SaveTaskRecordItemWithHttpInfo(string geoInfoKey, SaveTaskRecordItemRequest request)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling TaskRecordItemV1Api->SaveTaskRecordItem");
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling TaskRecordItemV1Api->SaveTaskRecordItem");
            var localVarPathParams = new Dictionary<String, String>();
            // The key becomes the path segment; the request model plays no part in the URL.
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));

            // Null query parameters mean no query string; the request is serialized to JSON and
            // sent as the PUT body, and the Object result type makes Deserialize return null.
            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "SaveTaskRecordItem", "/v1/taskRecordItems/{geoInfoKey}", Method.PUT, localVarPathParams, null, request);
        }

        /// <summary>
        /// PUT /v1/taskRecordItems/{geoInfoKey}/deleted
        /// </summary>
        public void SetTaskRecordItemDeletedUsingPUT(string geoInfoKey)
        {
            // Only the key is needed; this endpoint takes no body or query.
            SetTaskRecordItemDeletedUsingPUTWithHttpInfo(geoInfoKey);
        }

        /// <summary>
        /// PUT /v1/taskRecordItems/{geoInfoKey}/deleted
        /// </summary>
        public ApiResponse<Object> SetTaskRecordItemDeletedUsingPUTWithHttpInfo(string geoInfoKey)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling TaskRecordItemV1Api->SetTaskRecordItemDeletedUsingPUT");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));

            // Called with neither query parameters nor body, so Invoke sends an empty PUT to the
            // /deleted path, and Data is always null because the type is Object.
            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "SetTaskRecordItemDeletedUsingPUT", "/v1/taskRecordItems/{geoInfoKey}/deleted", Method.PUT, localVarPathParams);
        }
    }
}
