using System;
using Connect.Manager.Client.Client;
using Newtonsoft.Json;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// API エラー情報を管理します。
    /// </summary>
    public class ApiError
    {
        /// <summary>クライアント サイド エラーを表すエラー コードです。</summary>
        public const string CLIENT_SIDE_ERROR_CODE = "CLIENT_SIDE_ERROR";
        /// <summary>サーバ サイド エラーのうち 500 エラーを表すエラー コードです。</summary>
        public const string UNKNOWN_SERVER_ERROR_CODE = "UNKNOWN_SERVER_ERROR";

        /// <summary>
        /// API エラー コードを取得または設定します。
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// API エラー メッセージを取得または設定します。
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>API エラーの原因例外を取得します。</summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// クライアント サイド エラーかどうかを判定します。
        /// </summary>
        /// <returns><c>true</c>, クライアント サイド エラーの場合、<c>false</c>それ以外。</returns>
        public bool IsClientSideError()
        {
            // The constant is the receiver, so a null Code returns false instead of throwing.
            return CLIENT_SIDE_ERROR_CODE.Equals(this.Code);
        }

        /// <summary>
        /// 不明なエラーかどうかを判定します。
        /// </summary>
        /// <returns><c>true</c>, 不明なエラーの場合、<c>false</c>それ以外。</returns>
        public bool IsUnknownError()
        {
            return UNKNOWN_SERVER_ERROR_CODE.Equals(this.Code);
        }

        /// <summary>
        /// API エラー情報を生成します。
        /// </summary>
        /// <returns>API エラー情報。</returns>
        /// <param name="e">クライアント, サーバ サイドで発生したエラー例外。</param>
        public static ApiError FromException(Exception e)
        {
            // Null means the error has not been classified yet; every branch below replaces it
            // before returning.
            ApiError apiError = null;
            if (e is ApiException)
            {
                ApiException apiException = (e as ApiException);
                // An error code of zero means no HTTP status came back (the request never reached
                // a server response), so it is treated as a client-side error.
                if (apiException.ErrorCode == 0)
                {
                    // クライアント サイドエラー
                    apiError = new ApiError();
                    apiError.Code = CLIENT_SIDE_ERROR_CODE;
                    apiError.Message = apiException.ErrorContent?.ToString();
                    apiError.Exception = apiException;
                    return apiError;
                }
                else
                {
                    try
                    {
                        string errorContent = apiException.ErrorContent?.ToString();
                        // A body that is not JSON, or is missing, throws and falls through to the
                        // unknown-error case. An empty or JSON "null" body yields null here and is
                        // sent to the same case. Exception stays unset on successfully parsed errors.
                        apiError = JsonConvert.DeserializeObject<ApiError>(errorContent);
                        if (apiError == null) throw new JsonSerializationException();
                    }
                    catch (Exception)
                    {
                        // UNKNOWN と見なす
                        apiError = new ApiError();
                        apiError.Code = UNKNOWN_SERVER_ERROR_CODE;
                        apiError.Message = apiException.ErrorContent?.ToString();
                        apiError.Exception = apiException;
                    }
                    return apiError;
                }
            }
            else
            {
                // クライアント サイドエラー
                apiError = new ApiError();
                apiError.Code = CLIENT_SIDE_ERROR_CODE;
                apiError.Message = e.Message;
                apiError.Exception = e;
                return apiError;
            }
        }
    }
}
