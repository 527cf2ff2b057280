using System;
using System.Threading.Tasks;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;

namespace Connect.Manager.Client.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IUserV1Api : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// 現在のパスワードを新しいパスワードに更新する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>UserInfo</returns>
        UserInfo ChangePasswordUsingPUT(ChangePasswordRequest request);

        /// <summary>
        /// 現在のパスワードを新しいパスワードに更新する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of UserInfo</returns>
        ApiResponse<UserInfo> ChangePasswordUsingPUTWithHttpInfo(ChangePasswordRequest request);
        /// <summary>
        /// ユーザ登録を完了する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>UserInfo</returns>
        UserInfo ConfirmUsingPOST(ConfirmRequest request);

        /// <summary>
        /// ユーザ登録を完了する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of UserInfo</returns>
        ApiResponse<UserInfo> ConfirmUsingPOSTWithHttpInfo(ConfirmRequest request);
        /// <summary>
        /// パスワードを新規に設定する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>UserInfo</returns>
        UserInfo CreatePasswordUsingPOST(CreatePasswordRequest request);

        /// <summary>
        /// パスワードを新規に設定する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of UserInfo</returns>
        ApiResponse<UserInfo> CreatePasswordUsingPOSTWithHttpInfo(CreatePasswordRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>UserInfo</returns>
        UserInfo EditUserInfoUsingPUT(EditUserRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of UserInfo</returns>
        ApiResponse<UserInfo> EditUserInfoUsingPUTWithHttpInfo(EditUserRequest request);
        /// <summary>
        /// ユーザの情報を取得する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>UserInfo</returns>
        UserInfo GetUserInfoUsingGET();

        /// <summary>
        /// ユーザの情報を取得する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of UserInfo</returns>
        ApiResponse<UserInfo> GetUserInfoUsingGETWithHttpInfo();
        /// <summary>
        /// 認可依頼を行う
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>InquiryResponse</returns>
        InquiryResponse InquireUsingPUT(InquiryRequest request);

        /// <summary>
        /// 認可依頼を行う
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of InquiryResponse</returns>
        ApiResponse<InquiryResponse> InquireUsingPUTWithHttpInfo(InquiryRequest request);
        /// <summary>
        /// パスワードが入力済みであるかを取得する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>bool?</returns>
        bool? PasswordEnteredUsingGET();

        /// <summary>
        /// パスワードが入力済みであるかを取得する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of bool?</returns>
        ApiResponse<bool?> PasswordEnteredUsingGETWithHttpInfo();
        /// <summary>
        /// パスワードをリセットする
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns></returns>
        void ResetPasswordUsingPUT(ResetPasswordRequest request);

        /// <summary>
        /// パスワードをリセットする
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> ResetPasswordUsingPUTWithHttpInfo(ResetPasswordRequest request);
        /// <summary>
        /// ユーザ登録を行う
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>UserInfo</returns>
        UserInfo SignupUsingPOST(SignUpRequest request);

        /// <summary>
        /// ユーザ登録を行う
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of UserInfo</returns>
        ApiResponse<UserInfo> SignupUsingPOSTWithHttpInfo(SignUpRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns></returns>
        void UpdateIconUsingPUT(UpdateIconRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> UpdateIconUsingPUTWithHttpInfo(UpdateIconRequest request);
        /// <summary>
        /// ユーザアイコンを更新する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="img">Base64エンコードされたユーザアイコンの画像データ</param>
        /// <returns>UploadIconImageResult</returns>
        UploadIconImageResult UploadIconImageUsingPOST(string img);

        /// <summary>
        /// ユーザアイコンを更新する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="img">Base64エンコードされたユーザアイコンの画像データ</param>
        /// <returns>ApiResponse of UploadIconImageResult</returns>
        ApiResponse<UploadIconImageResult> UploadIconImageUsingPOSTWithHttpInfo(string img);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// 現在のパスワードを新しいパスワードに更新する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of UserInfo</returns>
        System.Threading.Tasks.Task<UserInfo> ChangePasswordUsingPUTAsync(ChangePasswordRequest request);

        /// <summary>
        /// 現在のパスワードを新しいパスワードに更新する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (UserInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<UserInfo>> ChangePasswordUsingPUTAsyncWithHttpInfo(ChangePasswordRequest request);
        /// <summary>
        /// ユーザ登録を完了する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of UserInfo</returns>
        System.Threading.Tasks.Task<UserInfo> ConfirmUsingPOSTAsync(ConfirmRequest request);

        /// <summary>
        /// ユーザ登録を完了する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (UserInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<UserInfo>> ConfirmUsingPOSTAsyncWithHttpInfo(ConfirmRequest request);
        /// <summary>
        /// パスワードを新規に設定する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of UserInfo</returns>
        System.Threading.Tasks.Task<UserInfo> CreatePasswordUsingPOSTAsync(CreatePasswordRequest request);

        /// <summary>
        /// パスワードを新規に設定する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (UserInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<UserInfo>> CreatePasswordUsingPOSTAsyncWithHttpInfo(CreatePasswordRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of UserInfo</returns>
        System.Threading.Tasks.Task<UserInfo> EditUserInfoUsingPUTAsync(EditUserRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (UserInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<UserInfo>> EditUserInfoUsingPUTAsyncWithHttpInfo(EditUserRequest request);
        /// <summary>
        /// ユーザの情報を取得する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of UserInfo</returns>
        System.Threading.Tasks.Task<UserInfo> GetUserInfoUsingGETAsync();

        /// <summary>
        /// ユーザの情報を取得する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (UserInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<UserInfo>> GetUserInfoUsingGETAsyncWithHttpInfo();
        /// <summary>
        /// 認可依頼を行う
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of InquiryResponse</returns>
        System.Threading.Tasks.Task<InquiryResponse> InquireUsingPUTAsync(InquiryRequest request);

        /// <summary>
        /// 認可依頼を行う
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (InquiryResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<InquiryResponse>> InquireUsingPUTAsyncWithHttpInfo(InquiryRequest request);
        /// <summary>
        /// パスワードが入力済みであるかを取得する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of bool?</returns>
        System.Threading.Tasks.Task<bool?> PasswordEnteredUsingGETAsync();

        /// <summary>
        /// パスワードが入力済みであるかを取得する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (bool?)</returns>
        System.Threading.Tasks.Task<ApiResponse<bool?>> PasswordEnteredUsingGETAsyncWithHttpInfo();
        /// <summary>
        /// パスワードをリセットする
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task ResetPasswordUsingPUTAsync(ResetPasswordRequest request);

        /// <summary>
        /// パスワードをリセットする
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> ResetPasswordUsingPUTAsyncWithHttpInfo(ResetPasswordRequest request);
        /// <summary>
        /// ユーザ登録を行う
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of UserInfo</returns>
        System.Threading.Tasks.Task<UserInfo> SignupUsingPOSTAsync(SignUpRequest request);

        /// <summary>
        /// ユーザ登録を行う
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse (UserInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<UserInfo>> SignupUsingPOSTAsyncWithHttpInfo(SignUpRequest request);
        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task UpdateIconUsingPUTAsync(UpdateIconRequest request);

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="request"></param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> UpdateIconUsingPUTAsyncWithHttpInfo(UpdateIconRequest request);
        /// <summary>
        /// ユーザアイコンを更新する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="img">Base64エンコードされたユーザアイコンの画像データ</param>
        /// <returns>Task of UploadIconImageResult</returns>
        System.Threading.Tasks.Task<UploadIconImageResult> UploadIconImageUsingPOSTAsync(string img);

        /// <summary>
        /// ユーザアイコンを更新する
        /// </summary>
        /// <exception cref="Connect.Manager.Client.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="img">Base64エンコードされたユーザアイコンの画像データ</param>
        /// <returns>Task of ApiResponse (UploadIconImageResult)</returns>
        System.Threading.Tasks.Task<ApiResponse<UploadIconImageResult>> UploadIconImageUsingPOSTAsyncWithHttpInfo(string img);
        #endregion Asynchronous Operations
    }
}
