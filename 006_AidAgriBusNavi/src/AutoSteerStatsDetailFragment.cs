/*
 * Shows the auto-steer status in six text fields: app version, connection, steer type, control
 * state, centring state and alarm, each with its own text colour. OnCreateView finds the views,
 * loads the colour lists, sets CompleteOnCreateView and then calls UpdateStatus. UpdateStatus is
 * public so that other code can refresh the display, and it does nothing until the view has been
 * built. Each status method reads the navigation service. Apart from the version and connection
 * fields, every field shows "---" in black while the steer is not connected. Labels are resolved
 * through NaviFormActivity, so a missing form activity leaves those texts null.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using Aid.AgriBusCore;

namespace Aid.AgriBusNavi
{
    public class AutoSteerStatsDetailFragment : Fragment
    {
        public const string AutoSteerStatsDetailFragmentKey = "AutoSteerStatsDetailFragmentKey";

        private AgriBusNaviApplication NaviApplication { get; set; }
        private AgriBusNaviService NaviService { get; set; }
        private TextView VersionText { get; set; }
        private TextView ConnectionText { get; set; }
        private TextView SteerTypeText { get; set; }
        private TextView ControlText { get; set; }
        private TextView SteerCenterText { get; set; }
        private TextView AlarmText { get; set; }
        private ColorStateList StatusColor { get; set; }
        private ColorStateList PosiColor { get; set; }
        private ColorStateList NegaColor { get; set; }
        private ColorStateList BlueColor { get; set; }
        private ColorStateList OrangeColor { get; set; }
        private ColorStateList BlackColor { get; set; }
        private string StatusText { get; set; }
        private int StatusDesc { get; set; }
        /// <summary>
        /// Becomes true only at the end of OnCreateView, so UpdateStatus calls made before the text
        /// views exist are ignored.
        /// </summary>
        private bool CompleteOnCreateView { get; set; }

        public AutoSteerStatsDetailFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            NaviApplication = (AgriBusNaviApplication)Activity.Application;
            NaviService = NaviApplication.NaviService;

            // Inflating with a null parent means the layout root's own layout_ parameters are not
            // applied.
            var inflate_view = inflater.Inflate(Resource.Layout.autosteer_stats_detail_fragment, null);
            VersionText = inflate_view.FindViewById<TextView>(Resource.Id.autosteerversiontext);
            ConnectionText = inflate_view.FindViewById<TextView>(Resource.Id.autosteerconnectiontext);
            SteerTypeText = inflate_view.FindViewById<TextView>(Resource.Id.autosteertypetext);
            ControlText = inflate_view.FindViewById<TextView>(Resource.Id.autosteercontroltext);
            SteerCenterText = inflate_view.FindViewById<TextView>(Resource.Id.autosteercentertext);
            AlarmText = inflate_view.FindViewById<TextView>(Resource.Id.autosteeralarmtext);

            // StatusColor and BlackColor load the same colour resource.
            StatusColor = ContextCompat.GetColorStateList(Activity.ApplicationContext, Resource.Color.colorTextBlack);
            PosiColor = ContextCompat.GetColorStateList(Activity.ApplicationContext, Resource.Color.colorPositive);
            NegaColor = ContextCompat.GetColorStateList(Activity.ApplicationContext, Resource.Color.colorNegative);
            BlueColor = ContextCompat.GetColorStateList(Activity.ApplicationContext, Resource.Color.colorTextBlue);
            OrangeColor = ContextCompat.GetColorStateList(Activity.ApplicationContext, Resource.Color.colorTextOrange);
            BlackColor = ContextCompat.GetColorStateList(Activity.ApplicationContext, Resource.Color.colorTextBlack);

            CompleteOnCreateView = true;
            UpdateStatus();

            return inflate_view;
        }

        public void UpdateStatus()
        {
            // NaviService is also assigned only in OnCreateView, so both checks hold only after
            // the view has been created.
            if ((NaviService != null) && (CompleteOnCreateView == true)) 
            {
                Version();
                ConnectionStatus();
                SteerTypeStatus();
                ControlStatus();
                SteerCenterStatus();
                AlarmStatus();
            }
        }

        private void Version()
        {
            // The package info is read again on every refresh, and the field shows the version
            // name prefixed with "ver. ".
            PackageInfo pinfo = Context.PackageManager.GetPackageInfo(Context.PackageName, PackageInfoFlags.Activities);
            VersionText.Text = "ver. " + pinfo.VersionName;
        }

        private void ConnectionStatus()
        {
            if (ConnectionText != null)
            {
                // If NaviService is null, the comparison yields null rather than Connected, so the
                // not-connected branch runs.
                if (NaviService?.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
                {

                    ConnectionText.Text =  NaviApplication.NaviFormActivity?.GetString(Resource.String.label_connected);
					ConnectionText.SetTextColor(PosiColor);
                }
                else
                {
                    ConnectionText.Text = NaviApplication.NaviFormActivity?.GetString(Resource.String.label_not_connected);
					ConnectionText.SetTextColor(NegaColor);
                }
            }
        }

        private void SteerTypeStatus()
        {
            if (SteerTypeText != null)
            {
                if (NaviService?.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
                {
                    // A steer type that none of the cases below matches leaves this empty, so the
                    // field shows blank text in black.
                    string steerType = "";
                    // Passing the Connected check above means NaviService is non-null here, which
                    // is why no null-conditional operator is used.
                    switch (NaviService.AgriBusDevice.AutoDriveSteerType)
                    {
                        case AutoDriveSteerTypeEnum.Mam:
                            steerType = "AutoSteer/M";
                            break;
                        case AutoDriveSteerTypeEnum.Hexagon:
                            steerType = "AutoSteer/H";
                            break;
                        case AutoDriveSteerTypeEnum.IsoDanfoss:
                            steerType = "AutoSteer/I";
                            break;
                        case AutoDriveSteerTypeEnum.KeyaRevA:
                            steerType = "AutoSteer/K Rev.A";
                            break;
						case AutoDriveSteerTypeEnum.KeyaRevB:
							steerType = "AutoSteer/K Rev.B";
							break;
						case AutoDriveSteerTypeEnum.KubotaRobot:
							steerType = "AutoSteer/K Robot";
							break;
						case AutoDriveSteerTypeEnum.YamahaRobot:
							steerType = "AutoSteer/Y Robot";
							break;
					}
					SteerTypeText.Text = steerType;
					SteerTypeText.SetTextColor(BlackColor);
				}
                else
                {
                    SteerTypeText.Text = "---";
					SteerTypeText.SetTextColor(BlackColor);
				}
            }
        }

        private void ControlStatus()
        {
            if (ControlText != null)
            {
				if (NaviService?.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
				{
					// Only the On command counts as controlling; any other control value shows the
					// non-control label in the negative colour.
					if (NaviService?.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
					{
						ControlText.Text = NaviApplication.NaviFormActivity?.GetString(Resource.String.label_control);
						ControlText.SetTextColor(PosiColor);
					}
					else
					{
						ControlText.Text = NaviApplication.NaviFormActivity?.GetString(Resource.String.label_noncontrol);
						ControlText.SetTextColor(NegaColor);
					}
				}
				else
				{
					ControlText.Text = "---";
					ControlText.SetTextColor(BlackColor);
				}
			}
		}

        private void SteerCenterStatus()
        {
            if (SteerCenterText != null)
            {
				if (NaviService?.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
				{
                    // Only the Hexagon and the two Keya types report centring; other connected
                    // types show "---" in black.
                    switch (NaviService?.AgriBusDevice.AutoDriveSteerType)
                    {
                        case AutoDriveSteerTypeEnum.Hexagon:
                        case AutoDriveSteerTypeEnum.KeyaRevA:
                        case AutoDriveSteerTypeEnum.KeyaRevB:
                            // Comparing with true treats a null result, which occurs when
                            // NaviService is null, the same as uncentred.
                            if (NaviService?.CheckAutoSteerCenterStatus() == true)
                            {
                                SteerCenterText.Text = NaviApplication.NaviFormActivity?.GetString(Resource.String.label_centereda);
                                SteerCenterText.SetTextColor(PosiColor);
                            }
                            else
                            {
                                SteerCenterText.Text = NaviApplication.NaviFormActivity?.GetString(Resource.String.label_uncentereda);
                                SteerCenterText.SetTextColor(NegaColor);
                            }
                            break;
                        default:
							SteerCenterText.Text = "---";
							SteerCenterText.SetTextColor(BlackColor);
							break;
                    }
				}
				else
				{
					SteerCenterText.Text = "---";
					SteerCenterText.SetTextColor(BlackColor);
				}
			}
        }

        private void AlarmStatus()
        {
            if (AlarmText != null)
            {
				if (NaviService?.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
				{
                    // Alarm readings are shown only for the Hexagon steer type; every other type
                    // shows "---".
                    if (NaviService.AgriBusDevice.AutoDriveSteerType == AutoDriveSteerTypeEnum.Hexagon) 
                    {
                        HxgnAlarmStatus();
                    }
                    else
                    {
						AlarmText.Text = "---";
						AlarmText.SetTextColor(BlackColor);
					}
				}
				else
				{
					AlarmText.Text = "---";
					AlarmText.SetTextColor(BlackColor);
				}
			}
        }

        private void HxgnAlarmStatus()
        {
            // When no feedback message is available, the field shows "---" in black rather than
            // the alarm colour.
            if (NaviService.AgriBusDevice.HxgnSafetyFeedbackMessage.Available)
            {
                // Any code other than None counts as an alarm. None shows the clear label in the
                // positive colour.
                if (NaviService.AgriBusDevice?.HxgnSafetyFeedbackMessage.AlarmCode != (uint)HxgnSafetyFeedbackMessage.AlarmCodeEnum.None)
                {
                    // The angle sensor bit shows its own label; a nonzero code without that bit
                    // shows "---" in the alarm colour.
                    if ((NaviService.AgriBusDevice!.HxgnSafetyFeedbackMessage.AlarmCode & (uint)HxgnSafetyFeedbackMessage.AlarmCodeEnum.NotGettingReadingFromPwmEncoder) != 0)
                    {
						AlarmText.Text = NaviApplication.NaviFormActivity?.GetString(Resource.String.label_alarm_anglesensorerror);
						AlarmText.SetTextColor(NegaColor);
                    }
                    else
                    {
						AlarmText.Text = "---";
						AlarmText.SetTextColor(NegaColor);
                    }
                }
                else
                {
					AlarmText.Text = NaviApplication.NaviFormActivity?.GetString(Resource.String.label_alarm_clear);
					AlarmText.SetTextColor(PosiColor);
				}
            }
            else
            {
				AlarmText.Text = "---";
				AlarmText.SetTextColor(BlackColor);
			}
        }
    }
}
