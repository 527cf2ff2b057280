using System.Collections.Generic;
using System.Threading.Tasks;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;

namespace Connect.Manager.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ISubscriptionV1Api : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>CreateSubscriptionResponse</returns>
        CreateSubscriptionResponse CreateRequestUsingPOST(CreateSubscriptionRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of CreateSubscriptionResponse</returns>
        ApiResponse<CreateSubscriptionResponse> CreateRequestUsingPOSTWithHttpInfo(CreateSubscriptionRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="requestId"></param>
        /// <returns>DeleteSubscriptionResponse</returns>
        DeleteSubscriptionResponse DeleteRequestUsingDELETE(string requestId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="requestId"></param>
        /// <returns>ApiResponse of DeleteSubscriptionResponse</returns>
        ApiResponse<DeleteSubscriptionResponse> DeleteRequestUsingDELETEWithHttpInfo(string requestId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>SubscriptionInfo</returns>
        SubscriptionInfo GetUsingGET();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of SubscriptionInfo</returns>
        ApiResponse<SubscriptionInfo> GetUsingGETWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="mode"></param>
        /// <returns>List&lt;SubscriptionRequestInfo&gt;</returns>
        List<SubscriptionRequestInfo> ListRequestsUsingGET(string mode);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="mode"></param>
        /// <returns>ApiResponse of List&lt;SubscriptionRequestInfo&gt;</returns>
        ApiResponse<List<SubscriptionRequestInfo>> ListRequestsUsingGETWithHttpInfo(string mode);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uuid"></param>
        /// <returns>UnsubscribeResponse</returns>
        UnsubscribeResponse UnsubscribeAccountUsingDELETE(string uuid);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uuid"></param>
        /// <returns>ApiResponse of UnsubscribeResponse</returns>
        ApiResponse<UnsubscribeResponse> UnsubscribeAccountUsingDELETEWithHttpInfo(string uuid);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <param name="requestId"></param>
        /// <returns>UpdateSubscriptionResponse</returns>
        UpdateSubscriptionResponse UpdateRequestUsingPUT(UpdateSubscriptionRequest request, string requestId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <param name="requestId"></param>
        /// <returns>ApiResponse of UpdateSubscriptionResponse</returns>
        ApiResponse<UpdateSubscriptionResponse> UpdateRequestUsingPUTWithHttpInfo(UpdateSubscriptionRequest request, string requestId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of CreateSubscriptionResponse</returns>
        System.Threading.Tasks.Task<CreateSubscriptionResponse> CreateRequestUsingPOSTAsync(CreateSubscriptionRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (CreateSubscriptionResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<CreateSubscriptionResponse>> CreateRequestUsingPOSTAsyncWithHttpInfo(CreateSubscriptionRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="requestId"></param>
        /// <returns>Task of DeleteSubscriptionResponse</returns>
        System.Threading.Tasks.Task<DeleteSubscriptionResponse> DeleteRequestUsingDELETEAsync(string requestId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="requestId"></param>
        /// <returns>Task of ApiResponse (DeleteSubscriptionResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<DeleteSubscriptionResponse>> DeleteRequestUsingDELETEAsyncWithHttpInfo(string requestId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of SubscriptionInfo</returns>
        System.Threading.Tasks.Task<SubscriptionInfo> GetUsingGETAsync();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (SubscriptionInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<SubscriptionInfo>> GetUsingGETAsyncWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="mode"></param>
        /// <returns>Task of List&lt;SubscriptionRequestInfo&gt;</returns>
        System.Threading.Tasks.Task<List<SubscriptionRequestInfo>> ListRequestsUsingGETAsync(string mode);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="mode"></param>
        /// <returns>Task of ApiResponse (List&lt;SubscriptionRequestInfo&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<SubscriptionRequestInfo>>> ListRequestsUsingGETAsyncWithHttpInfo(string mode);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uuid"></param>
        /// <returns>Task of UnsubscribeResponse</returns>
        System.Threading.Tasks.Task<UnsubscribeResponse> UnsubscribeAccountUsingDELETEAsync(string uuid);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uuid"></param>
        /// <returns>Task of ApiResponse (UnsubscribeResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<UnsubscribeResponse>> UnsubscribeAccountUsingDELETEAsyncWithHttpInfo(string uuid);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <param name="requestId"></param>
        /// <returns>Task of UpdateSubscriptionResponse</returns>
        System.Threading.Tasks.Task<UpdateSubscriptionResponse> UpdateRequestUsingPUTAsync(UpdateSubscriptionRequest request, string requestId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <param name="requestId"></param>
        /// <returns>Task of ApiResponse (UpdateSubscriptionResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<UpdateSubscriptionResponse>> UpdateRequestUsingPUTAsyncWithHttpInfo(UpdateSubscriptionRequest request, string requestId);
        #endregion Asynchronous Operations
    }
}
