using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Aid.AgriBusConnect;
using Android.OS;
using Android.Media;
using Android.Views;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// AgriBus-NAVIアクティビティ
    /// </summary>
    [Activity(Label = "AgriBus-NAVI", Icon = "@mipmap/icon",
        Theme = "@android:style/Theme.Translucent.NoTitleBar.Fullscreen",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize
            | Android.Content.PM.ConfigChanges.Orientation
            | Android.Content.PM.ConfigChanges.KeyboardHidden,
        NoHistory = false, Exported = true)]
    [IntentFilter(new[] { Intent.ActionView },
        DataScheme = "agribusnavi",
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable })]
    public class DeepLinkActivity : Activity
    {
        /// <summary>
        /// 外部アプリから受け取ったDeeplinkの情報
        /// </summary>
        public static string DataString { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // CallingActivity is only set when the starter used startActivityForResult. Without it
            // the empty string fails the package check, so the link path below runs instead.
            var callingAppPackageName = CallingActivity?.PackageName ?? string.Empty;

            // AgriBus-GToolsからの呼出しの場合トークンを取得してAgriBus-GToolsを呼び出し
            if (callingAppPackageName == "com.galridor.AgriBusGTools"
                && PackageManager.CheckSignatures(PackageName, callingAppPackageName) == 0)
            {
                // アカウントマネージャからトークンを取得
                GetUserInfoFromAndroidAccountManager();

                // AgriBus-GTools呼び出し
                StartGtools();

                // 終了
                Finish();
            }
            else
            {
                var intent = new Intent(this, typeof(HomeActivity));
                if (Intent.DataString != null)
                {
                    // ディープリンクの情報をキャッシュしておく(Resumeのときに再度リンクの情報にアクセス不可になるから)
                    DataString = Intent.DataString.Replace("agribusnavi://", "");
                }
                StartActivity(intent);
                this.Finish();
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }


        // リフレッシュトークン
        private string RefreshToken { get; set; }

        public void GetUserInfoFromAndroidAccountManager()
        {
            // ユーザ情報をAndroidアカウントマネージャから取得
            var manager = Android.Accounts.AccountManager.Get(this);
            // Only the first account of the authenticator's type is used. PeekAuthToken returns
            // only a cached token, so RefreshToken stays null when there is no account or no
            // cached token, and null is then sent as the extra.
            var accounts = manager.GetAccountsByType(AidAuthenticator.AccountType);

            if (accounts.Length > 0)
            {
                // アクセストークンは期限が切れるとAPIで弾かれるため、リフレッシュトークンを渡す
                RefreshToken = manager.PeekAuthToken(accounts[0], AidAuthenticator.AuthTokenType);
            }
        }

        public void StartGtools()
        {
            // AgriBus-GToolsインストール済の場合
            try
            {
                Intent startIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse($"gtools://"));
                startIntent.SetPackage("com.galridor.AgriBusGTools");
                startIntent.PutExtra("RefreshToken", RefreshToken);
                StartActivityForResult(startIntent, 999);
            }
            // AgriBus-GToolsインストール
            catch
            {
                // Any failure to start, such as the companion not being installed, is swallowed,
                // and OnCreate still finishes the activity.
                return;
            }

        }



    }
}
