using System;
using System.Collections.Generic;
using RestSharp.Portable;
using Connect.Sync.Client.Client;
using Connect.Sync.Client.Model;

namespace Connect.Sync.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public partial class SettingV1Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingV1Api"/> class.
        /// </summary>
        public SettingV1Api(String basePath)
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
        /// DELETE /v1/settings/{type}/{key}
        /// </summary>
        public void Delete(string type, string key)
        {
            DeleteWithHttpInfo(type, key);
        }

        /// <summary>
        /// DELETE /v1/settings/{type}/{key}
        /// </summary>
        public ApiResponse<Object> DeleteWithHttpInfo(string type, string key)
        {
            // verify the required parameter 'type' is set
            if (type == null)
                throw new ApiException(400, "Missing required parameter 'type' when calling SettingV1Api->Delete");
            // verify the required parameter 'key' is set
            if (key == null)
                throw new ApiException(400, "Missing required parameter 'key' when calling SettingV1Api->Delete");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("type", this.Configuration.ApiClient.ParameterToString(type));
            localVarPathParams.Add("key", this.Configuration.ApiClient.ParameterToString(key));

            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "Delete", "/v1/settings/{type}/{key}", Method.DELETE, localVarPathParams);
        }

        /// <summary>
        /// GET /v1/settings/{type}/{key}
        /// </summary>
        public Setting Get(string type, string key)
        {
            ApiResponse<Setting> localVarResponse = GetWithHttpInfo(type, key);
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v1/settings/{type}/{key}
        /// </summary>
        public ApiResponse<Setting> GetWithHttpInfo(string type, string key)
        {
            // verify the required parameter 'type' is set
            if (type == null)
                throw new ApiException(400, "Missing required parameter 'type' when calling SettingV1Api->Get");
            // verify the required parameter 'key' is set
            if (key == null)
                throw new ApiException(400, "Missing required parameter 'key' when calling SettingV1Api->Get");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("type", this.Configuration.ApiClient.ParameterToString(type));
            localVarPathParams.Add("key", this.Configuration.ApiClient.ParameterToString(key));

            return this.Configuration.ApiClient.Invoke<Setting>(this.Configuration, ExceptionFactory, "Get", "/v1/settings/{type}/{key}", Method.GET, localVarPathParams);
        }

        /// <summary>
        /// GET /v1/settings/{type}
        /// </summary>
        public List<SettingsInfo> List(string type)
        {
            ApiResponse<List<SettingsInfo>> localVarResponse = ListWithHttpInfo(type);
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v1/settings/{type}
        /// </summary>
        public ApiResponse<List<SettingsInfo>> ListWithHttpInfo(string type)
        {
            // verify the required parameter 'type' is set
            if (type == null)
                throw new ApiException(400, "Missing required parameter 'type' when calling SettingV1Api->List");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("type", this.Configuration.ApiClient.ParameterToString(type));

            return this.Configuration.ApiClient.Invoke<List<SettingsInfo>>(this.Configuration, ExceptionFactory, "List", "/v1/settings/{type}", Method.GET, localVarPathParams);
        }

        /// <summary>
        /// PUT /v1/settings/{type}/{key}
        /// </summary>
        public SettingsInfo Save(string type, string key, object settingsItemMap)
        {
            ApiResponse<SettingsInfo> localVarResponse = SaveWithHttpInfo(type, key, settingsItemMap);
            return localVarResponse.Data;
        }

        /// <summary>
        /// PUT /v1/settings/{type}/{key}
        /// </summary>
        public ApiResponse<SettingsInfo> SaveWithHttpInfo(string type, string key, object settingsItemMap)
        {
            // verify the required parameter 'type' is set
            if (type == null)
                throw new ApiException(400, "Missing required parameter 'type' when calling SettingV1Api->Save");
            // verify the required parameter 'key' is set
            if (key == null)
                throw new ApiException(400, "Missing required parameter 'key' when calling SettingV1Api->Save");
            // verify the required parameter 'settingsItemMap' is set
            if (settingsItemMap == null)
                throw new ApiException(400, "Missing required parameter 'settingsItemMap' when calling SettingV1Api->Save");
            var localVarPathParams = new Dictionary<String, String>();
            localVarPathParams.Add("type", this.Configuration.ApiClient.ParameterToString(type));
            localVarPathParams.Add("key", this.Configuration.ApiClient.ParameterToString(key));

            return this.Configuration.ApiClient.Invoke<SettingsInfo>(this.Configuration, ExceptionFactory, "Save", "/v1/settings/{type}/{key}", Method.PUT, localVarPathParams, null, settingsItemMap);
        }
    }
}
