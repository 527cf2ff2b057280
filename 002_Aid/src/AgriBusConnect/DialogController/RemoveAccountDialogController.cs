/*
 * Shows a confirmation dialog for removing the account and starts the server inquiry when the user
 * confirms. The constructor reads Layout right after the base constructor returns, so the layout
 * must already be inflated by then; SetUpDialogBuilder puts that layout into a titled builder. A
 * confirm tap shows the progress dialog and calls InquireQuit off the UI thread, and either
 * session outcome event dismisses the progress dialog again.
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
	/// アカウント削除ダイアログを管理するクラス
	/// </summary>
	public class RemoveAccountDialogController : ConnectDialogController
	{
		// ViewItems

		Button RemoveAccountButton { get; set; }
		Button CancelButton { get; set; }

		public RemoveAccountDialogController(Activity activity, ConnectSession connectSession) : base(activity, connectSession)
		{
			ProgressDialog.SetMessage("Connecting to Server...");
			// The success and failure handlers both close the progress dialog, so it closes
			// whichever way the inquiry ends.
			this.ConnectSession.OnInquireQuitSuccess += (sender, e) =>
			{
				ProgressDialog.Dismiss();
			};
			this.ConnectSession.OnInquireQuitFailed += (sender, e) =>
			{
				ProgressDialog.Dismiss();
			};

			// Register ViewItems
			RemoveAccountButton = Layout.FindViewById<Button>(Resource.Id.RemoveAccountButton);

			RemoveAccountButton.Click += (sender, e) =>
			{
				ShowProgressDialog();
				// InquireQuit runs on a worker task so the tap handler returns at once and the
				// progress dialog can stay on screen.
				Task.Run(() =>
				{
					this.ConnectSession.InquireQuit();
				});
			};

			CancelButton = Layout.FindViewById<Button>(Resource.Id.CancelButton);
			CancelButton.Click += (sender, e) =>
			{
				// Cancel only dismisses this dialog; no session call is made.
				Dialog.Dismiss();
			};
		}

		protected override void SetUpLayout()
		{
			// レイアウトファイルからLayoutを設定
			LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
			Layout = inflater.Inflate(Resource.Layout.RemoveAccountDialog, Activity.FindViewById<ViewGroup>(Resource.Id.RemoveAccountLayout));
		}

		protected override void SetUpDialogBuilder()
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
			builder.SetTitle(Activity.GetString(Resource.String.RemoveAccountTitle))
			.SetView(Layout);
			DialogBuilder = builder;
		}
	}
}
