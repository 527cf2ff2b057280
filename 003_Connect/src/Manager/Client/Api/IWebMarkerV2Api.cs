using System;
using System.Threading.Tasks;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;

namespace Connect.Manager.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IWebMarkerV2Api : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="include"> (optional, default to all)</param>
        /// <returns>WebMarkersInfo</returns>
        WebMarkersInfo ListUsingGET1(string include = null);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="include"> (optional, default to all)</param>
        /// <returns>ApiResponse of WebMarkersInfo</returns>
        ApiResponse<WebMarkersInfo> ListUsingGET1WithHttpInfo(string include = null);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="username">user name (e-mail)</param>
        /// <param name="deviceId">device ID</param>
        /// <param name="request"></param>
        /// <returns></returns>
        void UpdateUsingPUT(string username, string deviceId, UpdateWebMarkerRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="username">user name (e-mail)</param>
        /// <param name="deviceId">device ID</param>
        /// <param name="request"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> UpdateUsingPUTWithHttpInfo(string username, string deviceId, UpdateWebMarkerRequest request);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="include"> (optional, default to all)</param>
        /// <returns>Task of WebMarkersInfo</returns>
        System.Threading.Tasks.Task<WebMarkersInfo> ListUsingGET1Async(string include = null);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="include"> (optional, default to all)</param>
        /// <returns>Task of ApiResponse (WebMarkersInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<WebMarkersInfo>> ListUsingGET1AsyncWithHttpInfo(string include = null);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="username">user name (e-mail)</param>
        /// <param name="deviceId">device ID</param>
        /// <param name="request"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task UpdateUsingPUTAsync(string username, string deviceId, UpdateWebMarkerRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="username">user name (e-mail)</param>
        /// <param name="deviceId">device ID</param>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> UpdateUsingPUTAsyncWithHttpInfo(string username, string deviceId, UpdateWebMarkerRequest request);
        #endregion Asynchronous Operations
    }
}
