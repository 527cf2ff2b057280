using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;
using Connect.Navi.Client.Client;
using Connect.Navi.Client.Model;

namespace Connect.Navi.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public partial interface IThumbnailControllerV1Api : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// get a thumbnail from param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Navi.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userName"></param>
        /// <param name="geoInfoKey"></param>
        /// <param name="geoJson"></param>
        /// <param name="lastModifiedDateTime"></param>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <param name="zoom"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        void GetFieldThumbnail(string userName, string geoInfoKey, string geoJson, string lastModifiedDateTime, string lon, string lat, int? zoom, int? width, int? height);

        /// <summary>
        /// get a thumbnail from param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Navi.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userName"></param>
        /// <param name="geoInfoKey"></param>
        /// <param name="geoJson"></param>
        /// <param name="lastModifiedDateTime"></param>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <param name="zoom"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> GetFieldThumbnailWithHttpInfo(string userName, string geoInfoKey, string geoJson, string lastModifiedDateTime, string lon, string lat, int? zoom, int? width, int? height);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// get a thumbnail from param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Navi.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userName"></param>
        /// <param name="geoInfoKey"></param>
        /// <param name="geoJson"></param>
        /// <param name="lastModifiedDateTime"></param>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <param name="zoom"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task GetFieldThumbnailAsync(string userName, string geoInfoKey, string geoJson, string lastModifiedDateTime, string lon, string lat, int? zoom, int? width, int? height);

        /// <summary>
        /// get a thumbnail from param
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Navi.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userName"></param>
        /// <param name="geoInfoKey"></param>
        /// <param name="geoJson"></param>
        /// <param name="lastModifiedDateTime"></param>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <param name="zoom"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> GetFieldThumbnailAsyncWithHttpInfo(string userName, string geoInfoKey, string geoJson, string lastModifiedDateTime, string lon, string lat, int? zoom, int? width, int? height);
        #endregion Asynchronous Operations
    }
}
