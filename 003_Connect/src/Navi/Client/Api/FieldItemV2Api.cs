/*
 * Exposes the endpoints under /v2/fieldItems as blocking calls. Each operation is a pair: the
 * WithHttpInfo method rejects missing required arguments, renders path and query values with
 * ApiClient.ParameterToString and passes them to ApiClient.Invoke, which sends the request, lets
 * ExceptionFactory turn the response into an exception and otherwise deserializes the JSON body.
 * The plain method calls its pair and returns only Data, or nothing. The Configuration built in
 * the constructor supplies the ApiClient and default headers for every call.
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
    public partial class FieldItemV2Api : IApiAccessor
    {
        /// <summary>
        /// Initial factory that yields no exception for any response; the constructor overwrites it
        /// with Configuration.DefaultExceptionFactory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldItemV2Api"/> class.
        /// </summary>
        public FieldItemV2Api(String basePath)
        {
            // Every later call reaches the server through this object's Configuration.ApiClient,
            // so assigning a different Configuration afterwards redirects every operation of this
            // instance.
            this.Configuration = new Configuration { BasePath = basePath };

            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        public String GetBasePath()
        {
            // The result comes from the RestClient that requests go through, not from the
            // Configuration's BasePath property.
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
                // Invoke is handed this getter's value on every call, so a delegate combined with
                // += makes each operation throw here before any request is sent. Invoking a
                // combined delegate would return only its last member's result.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// GET /v2/fieldItems/{geoInfoKey}
        /// </summary>
        public RemoteFieldItem GetFieldItemWithUsernameUsingGET(string geoInfoKey, string lastModifiedDateTime, string username)
        {
            // Data is whatever Deserialize produced; it is null when the response body is empty.
            ApiResponse<RemoteFieldItem> localVarResponse = GetFieldItemWithUsernameUsingGETWithHttpInfo(geoInfoKey, lastModifiedDateTime, username);
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v2/fieldItems/{geoInfoKey}
        /// </summary>
        public ApiResponse<RemoteFieldItem> GetFieldItemWithUsernameUsingGETWithHttpInfo(string geoInfoKey, string lastModifiedDateTime, string username)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling FieldItemV2Api->GetFieldItemWithUsernameUsingGET");
            var localVarPathParams = new Dictionary<String, String>();
            // The key matches the {geoInfoKey} token in the path, and CallApi adds it as a URL
            // segment, so geoInfoKey "A1" gives /v2/fieldItems/A1.
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            // lastModifiedDateTime is already a string, so ParameterToString passes it through
            // unchanged rather than applying the DateTime "o" format; a null value leaves the
            // parameter out of the URL.
            if (lastModifiedDateTime != null) localVarQueryParams.Add(new KeyValuePair<String, String>("lastModifiedDateTime", this.Configuration.ApiClient.ParameterToString(lastModifiedDateTime)));
            if (username != null) localVarQueryParams.Add(new KeyValuePair<String, String>("username", this.Configuration.ApiClient.ParameterToString(username)));

            return this.Configuration.ApiClient.Invoke<RemoteFieldItem>(this.Configuration, ExceptionFactory, "GetFieldItemWithUsernameUsingGET", "/v2/fieldItems/{geoInfoKey}", Method.GET, localVarPathParams, localVarQueryParams);
        }

        /// <summary>
        /// GET /v2/fieldItems
        /// </summary>
        public List<RemoteFieldItem> ListFieldItemsUsingGET1(string mode, bool? deleted)
        {
            ApiResponse<List<RemoteFieldItem>> localVarResponse = ListFieldItemsUsingGET1WithHttpInfo(mode, deleted);
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v2/fieldItems
        /// </summary>
        public ApiResponse<List<RemoteFieldItem>> ListFieldItemsUsingGET1WithHttpInfo(string mode, bool? deleted)
        {
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            if (mode != null) localVarQueryParams.Add(new KeyValuePair<String, String>("mode", this.Configuration.ApiClient.ParameterToString(mode)));
            // A nullable bool is written in lower case: deleted false becomes deleted=false, while
            // null omits the filter entirely.
            if (deleted != null) localVarQueryParams.Add(new KeyValuePair<String, String>("deleted", this.Configuration.ApiClient.ParameterToString(deleted)));

            // No path parameters are passed; Invoke replaces the null with an empty dictionary
            // before calling CallApi.
            return this.Configuration.ApiClient.Invoke<List<RemoteFieldItem>>(this.Configuration, ExceptionFactory, "ListFieldItemsUsingGET1", "/v2/fieldItems", Method.GET, null, localVarQueryParams);
        }

        /// <summary>
        /// PUT /v2/fieldItems/{geoInfoKey}/metaData
        /// </summary>
        public void UpdateFieldItemMetaDataUsingPUT(string geoInfoKey, string lastModifiedDateTime, UpdateMetaDataRequest request)
        {
            // The response is discarded; failures still surface as exceptions thrown from Invoke.
            UpdateFieldItemMetaDataUsingPUTWithHttpInfo(geoInfoKey, lastModifiedDateTime, request);
        }

        /// <summary>
        /// PUT /v2/fieldItems/{geoInfoKey}/metaData
        /// </summary>
        public ApiResponse<Object> UpdateFieldItemMetaDataUsingPUTWithHttpInfo(string geoInfoKey, string lastModifiedDateTime, UpdateMetaDataRequest request)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling FieldItemV2Api->UpdateFieldItemMetaDataUsingPUT");
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling FieldItemV2Api->UpdateFieldItemMetaDataUsingPUT");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            if (lastModifiedDateTime != null) localVarQueryParams.Add(new KeyValuePair<String, String>("lastModifiedDateTime", this.Configuration.ApiClient.ParameterToString(lastModifiedDateTime)));

            // The request is serialized to JSON as the PUT body. Because the result type is
            // Object, Deserialize returns null and the response body is never parsed.
            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "UpdateFieldItemMetaDataUsingPUT", "/v2/fieldItems/{geoInfoKey}/metaData", Method.PUT, localVarPathParams, localVarQueryParams, request);
        }
    }
}
