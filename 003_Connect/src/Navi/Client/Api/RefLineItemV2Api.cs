/*
 * Exposes the endpoints under /v2/refLineItems as blocking calls: fetching one item by key,
 * listing items page by page, and replacing an item's metadata. Each WithHttpInfo method checks
 * required arguments, renders path and query values through ApiClient.ParameterToString and calls
 * ApiClient.Invoke, which sends the request with the Configuration's default headers, throws
 * whatever exception ExceptionFactory builds from the response and otherwise deserializes the JSON
 * reply. Each plain method forwards to its pair and keeps only Data.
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
    public partial class RefLineItemV2Api : IApiAccessor
    {
        /// <summary>
        /// Yields no exception for any response; it holds only until the constructor replaces it
        /// with Configuration.DefaultExceptionFactory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="RefLineItemV2Api"/> class.
        /// </summary>
        public RefLineItemV2Api(String basePath)
        {
            this.Configuration = new Configuration { BasePath = basePath };

            // Goes through the property setter; if this default is null, Invoke skips the error
            // check and deserializes whatever response arrives.
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        public String GetBasePath()
        {
            // Needs Configuration.ApiClient and its RestClient to be set; the URL returned is the
            // RestClient's, not BasePath.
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
                // GetInvocationList has length 1 for a single method, so only delegates combined
                // from several trigger this, and since every operation reads the property, each
                // would fail here.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// GET /v2/refLineItems/{geoInfoKey}
        /// </summary>
        public RemoteRefLineItem GetRefLineItemWithUsernameUsingGET(string geoInfoKey, string lastModifiedDateTime, string username)
        {
            // Exceptions from the factory or from JSON parsing propagate unchanged; Data holds the
            // deserialized item, or null for an empty body.
            ApiResponse<RemoteRefLineItem> localVarResponse = GetRefLineItemWithUsernameUsingGETWithHttpInfo(geoInfoKey, lastModifiedDateTime, username);
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v2/refLineItems/{geoInfoKey}
        /// </summary>
        public ApiResponse<RemoteRefLineItem> GetRefLineItemWithUsernameUsingGETWithHttpInfo(string geoInfoKey, string lastModifiedDateTime, string username)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling RefLineItemV2Api->GetRefLineItemWithUsernameUsingGET");
            var localVarPathParams = new Dictionary<String, String>();
            // CallApi registers this as a URL segment that fills {geoInfoKey} in the path template
            // given to Invoke.
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            if (lastModifiedDateTime != null) localVarQueryParams.Add(new KeyValuePair<String, String>("lastModifiedDateTime", this.Configuration.ApiClient.ParameterToString(lastModifiedDateTime)));
            // Both optional filters are added only when non-null, so omitting them sends
            // /v2/refLineItems/{key} with no query string.
            if (username != null) localVarQueryParams.Add(new KeyValuePair<String, String>("username", this.Configuration.ApiClient.ParameterToString(username)));

            // The method name string is what the exception factory receives alongside the
            // response.
            return this.Configuration.ApiClient.Invoke<RemoteRefLineItem>(this.Configuration, ExceptionFactory, "GetRefLineItemWithUsernameUsingGET", "/v2/refLineItems/{geoInfoKey}", Method.GET, localVarPathParams, localVarQueryParams);
        }

        /// <summary>
        /// GET /v2/refLineItems
        /// </summary>
        public RemoteRefLineItemPage ListRefLinesUsingGET(int? page, int? size)
        {
            // The page object is returned as deserialized; page and size are not checked on the
            // client.
            ApiResponse<RemoteRefLineItemPage> localVarResponse = ListRefLinesUsingGETWithHttpInfo(page, size);
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v2/refLineItems
        /// </summary>
        public ApiResponse<RemoteRefLineItemPage> ListRefLinesUsingGETWithHttpInfo(int? page, int? size)
        {
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            // An int is rendered with the invariant culture, so page 3 and size 50 produce
            // page=3&size=50; a null value drops that parameter from the URL.
            if (page != null) localVarQueryParams.Add(new KeyValuePair<String, String>("page", this.Configuration.ApiClient.ParameterToString(page)));
            if (size != null) localVarQueryParams.Add(new KeyValuePair<String, String>("size", this.Configuration.ApiClient.ParameterToString(size)));

            // With no path parameters, Invoke substitutes an empty dictionary before calling
            // CallApi.
            return this.Configuration.ApiClient.Invoke<RemoteRefLineItemPage>(this.Configuration, ExceptionFactory, "ListRefLinesUsingGET", "/v2/refLineItems", Method.GET, null, localVarQueryParams);
        }

        /// <summary>
        /// PUT /v2/refLineItems/{geoInfoKey}/metaData
        /// </summary>
        public void UpdateRefLineItemMetaDataUsingPUT(string geoInfoKey, string lastModifiedDateTime, UpdateMetaDataRequest request)
        {
            // The returned response is dropped, so callers see only exceptions.
            UpdateRefLineItemMetaDataUsingPUTWithHttpInfo(geoInfoKey, lastModifiedDateTime, request);
        }

        /// <summary>
        /// PUT /v2/refLineItems/{geoInfoKey}/metaData
        /// </summary>
        public ApiResponse<Object> UpdateRefLineItemMetaDataUsingPUTWithHttpInfo(string geoInfoKey, string lastModifiedDateTime, UpdateMetaDataRequest request)
        {
            // verify the required parameter 'geoInfoKey' is set
            if (geoInfoKey == null)
                throw new ApiException(400, "Missing required parameter 'geoInfoKey' when calling RefLineItemV2Api->UpdateRefLineItemMetaDataUsingPUT");
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling RefLineItemV2Api->UpdateRefLineItemMetaDataUsingPUT");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("geoInfoKey", this.Configuration.ApiClient.ParameterToString(geoInfoKey));
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            // Only a non-null lastModifiedDateTime is sent, as the string given, without DateTime
            // formatting.
            if (lastModifiedDateTime != null) localVarQueryParams.Add(new KeyValuePair<String, String>("lastModifiedDateTime", this.Configuration.ApiClient.ParameterToString(lastModifiedDateTime)));

            // The request model travels as a JSON body; since the type argument is Object,
            // Deserialize returns null and the reply content is ignored.
            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "UpdateRefLineItemMetaDataUsingPUT", "/v2/refLineItems/{geoInfoKey}/metaData", Method.PUT, localVarPathParams, localVarQueryParams, request);
        }
    }
}
