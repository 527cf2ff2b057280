using System;
using System.Threading.Tasks;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;

namespace Connect.Manager.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IUserV3Api : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Update system of units
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns></returns>
        void UpdateSystemOfUnitsUsingPUT(UpdateSystemOfUnitsRequest request);

        /// <summary>
        /// Update system of units
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> UpdateSystemOfUnitsUsingPUTWithHttpInfo(UpdateSystemOfUnitsRequest request);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Update system of units
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task UpdateSystemOfUnitsUsingPUTAsync(UpdateSystemOfUnitsRequest request);

        /// <summary>
        /// Update system of units
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> UpdateSystemOfUnitsUsingPUTAsyncWithHttpInfo(UpdateSystemOfUnitsRequest request);
        #endregion Asynchronous Operations

        #region Synchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>TokenResponse</returns>
        TokenResponse SimpleSignUpAndSignInUsingPOST(SimpleSignUpAndSignInRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of TokenResponse</returns>
        ApiResponse<TokenResponse> SimpleSignUpAndSignInUsingPOSTWithHttpInfo(SimpleSignUpAndSignInRequest request);
        #endregion Synchronous Operations

        #region Asynchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of TokenResponse</returns>
        System.Threading.Tasks.Task<TokenResponse> SimpleSignUpAndSignInUsingPOSTAsync(SimpleSignUpAndSignInRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (TokenResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<TokenResponse>> SimpleSignUpAndSignInUsingPOSTAsyncWithHttpInfo(SimpleSignUpAndSignInRequest request);
        #endregion Asynchronous Operations
    }
}
