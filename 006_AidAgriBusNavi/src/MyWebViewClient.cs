/*
 * Keeps navigation to the two domains listed in LaunchBrowser, and their subdomains, inside the
 * WebView, and hands every other link to an external viewer. It also drives the activity's
 * progress bar, title and error display. When a page of the cloud portal domain starts loading,
 * the client reads the page's stored refresh token through EvaluateJavascript, passing itself as
 * the callback, so the result arrives in OnReceiveValue. There, if the app session is not signed
 * in, it clears the page's local storage. Otherwise, when the stored value does not contain the
 * session token, it writes the session's user info, language, remember-me flag, refresh token and
 * token expiry.
 */
namespace Aid.AgriBusNavi
{
    public class MyWebViewClient : Android.Webkit.WebViewClient, Android.Webkit.IValueCallback
    {


        #region Application local storage key


        /// <summary>
        /// Keys under which the portal page's local storage is read and written. OnPageStarted also
        /// uses the literal 'refreshToken' directly.
        /// </summary>
        private const string LocalStorageKayUserInfo = "userInfo";

        private const string LocalStorageKayUserLang = "userLang";

        private const string LocalStorageKayLogInRememberMe = "loginRememberMe";

        private const string LocalStorageKayRefreshToken = "refreshToken";

        private const string LocalStorageKayRefreshTokenExpiredAt = "refreshTokenExpiredAt";


        #endregion


        #region Public property


        private AgriBusNaviApplication NaviApplication
        {
            get;
            set;
        }

        private WebViewActivity WebViewActivity
        {
            get;
            set;
         }


        #endregion


        #region  Constructor


        public MyWebViewClient(WebViewActivity webViewActivity)
        {
            this.WebViewActivity = webViewActivity;
            this.NaviApplication = (AgriBusNaviApplication)webViewActivity.Application;
        }

        #endregion


        #region Public method


        [System.Obsolete]
        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
        {
            return LaunchBrowser(url);
        }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request)
        {
            return LaunchBrowser(request.Url.ToString());
        }

        /// <summary>
        /// Returning false lets the WebView load the URL itself; true means the URL went to an
        /// ACTION_VIEW intent instead. A URL whose Host is null matches neither domain and is sent
        /// out.
        /// </summary>
        public bool LaunchBrowser(string url)
        {
            var host = Android.Net.Uri.Parse(url).Host;
            if (IsHostInDomain(host, "vendor-portal.example") ||
                IsHostInDomain(host, "cloud-portal.example"))
            {
                return false;
            }

            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(url));
            this.WebViewActivity.StartActivity(intent);
            return true;
        }

        public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
        {
            // Start showing the progress bar prior to start loading HTML.
            this.WebViewActivity.ShowProgressBar();

            // Check if the URL belongs to the cloud portal.
            string host = Android.Net.Uri.Parse(url).Host;
            // EvaluateJavascript is asynchronous, so the token value reaches OnReceiveValue only
            // after this method has returned.
            if (IsHostInDomain(host, "cloud-portal.example"))
            {
                // Get the refresh token from the browser's local storage.
                view.EvaluateJavascript("localStorage.getItem('refreshToken');", this);
            }

            base.OnPageStarted(view, url, favicon);
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            this.WebViewActivity.ChangeTitle();

            // The bar is hidden only once WebView progress exceeds 91. A page that finishes below
            // that leaves the bar on screen until a later call.
            if (this.WebViewActivity.WebView.Progress > 91)
            {
                this.WebViewActivity.HideProgressBar();
            }

            base.OnPageFinished(view, url);
        }

        public override void OnReceivedError(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request, Android.Webkit.WebResourceError error)
        {
            this.WebViewActivity.ShowError(error.Description);

            base.OnReceivedError(view, request, error);
        }

        /// <summary>
        /// value is the script result as a JSON text, such as the token wrapped in double quotes or
        /// null. That is why Contains is used rather than equality.
        /// </summary>
        public void OnReceiveValue(Java.Lang.Object value)
        {
            if (!NaviApplication.NaviService.ConnectSession.IsSignedIn)
            {
                this.WebViewActivity.WebView?.EvaluateJavascript("localStorage.clear();", null);
                return;
            }

            // Missing user info fields are serialised as JSON null inside the object.
            string userInfoValue = Newtonsoft.Json.JsonConvert.SerializeObject(new StoragedUserInfo()
            {
                username = NaviApplication.NaviService.AccountManager.UserInfo?.Username,
                email = NaviApplication.NaviService.AccountManager.UserInfo?.Email,
                region = NaviApplication.NaviService.AccountManager.UserInfo?.Region
            });
            string userLangValue = NaviApplication.NaviService.AccountManager.UserInfo?.Language;
            string rememberMeValue = "true";
            string refreshTokenValue = this.NaviApplication.NaviService.ConnectSession.GetUserAndTokenInfo().RefreshToken;
            string refreshTokenExpiredAtValue = this.NaviApplication.NaviService.ConnectSession.GetUserAndTokenInfo().RefreshTokenExpiredAtUtc;

            // Set the token if it does not match.

            if (!value.ToString().Contains(refreshTokenValue))
            {
                // Each value goes through ToJsStringLiteral, so any quotes or backslashes in it
                // end up escaped inside a valid JavaScript string.
                this.WebViewActivity.WebView?.EvaluateJavascript($"localStorage.setItem('{MyWebViewClient.LocalStorageKayUserInfo}', {ToJsStringLiteral(userInfoValue)});", null);
                this.WebViewActivity.WebView?.EvaluateJavascript($"localStorage.setItem('{MyWebViewClient.LocalStorageKayUserLang}', {ToJsStringLiteral(userLangValue)});", null);
                this.WebViewActivity.WebView?.EvaluateJavascript($"localStorage.setItem('{MyWebViewClient.LocalStorageKayLogInRememberMe}', {ToJsStringLiteral(rememberMeValue)});", null);
                this.WebViewActivity.WebView?.EvaluateJavascript($"localStorage.setItem('{MyWebViewClient.LocalStorageKayRefreshToken}', {ToJsStringLiteral(refreshTokenValue)});", null);
                this.WebViewActivity.WebView?.EvaluateJavascript($"localStorage.setItem('{MyWebViewClient.LocalStorageKayRefreshTokenExpiredAt}', {ToJsStringLiteral(refreshTokenExpiredAtValue)});", null);
            }
        }

        /// <summary>
        /// JSON string encoding yields a double-quoted, escaped JavaScript literal: a"b becomes
        /// "a\"b". Null becomes "".
        /// </summary>
        private static string ToJsStringLiteral(string value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value ?? string.Empty);
        }

        /// <summary>
        /// Matches the domain itself or any subdomain, ignoring case. For domain d.example,
        /// "D.EXAMPLE" and "app.d.example" match, but "notd.example" does not, because a dot must
        /// precede the suffix. A null host never matches.
        /// </summary>
        private static bool IsHostInDomain(string host, string domain)
        {
            return string.Equals(host, domain, System.StringComparison.OrdinalIgnoreCase) ||
                (host != null && host.EndsWith("." + domain, System.StringComparison.OrdinalIgnoreCase));
        }


        #endregion


    }

    /// <summary>
    /// Shape serialised into the userInfo key; the lower-case property names become the JSON field
    /// names.
    /// </summary>
    internal class StoragedUserInfo
    {
        public string username { get; set; }

        public string email { get; set; }

        public string region { get; set; }
    }
}
