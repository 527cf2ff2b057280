/*
 * Collects the current and new password, validates both, and asks the session to change the
 * password on a worker task while a spinner is shown. The spinner is closed by the session's
 * success and failure events, which are subscribed once in the constructor. A check box switches
 * both fields between masked and visible text.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Text;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Aid.AgriBusConnect.DialogController
{
    public class ChangePasswordDialogController : ConnectDialogController
    {
        private EditText CurrentPasswordEditText { get; set; }
        private EditText NewPasswordEditText { get; set; }
        private CheckBox ShowPasswordCheckBox { get; set; }
        private Button ChangePasswordButton { get; set; }
        private Button CancelButton { get; set; }

        public ChangePasswordDialogController(Activity activity, ConnectSession connectSession) : base(activity, connectSession)
        {
            ProgressDialog.SetMessage("Changing Password...");
            // Both outcomes close only the spinner. These handlers leave the password dialog
            // itself open.
            ConnectSession.OnChangePasswordSucceess += delegate
            {
                ProgressDialog.Dismiss();
            };
            ConnectSession.OnChangePasswordFailed += delegate
            {
                ProgressDialog.Dismiss();
            };

            CurrentPasswordEditText = Layout.FindViewById<EditText>(Resource.Id.CurrentPasswordEditText);
            NewPasswordEditText = Layout.FindViewById<EditText>(Resource.Id.NewPasswordEditText);
            ShowPasswordCheckBox = Layout.FindViewById<CheckBox>(Resource.Id.ShowPasswordCheckBox);
            ShowPasswordCheckBox.CheckedChange += delegate
            {
                EditText[] editTexts = new EditText[] { CurrentPasswordEditText, NewPasswordEditText };
                if (ShowPasswordCheckBox.Checked)
                {
                    foreach (EditText editText in editTexts)
                    {
                        editText.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
                    }
                }
                else
                {
                    foreach (EditText editText in editTexts)
                    {
                        editText.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                    }
                }
                // Changing InputType can move the cursor, so it is placed back at the end of the
                // current password text.
                CurrentPasswordEditText.SetSelection(CurrentPasswordEditText.Text.Length);
                Activity.RunOnUiThread(() =>
                {
                    CurrentPasswordEditText.Invalidate();
                });
            };

            ChangePasswordButton = Layout.FindViewById<Button>(Resource.Id.ChangePasswordButton);
            ChangePasswordButton.Click += delegate
            {
                // The single & evaluates both validations even when the first fails, so both
                // fields are checked on one tap.
                bool isValid = ConnectUtils.ValidateAsPasswordEditText(CurrentPasswordEditText)
                    & ConnectUtils.ValidateAsPasswordEditText(NewPasswordEditText);
                if (isValid)
                {
                    // The spinner is shown before the request starts, so it is already up when
                    // either outcome event closes it.
                    ShowProgressDialog();
                    // ChangePassword runs off the UI thread, so the click handler returns
                    // immediately.
                    Task.Run(() =>
                    {
                        string currentPassword = CurrentPasswordEditText.Text;
                        string newPassword = NewPasswordEditText.Text;
                        ConnectSession.ChangePassword(currentPassword, newPassword);
                    });
                }
            };

            CancelButton = Layout.FindViewById<Button>(Resource.Id.CancelButton);
            CancelButton.Click += delegate
            {
                // Calls Dialog.Dismiss directly, so unlike the base Dismiss it leaves the spinner
                // untouched.
                Dialog.Dismiss();
            };
        }

        protected override void SetUpLayout()
        {
            LayoutInflater layoutInflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            Layout = layoutInflater.Inflate(Resource.Layout.ChangePasswordDialog, Activity.FindViewById<ViewGroup>(Resource.Id.ChangePasswordLayout));
        }

        protected override void SetUpDialogBuilder()
        {
            DialogBuilder = new AlertDialog.Builder(Activity);
            DialogBuilder.SetTitle(Activity.GetString(Resource.String.ChangePasswordTitle));
            DialogBuilder.SetView(Layout);
        }
    }
}
