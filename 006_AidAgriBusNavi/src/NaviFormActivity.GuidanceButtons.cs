/*
 * Runs the buttons on the guidance screen. SetButtonIconAndClicks builds an ImageButtonHandler for
 * each button from drawable resources, hooks up its click actions and binds it to a layout slot.
 * It also sets up the track-colour views and filters. It must run before any refresh, because
 * every other method reads the handler fields it assigns. UpdateWidgetState is the refresh path:
 * it sets the view-switch buttons, then runs UpdateStraightAheadMarker and UpdateGuidanceButton
 * (which ends in UpdateGuidanceButtonState), then calls
 * ImageButtonHandler.UpdateBoundButtonHandlers. Two fields carry state between calls:
 * RefLineContorollerDisplayCount counts idle refreshes before the trim group fades, and
 * IsLocusFillColorButtonShown records whether the track-colour panel is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Runtime.ConstrainedExecution;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Locations;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using AndroidX.Lifecycle;
using AndroidX.Core.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;

using Google.Android.Material.Tabs;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;

using Newtonsoft.Json;

using Com.Tomergoldst.Tooltips;

using Aid;
using Aid.AgriBusNavi.Guidance;
using Aid.AgriBusNavi.Sync;
using Aid.AgriBusConnect;
using Aid.AgriBusConnect.DialogController;
using Aid.GeoInfo;
using Aid.AgriBusCore;
using Aid.Utility;
using static Aid.Navigation.GnssProperties;

using System.Net.Http;
using Plugin.InAppBilling;
using Android.Runtime;
using Android.Gms.Ads;
using System.Runtime.Intrinsics.Arm;
using Android.Media;
using System.Runtime.Intrinsics.X86;
using static Android.Content.ClipData;
using System.Net.Quic;
using System.Net.Sockets;
using OpenTK;

namespace Aid.AgriBusNavi
{
    public partial class NaviFormActivity : AndroidX.AppCompat.App.AppCompatActivity, IExtendedActivity, IServiceConnection, ToolTipsManager.ITipListener, IDialogInterfaceOnClickListener, VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener, ValueAnimator.IAnimatorUpdateListener, InfoTrayView.IClickListener
    {
        /// <summary>
        /// Sets the A, B and AB button faces to match the default reference-line type. The same
        /// drawable goes into the normal, highlight and lowlight faces, so the face stays the same
        /// whatever the handler's state. Line types other than Straight and Direction fall through
        /// the switch and keep the faces they already had.
        /// </summary>
        public void UpdateABButtonImage()
        {
            switch (NaviService.NaviSettings.BasicSettings.DefaultRefLineType)
            {
                case RefLineItem.RefLineTypeEnum.Straight:
                    // For straight lines the A and B faces have no triangle marker, and AB uses
                    // the plain AB icon. For Direction lines, below, the marked A/B faces and the
                    // heading AB icon are used instead.
                    SetImageButtonResource(GuidanceSetPointAButtonHandler, Resource.Drawable.reflin_point_a_without_triangle_maker, Resource.Drawable.reflin_point_a_without_triangle_maker, Resource.Drawable.reflin_point_a_without_triangle_maker);
                    SetImageButtonResource(GuidanceSetPointBButtonHandler, Resource.Drawable.reflin_point_b_without_triangle_maker, Resource.Drawable.reflin_point_b_without_triangle_maker, Resource.Drawable.reflin_point_b_without_triangle_maker);
                    SetImageButtonResource(GuidanceSetPointABButtonHandler, Resource.Drawable.reflin_ab, Resource.Drawable.reflin_ab, Resource.Drawable.reflin_ab);
                    break;
                case RefLineItem.RefLineTypeEnum.Direction:
                    SetImageButtonResource(GuidanceSetPointAButtonHandler, Resource.Drawable.reflin_point_a, Resource.Drawable.reflin_point_a, Resource.Drawable.reflin_point_a);
                    SetImageButtonResource(GuidanceSetPointBButtonHandler, Resource.Drawable.reflin_point_b, Resource.Drawable.reflin_point_b, Resource.Drawable.reflin_point_b);
                    SetImageButtonResource(GuidanceSetPointABButtonHandler, Resource.Drawable.reflin_ab_heading, Resource.Drawable.reflin_ab_heading, Resource.Drawable.reflin_ab_heading);
                    break;
            }
        }

        /// <summary>
        /// Tints the current-colour button and the three spare colour buttons. The current button
        /// is gray while the fill handler is in Normal state, and otherwise takes the colour at the
        /// implement's Index. The spare buttons get every other colour, in ascending index order.
        /// Preconditions: Index must lie in 0..LocusFillColorFilters.Count-1, and there must be no
        /// more spare buttons than colours minus one.
        /// </summary>
        public void SetLocusFillColor()
        {
            if (LocusFillButtonHandler.State == ImageButtonHandler.ButtonState.Normal)
            {
                LocusFillCurrentColorButton.SetColorFilter(LocusFillGrayColorFilter);
            }
            else
            {
                // The implement Index selects the filter directly, so the order of
                // LocusFillColorFilters decides which colour each implement shows.
                LocusFillCurrentColorButton.SetColorFilter(LocusFillColorFilters[NaviService.GuidanceController.ImplementModule.Index]);
            }
            // Builds the list of candidate indices 0..Count-1. Example: with four filters the list
            // is [0,1,2,3].
            List<int> colorButtonFilters = new List<int>();
            for (int i = 0; i < LocusFillColorFilters.Count; i++)
            {
                colorButtonFilters.Add(i);
            }
            // List<int>.Remove removes by value, and the values here equal the indices. Example:
            // Index 2 leaves [0,1,3], so spare buttons 0, 1 and 2 show colours 0, 1 and 3.
            colorButtonFilters.Remove(NaviService.GuidanceController.ImplementModule.Index);
            // Spare button j shows the j-th remaining colour. The loop runs over the buttons, not
            // the colours, so it needs at least as many remaining colours as buttons.
            for (int j = 0; j < LocusFillColorButtons.Count; j++)
            {
                LocusFillColorButtons[j].SetColorFilter(LocusFillColorFilters[colorButtonFilters[j]]);
            }
        }

        /// <summary>
        /// Opens the colour panel by animating a value from 0 to the locus_fill_button_open_size
        /// dimension over 250 ms with deceleration. The activity is the update listener, so its
        /// IAnimatorUpdateListener callback receives each frame's value. At the same time the panel
        /// background fades in from alpha 0 to 1.
        /// </summary>
        private void OpenLocusFillColorButtons()
        {
            ValueAnimator animatorFilter = ValueAnimator.OfFloat(0, Resources.GetDimension(Resource.Dimension.locus_fill_button_open_size)); // UI Resource
            animatorFilter.AddUpdateListener(this);
            animatorFilter.SetDuration(250);
            animatorFilter.SetInterpolator(new Android.Views.Animations.DecelerateInterpolator());
            animatorFilter.Start();

            ObjectAnimator animator = ObjectAnimator.OfFloat(LocusFillButtonLayoutBackground, "alpha", 0f, 1f);
            animator.SetDuration(250);
            animator.SetInterpolator(new Android.Views.Animations.DecelerateInterpolator());
            animator.Start();
            // The flag is set as soon as the animations start, not when they end. A second tap
            // during the 250 ms therefore already starts the closing animation, beginning from the
            // full size.
            IsLocusFillColorButtonShown = true;
        }

        /// <summary>
        /// Mirror of OpenLocusFillColorButtons: animates from the open size back to 0 and fades the
        /// background from 1 to 0, over the same 250 ms. The activity listener receives these frame
        /// values too. The flag is cleared at the start, for the same reason as in the open method.
        /// </summary>
        private void CloseLocuFillColorButtons()
        {
            ValueAnimator animatorFilter = ValueAnimator.OfFloat(Resources.GetDimension(Resource.Dimension.locus_fill_button_open_size), 0);
            animatorFilter.AddUpdateListener(this);
            animatorFilter.SetDuration(250);
            animatorFilter.SetInterpolator(new Android.Views.Animations.DecelerateInterpolator());
            animatorFilter.Start();

            ObjectAnimator animator = ObjectAnimator.OfFloat(LocusFillButtonLayoutBackground, "alpha", 1f, 0f);
            animator.SetDuration(250);
            animator.SetInterpolator(new Android.Views.Animations.DecelerateInterpolator());
            animator.Start();
            IsLocusFillColorButtonShown = false;
        }

        /// <summary>
        /// Each call decodes five bitmaps from resources, in the constructor order normal,
        /// highlight, lowlight, disabled, notification. The disabled face is always disable_button,
        /// and callers cannot change it.
        /// </summary>
        private ImageButtonHandler CreateImageButtonHandler(int normalFaceRes, int highLightFaceRes, int lowLightFaceRes, int notificationFaceRes)
        {
            return new ImageButtonHandler(
                this,
                BitmapFactory.DecodeResource(Resources, normalFaceRes),
                BitmapFactory.DecodeResource(Resources, highLightFaceRes),
                BitmapFactory.DecodeResource(Resources, lowLightFaceRes),
                BitmapFactory.DecodeResource(Resources, Resource.Drawable.disable_button),
                BitmapFactory.DecodeResource(Resources, notificationFaceRes)
                );
        }

        /// <summary>
        /// Replaces only the normal, highlight and lowlight faces; the disabled and notification
        /// faces stay as they were built. UpdateImageButton is called straight away, so the new
        /// face shows without waiting for the next refresh.
        /// </summary>
        private void SetImageButtonResource(ImageButtonHandler imageButtonHandler, int normalFaceRes, int highLightFaceRes, int lowLightFaceRes)
        {
            imageButtonHandler.ButtonFaceNormal = BitmapFactory.DecodeResource(Resources, normalFaceRes);
            imageButtonHandler.ButtonFaceHighLight = BitmapFactory.DecodeResource(Resources, highLightFaceRes);
            imageButtonHandler.ButtonFaceLowLight = BitmapFactory.DecodeResource(Resources, lowLightFaceRes);
            imageButtonHandler.UpdateImageButton();
        }

        /// <summary>
        /// The refresh entry point. The Home button is always Normal. The settings button turns
        /// LowLight only while SettingsForm is the current view, which marks it as the active
        /// screen.
        /// </summary>
        private void UpdateWidgetState()
        {
            if (CurrentView == GuidanceForm)
            {
                ChangeToHomeButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                ChangeToSettingsViewButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
            }
            else if (CurrentView == SettingsForm)
            {
                ChangeToHomeButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                ChangeToSettingsViewButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
            }
            else
            {
                ChangeToHomeButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                ChangeToSettingsViewButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
            }

            // While the info tray is shown (IsValid), its toggle button is LowLight. That state
            // shows the grey pencil face chosen in SetButtonIconAndClicks.
            if(GuidanceFormInfoTrayView.IsValid)
            {
                ChangeToInfoTrayButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
            }
            else
            {
                ChangeToInfoTrayButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
            }


            // Order matters: the marker and guidance-button updates set handler states and
            // visibility first, and ImageButtonHandler.UpdateBoundButtonHandlers is called after
            // them.
            UpdateStraightAheadMarker();
            UpdateGuidanceButton();
            ImageButtonHandler.UpdateBoundButtonHandlers();

            // Community and PreTrial plans always have the info tray layout hidden. Every other
            // plan refreshes the tray only while it is shown. Both changes are posted to the UI
            // thread.
            PlanEnum planEnum = NaviService.AccountManager.MyPlan;
            switch (planEnum)
            {
                case PlanEnum.Community:
                case PlanEnum.PreTrial:
                    RunOnUiThread(() =>
                        {
                            InfoTrayLayoutHandler.SetVisivility(ViewStates.Invisible);
                        }
                    );
                    break;
                default:
                    RunOnUiThread(() =>
                    {
                        if(GuidanceFormInfoTrayView.IsValid)
                        {
                            GuidanceFormInfoTrayView.Update();
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// The straight-ahead marker is hidden for Community and PreTrial plans, on the settings
        /// view, and when the marker type is None or unknown. These checks come first so that a
        /// hidden case never reaches the camera test.
        /// </summary>
        private void UpdateStraightAheadMarker()
        {
            PlanEnum planEnum = NaviService.AccountManager.MyPlan;
            switch (planEnum)
            {
                case PlanEnum.Community:
                case PlanEnum.PreTrial:
                    HideMarkers();
                    return;
            }

            if (NaviFormViewFlipper.CurrentView == SettingsForm)
            {
                HideMarkers();
                return;
            }

            switch (NaviService.NaviSettings.BasicSettings.StraightAheadMarkerType)
            {
                case StraightAheadMarkerTypeEnum.None:
                    HideMarkers();
                    return;
                case StraightAheadMarkerTypeEnum.Stroke:
                case StraightAheadMarkerTypeEnum.Triangle:
                    // Stroke and Triangle markers are shown only when CameraDirectionSetting is 0
                    // and the camera rotation lies strictly between -0.1 and 0.1. For example, a
                    // rotation of 0.05 shows the marker, while 0.1 or -0.1 hides it.
                    if ((NaviService.NaviSettings.BasicSettings.CameraDirectionSetting == 0) && (GuidanceMapView.ViewParameter.CameraRotation < 0.1) && (GuidanceMapView.ViewParameter.CameraRotation > -0.1))
                    {
                        SetMarkerVisibility(NaviService.NaviSettings.BasicSettings.StraightAheadMarkerType);
                    }
                    else 
                    {
                        HideMarkers();
                    }
                    break;
                default:
                    HideMarkers();
                    break;
            }
        }

        /// <summary>
        /// Shows the chosen marker and hides the other one. Visibility is read on the calling
        /// thread, and each write is posted to the UI thread only when it would change something,
        /// so repeated refreshes post nothing once the state matches. Only Invisible is treated as
        /// hidden, so a marker set to Gone is left as it is. Types other than Stroke and Triangle
        /// change nothing.
        /// </summary>
        private void SetMarkerVisibility(StraightAheadMarkerTypeEnum type)
        {
            switch (type)
            {
                case StraightAheadMarkerTypeEnum.Stroke:
                    if (StrokeLine.Visibility == ViewStates.Invisible)
                    {
                        RunOnUiThread(() =>
                        {
                            StrokeLine.Visibility = ViewStates.Visible;
                        });
                    }
                    if (TriangleMarker.Visibility == ViewStates.Visible)
                    {
                        RunOnUiThread(() =>
                        {
                            TriangleMarker.Visibility = ViewStates.Invisible;
                        });
                    }
                    break;
                case StraightAheadMarkerTypeEnum.Triangle:
                    if (StrokeLine.Visibility == ViewStates.Visible)
                    {
                        RunOnUiThread(() =>
                        {
                            StrokeLine.Visibility = ViewStates.Invisible;
                        });
                    }
                    if (TriangleMarker.Visibility == ViewStates.Invisible)
                    {
                        RunOnUiThread(() =>
                        {
                            TriangleMarker.Visibility = ViewStates.Visible;
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Hides both markers, posting a UI-thread write only for the ones that are currently
        /// Visible.
        /// </summary>
        private void HideMarkers()
        {
            if (StrokeLine.Visibility == ViewStates.Visible)
            {
                RunOnUiThread(() =>
                {
                    StrokeLine.Visibility = ViewStates.Invisible;
                });
            }
            if (TriangleMarker.Visibility == ViewStates.Visible)
            {
                RunOnUiThread(() =>
                {
                    TriangleMarker.Visibility = ViewStates.Invisible;
                });
            }
        }

        /// <summary>
        /// Decides whether the trim group and the reset button are shown, using the current
        /// reference line, the button visibilities from the last refresh and the trim length
        /// RefPointTrim.L. It then handles map touches and finally updates the button states. When
        /// the module's RefLine is null, any group still shown is hidden.
        /// </summary>
        private void UpdateGuidanceButton()
        {
            RefLineItem.RefLineTypeEnum refLineType = NaviService.NaviSettings.BasicSettings.DefaultRefLineType;
            Aid.AgriBusNavi.Guidance.AutoDriveModule autoDriveModule = NaviService.GuidanceController.AutoDriveModule;
            if (autoDriveModule.RefLine != null)
            {
                if (autoDriveModule.RefLine.ItemStatus == Aid.AgriBusNavi.Sync.ItemStatusEnum.Load)
                {
                    var areaRefLineType = autoDriveModule.RefLine.RefLineType;
                }
                // First appearance: once a line exists and the trim group is not yet visible, the
                // group is shown with the reset button hidden. Alpha 1 also restarts the fade
                // counter.
                if (autoDriveModule.RefLine.RefLineExists && RefLineSetCurrentPositionButtonHandler.ImageButton != null && RefLineSetCurrentPositionButtonHandler.ImageButton.Visibility != ViewStates.Visible)
                {
                    RunOnUiThread(() =>
                    {
                        SetGuidanceButtonVisibility(ViewStates.Visible, ViewStates.Invisible);
                        SetGuidanceButtonAlpha(1);
                    });
                }
                else if (RefLineSetCurrentPositionButtonHandler.ImageButton != null && RefLineSetCurrentPositionButtonHandler.ImageButton.Visibility == ViewStates.Visible && RefLineResetErrorButtonHandler.ImageButton.Visibility != ViewStates.Visible && autoDriveModule.RefLine.RefPointTrim.L > 0.00)
                {//ガイド表示の条件1
                    // With the group already shown and a non-zero trim, the reset button is
                    // revealed as well.
                    RunOnUiThread(() =>
                    {
                        SetGuidanceButtonVisibility(ViewStates.Visible, ViewStates.Visible);
                    });
                }
                else if (RefLineSetCurrentPositionButtonHandler.ImageButton != null && RefLineSetCurrentPositionButtonHandler.ImageButton.Visibility == ViewStates.Visible && RefLineResetErrorButtonHandler.ImageButton.Visibility == ViewStates.Visible && autoDriveModule.RefLine.RefPointTrim.L < 0.005)
                {//ガイド表示の条件2

                    // When the trim length drops below 0.005 while reset is visible, reset is
                    // hidden again and the rest of the group stays.
                    RunOnUiThread(() =>
                    {
                        SetGuidanceButtonVisibility(ViewStates.Visible, ViewStates.Invisible);
                    });
                }
                else if (RefLineSetCurrentPositionButtonHandler.ImageButton != null && RefLineSetCurrentPositionButtonHandler.ImageButton.Visibility == ViewStates.Visible)
                {
                    // In any other case with the group shown, the current visibilities are written
                    // back. This also re-checks the turn and steering-centre rules in
                    // SetGuidanceButtonVisibility. Alpha 0 advances the idle fade by one step.
                    RunOnUiThread(() =>
                    {
                        SetGuidanceButtonVisibility(RefLineSetCurrentPositionButtonHandler.ImageButton.Visibility, RefLineResetErrorButtonHandler.ImageButton.Visibility);
                        SetGuidanceButtonAlpha(0);
                    });
                }
            }
            else if (RefLineSetCurrentPositionButtonHandler.ImageButton != null && RefLineSetCurrentPositionButtonHandler.ImageButton.Visibility == ViewStates.Visible)
            {
                // Without a reference line, a visible group is hidden completely, reset included.
                RunOnUiThread(() =>
                {
                    SetGuidanceButtonVisibility(ViewStates.Invisible, ViewStates.Invisible);
                });
            }

            // A touch on the map makes the group fully opaque again and restarts the idle count.
            // The flag is cleared here, so each touch is counted once.
            if(GuidanceMapView.Touched)
            {
                SetGuidanceButtonAlpha(1);
                GuidanceMapView.Touched = false;
            }

            // Button states are always recomputed last, after the visibility decisions, whatever
            // branch ran above.
            UpdateGuidanceButtonState();
        }

        /// <summary>
        /// Applies one visibility to the trim group (set-current-position, trim left and right,
        /// overlap balance) and another to the reset button. Each handler's ImageButton is
        /// null-checked before use. The turn and steering-centre buttons follow the trim visibility
        /// only when their own conditions hold.
        /// </summary>
        private void SetGuidanceButtonVisibility(ViewStates trim, ViewStates reset)
        {
            if (RefLineSetCurrentPositionButtonHandler.ImageButton != null)
            {
                RefLineSetCurrentPositionButtonHandler.ImageButton.Visibility = trim;
            }
            if (RefLineTrimLeftButtonHandler.ImageButton != null)
            {
                RefLineTrimLeftButtonHandler.ImageButton.Visibility = trim;
            }
            if (RefLineTrimRightButtonHandler.ImageButton != null)
            {
                RefLineTrimRightButtonHandler.ImageButton.Visibility = trim;
            }
            if (RefLineResetErrorButtonHandler.ImageButton != null)
            {
                RefLineResetErrorButtonHandler.ImageButton.Visibility = reset;
            }
            if (TurnLeftButtonHandler.ImageButton != null)
            {
                // The turn buttons need all of these: the turn_guidance_enabled remote-config
                // flag, a connected auto-steer, the ApproximateStablePosition GNSS source and a
                // TractorCAN steer type. In every other case they are Gone, so they take up no
                // layout space.
                if (NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.turn_guidance_enabled)
                    && NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected
                    && NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.ApproximateStablePosition)
                {
                    switch (NaviService.AgriBusDevice.AutoDriveSteerType)
                    {
                        case AutoDriveSteerTypeEnum.TractorCAN:
                        case AutoDriveSteerTypeEnum.TractorCANElectricSteering:
                        case AutoDriveSteerTypeEnum.TractorCANHydraulicSteering:
                            TurnLeftButtonHandler.ImageButton.Visibility = trim;
                            break;
                        default:
                            TurnLeftButtonHandler.ImageButton.Visibility = ViewStates.Gone;
                            break;
                    }
                }
                else
                {
                    TurnLeftButtonHandler.ImageButton.Visibility = ViewStates.Gone;
                }
            }
            if (TurnRightButtonHandler.ImageButton != null)
            {
                if (NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.turn_guidance_enabled)
                    && NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected
                    && NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.ApproximateStablePosition)
                {
                    switch (NaviService.AgriBusDevice.AutoDriveSteerType)
                    {
                        case AutoDriveSteerTypeEnum.TractorCAN:
                        case AutoDriveSteerTypeEnum.TractorCANElectricSteering:
                        case AutoDriveSteerTypeEnum.TractorCANHydraulicSteering:
                            TurnRightButtonHandler.ImageButton.Visibility = trim;
                            break;
                        default:
                            TurnRightButtonHandler.ImageButton.Visibility = ViewStates.Gone;
                            break;
                    }
                }
                else
                {
                    TurnRightButtonHandler.ImageButton.Visibility = ViewStates.Gone;
                }
            }
            if (SetSteeringCenterButtonHandler.ImageButton != null)
            {
                // The steering-centre button needs only a connected auto-steer with a TractorCAN
                // steer type. Otherwise it is Invisible rather than Gone, so the layout keeps its
                // space.
                if (NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
                {
                    switch (NaviService.AgriBusDevice.AutoDriveSteerType)
                    {
                        case AutoDriveSteerTypeEnum.TractorCAN:
                        case AutoDriveSteerTypeEnum.TractorCANElectricSteering:
                        case AutoDriveSteerTypeEnum.TractorCANHydraulicSteering:
                            SetSteeringCenterButtonHandler.ImageButton.Visibility = trim;
                            break;
                        default:
                            SetSteeringCenterButtonHandler.ImageButton.Visibility = ViewStates.Invisible;
                            break;
                    }

                }
                else
                {
                    SetSteeringCenterButtonHandler.ImageButton.Visibility = ViewStates.Invisible;
                }
            }
            if (AdjustOverwrapBalanceHandler.ImageButton != null)
            {
                AdjustOverwrapBalanceHandler.ImageButton.Visibility = trim;
            }
        }

        /// <summary>
        /// Fades the trim group in steps. Value 0 counts idle refreshes up to 400; after that, each
        /// call lowers all eight buttons by 0.01 until the set-current-position button's alpha is
        /// no longer above 0.15. Example: starting from 1.0, about 85 further calls bring it to
        /// roughly 0.15. Value 1, and any other value, restores full opacity and resets the
        /// counter.
        /// </summary>
        private void SetGuidanceButtonAlpha(int alpha)
        {
            switch (alpha)
            {
                case 0:  // 開いた状態か閉じている最中
                    if (RefLineContorollerDisplayCount < 400)
                    {
                        ++RefLineContorollerDisplayCount;
                    }
                    else
                    {
                        // Only the set-current-position button's alpha is checked as the stop
                        // condition; the other seven are lowered in step with it.
                        if (RefLineSetCurrentPositionButtonHandler?.ImageButton.Alpha > 0.15)
                        {
                            SetButtonTransparent(RefLineSetCurrentPositionButtonHandler.ImageButton);
                            SetButtonTransparent(RefLineTrimLeftButtonHandler.ImageButton);
                            SetButtonTransparent(RefLineTrimRightButtonHandler.ImageButton);
                            SetButtonTransparent(RefLineResetErrorButtonHandler.ImageButton);
                            SetButtonTransparent(SetSteeringCenterButtonHandler.ImageButton);
                            SetButtonTransparent(TurnLeftButtonHandler.ImageButton);
                            SetButtonTransparent(TurnRightButtonHandler.ImageButton);
                            SetButtonTransparent(AdjustOverwrapBalanceHandler.ImageButton);
                        }
                    }
                    break;
                case 1:  // 開いた状態
                default:
                    SetButtonVisible(RefLineSetCurrentPositionButtonHandler.ImageButton);
                    SetButtonVisible(RefLineTrimLeftButtonHandler.ImageButton);
                    SetButtonVisible(RefLineTrimRightButtonHandler.ImageButton);
                    SetButtonVisible(RefLineResetErrorButtonHandler.ImageButton);
                    SetButtonVisible(SetSteeringCenterButtonHandler.ImageButton);
                    SetButtonVisible(TurnLeftButtonHandler.ImageButton);
                    SetButtonVisible(TurnRightButtonHandler.ImageButton);
                    SetButtonVisible(AdjustOverwrapBalanceHandler.ImageButton);
                    // Resetting the counter means a full 400 idle calls must pass again before the
                    // next fade begins.
                    RefLineContorollerDisplayCount = 0;
                    break;
            }
        }

        /// <summary>
        /// Lowers the alpha by 0.01 per call. The null check allows for handlers whose ImageButton
        /// is not set.
        /// </summary>
        private void SetButtonTransparent(ImageView imageView)
        {
            if (imageView != null)
            {
                imageView.Alpha -= 0.01f;
            }
        }

        private void SetButtonVisible(ImageView imageView)
        {
            if (imageView != null)
            {
                imageView.Alpha = 1;
            }
        }

        /// <summary>
        /// Sets the states of the A, B, AB and auto-steer buttons as a step guide: the next action
        /// is Normal and blinking, and unavailable actions are LowLight. The GNSS check comes first
        /// and relies on the enum order, so every status at or below Invalid turns off all four
        /// buttons whatever the reference line is.
        /// </summary>
        private void UpdateGuidanceButtonState()
        {
            Aid.AgriBusNavi.Guidance.AutoDriveModule autoDriveModule = NaviService.GuidanceController.AutoDriveModule;
            RefLineItem refLineItem = autoDriveModule.RefLine;

            //gnss受信機の状態
            if (NaviService.CurrentGnssStatus.GnssStatus <= GnssStatusEnum.Invalid)
            {//受信機の受信状態確認
                GuidanceSetPointAButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                GuidanceSetPointAButtonHandler.ContinuousBlinking = false;
                GuidanceSetPointBButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                GuidanceSetPointBButtonHandler.ContinuousBlinking = false;
                GuidanceSetPointABButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                GuidanceSetPointABButtonHandler.ContinuousBlinking = false;
                GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                GuidanceAutoSteerButtonHandler.ContinuousBlinking = false;
            }
            else if (refLineItem == null)
            {//ガイドラインができているか確認
                GuidanceSetPointAButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                GuidanceSetPointAButtonHandler.ContinuousBlinking = true;
                GuidanceSetPointBButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                GuidanceSetPointBButtonHandler.ContinuousBlinking = false;
                // AB (finding a line from stored points) is offered, and blinks, only when the
                // module reports MayFindRefLine.
                if (autoDriveModule.MayFindRefLine)
                {
                    GuidanceSetPointABButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                    GuidanceSetPointABButtonHandler.ContinuousBlinking = true;
                }
                else
                {
                    GuidanceSetPointABButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                    GuidanceSetPointABButtonHandler.ContinuousBlinking = false;
                }
                GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                GuidanceAutoSteerButtonHandler.ContinuousBlinking = false;
            }
            else
            {
                // A line with B but no A matches none of the three branches below, so the four
                // buttons keep their states from the previous refresh.
                var hasRefPointA = autoDriveModule.RefLine.RefLineStart.HasValue;
                var hasRefPointB = autoDriveModule.RefLine.RefLineEnd.HasValue;

                if (hasRefPointA == false && hasRefPointB == false)
                {
                    GuidanceSetPointAButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                    GuidanceSetPointAButtonHandler.ContinuousBlinking = true;
                    GuidanceSetPointBButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                    GuidanceSetPointBButtonHandler.ContinuousBlinking = false;
                    if (autoDriveModule.MayFindRefLine)
                    {
                        GuidanceSetPointABButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                        GuidanceSetPointABButtonHandler.ContinuousBlinking = true;
                    }
                    else
                    {
                        GuidanceSetPointABButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                        GuidanceSetPointABButtonHandler.ContinuousBlinking = false;
                    }
                    GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                    GuidanceAutoSteerButtonHandler.ContinuousBlinking = false;
                }
                else if (hasRefPointA == true && hasRefPointB == false)
                {
                    GuidanceSetPointAButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                    GuidanceSetPointAButtonHandler.ContinuousBlinking = false;
                    GuidanceSetPointBButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                    GuidanceSetPointBButtonHandler.ContinuousBlinking = true;
                    if (autoDriveModule.MayFindRefLine)
                    {
                        GuidanceSetPointABButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                        GuidanceSetPointABButtonHandler.ContinuousBlinking = false;
                    }
                    else
                    {
                        GuidanceSetPointABButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                        GuidanceSetPointABButtonHandler.ContinuousBlinking = false;
                    }
                    GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                    GuidanceAutoSteerButtonHandler.ContinuousBlinking = false;
                }
                else if (hasRefPointA == true && hasRefPointB == true)
                {
                    GuidanceSetPointAButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                    GuidanceSetPointAButtonHandler.ContinuousBlinking = false;
                    GuidanceSetPointBButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                    GuidanceSetPointBButtonHandler.ContinuousBlinking = false;
                    if (autoDriveModule.MayFindRefLine)
                    {
                        GuidanceSetPointABButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                        GuidanceSetPointABButtonHandler.ContinuousBlinking = false;
                    }
                    else
                    {
                        GuidanceSetPointABButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                        GuidanceSetPointABButtonHandler.ContinuousBlinking = false;
                    }
                    // With both points set, auto-steer is Normal only while Connected, and it
                    // blinks while steering control is On. Every other connection status makes it
                    // LowLight.
                    switch (NaviService.AutoDriveSteerConnectionStatus)
                    {
                        case AutoDriveConnectionStatusEnum.NoConnection:
                            GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                            GuidanceAutoSteerButtonHandler.ContinuousBlinking = false;
                            break;
                        case AutoDriveConnectionStatusEnum.NotReady:
                            GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                            GuidanceAutoSteerButtonHandler.ContinuousBlinking = false;
                            break;
                        case AutoDriveConnectionStatusEnum.Connected:
                            if (NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
                            {
                                GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                                GuidanceAutoSteerButtonHandler.ContinuousBlinking = true;
                            }
                            else
                            {
                                GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                                GuidanceAutoSteerButtonHandler.ContinuousBlinking = false;
                            }
                            break;
                        case AutoDriveConnectionStatusEnum.Error:
                            GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                            GuidanceAutoSteerButtonHandler.ContinuousBlinking = false;
                            break;
                        default:
                            GuidanceAutoSteerButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                            GuidanceAutoSteerButtonHandler.ContinuousBlinking = false;
                            break;
                    }
                }
            }

            // The second part covers the trim, turn, steering-centre, reset and
            // set-current-position buttons. All of them are usable only when a line exists.
            if (refLineItem != null && refLineItem.RefLineExists == true)
            {
                SetSteeringCenterButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                RefLineTrimLeftButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                RefLineTrimRightButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                TurnLeftButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                TurnRightButtonHandler.State = ImageButtonHandler.ButtonState.Normal;

                // Reset is usable only when a trim exists (L above 0). It is LowLight otherwise,
                // which matches the snackbar in its click handler.
                if (0.00 < autoDriveModule.RefLine.RefPointTrim.L)
                {
                    RefLineResetErrorButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                }
                else
                {
                    RefLineResetErrorButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                }

                // Re-basing on the current position needs GNSS, so that button uses the same
                // Invalid threshold as the first part.
                if (NaviService.CurrentGnssStatus.GnssStatus <= GnssStatusEnum.Invalid)
                {
                    RefLineSetCurrentPositionButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                }
                else
                {
                    RefLineSetCurrentPositionButtonHandler.State = ImageButtonHandler.ButtonState.Normal;
                }
            }
            else
            {
                RefLineTrimLeftButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                RefLineTrimRightButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                RefLineResetErrorButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                RefLineSetCurrentPositionButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                SetSteeringCenterButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                TurnLeftButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
                TurnRightButtonHandler.State = ImageButtonHandler.ButtonState.LowLight;
            }
        }

        /// <summary>
        /// Moves the reference line sideways by sideTrim, then reports the total offset and its
        /// side in a snackbar. A line must exist, and the vehicle must be in quadrant 0 or 2
        /// relative to it. Any other quadrant is refused with the wrong-direction message, and
        /// nothing is changed.
        /// </summary>
        private void GuidanceSetSideTrim(double sideTrim)
        {
            Aid.AgriBusNavi.Guidance.AutoDriveModule autoDriveModule = NaviService.GuidanceController.AutoDriveModule;
            RefLineItem refLine = autoDriveModule.RefLine;

            if (refLine == null || refLine.RefLineExists == false)
            {
                ShowSnackBar(ToastTextRefLineNotExists);
                return;
            }

            if (autoDriveModule.Quadrant != 0
                && autoDriveModule.Quadrant != 2)
            {
                ShowSnackBar(ToastTextWrongDirection);
                return;
            }

            // Quadrant 2 reverses the sign so that left and right follow the travel direction.
            // Example: the right button passes +0.05, and in quadrant 2 SetXTrim receives -0.05.
            sideTrim *= autoDriveModule.Quadrant == 0 ? 1 : -1;

            autoDriveModule.SetXTrim((float)sideTrim);

            string direction = string.Empty;
            // Rounds the total trim length to four decimals with Math.Round's default to-even
            // mode. Example: 0.123456 becomes Round(1234.56) = 1235, which gives 0.1235.
            double sideTotalError = System.Math.Round(refLine.RefPointTrim.L * 10000) / 10000;
            // The side shown is taken from the sign of the trim's X and flipped in quadrant 2. For
            // example, a negative X reads as left in quadrant 0 and as right in quadrant 2.
            if (autoDriveModule.Quadrant == 0)
            {
                if (refLine.RefPointTrim.X < 0)
                {
                    direction = ToastTextLeft;
                }
                else
                {
                    direction = ToastTextRight;
                }
            }
            else
            {
                if (refLine.RefPointTrim.X < 0)
                {
                    direction = ToastTextRight;
                }
                else
                {
                    direction = ToastTextLeft;
                }
            }

            // The absolute value is formatted because the side is already given in words.
            string toastText = string.Format(ToastTextSideTrimFormatBase, NaviService.NaviSettings.GetShortSizeAndPositionTextFrom(System.Math.Abs(sideTotalError), false), NaviService.NaviSettings.ShortSizeAndPositionUnitText, direction);
            ShowSnackBar(toastText);

            // The side error is reset after the trim has changed the line, once the message has
            // been posted.
            NaviService.ResetSideError();
        }

        /// <summary>
        /// Starts the U-turn onto the next line on the given side, from the reference point the
        /// auto-steer steers by.
        /// </summary>
        private void GuidanceStartTurn(TurnDirectionEnum turnDirection)
        {
            Aid.AgriBusNavi.Guidance.AutoDriveModule autoDriveModule = NaviService.GuidanceController.AutoDriveModule;
            // The cross-track error counts to the right of travel; as a vector it runs from the
            // line to the reference point.
            double travelHeading = autoDriveModule.RefLineHeading + (autoDriveModule.Quadrant == 2 ? 180 : 0);
            // Adding 180 degrees in quadrant 2 makes the heading follow the direction of travel.
            // Example: a line heading of 30 in quadrant 2 gives 210. The vector
            // (CrossTrackErrorActual, 0, 0) is rotated about Z by that heading, converted to
            // radians.
            var crossTrackErrorV = Aid.Geometry.Matrix3.RotateAroundAxisZ(travelHeading * Calc.DegreeToRadian) * new Aid.Geometry.Vector3(autoDriveModule.CrossTrackErrorActual, 0, 0);
            // The turn controller receives the estimated reference point, the speed as the
            // velocity vector's length, the line heading (not the travel heading), the quadrant
            // and the rotated error vector.
            NaviService.TurnGuidanceController.StartTurnGuidance(turnDirection, autoDriveModule.EstimatedRefPoint, autoDriveModule.MobileStatus.Velocity.L, autoDriveModule.RefLineHeading, autoDriveModule.Quadrant, crossTrackErrorV);
        }

        /// <summary>
        /// 横ずれトリムボタン1回で動かす距離 [m]
        /// </summary>
        private const double SideTrimStep = 0.05;

        /// <summary>
        /// ガイダンス画面のボタンにアイコンと動作を割り当て、GuidanceFormButton0～13 と転回ボタンに結び付けます。
        /// Click handlers are subscribed before BindTo, which attaches only those present at bind time.
        /// The overlap balance handler has no slot and stays unbound.
        /// </summary>
        private void SetButtonIconAndClicks()
        {
            // Home does not leave guidance straight away; it opens the finish-guidance dialog.
            ChangeToHomeButtonHandler = CreateImageButtonHandler(Resource.Drawable.roundicon_swipe_up, Resource.Drawable.roundicon_swipe_up, Resource.Drawable.roundicon_swipe_up, Resource.Drawable.roundicon_swipe_up);
            ChangeToHomeButtonHandler.Click += (sender, e) => ShowFinishGuidanceViewDialog();

            ChangeToSettingsViewButtonHandler = CreateImageButtonHandler(Resource.Drawable.icon_settings_applications, Resource.Drawable.icon_settings_applications, Resource.Drawable.icon_settings_applications, Resource.Drawable.icon_settings_applications);
            ChangeToSettingsViewButtonHandler.Click += (sender, e) => ChangeViewTo(SettingsForm);

            ChangeToGuidanceViewButtonHandler = CreateImageButtonHandler(Resource.Drawable.icon_map_gps, Resource.Drawable.icon_map_gps, Resource.Drawable.icon_map_gps, Resource.Drawable.icon_map_gps);
            ChangeToGuidanceViewButtonHandler.Click += (sender, e) => ChangeViewTo(GuidanceForm);

            ChangeToInfoTrayButtonHandler = CreateImageButtonHandler(Resource.Drawable.icon_tray_pencil__64, Resource.Drawable.icon_tray_pencil__64, Resource.Drawable.icon_tray_pencil_grey__64, Resource.Drawable.icon_tray_pencil__64);
            // The tap only toggles IsValid. The button's LowLight state and the tray update follow
            // on the next UpdateWidgetState.
            ChangeToInfoTrayButtonHandler.Click += (sender, e) => GuidanceFormInfoTrayView.IsValid = !GuidanceFormInfoTrayView.IsValid;

            RefLineListButtonHandler = CreateImageButtonHandler(Resource.Drawable.icon_linedraw, Resource.Drawable.icon_linedraw, Resource.Drawable.icon_linedraw, Resource.Drawable.icon_linedraw);
            RefLineListButtonHandler.Click += (sender, e) =>
            {
                // Any dialog already under the same tag is removed in the same transaction, so
                // repeated taps never stack two list dialogs. Show(ft, tag) commits the
                // transaction.
                var ft = SupportFragmentManager.BeginTransaction();
                var prev = SupportFragmentManager.FindFragmentByTag("RefLineListDialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                RefLineListDialogFragment = new RefLineListDialogFragment();
                RefLineListDialogFragment.Show(ft, "RefLineListDialog");
            };

            GuidanceSetPointAButtonHandler = CreateImageButtonHandler(Resource.Drawable.reflin_point_a, Resource.Drawable.reflin_point_a, Resource.Drawable.reflin_point_a, Resource.Drawable.reflin_point_a);
            // A short press does not replace an existing line; that takes a long press.
            GuidanceSetPointAButtonHandler.Click += (sender, e) =>
            {
                if (NaviService.CurrentRefLine?.RefLineExists == true)
                {
                    ShowSnackBar(ToastTextNeedsALongPress);
                    return;
                }
                GuidanceSetPointA();
            };
            // A long press always sets A, even over an existing line.
            GuidanceSetPointAButtonHandler.LongClick += (sender, e) => GuidanceSetPointA();

            GuidanceSetPointBButtonHandler = CreateImageButtonHandler(Resource.Drawable.reflin_point_b, Resource.Drawable.reflin_point_b, Resource.Drawable.reflin_point_b, Resource.Drawable.reflin_point_b);
            GuidanceSetPointBButtonHandler.Click += (sender, e) => GuidanceSetPointB();

            GuidanceSetPointABButtonHandler = CreateImageButtonHandler(Resource.Drawable.reflin_ab, Resource.Drawable.reflin_ab, Resource.Drawable.reflin_ab, Resource.Drawable.reflin_ab);
            GuidanceSetPointABButtonHandler.Click += (sender, e) =>
            {
                // FindRefLine runs first, and CurrentRefLine is read after it. Only a line that
                // exists is passed to OnRefLineCreated and announced as found.
                NaviService.FindRefLine();
                var refLine = NaviService.CurrentRefLine;
                if (refLine?.RefLineExists == true)
                {
                    NaviService.OnRefLineCreated(refLine, null, true);
                    ShowSnackBar(ToastTextABPointsFound);
                }
                else
                {
                    ShowSnackBar(ToastTextABPointsNotFound);
                }
            };

            GuidanceAutoSteerButtonHandler = CreateImageButtonHandler(Resource.Drawable.icon_wheeltrack, Resource.Drawable.icon_wheeltrack, Resource.Drawable.icon_wheeltrack, Resource.Drawable.icon_wheeltrack);
            // Engaging is refused until the safe-use notice has been shown and dismissed once.
            GuidanceAutoSteerButtonHandler.Click += (sender, e) =>
            {
                // Taps are ignored silently unless the steer is connected, which matches the
                // LowLight state that UpdateGuidanceButtonState gives it.
                if (NaviService.AutoDriveSteerConnectionStatus != AutoDriveConnectionStatusEnum.Connected)
                {
                    return;
                }
                // Turning control off never needs the agreement dialog; only turning it on does.
                if (NaviService.AutoDriveSteerControl == AutoDriveControlCommandEnum.On)
                {
                    NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
                }
                else if (NaviService.IsDismissedAutoDriveSafeUse == false)
                {
                    ShowAutoDriveAgreeDialog();
                }
                else
                {
                    NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.On);
                }
            };

            RefLineTrimLeftButtonHandler = CreateImageButtonHandler(Resource.Drawable.directionenemy, Resource.Drawable.directionenemy, Resource.Drawable.directionenemy, Resource.Drawable.directionenemy);
            // Left passes the negative step and right the positive one. GuidanceSetSideTrim later
            // flips the sign for quadrant 2.
            RefLineTrimLeftButtonHandler.Click += (sender, e) => GuidanceSetSideTrim(-SideTrimStep);

            RefLineTrimRightButtonHandler = CreateImageButtonHandler(Resource.Drawable.directionenemy, Resource.Drawable.directionenemy, Resource.Drawable.directionenemy, Resource.Drawable.directionenemy);
            RefLineTrimRightButtonHandler.Click += (sender, e) => GuidanceSetSideTrim(SideTrimStep);

            RefLineSetCurrentPositionButtonHandler = CreateImageButtonHandler(Resource.Drawable.icon_my_location, Resource.Drawable.icon_my_location, Resource.Drawable.icon_my_location, Resource.Drawable.icon_my_location);
            // Re-bases the line's reference point on the current position. This needs an existing
            // line; the side error is then reset.
            RefLineSetCurrentPositionButtonHandler.Click += (sender, e) =>
            {
                if (NaviService.CurrentRefLine?.RefLineExists != true)
                {
                    ShowSnackBar(ToastTextRefLineNotExists);
                    return;
                }
                NaviService.GuidanceController.AutoDriveModule.SetRefPoint();
                NaviService.ResetSideError();
                ShowSnackBar(ToastTextOriginalRefPointRecalced);
            };

            RefLineResetErrorButtonHandler = CreateImageButtonHandler(Resource.Drawable.ic_ref_off, Resource.Drawable.ic_ref_off, Resource.Drawable.ic_ref_off, Resource.Drawable.ic_ref_off);
            RefLineResetErrorButtonHandler.Click += (sender, e) =>
            {
                var refLine = NaviService.CurrentRefLine;
                if (refLine?.RefLineExists != true)
                {
                    ShowSnackBar(ToastTextRefLineNotExists);
                    return;
                }
                // An exact zero length means there is no trim to undo. Otherwise the whole trim
                // vector is cleared and the side error reset.
                if (refLine.RefPointTrim.L == 0)
                {
                    ShowSnackBar(ToastTextRefPointIsNotModified);
                    return;
                }
                refLine.RefPointTrim = new Aid.Geometry.Vector3(0, 0, 0);
                NaviService.ResetSideError();
                ShowSnackBar(ToastTextOriginalRefPointResumed);
            };

            SetSteeringCenterButtonHandler = CreateImageButtonHandler(Resource.Drawable.compass, Resource.Drawable.compass, Resource.Drawable.compass, Resource.Drawable.compass);
            SetSteeringCenterButtonHandler.Click += (sender, e) => ShowSteeringCenterDialog(true);

            LocusFillButtonHandler = CreateImageButtonHandler(Resource.Drawable.icon_tray_pencil__64, Resource.Drawable.icon_tray_pencil__64, Resource.Drawable.icon_tray_pencil_grey__64, Resource.Drawable.icon_tray_pencil__64);
            // Opens or closes the colour panel according to a flag that the open and close methods
            // set as soon as their animations start.
            LocusFillButtonHandler.Click += (sender, e) =>
            {
                if (IsLocusFillColorButtonShown)
                {
                    CloseLocuFillColorButtons();
                }
                else
                {
                    OpenLocusFillColorButtons();
                }
            };

            AdjustOverwrapBalanceHandler = CreateImageButtonHandler(Resource.Drawable.icon_show_chart, Resource.Drawable.icon_show_chart, Resource.Drawable.icon_show_chart, Resource.Drawable.icon_show_chart);
            AdjustOverwrapBalanceHandler.Click += (sender, e) => ShowAdjustOverwrapBalanceDialog();
            TurnLeftButtonHandler = CreateImageButtonHandler(Resource.Drawable.img_turning_left, Resource.Drawable.img_turning_left, Resource.Drawable.img_turning_left, Resource.Drawable.img_turning_left);
            TurnLeftButtonHandler.Click += (sender, e) => GuidanceStartTurn(TurnDirectionEnum.Left);
            TurnRightButtonHandler = CreateImageButtonHandler(Resource.Drawable.img_turning_right, Resource.Drawable.img_turning_right, Resource.Drawable.img_turning_right, Resource.Drawable.img_turning_right);
            TurnRightButtonHandler.Click += (sender, e) => GuidanceStartTurn(TurnDirectionEnum.Right);

            // slots and slotIds are parallel arrays of 16 entries each: the handler at index i
            // binds to the view id at index i. Reordering one array without the other moves
            // buttons into the wrong slots. For example, LocusFillButtonHandler at index 13 binds
            // to GuidanceFormButton13.
            ImageButtonHandler[] slots =
            {
                ChangeToHomeButtonHandler, ChangeToSettingsViewButtonHandler, ChangeToInfoTrayButtonHandler, RefLineListButtonHandler,
                GuidanceSetPointAButtonHandler, GuidanceSetPointBButtonHandler, GuidanceSetPointABButtonHandler, GuidanceAutoSteerButtonHandler,
                RefLineTrimLeftButtonHandler, RefLineTrimRightButtonHandler, RefLineSetCurrentPositionButtonHandler, RefLineResetErrorButtonHandler,
                SetSteeringCenterButtonHandler, LocusFillButtonHandler, TurnLeftButtonHandler, TurnRightButtonHandler,
            };
            int[] slotIds =
            {
                Resource.Id.GuidanceFormButton0, Resource.Id.GuidanceFormButton1, Resource.Id.GuidanceFormButton2, Resource.Id.GuidanceFormButton3,
                Resource.Id.GuidanceFormButton4, Resource.Id.GuidanceFormButton5, Resource.Id.GuidanceFormButton6, Resource.Id.GuidanceFormButton7,
                Resource.Id.GuidanceFormButton8, Resource.Id.GuidanceFormButton9, Resource.Id.GuidanceFormButton10, Resource.Id.GuidanceFormButton11,
                Resource.Id.GuidanceFormButton12, Resource.Id.GuidanceFormButton13, Resource.Id.TurnLeftButton, Resource.Id.TurnRightButton,
            };
            for (int i = 0; i < slots.Length; i++)
            {
                // Each handler is bound to the view found for its id. Click handlers attached
                // after this call would not be picked up.
                slots[i].BindTo(FindViewById<ImageView>(slotIds[i]));
            }
            // The track colour button shows the current colour on its own slot.
            LocusFillCurrentColorButton = FindViewById<ImageView>(Resource.Id.GuidanceFormButton13);
            // 軌跡の塗り色は作業機の Index の順に、作業記録の地図と同じ色を使います。
            LocusFillColors = new List<int>
            {
                Resources.GetColor(Resource.Color.erasor_line_color_1, Theme),
                Resources.GetColor(Resource.Color.erasor_line_color_4, Theme),
                Resources.GetColor(Resource.Color.erasor_line_color_2, Theme),
                Resources.GetColor(Resource.Color.erasor_line_color_3, Theme),
            };
            // Each colour becomes a SrcIn filter, which keeps the icon's alpha and replaces its
            // colour, so the icon's shape is tinted solid. The list order (1, 4, 2, 3 of the
            // resources) is what the implement Index selects from. For example, Index 1 uses
            // erasor_line_color_4.
            LocusFillColorFilters = LocusFillColors.Select(color => (ColorFilter)new PorterDuffColorFilter(new Color(color), PorterDuff.Mode.SrcIn)).ToList();
            // The gray filter marks the current-colour button while the fill handler is in Normal
            // state.
            LocusFillGrayColorFilter = new PorterDuffColorFilter(Resources.GetColor(Resource.Color.gray, Theme), PorterDuff.Mode.SrcIn);
            // 現在の色を除く 3 色のボタンと、その枠
            LocusFillColorButtons = new List<ImageView> { FindViewById<ImageView>(Resource.Id.LocusFillColorButton1), FindViewById<ImageView>(Resource.Id.LocusFillColorButton2), FindViewById<ImageView>(Resource.Id.LocusFillColorButton3) };
            LocusFillColorFrames = new List<ImageView> { FindViewById<ImageView>(Resource.Id.LocusFillColorFrame1), FindViewById<ImageView>(Resource.Id.LocusFillColorFrame2), FindViewById<ImageView>(Resource.Id.LocusFillColorFrame3) };
            // The background view is the one whose alpha the open and close animations fade.
            LocusFillButtonLayoutBackground = FindViewById<ImageView>(Resource.Id.LocusFillButtonLayoutBackground);
        }

        /// <summary>
        /// Sets point A at the current reference point; a line of its own replaces the current one.
        /// </summary>
        private void GuidanceSetPointA()
        {
            // Point A is refused without GNSS. Whether SetPointA succeeded decides which snackbar
            // is shown.
            if (NaviService.CurrentGnssStatus.GnssStatus <= GnssStatusEnum.Invalid)
            {
                ShowSnackBar(ToastTextGnssNotAvailable);
                return;
            }
            ShowSnackBar(NaviService.GuidanceController.AutoDriveModule.SetPointA() ? ToastTextAPointRegistered : ToastTextAPointNotRegistered);
        }

        /// <summary>
        /// Sets point B and hands the finished line to the service, which stores it.
        /// </summary>
        private void GuidanceSetPointB()
        {
            var autoDriveModule = NaviService.GuidanceController.AutoDriveModule;
            // The null-conditional covers both a missing line and a line without a start point,
            // and both cases ask for A first.
            if (autoDriveModule.RefLine?.RefLineStart == null)
            {
                ShowSnackBar(ToastTextStartPointIsNeeded);
                return;
            }
            // Once a curved line exists, its B point cannot be changed.
            if (autoDriveModule.RefLine.RefLineExists && autoDriveModule.RefLine.RefLineType == RefLineItem.RefLineTypeEnum.Curved)
            {
                ShowSnackBar(ToastTextBPointCanNotChangeInCurvedRefLine);
                return;
            }
            // Only a successful SetPointB passes the line to OnRefLineCreated. A failure changes
            // nothing here and only shows the failure message.
            if (autoDriveModule.SetPointB())
            {
                NaviService.OnRefLineCreated(autoDriveModule.RefLine);
                ShowSnackBar(ToastTextBPointRegistered);
            }
            else
            {
                ShowSnackBar(ToastTextBPointNotRegistered);
            }
        }
    }
}
