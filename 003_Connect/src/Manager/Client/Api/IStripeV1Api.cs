using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;

namespace Connect.Manager.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IStripeV1Api : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="addCardRequest"></param>
        /// <returns>StripeInfo</returns>
        StripeInfo AddCardUsingPOST(AddCardRequest addCardRequest);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="addCardRequest"></param>
        /// <returns>ApiResponse of StripeInfo</returns>
        ApiResponse<StripeInfo> AddCardUsingPOSTWithHttpInfo(AddCardRequest addCardRequest);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cardId"></param>
        /// <returns></returns>
        void DeleteCardUsingDELETE(string cardId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cardId"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> DeleteCardUsingDELETEWithHttpInfo(string cardId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>StripeInfo</returns>
        StripeInfo GetInfoUsingGET();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of StripeInfo</returns>
        ApiResponse<StripeInfo> GetInfoUsingGETWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>StripeInvoice</returns>
        StripeInvoice GetInvoicesUpcomingUsingGET();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of StripeInvoice</returns>
        ApiResponse<StripeInvoice> GetInvoicesUpcomingUsingGETWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;StripeInvoice&gt;</returns>
        List<StripeInvoice> GetInvoicesUsingGET();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;StripeInvoice&gt;</returns>
        ApiResponse<List<StripeInvoice>> GetInvoicesUsingGETWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;StripePlan&gt;</returns>
        List<StripePlan> ListBillingPlansUsingGET();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;StripePlan&gt;</returns>
        ApiResponse<List<StripePlan>> ListBillingPlansUsingGETWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cardId"></param>
        /// <returns></returns>
        void SelectCardUsingPUT(string cardId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cardId"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> SelectCardUsingPUTWithHttpInfo(string cardId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="priceId">ID of the price to subscribe to</param>
        /// <returns></returns>
        void SubscribeForEnterpriseUsingPOST(string priceId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="priceId">ID of the price to subscribe to</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> SubscribeForEnterpriseUsingPOSTWithHttpInfo(string priceId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="planId">ID of the plan to subscribe to</param>
        /// <returns></returns>
        void SubscribeUsingPOST(string planId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="planId">ID of the plan to subscribe to</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> SubscribeUsingPOSTWithHttpInfo(string planId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="subscriptionId"></param>
        /// <returns></returns>
        void UnsubscribeUsingDELETE(string subscriptionId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="subscriptionId"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> UnsubscribeUsingDELETEWithHttpInfo(string subscriptionId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="addCardRequest"></param>
        /// <returns>Task of StripeInfo</returns>
        System.Threading.Tasks.Task<StripeInfo> AddCardUsingPOSTAsync(AddCardRequest addCardRequest);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="addCardRequest"></param>
        /// <returns>Task of ApiResponse (StripeInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<StripeInfo>> AddCardUsingPOSTAsyncWithHttpInfo(AddCardRequest addCardRequest);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cardId"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task DeleteCardUsingDELETEAsync(string cardId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cardId"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> DeleteCardUsingDELETEAsyncWithHttpInfo(string cardId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of StripeInfo</returns>
        System.Threading.Tasks.Task<StripeInfo> GetInfoUsingGETAsync();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (StripeInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<StripeInfo>> GetInfoUsingGETAsyncWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of StripeInvoice</returns>
        System.Threading.Tasks.Task<StripeInvoice> GetInvoicesUpcomingUsingGETAsync();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (StripeInvoice)</returns>
        System.Threading.Tasks.Task<ApiResponse<StripeInvoice>> GetInvoicesUpcomingUsingGETAsyncWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;StripeInvoice&gt;</returns>
        System.Threading.Tasks.Task<List<StripeInvoice>> GetInvoicesUsingGETAsync();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;StripeInvoice&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<StripeInvoice>>> GetInvoicesUsingGETAsyncWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;StripePlan&gt;</returns>
        System.Threading.Tasks.Task<List<StripePlan>> ListBillingPlansUsingGETAsync();

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;StripePlan&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<StripePlan>>> ListBillingPlansUsingGETAsyncWithHttpInfo();
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cardId"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SelectCardUsingPUTAsync(string cardId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cardId"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> SelectCardUsingPUTAsyncWithHttpInfo(string cardId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="priceId">ID of the price to subscribe to</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SubscribeForEnterpriseUsingPOSTAsync(string priceId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="priceId">ID of the price to subscribe to</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> SubscribeForEnterpriseUsingPOSTAsyncWithHttpInfo(string priceId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="planId">ID of the plan to subscribe to</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SubscribeUsingPOSTAsync(string planId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="planId">ID of the plan to subscribe to</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> SubscribeUsingPOSTAsyncWithHttpInfo(string planId);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="subscriptionId"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task UnsubscribeUsingDELETEAsync(string subscriptionId);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="subscriptionId"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> UnsubscribeUsingDELETEAsyncWithHttpInfo(string subscriptionId);
        #endregion Asynchronous Operations
    }
}
