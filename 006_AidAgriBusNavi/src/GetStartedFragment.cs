/*
 * Shows the last tutorial page, which has a permission button. Pressing the button swaps it for a
 * progress indicator. The tutorial then finishes through the hosting TutorialActivity when every
 * permission is already granted; otherwise the application requests them with that activity as
 * host. OnCreate casts the host and its Application, so the fragment only works inside a
 * TutorialActivity of an AgriBusNaviApplication; any other host throws there.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;

namespace Aid.AgriBusNavi
{
    public class GetStartedFragment : AndroidX.Fragment.App.Fragment
    {
        private AgriBusNaviApplication NaviApplication { get; set; }

        private TutorialActivity TutorialActivity { get; set; }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            NaviApplication = (AgriBusNaviApplication)Activity.Application;
            TutorialActivity = (TutorialActivity)Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle? savedInstanceState)
        {
            var v = inflater.Inflate(Resource.Layout.fragment_get_started, container, false);
            // Below API 23 the whole page is hidden, since TutorialActivity leaves the tutorial as
            // soon as this page is reached on such devices.
            if((int)Build.VERSION.SdkInt < 23)
            {
                v.Visibility = ViewStates.Invisible;
            }
            var allowPermissionBtn = v.FindViewById(Resource.Id.allow_permission_button);
            var allowPermissionBtnProgress = v.FindViewById(Resource.Id.allow_permission_button_progress);

            allowPermissionBtn.Click += (sender, e) =>
            {
                allowPermissionBtn.Visibility = ViewStates.Invisible;
                allowPermissionBtnProgress.Visibility = ViewStates.Visible;

                if (NaviApplication.IsGrantedAllPermission)
                {
                    TutorialActivity?.GoToHomeActivity();
                }
                else
                {
                    NaviApplication.RequestMultiPermissions(TutorialActivity);
                }
            };

            return v;
        }
    }
}
