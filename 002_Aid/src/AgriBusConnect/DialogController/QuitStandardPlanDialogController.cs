/*
 * Shows a dialog that either sends the user to the store's subscription account page or closes.
 * The store button launches an external viewer through an Android view intent and leaves this
 * dialog open. Cancel dismisses this dialog along with the spinner.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

using Aid.AgriBusConnect;
using Connect.Manager.Client.Model;

namespace Aid.AgriBusConnect.DialogController
{
    public class QuitStandardPlanDialogController : ConnectDialogController
    {
        private Button GoToGooglePlayStoreButton;
        private Button CancelButton;

        public QuitStandardPlanDialogController(Activity activity, ConnectSession connectSession) : base(activity, connectSession)
        {
            GoToGooglePlayStoreButton = Layout.FindViewById<Button>(Resource.Id.GoToGooglePlayStoreButton);
            GoToGooglePlayStoreButton.Click += delegate
            {
                // 解約URLに手動で飛ばす方法
                Android.Net.Uri url = Android.Net.Uri.Parse("https://play.google.com/store/account");
                Intent marketIntent = new Intent(Intent.ActionView, url);
                // The intent is started from the Application context rather than an Activity, and
                // Android allows that only when the new-task flag is set.
                marketIntent.SetFlags(ActivityFlags.NewTask);
                Activity.Application.StartActivity(marketIntent);
            };

            CancelButton = Layout.FindViewById<Button>(Resource.Id.CancelButton);
            CancelButton.Click += delegate
            {
                Dismiss();
            };
        }

        protected override void SetUpLayout()
        {
            LayoutInflater layoutInflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            Layout = layoutInflater.Inflate(Resource.Layout.QuitStandardPlanDialogController, Activity.FindViewById<ViewGroup>(Resource.Id.QuitStandardPlanDialogLayout));
        }

        protected override void SetUpDialogBuilder()
        {
            DialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity, 16974379);
            DialogBuilder.SetView(Layout);
        }
    }
}
