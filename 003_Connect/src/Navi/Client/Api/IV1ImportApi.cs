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
    public partial interface IV1ImportApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// ファイル
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Navi.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="_file"></param>
        /// <param name="encoding"></param>
        /// <returns>ResponseEntity</returns>
        ResponseEntity ToGeoJsonUsingPOST(string _file, string encoding = null);

        /// <summary>
        /// ファイル
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Navi.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="_file"></param>
        /// <param name="encoding"></param>
        /// <returns>ApiResponse of ResponseEntity</returns>
        ApiResponse<ResponseEntity> ToGeoJsonUsingPOSTWithHttpInfo(string _file, string encoding = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// ファイル
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Navi.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="_file"></param>
        /// <param name="encoding"></param>
        /// <returns>Task of ResponseEntity</returns>
        System.Threading.Tasks.Task<ResponseEntity> ToGeoJsonUsingPOSTAsync(string _file, string encoding = null);

        /// <summary>
        /// ファイル
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <exception cref="Connect.Navi.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="_file"></param>
        /// <param name="encoding"></param>
        /// <returns>Task of ApiResponse (ResponseEntity)</returns>
        System.Threading.Tasks.Task<ApiResponse<ResponseEntity>> ToGeoJsonUsingPOSTAsyncWithHttpInfo(string _file, string encoding = null);
        #endregion Asynchronous Operations
    }
}
