/*
 * Wraps five device purchase, subscription and status HTTP endpoints, each as a pair of methods: a
 * plain method that calls its WithHttpInfo twin and returns only the data (or nothing), and the
 * WithHttpInfo method that does the work. The WithHttpInfo methods check required arguments and
 * throw ApiException with code 400 before any request is built. They then put path and query
 * values into collections and hand everything to Configuration.ApiClient.Invoke. Every call reads
 * the shared Configuration and ExceptionFactory at call time, so replacing either one affects all
 * later calls on the instance.
 */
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
    public partial class NaviV1Api : IApiAccessor
    {
        /// <summary>
        /// This initial delegate returns null for any name and response, but the constructor
        /// replaces it before the instance can be used.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="NaviV1Api"/> class.
        /// </summary>
        public NaviV1Api(String basePath)
        {
            // Each instance gets its own Configuration that has only BasePath set, so settings
            // made on one API object do not carry over to another.
            this.Configuration = new Configuration { BasePath = basePath };

            // This goes through the property setter, which stores any delegate without the
            // multicast check the getter performs.
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        public String GetBasePath()
        {
            // The URL is read from the RestClient held by the ApiClient, not from the basePath
            // string passed to the constructor.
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
                // If two factories were combined with +=, the invocation list has length 2 and
                // every read throws; each WithHttpInfo method reads this property, so all requests
                // then fail. A null factory passes this check.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // No validation happens here, so an unsupported multicast value only surfaces on the
            // next read.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// POST /v1/navi/purchases/check
        /// </summary>
        public CheckAndroidPurchasesResponse CheckAndroidPurchasesUsingPOST(AndroidPurchases purchases)
        {
            // Status code and headers from the full response are dropped; call the WithHttpInfo
            // form when they are needed.
            ApiResponse<CheckAndroidPurchasesResponse> localVarResponse = CheckAndroidPurchasesUsingPOSTWithHttpInfo(purchases);
            return localVarResponse.Data;
        }

        /// <summary>
        /// POST /v1/navi/purchases/check
        /// </summary>
        public ApiResponse<CheckAndroidPurchasesResponse> CheckAndroidPurchasesUsingPOSTWithHttpInfo(AndroidPurchases purchases)
        {
            // verify the required parameter 'purchases' is set
            if (purchases == null)
                throw new ApiException(400, "Missing required parameter 'purchases' when calling NaviV1Api->CheckAndroidPurchasesUsingPOST");

            // No path or query values are sent; the purchases object is passed as the request body
            // argument.
            return this.Configuration.ApiClient.Invoke<CheckAndroidPurchasesResponse>(this.Configuration, ExceptionFactory, "CheckAndroidPurchasesUsingPOST", "/v1/navi/purchases/check", Method.POST, null, null, purchases);
        }

        /// <summary>
        /// GET /v1/navi/subscriptions/{subscriptionId}
        /// </summary>
        public GetSubscriptionPurchaseResponse GetSubscriptionPurchaseUsingGET(string subscriptionId, string token)
        {
            // Unlike subscriptionId, a null token is allowed here.
            ApiResponse<GetSubscriptionPurchaseResponse> localVarResponse = GetSubscriptionPurchaseUsingGETWithHttpInfo(subscriptionId, token);
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v1/navi/subscriptions/{subscriptionId}
        /// </summary>
        public ApiResponse<GetSubscriptionPurchaseResponse> GetSubscriptionPurchaseUsingGETWithHttpInfo(string subscriptionId, string token)
        {
            // verify the required parameter 'subscriptionId' is set
            if (subscriptionId == null)
                throw new ApiException(400, "Missing required parameter 'subscriptionId' when calling NaviV1Api->GetSubscriptionPurchaseUsingGET");
            // The key must be spelled like the {subscriptionId} placeholder in the template passed
            // to Invoke below.
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("subscriptionId", this.Configuration.ApiClient.ParameterToString(subscriptionId));
            var localVarQueryParams = new List<KeyValuePair<String, String>>();
            // The token is optional: with subscriptionId "abc" and token "t1", the path value is
            // "abc" and one query pair token=t1 is added; with a null token the query list stays
            // empty.
            if (token != null) localVarQueryParams.Add(new KeyValuePair<String, String>("token", this.Configuration.ApiClient.ParameterToString(token)));

            // This is a GET, so no body argument is passed after the query list.
            return this.Configuration.ApiClient.Invoke<GetSubscriptionPurchaseResponse>(this.Configuration, ExceptionFactory, "GetSubscriptionPurchaseUsingGET", "/v1/navi/subscriptions/{subscriptionId}", Method.GET, localVarPathParams, localVarQueryParams);
        }

        /// <summary>
        /// PUT /v1/navi/{deviceId}/purchases/replace
        /// </summary>
        public UserInfo ReplaceAndroidPurchasesUsingPUT(string deviceId, AndroidPurchases purchases)
        {
            // Returns the UserInfo payload from the replace call and drops the rest of the
            // response.
            ApiResponse<UserInfo> localVarResponse = ReplaceAndroidPurchasesUsingPUTWithHttpInfo(deviceId, purchases);
            return localVarResponse.Data;
        }

        /// <summary>
        /// PUT /v1/navi/{deviceId}/purchases/replace
        /// </summary>
        public ApiResponse<UserInfo> ReplaceAndroidPurchasesUsingPUTWithHttpInfo(string deviceId, AndroidPurchases purchases)
        {
            // verify the required parameter 'deviceId' is set
            if (deviceId == null)
                throw new ApiException(400, "Missing required parameter 'deviceId' when calling NaviV1Api->ReplaceAndroidPurchasesUsingPUT");
            // verify the required parameter 'purchases' is set
            if (purchases == null)
                throw new ApiException(400, "Missing required parameter 'purchases' when calling NaviV1Api->ReplaceAndroidPurchasesUsingPUT");
            // The deviceId fills the {deviceId} segment of the replace path; both arguments were
            // checked for null above.
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("deviceId", this.Configuration.ApiClient.ParameterToString(deviceId));

            return this.Configuration.ApiClient.Invoke<UserInfo>(this.Configuration, ExceptionFactory, "ReplaceAndroidPurchasesUsingPUT", "/v1/navi/{deviceId}/purchases/replace", Method.PUT, localVarPathParams, null, purchases);
        }

        /// <summary>
        /// PUT /v1/navi/{deviceId}/purchases
        /// </summary>
        public void SaveAndroidPurchasesUsingPUT(string deviceId, AndroidPurchases purchases)
        {
            // The ApiResponse<Object> is discarded, so this method reports failure only through
            // exceptions.
            SaveAndroidPurchasesUsingPUTWithHttpInfo(deviceId, purchases);
        }

        /// <summary>
        /// PUT /v1/navi/{deviceId}/purchases
        /// </summary>
        public ApiResponse<Object> SaveAndroidPurchasesUsingPUTWithHttpInfo(string deviceId, AndroidPurchases purchases)
        {
            // verify the required parameter 'deviceId' is set
            if (deviceId == null)
                throw new ApiException(400, "Missing required parameter 'deviceId' when calling NaviV1Api->SaveAndroidPurchasesUsingPUT");
            // verify the required parameter 'purchases' is set
            if (purchases == null)
                throw new ApiException(400, "Missing required parameter 'purchases' when calling NaviV1Api->SaveAndroidPurchasesUsingPUT");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("deviceId", this.Configuration.ApiClient.ParameterToString(deviceId));

            // Object is used as the response type because this endpoint has no typed result; the
            // path differs from the replace call only by the missing /replace suffix.
            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "SaveAndroidPurchasesUsingPUT", "/v1/navi/{deviceId}/purchases", Method.PUT, localVarPathParams, null, purchases);
        }

        /// <summary>
        /// PUT /v1/navi/{deviceId}/status
        /// </summary>
        public void SaveStatusUsingPUT(string deviceId, AgriBusNaviStatusRequest request)
        {
            // As with the purchases save, the response is discarded.
            SaveStatusUsingPUTWithHttpInfo(deviceId, request);
        }

        /// <summary>
        /// PUT /v1/navi/{deviceId}/status
        /// </summary>
        public ApiResponse<Object> SaveStatusUsingPUTWithHttpInfo(string deviceId, AgriBusNaviStatusRequest request)
        {
            // verify the required parameter 'deviceId' is set
            if (deviceId == null)
                throw new ApiException(400, "Missing required parameter 'deviceId' when calling NaviV1Api->SaveStatusUsingPUT");
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling NaviV1Api->SaveStatusUsingPUT");
            var localVarPathParams = new Dictionary<String, String>();
            // The same deviceId key is reused for the {deviceId} placeholder in the status path.
            localVarPathParams.Add("deviceId", this.Configuration.ApiClient.ParameterToString(deviceId));

            // The request object is sent as the PUT body and the untyped response is returned to
            // the caller.
            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "SaveStatusUsingPUT", "/v1/navi/{deviceId}/status", Method.PUT, localVarPathParams, null, request);
        }
    }
}
