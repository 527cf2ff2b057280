/*
 * Keeps the sign-in state of one app against the Connect server and tracks whether the device can
 * reach it. Sign-in, OAuth sign-in, sign-up and token refresh each produce a UserAndTokenInfo.
 * SaveUserAndTokenInfo caches it in memory and persists it encrypted, in the Android
 * AccountManager for the Navi package or in a private file for the GTools package.
 * LoadUserAndTokenInfo reads it back, and GetUserAndTokenInfo and AccessToken decide whether the
 * stored token can be used or must be refreshed. Server calls read AccessToken first, and most
 * report their outcome through paired success and failure events rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Android.Accounts;
using Android.Content;
using Android.OS;
using Android.Util;
using Aid.AgriBusConnect.Navi;
using Aid.Utility;
using Connect.Manager.Client.Client;
using Connect.Manager.Client.Model;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Aid.AgriBusConnect
{
    public class ConnectSession : IConnectSession
    {
        /// <summary>
        /// Name of the private file in the app's files directory;
        /// SaveUserAndTokenInfoToLocalStorage, LoadUserAndTokenInfoFromLocalStorage and
        /// DeleteUserAndTokenInfoFromLocalStorage all use it, and only the GTools package writes
        /// it.
        /// </summary>
        private const string UserAndTokenInfoFileName = "user-token-info.local";
        /// <summary>
        /// Marker written into RefreshToken by SignOut; IsValidUserAndSignedOuted compares a loaded
        /// record against it.
        /// </summary>
        private const string SignedOutSecureToken = "SignedOut";
        private const string NaviPackageName = "com.galridor.AgriBusNavi";
        private const string GtoolsPackageName = "com.galridor.AgriBusGTools";

        /// <summary>
        /// Auth-token type under which the encrypted record is stored on the account; the load,
        /// save and SignOut paths must all use it for PeekAuthToken and SetAuthToken to meet.
        /// </summary>
        public const string AuthTokenType = "Aid.AgriBusConnect.UserAndTokenInfo";
        public const string AccountType = "AgriBus-Web";
        public const string ContentAuthority = "com.galridor.AgriBusNavi.SyncAdapter";
        public const string KeyPlamFlagForAccountManager = "MyPlanString";
        public const string KeyLastLoginTimeForAccountManager = "LastLoginTime";
        public const string KeyEnterPriseFlagForAccountManager = "IsEnterPrise";
        /// <summary>
        /// User-data key holding OAuthFlagString after an OAuth sign-in, or "false" after a
        /// password sign-in; GetOAuthFlagFromAccountManager reads it back.
        /// </summary>
        public const string KeyOAuthFlagForAccountManager = "IsSignedInViaOAuth";
        public const string KeyLastSavedConnectUsernameForAccountManager = "lastSavedConnectUsername";

        /// <summary>
        /// Only an exact match of this value in account user data counts as signed in via OAuth.
        /// </summary>
        public const string OAuthFlagString = "signedinviaoauth";

        /// <summary>
        /// Path of the local token file, built in the constructor;
        /// LoadUserAndTokenInfoFromLocalStorage checks it exists before opening.
        /// </summary>
        private Java.IO.File UserInfoFile { get; set; }
        private Context Context { get; set; }
        /// <summary>
        /// In-memory copy of the last loaded or saved record. While it is non-null,
        /// LoadUserAndTokenInfo returns it without touching storage; SaveUserAndTokenInfo replaces
        /// it and SignOut clears it.
        /// </summary>
        private UserAndTokenInfo UserAndTokenInfoCache { get; set; }
        public ManagerClient ManagerClient { get; private set; }
        public Navi.NaviClient NaviClient { get; set; }

        private PlanEnum Plan { get; set; }

        /// <summary>
        /// Last access token handed out. The AccessToken getter returns it directly while offline
        /// or while the stored record is still valid, and SignOut empties it.
        /// </summary>
        private string AccessTokenCache { get; set; } = string.Empty;
        public string GoogleUsername { get; private set; }
        public string DeviceId { get; private set; }
        private string UserNameCache { get; set; } = string.Empty;
        /// <summary>
        /// Region fetched from the server when no sign-in record exists; kept once non-empty so the
        /// lookup is not repeated.
        /// </summary>
        private string cachedRegion;

        /// <summary>
        /// Error of the last failed refresh or expired refresh token, so callers can see why the
        /// session ended. Successful sign-in and SetAccessTokenCacheAsync reset it to null.
        /// </summary>
        public ApiError RefreshError { get; set; }

        public event EventHandler<ConnectSignUpEventArgs> OnSignUpSuccess;
        public event EventHandler<ApiErrorEventArgs> OnSignUpFailed;
        public event EventHandler<EventArgs> OnSignOutSuccess;
        public event EventHandler<ApiErrorEventArgs> OnSignOutFailed;
        public event EventHandler<EventArgs> OnSignInSuccess;
        public event EventHandler<ApiErrorEventArgs> OnSignInFailed;
        public event EventHandler<EventArgs> OnChangePasswordSucceess;
        public event EventHandler<ApiErrorEventArgs> OnChangePasswordFailed;
        public event EventHandler<EventArgs> OnResetPasswordSuccess;
        public event EventHandler<ApiErrorEventArgs> OnResetPasswordFailed;
        public event EventHandler<EventArgs> OnInquireQuitSuccess;
        public event EventHandler<ApiErrorEventArgs> OnInquireQuitFailed;
        public event EventHandler<EventArgs> OnRefreshTokenSuccess;
        public event EventHandler<ApiErrorEventArgs> OnRefreshTokenFailed;

        private Android.Net.ConnectivityManager ConnectivityManager { get; set; }
        /// <summary>
        /// Starts as the enum default; UpdateNetworkState treats NotInitialized as "no previous
        /// value" and records the first reading without raising NetworkStatusChanged.
        /// </summary>
        private NetworkStatusEnum LastNetworkStatus { get; set; }

        public event EventHandler<EventArgs> FirstNetworkConnection;
        public event EventHandler<NetworkStatusChangedEventArgs> NetworkStatusChanged;

        /// <summary>
        /// Computed on every read from the system ConnectivityManager, which is fetched lazily.
        /// NotInitialized means no manager was available, and NoNetwork means there is no active
        /// network at all.
        /// </summary>
        public NetworkStatusEnum NetworkStatus
        {
            get
            {
                if (ConnectivityManager == null)
                {
                    ConnectivityManager = (Android.Net.ConnectivityManager)Context.GetSystemService(Context.ConnectivityService);
                }

                if (ConnectivityManager == null)
                {
                    return NetworkStatusEnum.NotInitialized;
                }

                //  メンテナンス中はサーバに接続しない
                if (IsConnectServerMaintenance)
                {
                    return NetworkStatusEnum.Offline;
                }

                // Before Android Q the deprecated ActiveNetworkInfo is used. From Q on, the active
                // network's capabilities decide instead.
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Q)
                {
                    var activeNetInfo = ConnectivityManager.ActiveNetworkInfo;
                    if (activeNetInfo != null)
                    {
                        if (activeNetInfo.IsConnected)
                        {
                            return NetworkStatusEnum.Online;
                        }
                        else
                        {
                            return NetworkStatusEnum.Offline;
                        }
                    }
                    else
                    {
                        return NetworkStatusEnum.NoNetwork;
                    }
                }
                else
                {
                    var activeNetworkCapabilities = ConnectivityManager.GetNetworkCapabilities(ConnectivityManager.ActiveNetwork);
                    if (activeNetworkCapabilities != null)
                    {
                        // Only Wi-Fi or cellular transport counts as Online, so a network with
                        // only another transport, such as Ethernet, reports Offline.
                        if (activeNetworkCapabilities.HasTransport(Android.Net.TransportType.Wifi) || activeNetworkCapabilities.HasTransport(Android.Net.TransportType.Cellular))
                        {
                            return NetworkStatusEnum.Online;
                        }
                        else
                        {
                            return NetworkStatusEnum.Offline;
                        }
                    }
                    else
                    {
                        return NetworkStatusEnum.NoNetwork;
                    }
                }
            }
        }

        /// <summary>
        /// Cleared once FirstNetworkConnection has been raised, so that event fires at most once
        /// per session object.
        /// </summary>
        private bool IsFirstNetworkConnection { get; set; } = true;

        /// <summary>
        /// When set, NetworkStatus reports Offline whatever the real connectivity is. Every check
        /// of Online in this class then takes its offline path, for example GetUserAndTokenInfo
        /// returns stored data without refreshing.
        /// </summary>
        private bool IsConnectServerMaintenance { get; set; }

        public void SetConnectServerMaintenance(bool isUnderMaintenance)
        {
            // Only a change is announced: the service sets the flag again from its handler of the
            // change to online, which would otherwise announce that change again without end.
            if (IsConnectServerMaintenance == isUnderMaintenance)
            {
                return;
            }
            IsConnectServerMaintenance = isUnderMaintenance;
            // Re-evaluates connectivity at once so listeners see the switch to or from the forced
            // Offline state.
            UpdateNetworkState();
        }

        /// <summary>
        /// Reads NetworkStatus once and compares it with the previous reading. Example: a stored
        /// Offline followed by a reading of Online raises NetworkStatusChanged(Offline, Online),
        /// then also raises FirstNetworkConnection if no Online reading was seen before.
        /// </summary>
        public void UpdateNetworkState(Android.Net.Network network = null)
        {
            var nowNetwork = NetworkStatus;

            if (LastNetworkStatus == NetworkStatusEnum.NotInitialized)
            {
                LastNetworkStatus = nowNetwork;
            }
            else if (nowNetwork != LastNetworkStatus)
            {
                NetworkStatusChanged?.Invoke(this, new NetworkStatusChangedEventArgs(LastNetworkStatus, nowNetwork));
                LastNetworkStatus = nowNetwork;
            }

            if (nowNetwork == NetworkStatusEnum.Online && IsFirstNetworkConnection)
            {
                FirstNetworkConnection?.Invoke(this, new EventArgs());
                IsFirstNetworkConnection = false;
            }
        }

        [Obsolete]
        public bool IsValidUserAndSignedOuted()
        {
            var info = LoadUserAndTokenInfo();
            if (info == null)
            {
                return false;
            }

            return info.RefreshToken == SignedOutSecureToken;
        }

        /// <summary>
        /// Online, this defers to IsSignedIn, which may refresh the token over the network.
        /// Offline, any stored record counts, so a user keeps working without a connection.
        /// </summary>
        public bool IsSignedInSoFar
        {
            get
            {
                if (NetworkStatus == NetworkStatusEnum.Online)
                {
                    return IsSignedIn;
                }

                var info = LoadUserAndTokenInfo();
                return info != null;
            }
        }

        /// <summary>
        /// Reading AccessToken can trigger a load, a refresh or a sign-out as a side effect, so
        /// this check is not free.
        /// </summary>
        public bool IsSignedIn
        {
            get
            {
                return !string.IsNullOrEmpty(AccessToken);
            }
        }

        public bool IsSignedInViaOAuth { get; set; }

        /// <summary>
        /// Returns the cached token without I/O unless it is online and the stored record's access
        /// token has expired. In that case GetUserAndTokenInfo refreshes or signs out, and the
        /// cache is set to the new token or emptied. Exceptions other than ApiException from a
        /// refresh are not caught here and reach the caller.
        /// </summary>
        public string AccessToken
        {
            get
            {
                if (!string.IsNullOrEmpty(AccessTokenCache))
                {
                    // An expired token is renewed online before it is used, as GetUserAndTokenInfo does.
                    var cached = LoadUserAndTokenInfo();
                    // Example: cached token present and stored expiry 10:00. At 09:59 it is
                    // returned as is; at 10:05 online the code falls through to a refresh, while
                    // at 10:05 offline the stale token is still returned.
                    if (NetworkStatus != NetworkStatusEnum.Online || cached == null || IsAccessTokenValid(cached))
                    {
                        return AccessTokenCache;
                    }
                }

                var info = GetUserAndTokenInfo();
                if (info == null)
                {
                    AccessTokenCache = string.Empty;
                }
                else
                {
                    AccessTokenCache = info.AccessToken;
                    if (!string.IsNullOrEmpty(AccessTokenCache))
                    {
                        OnRefreshTokenSuccess?.Invoke(this, EventArgs.Empty);
                    }
                }

                return AccessTokenCache;
            }
        }

        /// <summary>
        /// Clears the previous refresh error, then evaluates AccessToken on a thread-pool thread so
        /// any network refresh does not block the caller. The task's result is the token, or an
        /// empty string when none could be obtained.
        /// </summary>
        public Task<string> SetAccessTokenCacheAsync()
        {
            RefreshError = null;
            return Task.Run(() => AccessToken);
        }

        /// <summary>
        /// Loaded once through GetUserAndTokenInfo and then served from UserNameCache. Sign-in and
        /// refresh also overwrite the cache. Returns empty when there is no usable record, without
        /// caching that result.
        /// </summary>
        public string CurrentUsername
        {
            get
            {
                if (string.IsNullOrEmpty(UserNameCache))
                {
                    var info = GetUserAndTokenInfo();
                    if (info == null)
                    {
                        return string.Empty;
                    }
                    UserNameCache = info.Username;

                    //  AccountManagerに保存する
                    SaveConnectUsernameToAccountManger(info.Username);
                }

                return UserNameCache;
            }
        }

        /// <summary>
        /// Prefers the region in the current record, which may refresh the token. Without a record
        /// it asks the server once while online and keeps the answer in cachedRegion. Offline
        /// before any lookup, it returns whatever cachedRegion holds.
        /// </summary>
        public string CurrentRegion
        {
            get
            {
                var info = GetUserAndTokenInfo();
                if (info != null)
                {
                    return info.Region;
                }
                else
                {
                    if (String.IsNullOrEmpty(cachedRegion) && (NetworkStatus == NetworkStatusEnum.Online))
                    {
                        ManagerClient cl = new ManagerClient("");
                        cachedRegion = cl.GetMyRegion();

                    }
                    return cachedRegion;
                }
            }
        }

        /// <summary>
        /// Runs a browser-based Google sign-in through WebAuthenticator, reads the user's profile
        /// with the returned token, then exchanges email and usernames for a Connect token through
        /// ManagerClient.oAuthLogin. forAuthentication selects whether the sign-up or the sign-in
        /// events are raised. Any failure on the way, including a missing profile field, is
        /// reported through the matching failure event and yields null.
        /// </summary>
        public async Task<UserAndTokenInfo> OAuthLoginAsync(bool forAuthentication)
        {
            string auth_uri = "https://login.service.example/oauth2/authorize?identity_provider=Google&response_type=token&client_id=YOUR_NAVI_OAUTH_CLIENT_ID&redirect_uri=oauth://";
            string callback_uri = "oauth://";
            // The GTools package uses its own client and callback scheme, and the callback must
            // match the redirect URI given in auth_uri.
            if (Context.ApplicationInfo.PackageName == GtoolsPackageName) //AbG-Tools-Androidからの接続
            {
                auth_uri = "https://login.service.example/oauth2/authorize?identity_provider=Google&response_type=token&client_id=YOUR_GTOOLS_OAUTH_CLIENT_ID&redirect_uri=gtoolsOAuth://";
                callback_uri = "gtoolsoauth://";
            }
            try
            {
                //Google認証を呼び出してメールアドレスを取得する
                var authResult = await WebAuthenticator.AuthenticateAsync(new Uri(auth_uri), new Uri(callback_uri));
                var accesstoken = authResult?.AccessToken;

                var oauthUri = "https://login.service.example/oauth2/userInfo";
                var httpClient = new HttpClient();

                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accesstoken);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var response = await httpClient.GetAsync(oauthUri);
                var jsonContent = response.Content.ReadAsStringAsync().Result;
                // The profile must contain "email", "preferred_username" and "username". Indexing
                // a missing key throws, which lands in the catch below.
                Dictionary<string, string> responseStr = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonContent);
                // From here on the steps match SignIn: cache the token and username, store the
                // username, persist the record, and, in the Navi package only, turn on sync and
                // set the OAuth flag on the first account.
                TokenResponse accessTokenSecureToken = ManagerClient.oAuthLogin(responseStr["email"], responseStr["preferred_username"], responseStr["username"]);
                AccessTokenCache = accessTokenSecureToken.AccessToken;
                UserAndTokenInfo info = new UserAndTokenInfo(accessTokenSecureToken);

                UserNameCache = info.Username;

                //  AccountManagerに保存する
                SaveConnectUsernameToAccountManger(info.Username);

                SaveUserAndTokenInfo(info);

                //  OAuth 認証フラグを更新する AgriBusNaviAndroid のみ
                if (Context.ApplicationInfo.PackageName == NaviPackageName)
                {
                    var accounts = GetAccountFromAccountManager();
                    if (accounts.Length > 0)
                    {
                        ContentResolver.SetSyncAutomatically(accounts[0], ContentAuthority, true);
                        var am = AccountManager.Get(Context);
                        am.SetUserData(accounts[0], KeyOAuthFlagForAccountManager, OAuthFlagString);
                    }
                }
                IsSignedInViaOAuth = true;

                //サインアップ時だけメールにも通知するを使用してからサインイン
                if (forAuthentication)
                {
                    ConnectSignUpEventArgs e = new ConnectSignUpEventArgs();
                    e.Email = responseStr["email"];
                    OnSignUpSuccess?.Invoke(this, e); //サインアップ
                }
                else
                {
                    RefreshError = null;
                    OnSignInSuccess?.Invoke(this, EventArgs.Empty); //サインイン
                }

                return info;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                if (forAuthentication)
                {
                    OnSignUpFailed?.Invoke(this, ApiErrorEventArgs.Create(ex));
                }
                else
                {
                    OnSignInFailed?.Invoke(this, ApiErrorEventArgs.Create(ex));
                }

                //  Tokenの取得で失敗するのは正常なので、ここでは ApiException を「返さない」
                return null;
            }
        }

        /// <summary>
        /// Password sign-in against the server. On success the token, username and record are
        /// stored exactly as in the OAuth path, the OAuth flag is set to "false", and
        /// OnSignInSuccess fires. Any exception raises OnSignInFailed and returns null instead of
        /// propagating.
        /// </summary>
        public UserAndTokenInfo SignIn(string email, string password, bool forAuthentication = false)
        {
            try
            {
                var accessTokenSecureToken = ManagerClient.GetAccessToken(email, password, Plan, GoogleUsername);
                AccessTokenCache = accessTokenSecureToken.AccessToken;
                var info = new UserAndTokenInfo(accessTokenSecureToken);
                UserNameCache = info.Username;

                //  AccountManagerに保存する
                SaveConnectUsernameToAccountManger(info.Username);

                SaveUserAndTokenInfo(info);

                //  OAuth 認証フラグを更新する AgriBusNaviAndroid のみ
                if (Context.ApplicationInfo.PackageName == NaviPackageName)
                {
                    var accounts = GetAccountFromAccountManager();
                    if (accounts.Length > 0)
                    {
                        ContentResolver.SetSyncAutomatically(accounts[0], ContentAuthority, true);
                        var am = AccountManager.Get(Context);
                        am.SetUserData(accounts[0], KeyOAuthFlagForAccountManager, "false");
                    }
                }
                IsSignedInViaOAuth = false;

                RefreshError = null;
                OnSignInSuccess?.Invoke(this, EventArgs.Empty);

                return info;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                OnSignInFailed?.Invoke(this, ApiErrorEventArgs.Create(e));
                return null;
            }
        }

        /// <summary>
        /// Creates the account and signs in with one server call, then stores the result like
        /// SignIn. The email feeds the secret hash and the local time-zone id is sent along.
        /// Failures are reported through OnSignInFailed, not OnSignUpFailed.
        /// </summary>
        public UserAndTokenInfo SimpleSignUpAndSignIn(string email, string password)
        {
            //ここでサーバと通信してTokenを取得
            try
            {
                var accessTokenSecureToken = ManagerClient.simpleSignUpAndSignIn("YOUR_APP_ID", email, password, ConnectUtils.GetSecretHash(email), true, TimeZoneInfo.Local.Id);
                AccessTokenCache = accessTokenSecureToken.AccessToken;
                var info = new UserAndTokenInfo(accessTokenSecureToken);
                UserNameCache = info.Username;

                //  AccountManagerに保存する
                SaveConnectUsernameToAccountManger(info.Username);

                SaveUserAndTokenInfo(info);

                //  OAuth 認証フラグを更新する AgriBusNaviAndroid のみ
                if (Context.ApplicationInfo.PackageName == NaviPackageName)
                {
                    var accounts = GetAccountFromAccountManager();
                    if (accounts.Length > 0)
                    {
                        ContentResolver.SetSyncAutomatically(accounts[0], ContentAuthority, true);
                        var am = AccountManager.Get(Context);
                        am.SetUserData(accounts[0], KeyOAuthFlagForAccountManager, "false");
                    }
                }

                if (OnSignUpSuccess != null)
                {
                    IsSignedInViaOAuth = false;
                    var e = new ConnectSignUpEventArgs();
                    e.Email = email;
                    OnSignUpSuccess.Invoke(this, e);
                }

                return info;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Log.Error("ConnectSession", e.ToString());
                OnSignInFailed?.Invoke(this, ApiErrorEventArgs.Create(e));
                return null;
            }
        }

        /// <summary>
        /// Marks the stored record as signed out, with both expiries set to DateTime.MinValue, and
        /// saves it. In the Navi package it then invalidates each account's stored token, clears
        /// its saved username and turns off its sync. Finally the in-memory caches and the GTools
        /// local file are cleared. Returns false and raises OnSignOutFailed if any step throws;
        /// caches already cleared stay cleared.
        /// </summary>
        public bool SignOut()
        {
            try
            {
                var info = LoadUserAndTokenInfo();
                if (info != null)
                {
                    info.RefreshToken = SignedOutSecureToken;
                    var fmt = UTCDateTime.ToUTCString(DateTime.MinValue);
                    info.AccessTokenExpiredAtUtc = fmt;
                    info.RefreshTokenExpiredAtUtc = fmt;
                    SaveUserAndTokenInfo(info);

                    if (Context.ApplicationInfo.PackageName == NaviPackageName)
                    {
                        var accounts = GetAccountFromAccountManager();
                        if (accounts.Length > 0)
                        {
                            var am = AccountManager.Get(Context);
                            foreach (var account in accounts)
                            {
                                string authToken = am.PeekAuthToken(account, AuthTokenType);
                                if (!string.IsNullOrEmpty(authToken))
                                {
                                    //  Token を無効化
                                    am.InvalidateAuthToken(AccountType, authToken);
                                }

                                //  Connectのユーザ名をクリアする
                                am.SetUserData(account, KeyLastSavedConnectUsernameForAccountManager, "");

                                ContentResolver.SetSyncAutomatically(account, ContentAuthority, false);
                            }
                        }
                    }
                }
                // Done even when no record was found, so a later AccessToken read cannot return a
                // token from before the sign-out.
                AccessTokenCache = string.Empty;
                UserAndTokenInfoCache = null;

                DeleteUserAndTokenInfoFromLocalStorage();

                OnSignOutSuccess?.Invoke(this, EventArgs.Empty);

                return true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                OnSignOutFailed?.Invoke(this, ApiErrorEventArgs.Create(e));
                return false;
            }
        }

        /// <summary>
        /// Every account of AccountType. Most callers act on the first one only, and
        /// SaveUserAndTokenInfoToAccountManager keeps at most one account per email.
        /// </summary>
        public Account[] GetAccountFromAccountManager()
        {
            var accountManager = AccountManager.Get(Context);
            return accountManager.GetAccountsByType(AccountType);
        }

        /// <summary>
        /// Derives the device id once and gives it to the ManagerClient used by the server calls
        /// below. The token file path is fixed to the app's private files directory.
        /// </summary>
        public ConnectSession(Context context)
        {
            Context = context;
            DeviceId = ConnectUtils.GetDeviceId(context);
            ManagerClient = new ManagerClient(DeviceId);

            var file = Context.FilesDir;
            UserInfoFile = new Java.IO.File(file, UserAndTokenInfoFileName);

            // Navi Client
            NaviClient = new Navi.NaviClient();
        }

        public bool SwitchedUser()
        {
            return (!string.IsNullOrEmpty("") && !string.IsNullOrEmpty(""));
        }

        /// <summary>
        /// Returns the stored record, refreshing it when online and its access token is missing or
        /// expired. An expired refresh token sets RefreshError, signs out and returns null.
        /// Offline, the stored record is returned unchanged even if its access token has expired.
        /// </summary>
        public UserAndTokenInfo GetUserAndTokenInfo()
        {
            var info = LoadUserAndTokenInfo();
            if (info == null)
            {
                if (SwitchedUser())
                {
                    info = new UserAndTokenInfo();
                    info.RefreshToken = "";
                    info.Email = "";
                    return RefreshAccessTokenAndUserAndTokenInfo(info);
                }
                return null;
            }

            //専用のエラーを作ってそれをApiErrorで返す
            if (info.IsRefreshTokenExpired())
            {
                var exception = new Exception("RefreshTokenExpired");
                RefreshError = ApiError.FromException(exception);
                SignOut();
                return null;
            }

            if (NetworkStatus != NetworkStatusEnum.Online)
            {
                return info;
            }

            if (!string.IsNullOrEmpty(info.AccessToken))
            {
                return IsAccessTokenValid(info) ? info : RefreshAccessTokenAndUserAndTokenInfo(info);
            }
            return RefreshAccessTokenAndUserAndTokenInfo(info);
        }

        /// <summary>
        /// False for an empty token. Otherwise compares the current local time with the record's
        /// expiry; DateTime comparison ignores Kind, so GetAccessTokenExpiredAt must return local
        /// time for this to be right.
        /// </summary>
        private bool IsAccessTokenValid(UserAndTokenInfo info)
        {
            if (string.IsNullOrEmpty(info.AccessToken))
            {
                return false;
            }

            return DateTime.Now < info.GetAccessTokenExpiredAt();
        }

        /// <summary>
        /// Exchanges the refresh token for a new token set and stores it as the current record. A
        /// null refresh token returns null without a server call. An ApiException ends the session:
        /// RefreshError is set, SignOut runs and OnRefreshTokenFailed fires. Other exception types
        /// are not caught here.
        /// </summary>
        private UserAndTokenInfo RefreshAccessTokenAndUserAndTokenInfo(UserAndTokenInfo info)
        {
            if (info.RefreshToken == null)
            {
                return null;
            }

            try
            {
                var accessTokenSecureToken = ManagerClient.RefreshToken(info.Email, info.RefreshToken, Plan, GoogleUsername);
                AccessTokenCache = accessTokenSecureToken.AccessToken;
                var newInfo = new UserAndTokenInfo(accessTokenSecureToken);
                UserNameCache = newInfo.Username;

                //  AccountManagerに保存する
                SaveConnectUsernameToAccountManger(newInfo.Username);

                SaveUserAndTokenInfo(newInfo);
                OnRefreshTokenSuccess?.Invoke(this, EventArgs.Empty);
                return newInfo;
            }
            catch (ApiException e)
            {
                Crashes.TrackError(e);
                RefreshError = ApiError.FromException(e);
                SignOut();
                OnRefreshTokenFailed?.Invoke(this, ApiErrorEventArgs.Create(e));
                return null;
            }
        }

        /// <summary>
        /// Asks the server to register the email. The outcome is reported only through events, and
        /// nothing is stored locally.
        /// </summary>
        public void SimpleSignUp(string email)
        {
            try
            {
                ManagerClient.SimpleSignUp(email);
                if (OnSignUpSuccess != null)
                {
                    IsSignedInViaOAuth = false;
                    var e = new ConnectSignUpEventArgs();
                    e.Email = email;
                    OnSignUpSuccess.Invoke(this, e);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                if (OnSignUpFailed != null)
                {
                    OnSignUpFailed.Invoke(this, ApiErrorEventArgs.Create(e));
                }
            }
        }

        [Obsolete]
        public void SignUp(string email, string password, string nickname, bool sendMeNews)
        {
            try
            {
                ManagerClient.SignUp(email, password, nickname, sendMeNews, Plan, GoogleUsername);
                if (OnSignUpSuccess != null)
                {
                    var e = new ConnectSignUpEventArgs();
                    e.Email = email;
                    e.Nickname = nickname;
                    OnSignUpSuccess.Invoke(this, e);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                if (OnSignUpFailed != null)
                {
                    OnSignUpFailed.Invoke(this, ApiErrorEventArgs.Create(e));
                }
            }
        }

        /// <summary>
        /// AccessToken is read as the first argument, so an expired token is refreshed before the
        /// password change is sent.
        /// </summary>
        public void ChangePassword(string currentPassword, string newPassword)
        {
            try
            {
                ManagerClient.ChangePassword(AccessToken, currentPassword, newPassword);
                if (OnChangePasswordSucceess != null)
                {
                    OnChangePasswordSucceess.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                if (OnChangePasswordFailed != null)
                {
                    OnChangePasswordFailed.Invoke(this, ApiErrorEventArgs.Create(e));
                }
            }
        }

        public void ResetPassword(string email)
        {
            try
            {
                ManagerClient.ResetPassword(email);
                if (OnResetPasswordSuccess != null)
                {
                    OnResetPasswordSuccess.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                if (OnResetPasswordFailed != null)
                {
                    OnResetPasswordFailed.Invoke(this, ApiErrorEventArgs.Create(e));
                }
            }
        }

        /// <summary>
        /// GetUserAndTokenInfo is checked first so that a missing or expired session is reported as
        /// "Bad UserInfo" instead of calling the server without a token.
        /// </summary>
        public void InquireQuit()
        {
            var info = GetUserAndTokenInfo();
            if (info == null)
            {
                OnInquireQuitFailed?.Invoke(this, ApiErrorEventArgs.Create(new Exception("Bad UserInfo")));
                return;
            }

            try
            {
                ManagerClient.InquireQuit(AccessToken);
                if (OnInquireQuitSuccess != null)
                {
                    OnInquireQuitSuccess.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                if (OnInquireQuitFailed != null)
                {
                    OnInquireQuitFailed.Invoke(this, ApiErrorEventArgs.Create(e));
                }
            }
        }

        /// <summary>
        /// Does nothing without a token. Server errors are logged and swallowed, so the caller gets
        /// no signal of failure.
        /// </summary>
        public void SaveStatusToServer(object settings, PurchaseInfo standardPlanPurchase)
        {
            if (string.IsNullOrEmpty(AccessToken))
            {
                return;
            }

            try
            {
                ManagerClient.SaveAgriBusNaviStatus(AccessToken, settings, standardPlanPurchase);
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, e.Message);
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Reads AccessToken once into a local, so at most one refresh happens per call. Returns
        /// true only when the server call completed without throwing.
        /// </summary>
        public bool TrySavePurchaseInfoToServer(PurchaseInfo standardPlanPurchase)
        {
            //  基本プランだけ保存する
            var success = false;
            var token = AccessToken;
            if (!string.IsNullOrEmpty(token))
            {
                try
                {
                    ManagerClient.SaveAndroidPurchases(token, standardPlanPurchase);
                    success = true;
                }
                catch (Exception e)
                {
                    Log.Error(GetType().Name, e.Message);
                    Crashes.TrackError(e);
                }
            }

            return success;
        }

        /// <summary>
        /// Server側のPlan情報が更新される場合はtrue、でなければfalse
        /// </summary>
        public bool CheckAndroidPurchases(PurchaseInfo standardPlanPurchase)
        {
            var token = AccessToken;
            if (!string.IsNullOrEmpty(token))
            {
                try
                {
                    return ManagerClient.CheckAndroidPurchases(token, standardPlanPurchase);
                }
                catch (Exception e)
                {
                    Log.Error(GetType().Name, e.Message);
                    Crashes.TrackError(e);
                }
            }

            return false;
        }

        /// <summary>
        /// Null when there is no token or the call failed.
        /// </summary>
        public UserInfo ReplaceAndroidPurchases(PurchaseInfo standardPlanPurchase)
        {
            var token = AccessToken;
            if (!string.IsNullOrEmpty(token))
            {
                try
                {
                    return ManagerClient.ReplaceAndroidPurchases(token, standardPlanPurchase);
                }
                catch (Exception e)
                {
                    Log.Error(GetType().Name, e.Message);
                    Crashes.TrackError(e);
                }
            }

            return null;
        }

        /// <summary>
        /// Without a token, or on error, returns an info with empty card and purchase lists rather
        /// than null, so callers can iterate it directly.
        /// </summary>
        public StripeInfo GetStripeInfo()
        {
            var token = AccessToken;
            if (!string.IsNullOrEmpty(token))
            {
                try
                {
                    return ManagerClient.GetStripeInfo(token);
                }
                catch (Exception e)
                {
                    Log.Error(GetType().Name, e.Message);
                    Crashes.TrackError(e);
                }
            }

            var info = new StripeInfo();
            info.Cards = new List<StripeCard>();
            info.Purchases = new List<Purchase>();
            return info;
        }

        public GetSubscriptionPurchaseResponse GetSubscriptionPurchaseUsingGET(string subscriptionId, String token)
        {
            return ManagerClient.GetSubscriptionPurchaseUsingGET(subscriptionId, token);
        }

        /// <summary>
        /// An ApiException with code 400 is treated as an invalid session: the error is recorded,
        /// the user is signed out and OnRefreshTokenFailed fires. Any other ApiException is only
        /// tracked. Every failure, and a missing token, falls back to a user with Basic
        /// functionality.
        /// </summary>
        public UserInfo GetUserInfo()
        {
            var token = AccessToken;
            if (!string.IsNullOrEmpty(token))
            {
                try
                {
                    return ManagerClient.GetUser(token);
                }
                catch (ApiException e)
                {
                    Crashes.TrackError(e);
                    if (e.ErrorCode == 400)
                    {
                        RefreshError = ApiError.FromException(e);
                        SignOut();
                        OnRefreshTokenFailed?.Invoke(this, ApiErrorEventArgs.Create(e));
                    }
                }
            }

            var info = new UserInfo();
            info.Functionality = UserInfo.FunctionalityEnum.Basic;
            return info;
        }

        /// <summary>
        /// The plan is sent with SignIn, token refresh and SignUp, so set it before those calls.
        /// </summary>
        public void UpdatePlan(PlanEnum plan)
        {
            Plan = plan;
        }

        /// <summary>
        /// Fetches the current user and writes it back with the new newsletter choice. Exceptions
        /// from either call reach the caller.
        /// </summary>
        public void UpdateSendMeNews(bool sendMeNews)
        {
            var userInfo = ManagerClient.GetUser(AccessToken);
            if (userInfo != null)
            {
                ManagerClient.EditUser(AccessToken, userInfo, sendMeNews);
            }
        }

        /// <summary>
        /// Storage is read only on a cache miss. The Navi package reads the AccountManager and also
        /// refreshes IsSignedInViaOAuth, while the GTools package reads the private file. Any other
        /// package gets null, and since null is not cached, every call then retries.
        /// </summary>
        private UserAndTokenInfo LoadUserAndTokenInfo()
        {
            if (UserAndTokenInfoCache != null)
            {
                return UserAndTokenInfoCache;
            }

            //  AgriBusNaviAndroid
            if (Context.ApplicationInfo.PackageName == NaviPackageName)
            {
                UserAndTokenInfoCache = LoadUserAndTokenInfoFromAccountManager();

                IsSignedInViaOAuth = GetOAuthFlagFromAccountManager();
            }
            //  AbG-Tools-Android
            else if (Context.ApplicationInfo.PackageName == GtoolsPackageName)
            {
                UserAndTokenInfoCache = LoadUserAndTokenInfoFromLocalStorage();
            }

            return UserAndTokenInfoCache;
        }


        /// <summary>
        /// Reads the encrypted record stored as the auth token of the first account and decrypts it
        /// to JSON. The two keys are built through CryptUtility from fixed inputs and must match
        /// the save methods exactly, or decryption fails. Any failure is logged and yields null.
        /// </summary>
        private UserAndTokenInfo LoadUserAndTokenInfoFromAccountManager()
        {
            try
            {
                var accounts = GetAccountFromAccountManager();
                if (accounts.Length == 0)
                {
                    return null;
                }

                var accountManager = AccountManager.Get(Context);
                var token = accountManager.PeekAuthToken(accounts[0], AuthTokenType);
                int a = 229;
                if (!String.IsNullOrEmpty(token))
                {
                    string str = string.Empty;
                    string w1 = CryptUtility.EncryptString(NaviPackageName.ToUpper(),
                        String.Format("A1420{0}{1}idA", a, "android_id").ToLower(),
                        String.Format("chykhs{0}ch", a + 413).ToUpper());
                    a = a + 8;
                    string w2 = CryptUtility.EncryptString(String.Format("ysyk{0}{1}hmdy", a + 8101, "android_id").ToUpper(),
                        String.Format("Adi{0}0241A", a + 25).ToLower(),
                        String.Format("hc{0}shkyhc", a + 423).ToUpper());
                    a = a + 7;
                    str = CryptUtility.DecryptString(token, w1, w2);

                    var info = UserAndTokenInfo.FromJson(str);
                    return info;
                }

            }
            catch (Exception e)
            {
                Log.Debug(GetType().Name, e.Message);
                Crashes.TrackError(e);
            }

            return null;
        }

        /// <summary>
        /// Same decryption as the AccountManager path, applied to the whole content of the private
        /// file. A missing file, an empty file or any read or decrypt error yields null.
        /// </summary>
        private UserAndTokenInfo LoadUserAndTokenInfoFromLocalStorage()
        {
            if (!UserInfoFile.Exists())
            {
                return null;
            }

            try
            {
                string tokenString;
                using (Stream stream = Context.OpenFileInput(UserAndTokenInfoFileName))
                {
                    using (TextReader reader = new StreamReader(stream))
                    {
                        tokenString = reader.ReadToEnd();
                    }
                    int a = 229;
                    if (!String.IsNullOrEmpty(tokenString))
                    {
                        string str = string.Empty;
                        string w1 = CryptUtility.EncryptString(NaviPackageName.ToUpper(),
                            String.Format("A1420{0}{1}idA", a, "android_id").ToLower(),
                            String.Format("chykhs{0}ch",  a + 413).ToUpper());
                        a = a + 8;
                        string w2 = CryptUtility.EncryptString(String.Format("ysyk{0}{1}hmdy",a + 8101 , "android_id").ToUpper(),
                            String.Format("Adi{0}0241A",  a + 25).ToLower(),
                            String.Format("hc{0}shkyhc",  a + 423).ToUpper());
                        a = a + 7;
                        str = CryptUtility.DecryptString(tokenString, w1, w2);

                        var info = UserAndTokenInfo.FromJson(str);
                        return info;
                    }
                    stream.Close();
                }
            }
            catch (Exception e)
            {
                Log.Debug(GetType().Name, e.Message);
                Crashes.TrackError(e);
            }

            return null;
        }

        /// <summary>
        /// Reads the flag from the first account only. A missing value or "false" both give false.
        /// </summary>
        private bool GetOAuthFlagFromAccountManager()
        {
            var isSignInedViaOAuth = false;

            var accounts = GetAccountFromAccountManager();
            if (accounts.Length > 0)
            {
                var accountManager = AccountManager.Get(Context);
                var flagForAccountManager = accountManager.GetUserData(accounts[0], KeyOAuthFlagForAccountManager);
                if (OAuthFlagString.Equals(flagForAccountManager))
                {
                    isSignInedViaOAuth = true;
                }
            }

            return isSignInedViaOAuth;
        }

        /// <summary>
        /// The cache is updated before persisting, so the in-memory session stays current even if
        /// the write below fails and is only logged.
        /// </summary>
        private void SaveUserAndTokenInfo(UserAndTokenInfo userAndTokenInfo)
        {
            UserAndTokenInfoCache = userAndTokenInfo;

            //  AgriBusNaviAndroid
            if (Context.ApplicationInfo.PackageName == NaviPackageName)
            {
                SaveUserAndTokenInfoToAccountManager(userAndTokenInfo);
            }
            //  AbG-Tools-Android
            else if (Context.ApplicationInfo.PackageName == GtoolsPackageName)
            {
                SaveUserAndTokenInfoToLocalStorage(userAndTokenInfo);
            }
        }

        /// <summary>
        /// Encrypts the record's JSON with the same two keys the loader uses and stores it as the
        /// auth token of an account named by the record's email. If the first existing account has
        /// another name, every account of this type is removed first. Example: a stored account a@x
        /// and a new sign-in as b@y leave only b@y.
        /// </summary>
        private void SaveUserAndTokenInfoToAccountManager(UserAndTokenInfo userAndTokenInfo)
        {
            try
            {
                int a = 229;
                var json = userAndTokenInfo.ToJson();
                string w1 = CryptUtility.EncryptString(NaviPackageName.ToUpper(),
                    String.Format("A1420{0}{1}idA", a, "android_id").ToLower(),
                    String.Format("chykhs{0}ch", a + 413).ToUpper());
                a = a + 8;
                string w2 = CryptUtility.EncryptString(String.Format("ysyk{0}{1}hmdy", a + 8101, "android_id").ToUpper(),
                    String.Format("Adi{0}0241A", a + 25).ToLower(),
                    String.Format("hc{0}shkyhc", a + 423).ToUpper());
                a = a + 7;
                var token = CryptUtility.EncryptString(json, w1, w2);

                var accountManager = AccountManager.Get(Context);

                var accounts = GetAccountFromAccountManager();
                if (accounts.Length > 0 && accounts[0].Name != userAndTokenInfo.Email)
                {
                    //  UserName が異なるものは削除してアカウントは1つだけにする
                    foreach (var account in accounts)
                    {
                        accountManager.RemoveAccountExplicitly(account);
                    }
                }

                //  アカウントが無ければ作る
                var id = userAndTokenInfo.Email;
                var androidAccount = new Account(id, AccountType);
                // Adding an account that already exists leaves it in place, so the token is then
                // set on the existing account.
                accountManager.AddAccountExplicitly(androidAccount, null, null);

                accountManager.SetAuthToken(androidAccount, AuthTokenType, token);
            }
            catch (Exception e)
            {
                Log.Debug(GetType().Name, e.Message);
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// The package check repeats the one in SaveUserAndTokenInfo, so this method writes nothing
        /// when called from any other package.
        /// </summary>
        private void SaveUserAndTokenInfoToLocalStorage(UserAndTokenInfo userAndTokenInfo)
        {
            if (Context.ApplicationInfo.PackageName != GtoolsPackageName)
            {
                return;
            }

            try
            {
                int a = 229;
                var json = userAndTokenInfo.ToJson();
                string w1 = CryptUtility.EncryptString(NaviPackageName.ToUpper(),
                    String.Format("A1420{0}{1}idA", a, "android_id").ToLower(),
                    String.Format("chykhs{0}ch", a + 413).ToUpper());
                a = a + 8;
                string w2 = CryptUtility.EncryptString(String.Format("ysyk{0}{1}hmdy", a + 8101, "android_id").ToUpper(),
                    String.Format("Adi{0}0241A", a + 25).ToLower(),
                    String.Format("hc{0}shkyhc", a + 423).ToUpper());
                a = a + 7;
                // Private mode replaces the previous file, so only the latest record is kept.
                using (Stream stream = Context.OpenFileOutput(UserAndTokenInfoFileName, FileCreationMode.Private))
                {
                    using (TextWriter writer = new StreamWriter(stream))
                    {
                        writer.WriteLine(CryptUtility.EncryptString(json, w1, w2));
                    }
                    stream.Close();
                }
            }
            catch (Exception e)
            {
                Log.Debug(GetType().Name, e.Message);
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Only the GTools package keeps this file; the Navi package's record is handled by SignOut
        /// through the AccountManager.
        /// </summary>
        private void DeleteUserAndTokenInfoFromLocalStorage()
        {
            if (Context.ApplicationInfo.PackageName != GtoolsPackageName)
            {
                return;
            }

            try
            {
                Context.DeleteFile(UserAndTokenInfoFileName);
            }
            catch (Exception e)
            {
                Log.Debug(GetType().Name, e.Message);
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Asks the server for its CORS setup with the current token and logs the response JSON.
        /// Any failure returns null.
        /// </summary>
        public SetUpYouCorsResponse Caster()
        {
            try
            {
                SetUpYouCorsResponse response = ManagerClient.SetUpYouCORS(AccessToken);
                Log.WriteLine(LogPriority.Info, "", response.ToJson());
                return response;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Same pattern as Caster: a server call with the current token, its response JSON logged,
        /// and null on any failure.
        /// </summary>
        public CreateClientResponse CreateCasterClient()
        {
            try
            {
                CreateClientResponse response = ManagerClient.CreateCasterClient(AccessToken);
                Log.WriteLine(LogPriority.Info, "", response.ToJson());
                return response;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Creates a caster client with the given name and password under the current user; null on
        /// any failure.
        /// </summary>
        public CreateClientResponse CreateCasterClientByName(String clientName, String password)
        {
            try
            {
                CreateClientResponse response = ManagerClient.CreateCasterClientByName(AccessToken, clientName, password);
                Log.WriteLine(LogPriority.Info, "", response.ToJson());
                return response;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Server errors are tracked and swallowed, so the caller cannot tell whether the unit was
        /// saved.
        /// </summary>
        public void SaveSystemOfUnits(int unit)
        {
            try
            {
                ManagerClient.SaveSystemOfUnits(AccessToken, unit);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Returns only the custom token string from the response, or null on any failure.
        /// </summary>
        public String GetFirebaseCustomToken()
        {
            try
            {
                FirebaseCustomTokenResponse firebaseCustomTokenResponse = ManagerClient.GetFirebaseCustomToken(AccessToken);
                return firebaseCustomTokenResponse.CustomToken;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        // AccountManagerに保存。Connectのユーザ名をキーにユーザ情報を上書きできるようにする
        private void SaveConnectUsernameToAccountManger(string connectUsername)
        {
            // Only the first account receives the name, and with no account this does nothing.
            var accounts = GetAccountFromAccountManager();
            if (accounts.Length > 0)
            {
                var accountManager = AccountManager.Get(Context);
                accountManager.SetUserData(accounts[0], KeyLastSavedConnectUsernameForAccountManager, connectUsername);
            }
        }

        // AccountManagerから、最後に保存してたユーザ名を読み込む
        public string GetLastSavedConnectUsernameFromAccountManager()
        {
            // Empty when no account exists. If the key was never set on the account, GetUserData
            // returns null.
            var lastUsername = string.Empty;
            var accounts = GetAccountFromAccountManager();
            if (accounts.Length > 0)
            {
                var accountManager = AccountManager.Get(Context);
                lastUsername = accountManager.GetUserData(accounts[0], KeyLastSavedConnectUsernameForAccountManager);
            }

            return lastUsername;
        }
    }
}
