using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;
using Connect.Sync.Client.Client;
using Connect.Sync.Client.Model;

namespace Connect.Sync.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public partial interface ISettingV1Api : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Deletes the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <returns></returns>
        void Delete(string type, string key);

        /// <summary>
        /// Deletes the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> DeleteWithHttpInfo(string type, string key);
        /// <summary>
        /// Gets the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <returns>Setting</returns>
        Setting Get(string type, string key);

        /// <summary>
        /// Gets the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <returns>ApiResponse of Setting</returns>
        ApiResponse<Setting> GetWithHttpInfo(string type, string key);
        /// <summary>
        /// Gets the list all types used
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Key</param>
        /// <returns>List&lt;SettingsInfo&gt;</returns>
        List<SettingsInfo> List(string type);

        /// <summary>
        /// Gets the list all types used
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Key</param>
        /// <returns>ApiResponse of List&lt;SettingsInfo&gt;</returns>
        ApiResponse<List<SettingsInfo>> ListWithHttpInfo(string type);
        /// <summary>
        /// Updates the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <param name="settingsItemMap">update settingsItemMap</param>
        /// <returns>SettingsInfo</returns>
        SettingsInfo Save(string type, string key, object settingsItemMap);

        /// <summary>
        /// Updates the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <param name="settingsItemMap">update settingsItemMap</param>
        /// <returns>ApiResponse of SettingsInfo</returns>
        ApiResponse<SettingsInfo> SaveWithHttpInfo(string type, string key, object settingsItemMap);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Deletes the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task DeleteAsync(string type, string key);

        /// <summary>
        /// Deletes the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> DeleteAsyncWithHttpInfo(string type, string key);
        /// <summary>
        /// Gets the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <returns>Task of Setting</returns>
        System.Threading.Tasks.Task<Setting> GetAsync(string type, string key);

        /// <summary>
        /// Gets the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <returns>Task of ApiResponse (Setting)</returns>
        System.Threading.Tasks.Task<ApiResponse<Setting>> GetAsyncWithHttpInfo(string type, string key);
        /// <summary>
        /// Gets the list all types used
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Key</param>
        /// <returns>Task of List&lt;SettingsInfo&gt;</returns>
        System.Threading.Tasks.Task<List<SettingsInfo>> ListAsync(string type);

        /// <summary>
        /// Gets the list all types used
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Key</param>
        /// <returns>Task of ApiResponse (List&lt;SettingsInfo&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<SettingsInfo>>> ListAsyncWithHttpInfo(string type);
        /// <summary>
        /// Updates the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <param name="settingsItemMap">update settingsItemMap</param>
        /// <returns>Task of SettingsInfo</returns>
        System.Threading.Tasks.Task<SettingsInfo> SaveAsync(string type, string key, object settingsItemMap);

        /// <summary>
        /// Updates the setting by type and param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Sync.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="type">Setting Type</param>
        /// <param name="key">Setting Key</param>
        /// <param name="settingsItemMap">update settingsItemMap</param>
        /// <returns>Task of ApiResponse (SettingsInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<SettingsInfo>> SaveAsyncWithHttpInfo(string type, string key, object settingsItemMap);
        #endregion Asynchronous Operations
    }
}
