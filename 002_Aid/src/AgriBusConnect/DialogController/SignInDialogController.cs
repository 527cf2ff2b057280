/*
 * Shows a sign-in dialog with email and password fields, a Google sign-in button and a link to
 * password reset. The constructor wires the views from Layout and subscribes to the session's
 * sign-in events, which close the progress dialog on success or failure. Show pre-fills the email
 * with the first account the session reports and clears the password before the base dialog
 * appears. In some activities SetUpDialogBuilder adds a button that opens SimpleSignUpDialog, so
 * callers must assign that property before the button can be pressed.
 */
using System;
using Aid.AgriBusConnect;
using Android.Accounts;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System.Threading.Tasks;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Aid.AgriBusConnect.DialogController
{

	/// <summary>
	/// Sign inダイアログを管理するクラス
	/// </summary>
	[Obsolete]
	public class SignInDialogController : ConnectDialogController
	{
		/// <summary>
		/// Keeps the constructing activity so ShowSoftKeyboard can get the input method service
		/// from it.
		/// </summary>
		Activity NaviFormActivity { get; set; }
		// ViewItems
		public EditText EmailEditText { get; set; }
		public EditText PasswordEditText { get; set; }
		CheckBox ShowPasswordCheckBox { get; set; }
		Button SignInWithGoogleButton { get; set; }
		Button SignInButton { get; set; }
		TextView ToResetPasswordText { get; set; }

		public SimpleSignUpDialogController SimpleSignUpDialog { get; set; }
		public ResetPasswordDialogController ResetPasswordDialog { get; set; }

		public SignInDialogController(Activity activity, ConnectSession connectSession) : base(activity, connectSession)
		{
			NaviFormActivity = activity;
			ProgressDialog.SetMessage("Log in...");

			this.ConnectSession.OnSignInSuccess += (sender, e) =>
			{
				ProgressDialog.Dismiss();
			};
			this.ConnectSession.OnSignInFailed += (sender, e) =>
			{
				ProgressDialog.Dismiss();
			};

			// Register ViewItems
			EmailEditText = Layout.FindViewById<EditText>(Resource.Id.EmailEditText);

			PasswordEditText = Layout.FindViewById<EditText>(Resource.Id.PasswordEditText);
			ShowPasswordCheckBox = Layout.FindViewById<CheckBox>(Resource.Id.ShowPasswordCheckBox);
			ShowPasswordCheckBox.CheckedChange += (sender, e) =>
			{
				if (ShowPasswordCheckBox.Checked)
				{
					PasswordEditText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
				}
				else
				{
					PasswordEditText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
				}

				// Puts the cursor back at the end of the text after the input type switch, and
				// posts the invalidate to the UI thread to redraw the field.
				PasswordEditText.SetSelection(PasswordEditText.Text.Length);
				Activity.RunOnUiThread(() => { PasswordEditText.Invalidate(); });
			};

			SignInWithGoogleButton = Layout.FindViewById<Button>(Resource.Id.SignInWithGooleButton);
			SignInWithGoogleButton.Click += (sender, e) =>
			{
				ShowProgressDialog();
				// Passes false here; the simple sign-up dialog makes the same call with true.
				Task.Run(() => this.ConnectSession.OAuthLoginAsync(false));
			};

				SignInButton = Layout.FindViewById<Button>(Resource.Id.SignInButton);
			SignInButton.Click += (sender, e) =>
			{
				string email = EmailEditText.Text;
				string password = PasswordEditText.Text;

				// The non-short-circuit & runs both validators even when the email check fails, so
				// each field gets its own validation result.
				bool isValidated = ConnectUtils.ValidateAsEmailEditText(EmailEditText) & ConnectUtils.ValidateAsPasswordEditText(PasswordEditText);

				if (isValidated)
				{
					ShowProgressDialog();
					// Email and password are read on the UI thread before the task starts.
					Task.Run(() => this.ConnectSession.SignIn(email, password));
				}
			};

			ToResetPasswordText = Layout.FindViewById<TextView>(Resource.Id.ToResetPasswordText);
			ToResetPasswordText.PaintFlags = PaintFlags.UnderlineText; // under line
			ToResetPasswordText.Click += (sender, e) =>
			{
				Dialog.Dismiss();
				// A new reset controller is built on every tap and replaces the previous one in
				// ResetPasswordDialog.
				ResetPasswordDialog = new ResetPasswordDialogController(Activity, this.ConnectSession);
				ResetPasswordDialog.Show();
			};
		}

		public override void Show()
		{
			// この時点で端末に登録されているGoogleアカウントがあれば補完する
			Account[] accounts = ConnectSession.GetAccountFromAccountManager();
			// With no registered accounts the field is emptied; with two, for example, only the
			// first account's name is used.
			string accountMailAddress = accounts.Length > 0 ? accounts[0].Name : string.Empty;
			EmailEditText.Text = !string.IsNullOrEmpty(accountMailAddress) ? accountMailAddress : string.Empty;
			// The password is cleared on every show.
			PasswordEditText.Text = string.Empty;
			base.Show();
		}

		protected override void SetUpLayout()
		{
			// レイアウトファイルからLayoutを設定
			LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
			Layout = inflater.Inflate(Resource.Layout.SignInDialog, Activity.FindViewById<ViewGroup>(Resource.Id.SignInLayout));
		}

		protected override void SetUpDialogBuilder()
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.Aid_Theme_DialogSuperWide);
			builder.SetTitle(Activity.GetString(Resource.String.SignInTitle))
				.SetPositiveButton(Android.Resource.String.Cancel, this)
				.SetView(Layout);

			string activityName = Activity?.LocalClassName ?? "Activity";
			// The sign-up button is added only when the activity name contains neither word: a
			// name such as "HomeActivity" gets no button. A null activity or class name falls back
			// to "Activity", which does get it.
			if (!activityName.Contains("Tutorial") && !activityName.Contains("Home"))
			{
				builder.SetNeutralButton(Resource.String.ToSignUpButton, (sender, e) =>
				{
					SimpleSignUpDialog.Show();
				});
			}
			DialogBuilder = builder;
		}

		/// <summary>
		/// ログインメールアドレス入力欄に文言を設定
		/// </summary>
		/// <param name="email">メールアドレス</param>
		public void SetEmailEditText(string email)
		{
			EmailEditText.Text = email;
		}

		/// <summary>
		/// メールアドレス入力欄の初期カーソルをできるだけアクティブにする
		/// </summary>
		public void ShowSoftKeyboard()
		{
			InputMethodManager imm = (InputMethodManager)NaviFormActivity.GetSystemService(Context.InputMethodService);
			// default(ShowFlags) passes no flags.
			imm.ShowSoftInput(EmailEditText, default(ShowFlags));
		}
	}
}
