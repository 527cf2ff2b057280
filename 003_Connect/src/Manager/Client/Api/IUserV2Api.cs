using System.Threading.Tasks;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;

namespace Connect.Manager.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IUserV2Api : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Complete the signup process
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>UserInfo</returns>
        UserInfo ConfirmUsingPOST1(SimpleSignUpConfirmRequest request);

        /// <summary>
        /// Complete the signup process
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of UserInfo</returns>
        ApiResponse<UserInfo> ConfirmUsingPOST1WithHttpInfo(SimpleSignUpConfirmRequest request);
        /// <summary>
        /// Signup new account for web
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>UserInfo</returns>
        UserInfo SignupForWebUsingPOST(SimpleSignUpRequest request);

        /// <summary>
        /// Signup new account for web
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of UserInfo</returns>
        ApiResponse<UserInfo> SignupForWebUsingPOSTWithHttpInfo(SimpleSignUpRequest request);
        /// <summary>
        /// Signup new account
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>UserInfo</returns>
        UserInfo SignupUsingPOST1(SimpleSignUpRequest request);

        /// <summary>
        /// Signup new account
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of UserInfo</returns>
        ApiResponse<UserInfo> SignupUsingPOST1WithHttpInfo(SimpleSignUpRequest request);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Complete the signup process
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of UserInfo</returns>
        System.Threading.Tasks.Task<UserInfo> ConfirmUsingPOST1Async(SimpleSignUpConfirmRequest request);

        /// <summary>
        /// Complete the signup process
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (UserInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<UserInfo>> ConfirmUsingPOST1AsyncWithHttpInfo(SimpleSignUpConfirmRequest request);
        /// <summary>
        /// Signup new account for web
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of UserInfo</returns>
        System.Threading.Tasks.Task<UserInfo> SignupForWebUsingPOSTAsync(SimpleSignUpRequest request);

        /// <summary>
        /// Signup new account for web
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (UserInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<UserInfo>> SignupForWebUsingPOSTAsyncWithHttpInfo(SimpleSignUpRequest request);
        /// <summary>
        /// Signup new account
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of UserInfo</returns>
        System.Threading.Tasks.Task<UserInfo> SignupUsingPOST1Async(SimpleSignUpRequest request);

        /// <summary>
        /// Signup new account
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (UserInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<UserInfo>> SignupUsingPOST1AsyncWithHttpInfo(SimpleSignUpRequest request);
        #endregion Asynchronous Operations
    }
}
