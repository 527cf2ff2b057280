/*
 * Shows a password-reset dialog that asks for an email address and sends a reset request through
 * the session. As in the other dialog controllers, the constructor relies on Layout being inflated
 * before it runs and then wires the buttons. A reset tap validates the field first. Only after
 * that does it show the progress dialog and call ResetPassword on a worker task. The session's
 * success and failure events both close the progress dialog.
 */
using Aid.AgriBusConnect;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Aid.AgriBusConnect.DialogController
{

	/// <summary>
	/// パスワードリセットダイアログを管理するクラス
	/// </summary>
	public class ResetPasswordDialogController : ConnectDialogController
	{
		// ViewItems
		EditText EmailEditText { get; set; }
		Button ResetPasswordButton { get; set; }
		Button CancelButton { get; set; }

		public ResetPasswordDialogController(Activity activity, ConnectSession connectSession) : base(activity, connectSession)
		{
			ProgressDialog.SetMessage("Reset Password...");
			this.ConnectSession.OnResetPasswordSuccess += (sender, e) =>
			{
				ProgressDialog.Dismiss();
			};
			this.ConnectSession.OnResetPasswordFailed += (sender, e) =>
			{
				ProgressDialog.Dismiss();
			};

			// Register ViewItems
			EmailEditText = Layout.FindViewById<EditText>(Resource.Id.EmailEditText);

			ResetPasswordButton = Layout.FindViewById<Button>(Resource.Id.ResetPasswordButton);
			ResetPasswordButton.Click += (sender, e) =>
			{
				bool isValidated = ConnectUtils.ValidateAsEmailEditText(EmailEditText);

				// When validation fails nothing is sent and the progress dialog stays hidden.
				if (isValidated)
				{
					ShowProgressDialog();
					Task.Run(() =>
					{
						// The address is read when the task runs, not at the moment of the tap.
						string email = EmailEditText.Text;
						this.ConnectSession.ResetPassword(email);
					});
				}
			};

			CancelButton = Layout.FindViewById<Button>(Resource.Id.CancelButton);
			CancelButton.Click += (sender, e) =>
			{
				// Hide keeps the dialog instance and the typed address, unlike the Dismiss used by
				// the remove-account dialog.
				Dialog.Hide();
			};
		}

		protected override void SetUpLayout()
		{
			// レイアウトファイルからLayoutを設定
			LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
			Layout = inflater.Inflate(Resource.Layout.ResetPasswordDialog, Activity.FindViewById<ViewGroup>(Resource.Id.ResetPasswordLayout));
		}

		protected override void SetUpDialogBuilder()
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
			builder.SetTitle(Activity.GetString(Resource.String.ResetPasswordTitle))
			.SetView(Layout);
			DialogBuilder = builder;
		}
	}
}
