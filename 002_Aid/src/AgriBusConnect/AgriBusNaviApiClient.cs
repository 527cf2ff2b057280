using System.Collections.Generic;
using Connect.Manager.Client.Model;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Provides methods to interact with the AgriBusConnect Managar API endpoints.
    /// </summary>
    public class AgriBusNaviApiClient
    {
        /// <summary>
        /// Represents the API client instance used to interact with the AgriBusConnect Managar service.
        /// </summary>
        private IApiClient ApiClient;


        /// <summary>
        /// Initializes a new instance of the <see cref="AgriBusNaviApiClient"/> class.
        /// </summary>
        /// <param name="apiClient">The API client instance.</param>
        public AgriBusNaviApiClient(IApiClient apiClient)
        {
            // Every method below forwards to this instance, so it must be set before any call; the
            // constructor does not check for null.
            ApiClient = apiClient;
        }

        /// <summary>
        /// Retrieves <see cref="AgriBusNaviField"/> metadata near a specified location.
        /// </summary>
        /// <param name="accessToken">Access token for authentication.</param>
        /// <param name="lat">Latitude of the target location.</param>
        /// <param name="lon">Longitude of the target location.</param>
        /// <param name="radius">Search radius in meters.</param>
        /// <param name="includeFollowee">Indicates whether nearby followee's <see cref="AgriBusNaviField"/> metadata should be included.</param>
        /// <returns>A list of <see cref="AgriBusNaviField"/> objects near the specified location.</returns>
        public List<AgriBusNaviField> GetAroundFields(string accessToken, double lat, double lon, int radius = 3000, bool includeFollowee = true)
        {
            // The default radius of 3000 meters applies only when the caller leaves it out; other
            // values are passed through without any range check.
            return ApiClient.GeoItemClient.GetAroundFields(accessToken, lat, lon, radius, includeFollowee);
        }

        /// <summary>
        /// Retrieves <see cref="AgriBusNaviRefLine"/> metadata near a specified location.
        /// </summary>
        /// <param name="accessToken">Access token for authentication.</param>
        /// <param name="lat">Latitude of the target location.</param>
        /// <param name="lon">Longitude of the target location.</param>
        /// <param name="radius">Search radius in meters.</param>
        /// <param name="includeFollowee">Indicates whether nearby followee's <see cref="AgriBusNaviRefLine"/> metadata should be included.</param>
        /// <returns>A list of <see cref="AgriBusNaviRefLine"/> objects near the specified location.</returns>
        public List<AgriBusNaviRefLine> GetAroundRefLines(string accessToken, double lat, double lon, int radius = 3000, bool includeFollowee = true)
        {
            return ApiClient.GeoItemClient.GetAroundRefLines(accessToken, lat, lon, radius, includeFollowee);
        }

        /// <summary>
        /// Retrieves user information based on the current user access token.
        /// Used for periodic token refresh.
        /// </summary>
        /// <param name="accessToken">Access token for authentication.</param>
        /// <returns>UserInfo object representing the current user.</returns>
        public UserInfo GetUser(string accessToken)
        {
            // Exceptions from the underlying client are not caught here and reach the caller
            // unchanged, as in every method of this class.
            return ApiClient.ManagerClient.GetUser(accessToken);
        }

        /// <summary>
        /// Sends an OAuth login request using the provided parameters.
        /// This method processes the login request and retrieves a token response containing authentication details.
        /// </summary>
        /// <param name="request">OAuthLoginRequest containing the login details for authentication.</param>
        /// <param name="oauthAccessToken">oauthAccessToken to exchange for user token for AgriBus Connect APIs.</param>
        /// <returns>A TokenResponse object containing the authentication tokens and related information.</returns>
        public TokenResponse OAuthLogin(OAuthLoginRequest request, string oauthAccessToken)
        {
            // The OAuth token here comes from the external provider and is separate from the
            // AgriBus access token that the other methods take.
            return ApiClient.ManagerClient.OAuthLogin(request, oauthAccessToken);
        }

        /// <summary>
        /// Obtains an access token by sending a request with the specified parameters.
        /// This method is typically used for OAuth publishing or retrieving an access token.
        /// </summary>
        /// <param name="request">PublishTokenRequest containing necessary parameters to request an access token.</param>
        /// <returns>
        /// A TokenResponse object containing the access token and related information.
        /// </returns>
        public TokenResponse GetAccessToken(PublishTokenRequest request)
        {
            return ApiClient.ManagerClient.GetAccessToken(request);
        }

        /// <summary>
        /// Refreshes the current access token and returns new authentication details such as
        /// the updated access token, refresh token, token type, and expiration time.
        /// </summary>
        /// <param name="request">RefreshTokenRequest containing the refresh token and other required parameters to request a new access token.</param>
        /// <returns>A TokenResponse object containing the refreshed authentication information.</returns>
        public TokenResponse RefreshToken(RefreshTokenRequest request)
        {
            return ApiClient.ManagerClient.RefreshToken(request);
        }

        /// <summary>
        /// Sends a password reset request using the provided email address.
        /// </summary>
        /// <param name="request">ResetPasswordRequest containing the email address associated with the user account.</param>
        public void ResetPassword(ResetPasswordRequest request)
        {
            // No access token is sent, because the account is identified only by the details in
            // the request.
            ApiClient.ManagerClient.ResetPassword(request);
        }

        /// <summary>
        /// Initiates a password change operation using the specified access token.
        /// The user's password is changed to the requested password.
        /// </summary>
        /// <param name="request">ChangePasswordRequest containing both the old and new passwords.</param>
        /// <param name="accessToken">The access token required to authenticate and authorize the password change.</param>
        /// <returns>UserInfo object representing the user info after the change.</returns>
        public UserInfo ChangePassword(ChangePasswordRequest request, string accessToken)
        {
            return ApiClient.ManagerClient.ChangePassword(request, accessToken);
        }

        /// <summary>
        /// Sends an inquiry about quitting using the provided parameters and access token.
        /// This method processes the quit inquiry request and retrieves a response containing related information.
        /// </summary>
        /// <param name="request">InquiryRequest containing the inquiry details.</param>
        /// <param name="accessToken">The access token required to authenticate and authorize the inquiry operation.</param>
        /// <returns>An InquiryResponse object containing the keys to be deleted.</returns>
        public InquiryResponse InquireQuit(InquiryRequest request, string accessToken)
        {
            return ApiClient.ManagerClient.InquireQuit(request, accessToken);
        }

        /// <summary>
        /// Edits the user information using the specified access token.
        /// The user's name is changed to the requested name.
        /// </summary>
        /// <param name="request">EditUserRequest containing the updated name.</param>
        /// <param name="accessToken">The access token required to authenticate and authorize the name change operation.</param>
        public void EditUser(EditUserRequest request, string accessToken)
        {
            ApiClient.ManagerClient.EditUser(request, accessToken);
        }

        /// <summary>
        /// Saves the system of units settings.
        /// This method is used to update and persist the system's unit of measurement preferences.
        /// </summary>
        /// <param name="request">UpdateSystemOfUnitsRequest containing the system of units information to be saved.</param>
        /// <param name="accessToken">The access token required to authenticate and authorize the saving process.</param>
        public void SaveSystemOfUnits(UpdateSystemOfUnitsRequest request, string accessToken)
        {
            ApiClient.ManagerClient.SaveSystemOfUnits(request, accessToken);
        }

        /// <summary>
        /// Retrieves a Firebase custom token using the provided access token.
        /// This method is used to obtain a custom token that can be utilized for Firebase authentication.
        /// </summary>
        /// <param name="accessToken">The access token required for authenticating the request.</param>
        /// <returns>
        /// A FirebaseCustomTokenResponse containing the generated custom token.
        /// </returns>
        public FirebaseCustomTokenResponse GetFirebaseCustomToken(string accessToken)
        {
            // The returned custom token is meant for Firebase sign-in, which the Firestore access
            // in FirestoreUtility relies on.
            return ApiClient.ManagerClient.GetFirebaseCustomToken(accessToken);
        }

        /// <summary>
        /// Saves in-app purchase receipts for Android.
        /// This method is used to persist purchase details on the server.
        /// </summary>
        /// <param name="purchases">AndroidPurchases containing the details of the Android in-app purchases.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="accessToken">The access token required to authenticate and authorize the save operation.</param>
        public void SaveAndroidPurchases(AndroidPurchases purchases, string deviceId, string accessToken)
        {
            // Save and replace take a device identifier, but the check call does not.
            ApiClient.ManagerClient.SaveAndroidPurchases(purchases, deviceId, accessToken);
        }

        /// <summary>
        /// Validates in-app purchase receipts for Android.
        /// </summary>
        /// <param name="purchases">AndroidPurchases containing the Android purchase details to validate.</param>
        /// <param name="accessToken">The access token required to authenticate and authorize the validation process.</param>
        /// <returns>A CheckAndroidPurchasesResponse containing the validation results.</returns>
        public CheckAndroidPurchasesResponse CheckAndroidPurchases(AndroidPurchases purchases, string accessToken)
        {
            return ApiClient.ManagerClient.CheckAndroidPurchases(purchases, accessToken);
        }

        /// <summary>
        /// Replaces in-app purchase receipts for Android.
        /// </summary>
        /// <param name="purchases">AndroidPurchases containing the replacement purchase details.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="accessToken">The access token required to authenticate and authorize the replacement operation.</param>
        /// <returns>A UserInfo containing the replacement results.</returns>
        public UserInfo ReplaceAndroidPurchases(AndroidPurchases purchases, string deviceId, string accessToken)
        {
            return ApiClient.ManagerClient.ReplaceAndroidPurchases(purchases, deviceId, accessToken);
        }
    }
}
