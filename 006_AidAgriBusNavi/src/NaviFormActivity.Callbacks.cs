/*
 * Partial activity code that reacts to toolbar, info tray and animation callbacks and changes
 * guidance settings from user actions. Direction trim and overlap balance both work on the
 * auto-drive module's reference line and refuse to act when no line exists, showing a snackbar
 * instead. The overlap balance dialog's positive button shifts the lateral trim and moves the GNSS
 * antenna or implement center so the new reference point stays the origin. The locus fill color
 * lists are indexed in parallel by the animation callback. The nested event-args classes and enums
 * are shared types used by other parts of the activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Hardware.Usb;
using System;
using System.Collections.Generic;
using AndroidMenuItem = Android.Views.IMenuItem;
using AndroidMenu = Android.Views.IMenu;
using AndroidMenuInflater = Android.Views.MenuInflater;
using AndroidView = Android.Views.View;
using Aid.AgriBusCore;
using Aid.AgriBusNavi.Guidance;
using Aid.AgriBusConnect;
using Aid.AgriBusConnect.DialogController;
using Aid.Geometry;
using Aid.IsoNetwork;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json;
using MotionEvent = Android.Views.MotionEvent;
using LaunchMode = Android.Content.PM.LaunchMode;
using System.Diagnostics;
using Aid.GeoInfo;
using Plugin.InAppBilling;
using Newtonsoft.Json.Linq;
using Application = Android.App.Application;

namespace Aid.AgriBusNavi
{
    public partial class NaviFormActivity : AppCompatActivity, IExtendedActivity, IServiceConnection, Com.Tomergoldst.Tooltips.ToolTipsManager.ITipListener, IDialogInterfaceOnClickListener, VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener, Android.Animation.ValueAnimator.IAnimatorUpdateListener, InfoTrayView.IClickListener
    {
        #region Activity Members

        /// <summary>
        /// Event data carrying the vehicle settings assistant's current status.
        /// </summary>
        public class VehicleSettingsAssistantStatusChangedArgs : EventArgs
        {
            public VehicleSettingsAssistant.VehicleSettingsStatusEnum Status { get; set; }
        }

        /// <summary>
        /// Event data telling listeners whether the assistant can currently continue.
        /// </summary>
        public class VehicleSettingsAssistantContinueStatusUpdatedArgs : EventArgs
        {
            public bool ContinueAvailable { get; set; }
        }


        /// <summary>
        /// Adds dirTrim to the reference line's direction trim, so repeated calls add up, then
        /// reports the total trim and its side in a snackbar. For example, a trim of 0.25 plus a
        /// dirTrim of -0.5 gives -0.25, which is shown as 0.25 with the right-side mark.
        /// </summary>
        private void GuidanceSetDirTrim(float dirTrim)
        {
            RefLineItem refLine = NaviService.GuidanceController.AutoDriveModule.RefLine;

            // Without an existing reference line there is nothing to trim, so the method only
            // shows a notice.
            if (refLine == null || !refLine.RefLineExists)
            {
                ShowSnackBar(ToastTextRefLineNotExists);
                return;
            }

            refLine.RefDirectionTrim += dirTrim;

            string lrMark = string.Empty;
            // The trim is rounded to hundredths before the side is chosen. A value such as 0.004
            // rounds to 0 and gets no left or right mark, and a negative value is labelled right.
            int adTrimIntX100 = (int)Math.Round(refLine.RefDirectionTrim * 100);
            if (adTrimIntX100 < 0)
                lrMark = ToastTextRight;
            else if (0 < adTrimIntX100)
                lrMark = ToastTextLeft;

            string text = string.Format(ToastTextDirTrimFormatBase
                    , Math.Abs(adTrimIntX100 / 100f)
                    , lrMark
                    , refLine.TrimmedRefDirection);

            ShowSnackBar(text);
            // The side error is reset after the reference direction changes.
            NaviService.ResetSideError();
        }
        #endregion

        private void UpdateWidgetSizeAndPositionRaw()
        {
        }

        /// <summary>
        /// The home/up item vibrates, shows the navigation form, asks the service to check for
        /// settings updates and refreshes the overlap views. It returns true so the event is
        /// consumed. Every other item falls through to the base implementation.
        /// </summary>
        public override bool OnOptionsItemSelected(AndroidMenuItem item)
        {
            // Android's home/up action id, raised by the toolbar's up button.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // マスターメニューを表示します。
                Vibrate();
                ShowNaviForm();
                NaviService.CheckSettingsUpdate = true;
                UpdateOverlappedAreaViewState();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void UpdateOverlappedAreaViewState()
        {
            bool useSectionControl =
                (NaviService.NaviSettings?.CurrentImplementSetting != null && NaviService.NaviSettings.CurrentImplementSetting.UseSectionControl);

            useSectionControl = true;

            // The unit label and the overlapped area view share one visibility. Gone removes them
            // from layout instead of only hiding them.
            OverlappedAreaUnitView.Visibility = useSectionControl ? ViewStates.Visible : ViewStates.Gone;
            OverlappedAreaView.Visibility = useSectionControl ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Uses the animated integer as the circle radius for each color button and for the frame
        /// at the same index. LocusFillColorFrames must be at least as long as
        /// LocusFillColorButtons.
        /// </summary>
        public void OnAnimationUpdate(Android.Animation.ValueAnimator animation)
        {
            int animevalue = (int)animation.AnimatedValue;
            for (int i = 0; i < LocusFillColorButtons.Count; i++)
            {
                {
                    View view = LocusFillColorButtons[i];
                    AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams layoutparams = (AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams)view.LayoutParameters;
                    layoutparams.CircleRadius = animevalue;
                    // The layout params are assigned back to the view so the new radius triggers a
                    // relayout.
                    view.LayoutParameters = layoutparams;
                }

                {
                    View view = LocusFillColorFrames[i];
                    AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams layoutparams = (AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams)view.LayoutParameters;
                    layoutparams.CircleRadius = animevalue;
                    view.LayoutParameters = layoutparams;
                }
            }
        }

        /// <summary>
        /// A tap on the info tray switches the track information it shows, but only while the tray
        /// is valid.
        /// </summary>
        public void OnClick()
        {
            if (GuidanceFormInfoTrayView.IsValid)
            {
                GuidanceFormInfoTrayView.SwitchTrackInfo();
                UpdateTrackInfo();

            }
        }

        /// <summary>
        /// A long press hides the info tray by marking it invalid and reveals the button that
        /// brings it back.
        /// </summary>
        public void OnLongClick()
        {
            if (GuidanceFormInfoTrayView.IsValid)
            {
                GuidanceFormInfoTrayView.IsValid = false;
                ChangeToInfoTrayButtonHandler.ImageButton.Visibility = ViewStates.Visible;
                GuidanceFormInfoTrayView.Update();
            }
        }

        /// <summary>
        /// Opens a dialog for balancing the overlap between passes. It needs an existing reference
        /// line and an auto-drive quadrant of 0 or 2; any other quadrant is rejected with a
        /// wrong-direction notice.
        /// </summary>
        private void ShowAdjustOverwrapBalanceDialog()
        {
            Aid.AgriBusNavi.Guidance.AutoDriveModule autoDrive = NaviService.GuidanceController.AutoDriveModule;

            RefLineItem refLine = autoDrive.RefLine;
            if (refLine == null || !refLine.RefLineExists)
            {
                ShowSnackBar(ToastTextRefLineNotExists);
                return;
            }

            if (autoDrive.Quadrant != 0 && autoDrive.Quadrant != 2)
            {
                ShowSnackBar(ToastTextWrongDirection);
                return;
            }

            {
                var dialog = new AdjustOverwrapBalanceDialog();
                // On confirm, the entered width is converted to metric and half of it becomes the
                // lateral shift. For example, 0.3 m in quadrant 2 gives SetXTrim(-0.15).
                dialog.OnPositiveButtonClick += (sender, e) =>
                    {
                        // 入力値はメートル法依存なので、ここで単位を切り替える。

                        float widthInt = dialog.AdjustOverwrapBalanceEditText.Value;
                        widthInt = NaviService.NaviSettings.GetShortMetricWidthAndIntervalFrom(widthInt);

                        // 左右方向のずれ。
                        float position = widthInt / 2.0f;
                        // Quadrant 0 keeps the shift positive and quadrant 2 negates it.
                        position *= autoDrive.Quadrant == 0 ? 1 : -1;

                        // 横軸の補正位置修正。
                        autoDrive.SetXTrim(position);

                        // AgriBus-NAVIの基準位置を変更する。
                        // 左右方向のずれ。
                        float positionHarf = widthInt / 2.0f;

                        // このAgriBus-NAVIの基準位置が(0,0,0)になるように、座標を補正する。
                        switch (autoDrive.RefPointType)
                        {
                            // For a tractor reference point, the GNSS antenna's X is reduced by
                            // the unsigned half width, for example from 0.0 to -0.15. Y and Z keep
                            // their values.
                            case AutoDriveRefPointTypeEnum.Tractor:
                                {
                                    var settings = NaviService.NaviSettings.CurrentVehicleSetting;
                                    Vector3 gnssAntennaPosition = settings.GnssAntennaPosition;
                                    settings.SetGnssAntennaPosition(new Vector3(gnssAntennaPosition.X - positionHarf, gnssAntennaPosition.Y, gnssAntennaPosition.Z));
                                }
                                break;
                            // For an implement reference point, the implement center's X is moved
                            // the same way. Any other reference point type leaves the positions
                            // unchanged.
                            case AutoDriveRefPointTypeEnum.Implement:
                                {
                                    var settings = NaviService.NaviSettings.CurrentImplementSetting;
                                    Vector3 implementCenterPosition = settings.ImplementCenterPosition;
                                    settings.SetImplementCenterPosition(new Vector3(implementCenterPosition.X - positionHarf, implementCenterPosition.Y, implementCenterPosition.Z));
                                }
                                break;
                        }
                    };
                // The dialog shows the user's short-length unit. Imperial input gets two decimal
                // places, and the range of ±99 is converted into that unit.
                dialog.Unit = NaviService.NaviSettings.ShortSizeAndPositionUnitText;

                if (NaviService.NaviSettings.BasicSettings.Unit == AgriBusNaviFirestoreSettings.UnitEnum.Imperial)
                {
                    dialog.NumberOfDigitsAfterPoint = 2;
                }

                dialog.Value = 0.0;
                dialog.MinValue = NaviService.NaviSettings.GetShortSizeAndPositionFrom(-99.0);
                dialog.MaxValue = NaviService.NaviSettings.GetShortSizeAndPositionFrom(99.0);

                dialog.Show(SupportFragmentManager, "adjust_overwrap_balance");
            }
        }

        #region "Visible Helper"
        /// <summary>
        /// These lists are parallel: the same index refers to one locus fill color's button, frame,
        /// color and filter.
        /// </summary>
        private List<ImageView> LocusFillColorButtons { get; set; } = new List<ImageView>();
        private List<ImageView> LocusFillColorFrames { get; set; } = new List<ImageView>();
        private List<int> LocusFillColors { get; set; } = new List<int>();
        private List<ColorFilter> LocusFillColorFilters { get; set; } = new List<ColorFilter>();
        #endregion

        public enum ButtonScaleHorizontalAlign
        {
            Left,
            Right,
            Center
        }

        public enum ButtonScaleVerticalAlign
        {
            Top,
            Bottom
        }

        /// <summary>
        /// Sort order remembered for the reference line list, starting with creation time.
        /// </summary>
        public RefLineListDialogFragment.OrderByEnum SavedOrderByEnum { get; set; } = RefLineListDialogFragment.OrderByEnum.CreatedAt;

        public enum StraightAheadMarkerTypeEnum
        {
            None,
            Stroke,
            Triangle

        }

        public enum LightBarSettingEnum
        {
            Auto,
        }

        public enum CameraDirectionEnum
        {
            Follow,
            RefLine,
            NorthUp,
        }
    }
}
