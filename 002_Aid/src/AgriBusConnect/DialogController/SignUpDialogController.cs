/*
 * Shows the full sign-up dialog with email, password and name fields, a news opt-in, a terms link
 * and an agreement check box that gates the register button. The constructor wires every view from
 * Layout and subscribes to the session's sign-up events, whose handlers close the progress dialog
 * through RunOnUiThread. A register tap validates all three fields and then calls SignUp on a
 * worker task. The terms link hides this dialog and reopens it when the terms dialog closes, and
 * the to-sign-in button relies on SignInDialog having been assigned.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Aid.AgriBusConnect;
using System.Threading.Tasks;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Aid.AgriBusConnect.DialogController
{
	/// <summary>
	/// Sign upダイアログを管理するクラス
	/// </summary>
	[Obsolete]
	public class SignUpDialogController : ConnectDialogController
	{
		public const string Key = "TiltCorrection";

		// ViewItems
		EditText EmailEditText { get; set; }
		EditText PasswordEditText { get; set; }
		EditText NameEditText { get; set; }
		TextView TermsAndConditionsTextView { get; set; }
		CheckBox ShowPasswordCheckBox { get; set; }
		CheckBox SendMeNewsCheckBox { get; set; }
		CheckBox AgreeCheckBox { get; set; }
		Button RegisterButton { get; set; }
		Button ToSignInButton { get; set; }
		Button CancelButton { get; set; }

		public SignInDialogController SignInDialog { get; set; }

		public SignUpDialogController(Activity activity, ConnectSession connectSession) : base(activity, connectSession)
		{
			ProgressDialog.SetMessage("Sign up...");
			this.ConnectSession.OnSignUpSuccess += (sender, e) =>
			{
				// The dismissal is posted to the UI thread because the event may be raised from
				// the worker task that runs SignUp.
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

				PasswordEditText.SetSelection(PasswordEditText.Text.Length);
				Activity.RunOnUiThread(() => { PasswordEditText.Invalidate(); });
			};

			NameEditText = Layout.FindViewById<EditText>(Resource.Id.NameEditText);

			RegisterButton = Layout.FindViewById<Button>(Resource.Id.RegisterButton);
			// Register stays disabled until the agreement box is ticked.
			RegisterButton.Enabled = false;
			RegisterButton.Click += (sender, e) =>
			{
				string email = EmailEditText.Text;
				string password = PasswordEditText.Text;
				string name = NameEditText.Text;
				// SendMeNewsCheckBox is looked up further down in this constructor; it is set by
				// the time any tap runs this handler.
				bool sendMeNews = SendMeNewsCheckBox.Checked;

				// The single & runs all three validators, so each field shows its own result even
				// if an earlier one fails.
				bool isValidated = ConnectUtils.ValidateAsEmailEditText(EmailEditText) & ConnectUtils.ValidateAsPasswordEditText(PasswordEditText) & ConnectUtils.ValidateAsRequiredEditText(NameEditText, Resource.String.ValidationTextRequired);

				if (isValidated)
				{
					// ProgressDialogを表示
					ShowProgressDialog();
					Task.Run(() => this.ConnectSession.SignUp(email, password, name, sendMeNews));
				}
			};

			SendMeNewsCheckBox = Layout.FindViewById<CheckBox>(Resource.Id.SendMeNewsCheckBox);
			TermsAndConditionsTextView = Layout.FindViewById<TextView>(Resource.Id.TermsAndConditionsTextView);
			TermsAndConditionsTextView.Click += (sender, e) =>
			{
				// Hide keeps this dialog and its entered values while the terms are shown; closing
				// the terms shows it again.
				Dialog.Hide();

				TermsDialogController termsDialog = new TermsDialogController(Activity, this.ConnectSession);
				// The handler is attached before the terms dialog is shown, so closing that dialog
				// brings this one back.
				termsDialog.Dialog.DismissEvent += delegate
				{
					Dialog.Show();
				};
				termsDialog.Show();
			};
			AgreeCheckBox = Layout.FindViewById<CheckBox>(Resource.Id.AgreeCheckBox);
			// Click, not CheckedChange, drives the button, so only taps by the user enable or
			// disable it.
			AgreeCheckBox.Click += (sender, e) =>
			{
				if (AgreeCheckBox.Checked)
				{
					RegisterButton.Enabled = true;
				}
				else
				{
					RegisterButton.Enabled = false;
				}
			};
			ToSignInButton = Layout.FindViewById<Button>(Resource.Id.ToSignInButton);
			ToSignInButton.Click += (sender, e) =>
			{
				Dialog.Dismiss();

				// SignInDialog must have been assigned by the caller before this button is tapped.
				SignInDialog.Show();
			};
			CancelButton = Layout.FindViewById<Button>(Resource.Id.CancelButton);
			CancelButton.Click += (sender, e) =>
			{
				Dialog.Dismiss();
			};
		}

		public override void Show()
		{
			// Only the password is cleared on each show; email, name and check boxes keep their
			// earlier values.
			PasswordEditText.Text = string.Empty;
			base.Show();
		}

		protected override void SetUpLayout()
		{
			// レイアウトファイルからLayoutを設定
			LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
			Layout = inflater.Inflate(Resource.Layout.SignUpDialog, Activity.FindViewById<ViewGroup>(Resource.Id.SignUpLayout));
		}

		protected override void SetUpDialogBuilder()
		{
			// アラートダイアログの設定
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.Aid_Theme_Dialog);
			builder.SetTitle(Activity.GetString(Resource.String.SignUpTitle))
				.SetView(Layout);
			DialogBuilder = builder;
		}
	}
}
