/*
 * Sign-in dialog offering Google OAuth and email/password sign-in through the ConnectSession of
 * the application's AgriBusNaviService, plus a password reset dialog. The "caller" extra controls
 * setup. From AidAuthenticator, the activity replaces the application's service with a fresh one,
 * and on destroy it clears that service and kills the process. If AccountManager already has an
 * account of the authenticator's type and the caller is not AccountFragment, a toast is shown and
 * the activity finishes. ConnectSession reports sign-in success or failure through events, and
 * either one finishes the activity. SetEventListeners and DiscardEventListeners must stay exact
 * mirrors of each other.
 */
using Android.Accounts;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using Aid.AgriBusConnect;
using Aid.AgriBusConnect.DialogController;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// ウィンドウダイアログであるログインフォームを表示するアクティビティ(Theme属性をDialogにしておかないとスプラッシュが一瞬表示されるので注意！）
    /// </summary>
    [Activity(Label = "AgriBus-Web", Icon = "@mipmap/icon",
        Theme = "@style/Aid.Theme.Dialog.Alert.SuperWide",
        ConfigurationChanges = ConfigChanges.KeyboardHidden,
        LaunchMode = LaunchMode.SingleTask)]
    public class SignInActivity : Activity
    {
        /// <summary>
        /// AgriBus-Web連携アプリケーション
        /// </summary>
        private AgriBusNaviApplication NaviApplication { get; set; }

        /// <summary>
        /// AgriBus-Web連携アプリケーションサービス
        /// </summary>
        private AgriBusNaviService NaviService { get; set; }

        /// <summary>
        /// メールアドレス入力欄
        /// </summary>
        private EditText EmailEditText { get; set; }

        /// <summary>
        /// パスワード入力欄
        /// </summary>
        private EditText PasswordEditText { get; set; }

        /// <summary>
        /// パスワード表示チェックボックス
        /// </summary>
        private CheckBox ShowPasswordCheckBox { get; set; }

        /// <summary>
        /// Googleログインボタン
        /// </summary>
        private View SignInButtonWithGoogle { get; set; }

        /// <summary>
        /// メールアドレスログインボタン画像
        /// </summary>
        private View SignInButtonWithEmailImg { get; set; }

        /// <summary>
        /// メールアドレスログインボタン
        /// </summary>
        private View SignInButtonWithEmail { get; set; }

        /// <summary>
        /// メールアドレスログインフォーム
        /// </summary>
        private View SignInWithEmailFormRL { get; set; }

        /// <summary>
        /// メールアドレスログイン送信ボタン
        /// </summary>
        private View SignInWithEmailSubmitButton { get; set; }

        /// <summary>
        /// メールアドレスログインプログレスバー
        /// </summary>
        private ProgressBar SignInButtonWithEmailProgress { get; set; }

        /// <summary>
        /// Googleログインプログレスバー
        /// </summary>
        private ProgressBar SignInButtonWithGoogleProgress { get; set; }

        /// <summary>
        /// パスワードリセットリンク
        /// </summary>
        private TextView ToResetPasswordText { get; set; }

        /// <summary>
        /// 接続セッション
        /// </summary>
        private ConnectSession ConnectSession { get; set; }

        /// <summary>
        /// パスワードリセットダイアログ
        /// </summary>
        public ResetPasswordDialogController ResetPasswordDialog { get; set; }

        /// <summary>
        /// AidAuthenticatorから呼び出されたかどうか
        /// </summary>
        private bool InvokeViaAidAuthenticator { get; set; }

        // ========== 2025/02/07 アカウントマネージャー対応 ==========
        /// <summary>
        /// Androidアカウントマネージャー
        /// </summary>
        private Android.Accounts.AccountManager AndroidAccountManager { get; set; }

        /// <summary>
        /// Androidアカウント(既存アカウント)
        /// </summary>
        private Android.Accounts.Account[] AmAccounts { get; set; }
        // ==========

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.layout_signin);

            this.NaviApplication = (AgriBusNaviApplication)this.Application;

            // 呼び出し元
            string caller = Intent.GetStringExtra("caller") ?? string.Empty;

            // AidAuthenticatorから呼び出されたかどうか
            this.InvokeViaAidAuthenticator = caller == nameof(AidAuthenticator);

            // When launched for the authenticator, the MAUI platform is initialized and a new
            // service replaces any existing one. This must happen before the reads below, so that
            // NaviService and ConnectSession come from the new instance.
            if (this.InvokeViaAidAuthenticator)
            {
                Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);

                // 2025/03/19 UI(ログイン画面)がポップアップ表示で、ログインしようとすると過去にログインしたことあり＆セッション情報が残っていた場合、サインアウトされてしまう不具合を修正
                this.NaviApplication.NaviService = new AgriBusNaviService(this.NaviApplication);
            }

            this.NaviService = NaviApplication.NaviService;
            this.ConnectSession = NaviService.ConnectSession;

            // ========== 2025/02/07 アカウントマネージャー対応 ==========
            this.AndroidAccountManager = Android.Accounts.AccountManager.Get(this);
            // Read once here and used both for the already-signed-in check and for filling the
            // email field in ClickEmailSignin.
            this.AmAccounts = this.AndroidAccountManager.GetAccountsByType(AidAuthenticator.AccountType);

            // アカウント情報が入っていればログイン済とみなす
            // (アカウントマネージャに登録された1件目のアカウント情報の、こちらから指示したログイン中判定フラグがfalseではないかつ、アカウント自体は存在する場合)
            // ※ログイン対象アカウントをGToolsから選択して開く場合は許容
            if (this.AmAccounts.Length > 0 && (caller != "AccountFragment"))
            {
                // 03152 = 既にログイン済みのため、処理を終了します
                Android.Widget.Toast.MakeText(this, Resource.String.AleadyLoginedFinishMessage, ToastLength.Long).Show();

                // Finish does not end OnCreate. The rest of the setup still runs, so the views and
                // subscriptions that OnDestroy detaches in DiscardEventListeners exist.
                this.Finish();
            }
            // ==========

            this.SignInButtonWithGoogle = this.FindViewById(Resource.Id.SignInButtonWithGoogle);
            this.SignInButtonWithGoogleProgress = this.FindViewById<ProgressBar>(Resource.Id.SignInButtonWithGoogleProgress);
            this.SignInButtonWithEmailImg = this.FindViewById(Resource.Id.SignInButtonWithEmailImg);
            this.SignInButtonWithEmail = this.FindViewById(Resource.Id.SignInButtonWithEmail);
            this.SignInWithEmailFormRL = this.FindViewById(Resource.Id.SignInWithEmailFormRL);
            this.SignInWithEmailSubmitButton = this.FindViewById(Resource.Id.SignInWithEmailSubmitButton);
            this.SignInButtonWithEmailProgress = this.FindViewById<ProgressBar>(Resource.Id.SignInButtonWithEmailProgress);
            this.EmailEditText = this.FindViewById<EditText>(Resource.Id.EmailEditText);
            this.PasswordEditText = this.FindViewById<EditText>(Resource.Id.PasswordEditText);
            this.ShowPasswordCheckBox = this.FindViewById<CheckBox>(Resource.Id.ShowPasswordCheckBox);
            this.ToResetPasswordText = this.FindViewById<TextView>(Resource.Id.ToResetPasswordText);

            // The reset-password link stays visible only for the AccountFragment and
            // TutorialActivity callers. An empty caller or AidAuthenticator hides it.
            if (caller != "AccountFragment" && caller != "TutorialActivity")
            {
                this.ToResetPasswordText.Visibility = ViewStates.Gone;
            }

            SetEventListeners();
        }

        protected override void OnDestroy()
        {
            // The ConnectSession belongs to the service held by the application and outlives this
            // activity, so its events are detached first to stop them reaching a destroyed
            // activity.
            DiscardEventListeners();

            // AidAuthenticatorから呼び出されていた場合、アプリを終了する
            if (this.InvokeViaAidAuthenticator)
            {
                // アプリケーションを破棄
                this.NaviApplication.NaviService = null;

                // プロセス自体を終了する(AidAuthenticatorから呼び出された呼び出された場合に自動的に削除してしまう)
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }

            base.OnDestroy();
        }

        protected override void OnResume()
        {
            // ClickGoogleSignin hides the Google button and shows its spinner. When the
            // application no longer holds an OAuthActivity, that state is undone here so the user
            // can try again.
            if (((AgriBusNaviApplication)this.Application).OAuthActivity is null)
            {
                // OAuthActivity終了によるサインインアクティビティ再表示である
                this.SignInButtonWithGoogle.Visibility = ViewStates.Visible;
                this.SignInButtonWithGoogleProgress.Visibility = ViewStates.Invisible;
            }

            base.OnResume();
        }

        private void SetEventListeners()
        {
            this.SignInButtonWithGoogle.Click += this.ClickGoogleSignin;
            this.SignInWithEmailSubmitButton.Click += this.ClickEmailSubmit;
            this.ShowPasswordCheckBox.CheckedChange += this.CheckedChangeShowPassword;
            this.ToResetPasswordText.Click += this.ClickToResetPassword;

            this.SignInButtonWithEmail.Click += this.ClickEmailSignin;

            // Success and failure both just close the activity, and no failure message is shown
            // from here.
            this.ConnectSession.OnSignInSuccess += this.FinishActivity;
            this.ConnectSession.OnSignInFailed += this.FinishActivity;

            this.ConnectSession.OnResetPasswordSuccess += this.OnResetPasswordSuccess;
            this.ConnectSession.OnResetPasswordFailed += this.OnResetPasswordFailed;
        }

        private void DiscardEventListeners()
        {
            this.SignInButtonWithGoogle.Click -= this.ClickGoogleSignin;
            this.SignInWithEmailSubmitButton.Click -= this.ClickEmailSubmit;
            this.ShowPasswordCheckBox.CheckedChange -= this.CheckedChangeShowPassword;
            this.ToResetPasswordText.Click -= this.ClickToResetPassword;

            this.SignInButtonWithEmail.Click -= this.ClickEmailSignin;

            this.ConnectSession.OnSignInSuccess -= this.FinishActivity;
            this.ConnectSession.OnSignInFailed -= this.FinishActivity;

            this.ConnectSession.OnResetPasswordSuccess -= this.OnResetPasswordSuccess;
            this.ConnectSession.OnResetPasswordFailed -= this.OnResetPasswordFailed;
        }

        private async void ClickGoogleSignin(object sender, EventArgs e)
        {
            // When offline, an alert is shown and the buttons stay as they are.
            if (!this.NaviService.ConnectSession.NetworkStatus.Equals(NetworkStatusEnum.Online))
            {
                // 05 = 接続できません <br>再度ログインしてください<br>アプリ連携設定からも可能です
                this.ShowAlartDialog(string.Empty, this.GetString(Resource.String._05_NotConnected));
                return;
            }

            try
            {
                this.SignInButtonWithGoogle.Visibility = ViewStates.Invisible;
                this.SignInButtonWithGoogleProgress.Visibility = ViewStates.Visible;

                // Any exception thrown by the OAuth call is caught and ignored here. The Google
                // button comes back only through OnResume.
                await ConnectSession.OAuthLoginAsync(false);
            }
            catch (Exception)
            {
            }
        }

        private void ClickEmailSignin(object sender, EventArgs e)
        {
            this.SignInWithEmailFormRL.Visibility = ViewStates.Visible;
            this.SignInButtonWithEmail.Visibility = ViewStates.Gone;
            this.SignInButtonWithEmailImg.Visibility = ViewStates.Gone;

            // ========== 2025/02/07 アカウントマネージャー対応 ==========
            // アカウント情報が入っていればログイン済とみなす
            // (アカウントマネージャに登録された1件目のアカウント情報の、こちらから指示したログイン中判定フラグがfalseではないかつ、アカウント自体は存在する場合)
            if (this.AmAccounts.Length > 0)
            {
                // Only the exact stored value "signedinviaoauth" counts as an OAuth sign-in. Any
                // other value, including null, puts the first account's name into the email field.
                var isSignedInViaOAuth = this.AndroidAccountManager.GetUserData(this.AmAccounts[0], "IsSignedInViaOAuth");

                // OAuthログイン済みではないかを確認
                if (!"signedinviaoauth".Equals(isSignedInViaOAuth))
                {
                    // メールアドレスログイン済みの場合、アカウントマネージャーから取得したメールアドレスをフォームにプレースホルダとして紐づける
                    // メールアドレスログイン済みではない場合、アカウントマネージャーからメールアドレス取得はしない
                    // (OAuthログイン済だと、ここでアカウント情報のプレースホルダが登録されてしまう為)
                    this.EmailEditText.Text = AmAccounts[0].Name;
                }
            }
            // ==========
        }

        private void ClickEmailSubmit(object sender, EventArgs e)
        {
            if (!this.NaviService.ConnectSession.NetworkStatus.Equals(NetworkStatusEnum.Online))
            {
                // 05 = 接続できません <br>再度ログインしてください<br>アプリ連携設定からも可能です
                this.ShowAlartDialog(string.Empty, this.GetString(Resource.String._05_NotConnected));
                return;
            }

            this.HideSoftKeyboard();

            // サインイン
            string email = this.EmailEditText.Text;
            string password = this.PasswordEditText.Text;

            // The single & makes both validators run, so the email and password fields are each
            // checked even when the first one fails.
            if (ConnectUtils.ValidateAsEmailEditText(EmailEditText) & ConnectUtils.ValidateAsPasswordEditText(PasswordEditText))
            {
                this.SignInWithEmailSubmitButton.Visibility = ViewStates.Invisible;
                this.SignInButtonWithEmailProgress.Visibility = ViewStates.Visible;

                // SignIn runs on the thread pool and is not awaited. Its outcome arrives through
                // OnSignInSuccess or OnSignInFailed, which both call FinishActivity.
                Task.Run(() =>
                {
                    return ConnectSession.SignIn(email, password, false);
                });
            }
        }

        private void CheckedChangeShowPassword(object sender, EventArgs e)
        {
            if (this.ShowPasswordCheckBox.Checked)
            {
                // Switching the InputType between the visible and masked password variations is
                // what shows or hides the characters.
                this.PasswordEditText.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
            }
            else
            {
                this.PasswordEditText.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            }

            // Changing InputType can move the cursor, so it is put back at the end of the text.
            this.PasswordEditText.SetSelection(this.PasswordEditText.Text.Length);
            this.PasswordEditText.Invalidate();
        }

        private void ClickToResetPassword(object sender, EventArgs e)
        {
            // A new dialog is built on each tap, and the reference is kept so
            // OnResetPasswordSuccess can dismiss it.
            this.ResetPasswordDialog = new ResetPasswordDialogController(this, ConnectSession);
            this.ResetPasswordDialog.Show();
        }

        private void FinishActivity(object sender, EventArgs e)
        {
            // 次のファイル選択チェック処理への橋渡し
            Finish();
        }

        private void OnResetPasswordSuccess(object sender, EventArgs e)
        {
            // ConnectSession may raise this event off the UI thread, so the view work is posted to
            // it.
            this.RunOnUiThread(() =>
            {
                this.HideSoftKeyboard();
                this.ResetPasswordDialog.Dismiss();

                // 「AgriBus-Web」
                // 03455 = 送信しました <br>メールが届いていない場合は入力内容を見直してみてください
                this.ShowAlartDialog("AgriBus-Web", this.GetString(Resource.String._03455_PasswordResetMailSendSuccess));
            });
        }

        private void OnResetPasswordFailed(object sender, ApiErrorEventArgs e)
        {
            string errMessage = string.Empty;

            try
            {
                // The inner exception's message is preferred when there is one.
                var ex = e.ApiError?.Exception?.InnerException ?? e.ApiError?.Exception;
                // Keeps the text after "status code:". For example, "... status code: 500" gives
                // "500". A message without that marker makes index 1 throw, and so does a null
                // exception, and the catch then falls back to ApiError.Message or "".
                errMessage = ex.Message.Split("status code:", StringSplitOptions.TrimEntries)[1];
            }
            catch
            {
                errMessage = e.ApiError?.Message ?? "";
            }

            this.RunOnUiThread(() =>
            {
                this.HideSoftKeyboard();

                // 「AgriBus-Web」
                // 03456 = 送信できませんでした/Code:{0}<br>時間をおいて再度お試しください
                this.ShowAlartDialog("AgriBus-Web", this.GetString(Resource.String._03456_PasswordResetMailSendFailed, errMessage));
            });
        }

        public void ShowAlartDialog(string title, string message)
        {
            // The dialog is built on the calling thread, but Create and Show are posted to the UI
            // thread, so this method can be called from either thread.
            var dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.Theme_Dialog_Alert);
            dialogBuilder.SetTitle(title);
            dialogBuilder.SetMessage(message);

            this.RunOnUiThread(() =>
            {
                dialogBuilder.Create().Show();
            });
        }

        /// <summary>
        /// The email field's window token identifies this activity's window, so the keyboard is
        /// hidden whichever field has focus.
        /// </summary>
        public void HideSoftKeyboard()
        {
            ((InputMethodManager)this.GetSystemService(InputMethodService)).HideSoftInputFromWindow(this.EmailEditText.WindowToken, 0);
        }

        // HTMLから<title>～</title>で挟まれたコンテンツ部分の抽出
        private string GetTitleFromHtml(string html)
        {
            // The lazy .*? with Singleline captures up to the first closing tag, even across line
            // breaks. For example, "<TITLE>a</TITLE><title>b</title>" gives "a" because case is
            // ignored. When nothing matches, the group value is an empty string.
            Regex rx = new Regex("<title>(?<title>.*?)</title>",
                RegexOptions.Singleline | RegexOptions.IgnoreCase);

            string title = rx.Match(html).Groups["title"].Value;

            return title;
        }
    }
}
