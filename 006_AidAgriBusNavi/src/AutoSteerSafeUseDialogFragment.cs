/*
 * Shows a notice dialog built from an inflated layout with a single OK button. When the dialog is
 * created, the fragment caches the application and its navigation service. When the dialog closes,
 * OnDismiss uses both: it restores the form activity's screen settings and marks the notice as
 * dismissed on the service. OnStart restyles the OK button after the dialog is shown.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using Aid.AgriBusCore;

namespace Aid.AgriBusNavi
{
    public class AutoSteerSafeUseDialogFragment : DialogFragment, IDialogInterfaceOnDismissListener
    {
        private AgriBusNaviApplication NaviApplication { get; set; }
        private AgriBusNaviService NaviService { get; set; }

        public AutoSteerSafeUseDialogFragment()
        {
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            NaviApplication = (AgriBusNaviApplication)Activity.Application;
            NaviService = NaviApplication.NaviService;

            var inflateView = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.autosteer_use_dialog, null);
            AlertDialog.Builder builder;
            // Width in pixels divided by density gives the width in dp. For example, 1080 px at
            // density 2.0 is 540 dp, which is below 720 and selects MyProgressDialog. Screens of
            // 720 dp or more get the Narrow style.
            if (Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density < 720.0f)
            {
                builder = new AlertDialog.Builder(Activity, Resource.Style.MyProgressDialog);
            }
            else
            {
                builder = new AlertDialog.Builder(Activity, Resource.Style.MyProgressDialogNarrow);
            }
            builder.SetView(inflateView);
            builder.SetOnDismissListener(this);
            builder.SetPositiveButton(Android.Resource.String.Ok, (sender, e) => 
            {
                Dismiss();
            });
            return builder.Create();
        }

        public override void OnStart()
        {
            base.OnStart();

            // The button is fetched in OnStart because an AlertDialog's buttons only exist once
            // the dialog is being shown, and GetButton returns null before that.
            var button = ((AlertDialog)Dialog).GetButton((int)DialogButtonType.Positive);
            ViewGroup.MarginLayoutParams ll = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // A 24 dp margin is converted to pixels. For example, 24 dp at density 2.0 is 48 px on
            // each side of the full-width button.
            ll.LeftMargin = (int)(24 * Resources.DisplayMetrics.Density);
            ll.RightMargin = (int)(24 * Resources.DisplayMetrics.Density);
            button.LayoutParameters = ll;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // If no form activity exists when the dialog closes, neither the screen settings nor
            // the IsDismissedAutoDriveSafeUse flag is touched.
            if (NaviApplication.NaviFormActivity != null)
            {
                NaviApplication.NaviFormActivity.ResumeScreenSettings();
                NaviService.IsDismissedAutoDriveSafeUse = true;
            }
        }
    }
}
