/*
 * Wraps the account-manager REST clients. Each public method builds a fresh API object for its
 * call, fills a request model and returns the generated client's result. Most API objects come
 * from ManagerApiBuilder with BaseUrl and an optional bearer token; the Navi API is built by hand
 * in CreateNaviApi. The device identity read in the constructor is attached to token, login and
 * purchase requests. Sign-up and login first fetch the caller's region through a plain HTTP GET to
 * the shared RegionUrl, so they make two network round trips. Apart from these properties, no
 * state is kept between calls.
 */
using Aid.AgriBusConnect.Manager;
using Connect.Manager.Client.Api;
using Connect.Manager.Client.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Android.OS;
using System.Globalization;

namespace Aid.AgriBusConnect
{
    public class ManagerClient
    {
        /// <summary>
        /// Takes the metadata key names from the enum member names, so the dictionary sent to the
        /// server uses the keys "Plan" and "GoogleUsername".
        /// </summary>
        private class UserMetaData
        {
            public enum Key
            {
                Plan = 0,
                GoogleUsername = 1,
            }

            /// <summary>
            /// Stores the plan as its enum name string and returns the same dictionary.
            /// Dictionary.Add throws ArgumentException if "Plan" is already present, so call this
            /// once per dictionary.
            /// </summary>
            public static Dictionary<string, object> AppendPlan(Dictionary<string, object> dict, PlanEnum plan)
            {
                dict.Add(Key.Plan.ToString(), plan.ToString());
                return dict;
            }
        }

        public string BaseUrl { get; set; } = "https://manager.example/";
        /// <summary>
        /// Static, so every instance shares it; GetMyRegion reads it on each call.
        /// </summary>
        public static string RegionUrl { get; set; } = "http://your-region.example";
        /// <summary>
        /// The constructor always overwrites this default with the id it is given.
        /// </summary>
        public string DeviceId { get; private set; } = "device-id-0000";
        public string DeviceVersion { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceManufacturer { get; set; }

        /// <summary>
        /// Reads the OS release, model and manufacturer from Android's Build class. Each value is
        /// assigned only when it is non-empty; otherwise the property keeps its null default and
        /// null is sent in the requests that include device info.
        /// </summary>
        public ManagerClient(string deviceId)
        {
            DeviceId = deviceId;
            var osVersion = Build.VERSION.Release;
            if (!string.IsNullOrEmpty(osVersion))
            {
                DeviceVersion = osVersion;
            }

            var model = Build.Model;
            if (!string.IsNullOrEmpty(model))
            {
                DeviceModel = model;
            }

            var manufacturerName = Build.Manufacturer;
            if (!string.IsNullOrEmpty(manufacturerName))
            {
                DeviceManufacturer = manufacturerName;
            }
        }

        /// <summary>
        /// Language is the current culture's two-letter code (for example "ja" for ja-JP). The
        /// region comes from GetMyRegion and is null if that lookup failed.
        /// </summary>
        public UserInfo SimpleSignUp(string email)
        {
            var api = CreateUserV2Api();
            var language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            var region = GetMyRegion();
            var request = new SimpleSignUpRequest(email, language, null, region, null);
            return api.SignupUsingPOST1(request);
        }

        /// <summary>
        /// Use SimpleSignUp */
        /// </summary>
        /// <returns>The up.</returns>
        /// <param name="sendMeNews">Send me news.</param>
        [Obsolete]
        public UserInfo SignUp(string email, string password, string nickname, bool sendMeNews, PlanEnum plan, string googleUsername)
        {
            // Fills the time zone id, language and region from the device, then delegates to the
            // full overload.
            var zoneInfo = TimeZoneInfo.Local.Id;
            var language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            var region = GetMyRegion();
            return SignUp(email, password, nickname, language, zoneInfo, region, sendMeNews, plan, googleUsername);
        }

        /// <summary>
        /// Use SimpleSignUp */
        /// </summary>
        /// <returns>The up.</returns>
        [Obsolete]
        public UserInfo SignUp(string email, string password, string nickname, string language, string zoneinfo, string region, bool sendMeNews, PlanEnum plan, string googleUsername)
        {
            // The metadata dictionary pairs the plan name with googleUsername; see
            // GetUserMetaData.
            var api = CreateUserApi();
            var request = new SignUpRequest(email, language, GetUserMetaData(plan, googleUsername), nickname, password, region, sendMeNews, zoneinfo);
            return api.SignupUsingPOST(request);
        }

        /// <summary>
        /// Gets the my region(ex:jp,sg) from your ip address.
        /// </summary>
        /// <returns>The my region.</returns>
        public string GetMyRegion()
        {
            // Timeout is in milliseconds, so the request gives up after 10 seconds. Any exception
            // while requesting or reading leaves region null. The body is trimmed, so a reply of
            // "jp\n" becomes "jp".
            var req = WebRequest.Create(RegionUrl);
            req.Timeout = 10000;
            WebResponse res = null;
            Stream resStream = null;
            StreamReader reader = null;
            string region = null;

            try
            {
                res = req.GetResponse();
                resStream = res.GetResponseStream();
                reader = new StreamReader(resStream, Encoding.UTF8);
                region = reader.ReadToEnd().Trim();
            }
            catch (System.Exception)
            {
            }

            // Closing runs after the catch, so it happens on both success and failure. Only the
            // objects that were actually opened are non-null here, and they are closed in the
            // reverse order of opening.
            if (reader != null)
            {
                reader.Close();
            }
            if (resStream != null)
            {
                resStream.Close();
            }
            if (res != null)
            {
                res.Close();
            }

            return region;
        }

        public UserInfo GetUser(string accessToken)
        {
            var api = CreateUserApi(accessToken);
            return api.GetUserInfoUsingGET();
        }

        /// <summary>
        /// Adds the device fields, current language, local time zone id and region. The secret hash
        /// is derived from the email by ConnectUtils. The app id is a fixed value.
        /// </summary>
        public TokenResponse oAuthLogin(string email, string nickname, string username)
        {
            var api = CreateTokenV2Api();
            var appId = "app-id-placeholder";
            var language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            var zoneInfo = TimeZoneInfo.Local.Id;
            var region = GetMyRegion();
            var request = new OAuthLoginRequest(appId, DeviceId, DeviceManufacturer, DeviceModel, DeviceVersion, email, language, nickname, region, ConnectUtils.GetSecretHash(email), null, username, zoneInfo);
            return api.OAuthLoginUsingPOST(request);
        }

        /// <summary>
        /// Supplies the fixed app id and derives the secret hash from the email, then delegates to
        /// the full overload.
        /// </summary>
        public TokenResponse GetAccessToken(string email, string password, PlanEnum plan, string googleUsername)
        {
            var appId = "app-id-placeholder";
            var secretHash = ConnectUtils.GetSecretHash(email);
            return GetAccessToken(email, password, appId, secretHash, plan, googleUsername);
        }

        public TokenResponse GetAccessToken(string email, string password, string appId, string secretHash, PlanEnum plan, string googleUsername)
        {
            var api = CreateTokenV2Api();
            // Password grant: combines the credentials, the device identity and the
            // plan/Google-username metadata in one request.
            var request = new PublishTokenRequest(appId, DeviceId, DeviceManufacturer, DeviceModel, DeviceVersion, email, password, secretHash, GetUserMetaData(plan, googleUsername));
            return api.PublishTokenUsingPOST1(request);
        }

        public TokenResponse RefreshToken(string email, string refreshToken, PlanEnum plan, string googleUsername)
        {
            var api = CreateTokenV2Api();
            // Unlike GetAccessToken, this sends no app id or secret hash, only the device
            // identity, the email, the refresh token and the metadata.
            var request = new RefreshTokenRequest(DeviceId, DeviceManufacturer, DeviceModel, DeviceVersion, email, refreshToken, GetUserMetaData(plan, googleUsername));
            return api.RefreshTokenUsingPOST1(request);
        }

        /// <summary>
        /// Unlike SignUp, the time zone comes from the caller. The V3 user API is built without a
        /// token because this call creates the session.
        /// </summary>
        public TokenResponse simpleSignUpAndSignIn(string appId, string email, string password, string secretHash, bool sendMeNews, string zoneinfo)
        {
            var language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            var region = GetMyRegion();
            var api = CreateUserV3Api();
            var request = new SimpleSignUpAndSignInRequest(appId, DeviceId, DeviceManufacturer, DeviceModel, DeviceVersion, email, language, password, region, secretHash, sendMeNews, null, zoneinfo);
            return api.SimpleSignUpAndSignInUsingPOST(request);
        }

        /// <summary>
        /// Calls the user API with no bearer token.
        /// </summary>
        public void ResetPassword(string email)
        {
            var req = new ResetPasswordRequest(email);
            req.Email = email;
            var api = CreateUserApi();
            api.ResetPasswordUsingPUT(req);
        }

        public UserInfo ChangePassword(string accessToken, string currentPassword, string newPassword)
        {
            var api = CreateUserApi(accessToken);
            var req = new ChangePasswordRequest(currentPassword, newPassword);
            return api.ChangePasswordUsingPUT(req);
        }

        public InquiryResponse InquireQuit(string accessToken)
        {
            var api = CreateUserApi(accessToken);
            // Sends a fixed Japanese subject text with inquiry type _1 on behalf of the
            // authenticated user.
            var req = new InquiryRequest("退会リクエスト", InquiryRequest.TypeEnum._1);
            return api.InquireUsingPUT(req);
        }

        /// <summary>
        /// Language, nickname and units come from info, with the units sent as their enum name
        /// string. The news flag comes from the parameter, not from info.
        /// </summary>
        public void EditUser(string accessToken, UserInfo info, bool sendMeNews)
        {
            var api = CreateUserApi(accessToken);
            var request = new EditUserRequest(info.Language, info.Nickname, sendMeNews, info.SystemOfUnits.ToString());
            api.EditUserInfoUsingPUT(request);
        }

        /// <summary>
        /// settings is passed through untyped. DeviceId keys the stored status on the server.
        /// </summary>
        public void SaveAgriBusNaviStatus(string accessToken, Object settings, PurchaseInfo standardPlanPurchase)
        {
            AndroidPurchases purchases = ToAndroidPurchases(standardPlanPurchase);
            var request = new AgriBusNaviStatusRequest(purchases, settings);
            var api = CreateNaviApi(accessToken);
            api.SaveStatusUsingPUT(DeviceId, request);
        }

        public void SaveAndroidPurchases(string accessToken, PurchaseInfo standardPlanPurchase)
        {
            AndroidPurchases purchases = ToAndroidPurchases(standardPlanPurchase);
            var api = CreateNaviApi(accessToken);
            api.SaveAndroidPurchasesUsingPUT(DeviceId, purchases);
        }

        /// <summary>
        /// True when the server's plan would change hands for this purchase.
        /// </summary>
        public bool CheckAndroidPurchases(string accessToken, PurchaseInfo standardPlanPurchase)
        {
            AndroidPurchases purchases = ToAndroidPurchases(standardPlanPurchase);
            var api = CreateNaviApi(accessToken);
            return api.CheckAndroidPurchasesUsingPOST(purchases).PlanWillBeUpdated ?? false;
        }

        /// <summary>
        /// Returns the server's UserInfo after the purchase replacement.
        /// </summary>
        public UserInfo ReplaceAndroidPurchases(string accessToken, PurchaseInfo standardPlanPurchase)
        {
            AndroidPurchases purchases = ToAndroidPurchases(standardPlanPurchase);
            var api = CreateNaviApi(accessToken);
            return api.ReplaceAndroidPurchasesUsingPUT(DeviceId, purchases);
        }

        public SetUpYouCorsResponse SetUpYouCORS(string acccessToken)
        {
            var api = CreateCasterV1Api(acccessToken);
            var request = new SetUpYouCorsRequest();
            return api.SetUpYouCorsUsingPOST(request);
        }

        public CreateClientResponse CreateCasterClient(string acccessToken)
        {
            var api = CreateCasterV2Api(acccessToken);
            return api.CreateClientUsingPOST1();
        }

        public CreateClientResponse CreateCasterClientByName(string acccessToken, string clientName, string password)
        {
            var api = CreateCasterV2Api(acccessToken);
            var request = new CreateClientRequest(password);
            return api.CreateClientByNameUsingPOST1(request, clientName);
        }

        public ActivateSimResponse ActivateSim(string accessToken, ActivateSimRequest request)
        {
            var api = CreateSoracomV1Api(accessToken);
            return api.ActivateSimUsingPOST(request);
        }

        public StripeInfo GetStripeInfo(string accessToken)
        {
            var api = CreateStripeV1Api(accessToken);
            return api.GetInfoUsingGET();
        }

        /// <summary>
        /// Passes a null token, so no Authorization header is added; only the language header is
        /// sent.
        /// </summary>
        public GetSubscriptionPurchaseResponse GetSubscriptionPurchaseUsingGET(String subscriptionId, String token)
        {
            var api = CreateNaviApi(null);
            return api.GetSubscriptionPurchaseUsingGET(subscriptionId, token);
        }

        public void SaveSystemOfUnits(string accessToken, int systemOfUnits)
        {
            var api = CreateUserV3Api(accessToken);
            var request = new UpdateSystemOfUnitsRequest();
            // Enum.ToObject maps the int onto the request enum by value, so 1 becomes the member
            // whose value is 1. An int that matches no member still converts, with no exception.
            request.SystemOfUnits = (UpdateSystemOfUnitsRequest.SystemOfUnitsEnum)System.Enum.ToObject(typeof(UpdateSystemOfUnitsRequest.SystemOfUnitsEnum), systemOfUnits);
            api.UpdateSystemOfUnitsUsingPUT(request);
        }

        public FirebaseCustomTokenResponse GetFirebaseCustomToken(string accessToken)
        {
            var api = CreateFirebaseV1Api(accessToken);
            return api.GetCustomTokenUsingGET();
        }

        /// <summary>
        /// Wraps one purchase in the collection type the Navi endpoints expect. PurchaseDateTimeUtc
        /// and Purchased are not sent.
        /// </summary>
        private AndroidPurchases ToAndroidPurchases(PurchaseInfo standardPlanPurchase)
        {
            var purchase = new AndroidPurchase(standardPlanPurchase.DeveloperPayload, standardPlanPurchase.OrderId, standardPlanPurchase.PackageName, standardPlanPurchase.ProductId, standardPlanPurchase.PurchaseState, standardPlanPurchase.PurchaseTime, standardPlanPurchase.PurchaseToken);
            var purchases = new AndroidPurchases(purchase);
            return purchases;
        }

        private NaviV1Api CreateNaviApi(string accessToken)
        {
            // Built directly rather than through ManagerApiBuilder. The Authorization header is
            // added only for a non-empty token, while X-AID-Lang always carries the current
            // two-letter language.
            var api = new NaviV1Api(BaseUrl);
            if (!string.IsNullOrEmpty(accessToken))
            {
                api.Configuration.AddDefaultHeader("Authorization", "Bearer " + accessToken);
            }
            var language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            api.Configuration.AddDefaultHeader("X-AID-Lang", language);
            return api;
        }

        private TokenV1Api CreateTokenApi()
        {
            return new ManagerApiBuilder<TokenV1Api>().WithBaseUrl(BaseUrl).Build();
        }

        private TokenV2Api CreateTokenV2Api()
        {
            return new ManagerApiBuilder<TokenV2Api>().WithBaseUrl(BaseUrl).Build();
        }

        private UserV1Api CreateUserApi()
        {
            return CreateUserApi(null);
        }

        private UserV1Api CreateUserApi(string accessToken)
        {
            return new ManagerApiBuilder<UserV1Api>().WithBaseUrl(BaseUrl).WithAccessToken(accessToken).Build();
        }

        private UserV2Api CreateUserV2Api()
        {
            return CreateUserV2Api(null);
        }

        private UserV2Api CreateUserV2Api(string accessToken)
        {
            return new ManagerApiBuilder<UserV2Api>().WithBaseUrl(BaseUrl).WithAccessToken(accessToken).Build();
        }

        private UserV3Api CreateUserV3Api()
        {
            return CreateUserV3Api(null);
        }

        private UserV3Api CreateUserV3Api(string accessToken)
        {
            return new ManagerApiBuilder<UserV3Api>().WithBaseUrl(BaseUrl).WithAccessToken(accessToken).Build();
        }

        private CasterV1Api CreateCasterV1Api(string accessToken)
        {
            return new ManagerApiBuilder<CasterV1Api>().WithBaseUrl(BaseUrl).WithAccessToken(accessToken).Build();
        }

        private CasterV2Api CreateCasterV2Api(string accessToken)
        {
            return new ManagerApiBuilder<CasterV2Api>().WithBaseUrl(BaseUrl).WithAccessToken(accessToken).Build();
        }

        private SoracomV1Api CreateSoracomV1Api(string accessToken)
        {
            return new ManagerApiBuilder<SoracomV1Api>().WithBaseUrl(BaseUrl).WithAccessToken(accessToken).Build();
        }

        private StripeV1Api CreateStripeV1Api(string accessToken)
        {
            return new ManagerApiBuilder<StripeV1Api>().WithBaseUrl(BaseUrl).WithAccessToken(accessToken).Build();
        }

        private FirebaseV1Api CreateFirebaseV1Api(string accessToken)
        {
            return new ManagerApiBuilder<FirebaseV1Api>().WithBaseUrl(BaseUrl).WithAccessToken(accessToken).Build();
        }

        /// <summary>
        /// Always contains exactly two entries. googleUsername is added even when it is null, so
        /// the key is sent with a null value.
        /// </summary>
        private Dictionary<string, Object> GetUserMetaData(PlanEnum plan, string googleUsername)
        {
            var data = new Dictionary<string, Object>();
            data = UserMetaData.AppendPlan(data, plan);
            data.Add(UserMetaData.Key.GoogleUsername.ToString(), googleUsername);
            return data;
        }
    }
}
