/*
 * Shows a short sign-up dialog that takes only an email address. It also has a Google sign-up
 * button and a neutral button that switches to the sign-in dialog. A register tap validates the
 * address, raises Registered, shows the progress dialog and calls SimpleSignUp on a worker task.
 * The session's sign-up success and failure events close the progress dialog on the UI thread.
 * SignInDialog must be assigned before the neutral button is pressed.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Aid.AgriBusConnect;
using System.Threading.Tasks;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Aid.AgriBusConnect.DialogController
{
	/// <summary>
	/// Sign upダイアログを管理するクラス
	/// </summary>
	[System.Obsolete]
	public class SimpleSignUpDialogController : ConnectDialogController
	{
		Activity NaviFormActivity { get; set; }
		// ViewItems
		public EditText SimpleSignUpEmailText;
		Button SimpleRegisterButton;
		Button SignUpWithGoogleButton;

		public SignInDialogController SignInDialog { get; set; }
		/// <summary>
		/// Raised only after the email passes validation and before the sign-up request starts.
		/// </summary>
		public event System.EventHandler<System.EventArgs> Registered;

		public SimpleSignUpDialogController(Activity activity, ConnectSession connectSession) : base(activity, connectSession)
		{
			NaviFormActivity = activity;
			ProgressDialog.SetMessage("Sign up...");
			this.ConnectSession.OnSignUpSuccess += (sender, e) =>
			{
				Activity.RunOnUiThread(() =>
				{
					ProgressDialog.Dismiss();
				});
			};
			this.ConnectSession.OnSignUpFailed += (sender, e) =>
			{
				Activity.RunOnUiThread(() =>
				{
					ProgressDialog.Dismiss();
				});
			};

			SignUpWithGoogleButton = Layout.FindViewById<Button>(Resource.Id.SignUpWithGooleButton);
			SignUpWithGoogleButton.Click += (sender, e) =>
			{
				ShowProgressDialog();
				// Passes true, where the sign-in dialog passes false.
				Task.Run(() => this.ConnectSession.OAuthLoginAsync(true));
			};

			SimpleSignUpEmailText = Layout.FindViewById<EditText>(Resource.Id.SimpleSignUpEmailText);

			SimpleRegisterButton = Layout.FindViewById<Button>(Resource.Id.SimpleRegisterButton);
			// Enabled from the start, unlike the register button of the full sign-up dialog, which
			// waits for agreement.
			SimpleRegisterButton.Enabled = true;
			SimpleRegisterButton.Click += (sender, e) =>
			{
				// The address is read on the UI thread before the task starts.
				string email = SimpleSignUpEmailText.Text;

				bool isValidated = ConnectUtils.ValidateAsEmailEditText(SimpleSignUpEmailText);
				if (isValidated)
				{
					Registered?.Invoke(this, new System.EventArgs());

					// ProgressDialogを表示
					ShowProgressDialog();
					Task.Run(() => this.ConnectSession.SimpleSignUp(email));
				}
			};
		}

		protected override void SetUpDialogBuilder()
		{
			// アラートダイアログの設定
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.Aid_Theme_DialogSuperWide);
			builder.SetTitle(Activity.GetString(Resource.String.SignUpTitle))
				.SetPositiveButton(Android.Resource.String.Cancel, this)
				.SetNeutralButton(Resource.String.ToSignInButton, (sender, e) =>
				{
					SignInDialog.Show();
				})
				.SetView(Layout);
			DialogBuilder = builder;
		}

		protected override void SetUpLayout()
		{
			// レイアウトファイルからLayoutを設定
			LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
			Layout = inflater.Inflate(Resource.Layout.SimpleSignUpDialog, Activity.FindViewById<ViewGroup>(Resource.Id.SimpleSignUpLayout));
		}

		/// <summary>
		/// メールアドレス入力欄の初期カーソルをできるだけアクティブにする
		/// </summary>
		public void ShowSoftKeyboard()
		{
			InputMethodManager imm = (InputMethodManager)NaviFormActivity.GetSystemService(Context.InputMethodService);
			imm.ShowSoftInput(SimpleSignUpEmailText, default(ShowFlags));
		}
	}
}
