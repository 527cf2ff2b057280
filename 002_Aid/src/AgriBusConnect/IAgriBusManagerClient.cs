/*
 * Declares the account, token and Android purchase calls that AgriBusNaviApiClient passes its
 * arguments to unchanged through IApiClient.ManagerClient, returning whatever result the
 * implementation gives.
 */
using Connect.Manager.Client.Model;

namespace Aid.AgriBusConnect
{
    public interface IAgriBusManagerClient
    {
        UserInfo GetUser(string accessToken);
        TokenResponse OAuthLogin(OAuthLoginRequest request, string oauthAccessToken);
        /// <summary>
        /// GetAccessToken and RefreshToken take no access token; the request object carries
        /// everything they are given.
        /// </summary>
        TokenResponse GetAccessToken(PublishTokenRequest request);
        TokenResponse RefreshToken(RefreshTokenRequest request);
        void ResetPassword(ResetPasswordRequest request);
        UserInfo ChangePassword(ChangePasswordRequest request, string accessToken);
        InquiryResponse InquireQuit(InquiryRequest request, string accessToken);
        void EditUser(EditUserRequest request, string accessToken);
        void SaveSystemOfUnits(UpdateSystemOfUnitsRequest request, string accessToken);
        FirebaseCustomTokenResponse GetFirebaseCustomToken(string accessToken);
        /// <summary>
        /// Of the purchase calls, only save and replace take a deviceId; CheckAndroidPurchases does
        /// not.
        /// </summary>
        void SaveAndroidPurchases(AndroidPurchases purchases, string deviceId, string accessToken);
        CheckAndroidPurchasesResponse CheckAndroidPurchases(AndroidPurchases purchases, string accessToken);
        UserInfo ReplaceAndroidPurchases(AndroidPurchases purchases, string deviceId, string accessToken);
    }
}
