using System;
using System.Collections.Generic;
using RestSharp.Portable;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;

namespace Connect.Manager.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public partial class UserV1Api : IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserV1Api"/> class.
        /// </summary>
        public UserV1Api(String basePath)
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
        /// PUT /v1/user/password
        /// </summary>
        public UserInfo ChangePasswordUsingPUT(ChangePasswordRequest request)
        {
            ApiResponse<UserInfo> localVarResponse = ChangePasswordUsingPUTWithHttpInfo(request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// PUT /v1/user/password
        /// </summary>
        public ApiResponse<UserInfo> ChangePasswordUsingPUTWithHttpInfo(ChangePasswordRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling UserV1Api->ChangePasswordUsingPUT");

            return this.Configuration.ApiClient.Invoke<UserInfo>(this.Configuration, ExceptionFactory, "ChangePasswordUsingPUT", "/v1/user/password", Method.PUT, null, null, request);
        }

        /// <summary>
        /// PUT /v1/user
        /// </summary>
        public UserInfo EditUserInfoUsingPUT(EditUserRequest request)
        {
            ApiResponse<UserInfo> localVarResponse = EditUserInfoUsingPUTWithHttpInfo(request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// PUT /v1/user
        /// </summary>
        public ApiResponse<UserInfo> EditUserInfoUsingPUTWithHttpInfo(EditUserRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling UserV1Api->EditUserInfoUsingPUT");

            return this.Configuration.ApiClient.Invoke<UserInfo>(this.Configuration, ExceptionFactory, "EditUserInfoUsingPUT", "/v1/user", Method.PUT, null, null, request);
        }

        /// <summary>
        /// GET /v1/user
        /// </summary>
        public UserInfo GetUserInfoUsingGET()
        {
            ApiResponse<UserInfo> localVarResponse = GetUserInfoUsingGETWithHttpInfo();
            return localVarResponse.Data;
        }

        /// <summary>
        /// GET /v1/user
        /// </summary>
        public ApiResponse<UserInfo> GetUserInfoUsingGETWithHttpInfo()
        {

            return this.Configuration.ApiClient.Invoke<UserInfo>(this.Configuration, ExceptionFactory, "GetUserInfoUsingGET", "/v1/user", Method.GET);
        }

        /// <summary>
        /// PUT /v1/user/inquiry
        /// </summary>
        public InquiryResponse InquireUsingPUT(InquiryRequest request)
        {
            ApiResponse<InquiryResponse> localVarResponse = InquireUsingPUTWithHttpInfo(request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// PUT /v1/user/inquiry
        /// </summary>
        public ApiResponse<InquiryResponse> InquireUsingPUTWithHttpInfo(InquiryRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling UserV1Api->InquireUsingPUT");

            return this.Configuration.ApiClient.Invoke<InquiryResponse>(this.Configuration, ExceptionFactory, "InquireUsingPUT", "/v1/user/inquiry", Method.PUT, null, null, request);
        }

        /// <summary>
        /// PUT /v1/user/password/reset
        /// </summary>
        public void ResetPasswordUsingPUT(ResetPasswordRequest request)
        {
            ResetPasswordUsingPUTWithHttpInfo(request);
        }

        /// <summary>
        /// PUT /v1/user/password/reset
        /// </summary>
        public ApiResponse<Object> ResetPasswordUsingPUTWithHttpInfo(ResetPasswordRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling UserV1Api->ResetPasswordUsingPUT");

            return this.Configuration.ApiClient.Invoke<Object>(this.Configuration, ExceptionFactory, "ResetPasswordUsingPUT", "/v1/user/password/reset", Method.PUT, null, null, request);
        }

        /// <summary>
        /// POST /v1/user/signup
        /// </summary>
        public UserInfo SignupUsingPOST(SignUpRequest request)
        {
            ApiResponse<UserInfo> localVarResponse = SignupUsingPOSTWithHttpInfo(request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// POST /v1/user/signup
        /// </summary>
        public ApiResponse<UserInfo> SignupUsingPOSTWithHttpInfo(SignUpRequest request)
        {
            // verify the required parameter 'request' is set
            if (request == null)
                throw new ApiException(400, "Missing required parameter 'request' when calling UserV1Api->SignupUsingPOST");

            return this.Configuration.ApiClient.Invoke<UserInfo>(this.Configuration, ExceptionFactory, "SignupUsingPOST", "/v1/user/signup", Method.POST, null, null, request);
        }
    }
}
