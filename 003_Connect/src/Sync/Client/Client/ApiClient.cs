using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;

namespace Connect.Sync.Client.Client
{
    /// <summary>
    /// API client is mainly responsible for making the HTTP call to the API backend.
    /// </summary>
    public partial class ApiClient
    {
        private JsonSerializerSettings serializerSettings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiClient" /> class
        /// with the base path.
        /// </summary>
        /// <param name="basePath">The base path.</param>
        public ApiClient(String basePath = "http://localhost/")
        {
            if (String.IsNullOrEmpty(basePath))
                throw new ArgumentException("basePath cannot be empty");

            RestClient = new RestClient(basePath);
        }

        /// <summary>
        /// Gets or sets the RestClient.
        /// </summary>
        public RestClient RestClient { get; set; }

        /// <summary>
        /// Makes the HTTP request (Sync).
        /// </summary>
        public IRestResponse CallApi(String path, Method method, List<KeyValuePair<String, String>> queryParams, Object postBody,
            IDictionary<String, String> headerParams, IDictionary<String, String> pathParams)
        {
            var request = new RestRequest(path, method);

            foreach (var param in pathParams)
                request.AddParameter(param.Key, param.Value, ParameterType.UrlSegment);

            foreach (var param in headerParams)
                request.AddParameter(param.Key, param.Value, ParameterType.HttpHeader);

            foreach (var param in queryParams)
                request.AddParameter(param.Key, param.Value, ParameterType.QueryString);

            if (postBody != null)
                request.AddParameter("application/json", postBody, "application/json", ParameterType.RequestBody);

            return RestClient.Execute(request).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Calls an operation: the path, query and body are sent with the configuration's default
        /// headers; an error status is thrown as the exception that the factory makes of it.
        /// </summary>
        public ApiResponse<T> Invoke<T>(Configuration configuration, ExceptionFactory exceptionFactory, String methodName,
            String path, Method method, IDictionary<String, String> pathParams = null,
            List<KeyValuePair<String, String>> queryParams = null, Object body = null)
        {
            var headerParams = new Dictionary<String, String>(configuration.DefaultHeader);
            headerParams["Accept"] = "application/json";
            var response = CallApi(path, method, queryParams ?? new List<KeyValuePair<String, String>>(),
                body == null ? null : Serialize(body), headerParams, pathParams ?? new Dictionary<String, String>());

            if (exceptionFactory != null)
            {
                Exception exception = exceptionFactory(methodName, response);
                if (exception != null) throw exception;
            }

            return new ApiResponse<T>((int)response.StatusCode, response.Headers, (T)Deserialize(response, typeof(T)));
        }

        /// <summary>
        /// If parameter is DateTime, output in a formatted string (ISO 8601); a boolean is written
        /// in lower case; otherwise just return the string.
        /// </summary>
        public string ParameterToString(object obj)
        {
            if (obj is DateTime)
                return ((DateTime)obj).ToString("o", CultureInfo.InvariantCulture);
            if (obj is bool)
                return (bool)obj ? "true" : "false";
            return Convert.ToString(obj, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Deserialize the JSON string into a proper object.
        /// </summary>
        public object Deserialize(IRestResponse response, Type type)
        {
            if (String.IsNullOrEmpty(response.Content) || type == typeof(Object))
                return null;

            try
            {
                return JsonConvert.DeserializeObject(response.Content, type, serializerSettings);
            }
            catch (Exception e)
            {
                throw new ApiException(500, e.Message);
            }
        }

        /// <summary>
        /// Serialize an input (model) into JSON string
        /// </summary>
        public String Serialize(object obj)
        {
            try
            {
                return obj != null ? JsonConvert.SerializeObject(obj) : null;
            }
            catch (Exception e)
            {
                throw new ApiException(500, e.Message);
            }
        }
    }
}
