using System.Threading.Tasks;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;

namespace Connect.Manager.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ITokenV1Api : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>TokenResponse</returns>
        TokenResponse DeleteImpersonationUsingDELETE();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of TokenResponse</returns>
        ApiResponse<TokenResponse> DeleteImpersonationUsingDELETEWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>TokenResponse</returns>
        TokenResponse ImpersonateUsingPOST(ImpersonationRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of TokenResponse</returns>
        ApiResponse<TokenResponse> ImpersonateUsingPOSTWithHttpInfo(ImpersonationRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>TokenResponse</returns>
        TokenResponse PublishTokenUsingPOST(PublishTokenRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of TokenResponse</returns>
        ApiResponse<TokenResponse> PublishTokenUsingPOSTWithHttpInfo(PublishTokenRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>TokenResponse</returns>
        TokenResponse RefreshTokenUsingPOST(RefreshTokenRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of TokenResponse</returns>
        ApiResponse<TokenResponse> RefreshTokenUsingPOSTWithHttpInfo(RefreshTokenRequest request);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of TokenResponse</returns>
        System.Threading.Tasks.Task<TokenResponse> DeleteImpersonationUsingDELETEAsync();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (TokenResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<TokenResponse>> DeleteImpersonationUsingDELETEAsyncWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of TokenResponse</returns>
        System.Threading.Tasks.Task<TokenResponse> ImpersonateUsingPOSTAsync(ImpersonationRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (TokenResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<TokenResponse>> ImpersonateUsingPOSTAsyncWithHttpInfo(ImpersonationRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of TokenResponse</returns>
        System.Threading.Tasks.Task<TokenResponse> PublishTokenUsingPOSTAsync(PublishTokenRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (TokenResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<TokenResponse>> PublishTokenUsingPOSTAsyncWithHttpInfo(PublishTokenRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of TokenResponse</returns>
        System.Threading.Tasks.Task<TokenResponse> RefreshTokenUsingPOSTAsync(RefreshTokenRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (TokenResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<TokenResponse>> RefreshTokenUsingPOSTAsyncWithHttpInfo(RefreshTokenRequest request);
        #endregion Asynchronous Operations
    }
}
