namespace Aid.AgriBusConnect
{
    public class ConnectSettings
    {
        #region Client Settings

        /// <summary>
        /// Http header "Authorization" key.
        /// </summary>
        public const string HttpHeaderAuthorization = "Authorization";

        /// <summary>
        /// Http header "Authorization" value prefix for Bearer Auth.
        /// </summary>
        public const string HttpHeaderAuthorizationKeyPrefixBearer = "Bearer ";

        /// <summary>
        /// Http header for application language code.
        /// </summary>
        public const string HttpHeaderAIDLang = "X-AID-Lang";

        /// <summary>
        /// Development default client url
        /// </summary>
        public const string DefaultManagerClientBaseUrl = "http://localhost:8080/";

        /// <summary>
        /// Generic target url for sample
        /// </summary>
        public const string YourRegionUrl = "http://your-region.fieldhub-api.example";

        /// <summary>
        /// Field file unsigned content Type
        /// </summary>
        public const string FieldFileContentType = "text/tab-separated-values";

        /// <summary>
        /// Dummy device id for DEBUG
        /// </summary>
        public const string DummyDeviceId = "device-id-0000";

        /// <summary>
        /// Anonymous user
        /// </summary>
        public const string Anonymous = "anonymous";

        /// <summary>
        /// Expired hours for free plan
        /// </summary>
        public const int HoursForTaskRecordRetentionPeriodForFreePlan = (int)(2 * 24); // 2 days

        /// <summary>
        /// Expired hours for standard plan
        /// </summary>
        public const int HoursForTaskRecordRetentionPeriodForStandardPlan = (int)(1.5 * 365 * 24);

        #endregion Client Settings

        #region Connect Settings
        /// <summary>
        /// Release, or Testing url
        /// </summary>
        public const string AgriBusWebUrl = "https://app.fieldhub.example/";

        /// <summary>
        /// Release openid authenticate url
        /// </summary>
        //==◆=================================================================================================◆=== FOR NAVI(Release) ===◆==
        public const string CognitoBaseUrlNavi = "https://oauth.fieldhub.example/oauth2/authorize?identity_provider=Google&response_type=token&client_id=YOUR_NAVI_CLIENT_ID&redirect_uri=oauth://";
        public const string CognitoBaseUrlGtools = "https://oauth.fieldhub.example/oauth2/authorize?identity_provider=Google&response_type=token&client_id=YOUR_GTOOLS_CLIENT_ID&redirect_uri=gtoolsOAuth://";
        public const string CognitoUserInfoUrl = "https://oauth.fieldhub.example/oauth2/userInfo";

        //==◆====================================================================================◆=== FOR COGNITO ===◆==
        /// <summary>
        /// Vendor ID
        /// </summary>
        public const string VendorId = "YOUR_VENDOR_ID";

        /// <summary>
        /// Application ID (client id)
        /// </summary>
        public const string AppId = "YOUR_APP_ID";

        /// <summary>
        /// Application Secret
        /// </summary>
        public const string AppSecret = "YOUR_APP_SECRET";

        //==◆===================================================================◆=== FOR AgriBus-Connect ===◆==
        /// <summary>
        /// Debug,or Release client url
        /// </summary>
        public const string ManagerClientBaseUrl = "https://manager.fieldhub-api.example/";
        public const string NaviClientBaseUrl = "https://navi-{region}.fieldhub-api.example/";
        public const string SyncClientBaseUrl = "https://sync-{region}.fieldhub-api.example/";

        /// <summary>
        /// 動作確認用のMQTT環境設定(Development=0, Production=1, Belbefen=2)
        /// </summary>
#if DEBUG
        public const MQTTConfig.Environment MQTTEnvironment = MQTTConfig.Environment.Development;
#else
        public const MQTTConfig.Environment MQTTEnvironment = MQTTConfig.Environment.Development;
#endif

        /// <summary>
        /// 動作確認用のスイッチユーザー
        /// </summary>
        public const string SwitchUserEmail = "";            // GooglemailAddress
        public const string SwitchUserRefreshToken = "";     // RemoteUser.RefreshToken

        #endregion Connect Settings
    }
}
