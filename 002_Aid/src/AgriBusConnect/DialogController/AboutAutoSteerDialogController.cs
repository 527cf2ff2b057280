/*
 * Shows a wide dialog with two buttons: one only closes it, the other raises OnGotoWeb and then
 * closes it. The constructor body looks up both buttons in Layout, so it depends on Layout being
 * inflated before the body runs; this class assigns Layout only in SetUpLayout. SetUpDialogBuilder
 * then attaches the same Layout to the builder.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Webkit;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Aid.AgriBusConnect.DialogController
{
    [Obsolete]
    public class AboutAutoSteerDialogController : ConnectDialogController
    {
        #region Events
        /// <summary>
        /// Raised by the go-to-web button. When it has no subscribers, that button behaves like the
        /// close button.
        /// </summary>
        public event EventHandler<EventArgs> OnGotoWeb;
        #endregion

        #region Properties

        #region Views
        private Button CloseButton { get; set; }
        private Button GotoWebButton { get; set; }
        #endregion

        #endregion

        #region Constuctors
        public AboutAutoSteerDialogController(Activity activity, ConnectSession connectSession)
: base(activity, connectSession)
        {
            // Layout is already set at this point; if the inflated view lacks this id,
            // FindViewById returns null and the Click subscription below throws.
            CloseButton = Layout.FindViewById<Button>(Resource.Id.AboutAutoSteerCloseButton);
            CloseButton.Click += (sender, e) =>
            {
                Dismiss();
            };
            GotoWebButton = Layout.FindViewById<Button>(Resource.Id.AboutAutoSteerGotoWebButton);

            GotoWebButton.Click += (sender, e) =>
            {
                // The event is raised before Dismiss, so handlers run while the dialog is still
                // showing.
                OnGotoWeb?.Invoke(this, new EventArgs());
                Dismiss();
            };
        }

        #endregion

        #region Setup Methods
        protected override void SetUpLayout()
        {
            LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            // The activity's view with this id is passed as the inflate root; if none exists, the
            // root is null and the inflated layout comes back unattached.
            Layout = inflater.Inflate(Resource.Layout.AboutAutoSteer, Activity.FindViewById<ViewGroup>(Resource.Id.AboutAutoSteerLayout));
        }

        protected override void SetUpDialogBuilder()
        {
            DialogBuilder = new AlertDialog.Builder(Activity, Resource.Style.Aid_Theme_DialogWide);
            DialogBuilder.SetView(Layout);
        }
        #endregion
    }
}
