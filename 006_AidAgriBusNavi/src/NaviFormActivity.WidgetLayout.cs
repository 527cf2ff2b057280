/*
 * Builds the navigation screen's widget arrangement: it looks up each view in the current content
 * view and wraps it in an ImageViewContainer with a computed position and size. The containers go
 * into NaviFormButtons (a left column) and GuidanceFormButtons (a right two-column grid plus a
 * bottom row). It then sets up the info tray and section guidance views, hides and wires the
 * coach-mode buttons, and installs the toolbar. Every FindViewById here searches the activity's
 * content view, so initWidgetLayout must run after the layout has been set. Otherwise the lookups
 * return null and the first property assignment throws.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Content;

using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using Com.Tomergoldst.Tooltips;
using AndroidX.Fragment.App;
using Aid.AgriBusConnect.DialogController;
using Android.Animation;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// ナビゲーション画面を表示するアクティビティのクラス
    /// </summary>
    public partial class NaviFormActivity : AppCompatActivity, IExtendedActivity, IServiceConnection,
                                        ToolTipsManager.ITipListener,
                                        IDialogInterfaceOnClickListener,
                                        VehicleSettingsAssistantDialogFragment.IOnFragmentInteractionListener,
                                        ValueAnimator.IAnimatorUpdateListener,
                                        InfoTrayView.IClickListener
    {

    #region メソッド
        /// <summary>
        /// ウィジェットの配置
        /// </summary>
        private void initWidgetLayout(){
            // Each slot is 160 by 160. With the 20 gaps below, one grid step is 180 in each
            // direction.
            int widgetWidth = 160;                // 各ウィジェットの幅
            int widgetHeight = 160;               // 各ウィジェットの高さ
            // Spacing between rows: the row pitch used below is widgetHeight +
            // centerVerticalDistance = 180.
            int centerVerticalDistance = 20;       // 中央行のウィジェットとの垂直方向の隙間
            // Spacing between columns. It also serves as the x of the left column, so that column
            // sits 20 in from the left edge.
            int horizontalDistance = 20;           // 各ウィジェット間の水平方向の隙間

            // Top row y = 240. Rows then fall at 240, 420, 600, 780 and 960 for multipliers 0 to
            // 4.
            int displayY = 130 + 110;               // ビュー左上端のY座標
            // Left x of the right-hand grid. Its two columns sit at 1560 and 1560 + 180 = 1740, so
            // the grid ends at 1740 + 160 = 1900.
            int displayXR = 1560;                   // ナビゲーションフォームの右領域に表示範囲の左上端のX座標

            // ナビゲーションフォーム用ボタン
            NaviFormButtons = new List<ImageViewContainer>();
            // Left column, row 0: x = 20, y = 240. All five entries here pass 0, 1 as the last two
            // arguments.
            NaviFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imgBtnPanUpController),
                    horizontalDistance, displayY + 0,
                    widgetWidth, widgetHeight,
                    0, 1)
            );
            // Row 1: y = 240 + 1 * 180 = 420.
            NaviFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imgBtnRotateLeftController),
                    horizontalDistance, displayY + 1 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    0, 1)
            );
            // Row 2: y = 600.
            NaviFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imgBtnPanDownController),
                    horizontalDistance, displayY + 2 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    0, 1)
            );
            // Row 3: y = 780.
            NaviFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imgBtnRotateRightController),
                    horizontalDistance, displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    0, 1)
            );
            // Row 4: y = 960, the lowest slot of the left column. It ends at 960 + 160 = 1120.
            NaviFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imgBtnZoomController),
                    horizontalDistance, displayY + 4 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    0, 1)
            );

            // ガイダンスフォーム用情報ボタン
            GuidanceFormButtons = new List<ImageViewContainer>();
            // Right grid, row 0, left column (x = 1560, y = 240). The grid entries pass 1, 1 as
            // the last two arguments, unlike the 0, 1 of the left column.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceLeft00),
                    displayXR + 0, displayY + 0,
                    widgetWidth, widgetHeight,
                    1, 1)
            );
            // Row 0, right column: x = 1560 + 180 = 1740.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceRight00),
                    displayXR + (widgetWidth + horizontalDistance), displayY + 0,
                    widgetWidth, widgetHeight,
                    1, 1)
            );
            // Row 1 pair begins: y = 240 + 180 = 420.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceLeft01),
                    displayXR + 0, displayY + (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    1, 1)
            );
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceRight01),
                    displayXR + (widgetWidth + horizontalDistance), displayY + (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    1, 1)
            );
            // Row 2 pair: y = 600.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceLeft02),
                    displayXR + 0, displayY + 2 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    1, 1)
            );
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceRight02),
                    displayXR + (widgetWidth + horizontalDistance), displayY + 2 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    1, 1)
            );
            // Row 3 pair: y = 780, the same y as the bottom row entries that follow.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceLeft03),
                    displayXR + 0, displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    1, 1)
            );
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceRight03),
                    displayXR + (widgetWidth + horizontalDistance), displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    1, 1)
            );
            // Bottom row, centre slot: x = 1920 / 2 - 160 / 2 = 960 - 80 = 880, y = 780. This row
            // passes 2, 1 as the last two arguments.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceCircle),
                    1920 / 2 - widgetWidth / 2 + 0, displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    2, 1)
            );
            // Offset +1: x = 880 + 180 = 1060.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceCircleMiniL),
                    1920 / 2 - widgetWidth / 2 + (widgetWidth + horizontalDistance), displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    2, 1)
            );
            // Offset -1: x = 880 - 180 = 700.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceCircleMiniR),
                    1920 / 2 - widgetWidth / 2 + -1 * (widgetWidth + horizontalDistance), displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    2, 1)
            );
            // Offset +2: x = 1240.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceCircleMiniUR),
                    1920 / 2 - widgetWidth / 2 + 2 * (widgetWidth + horizontalDistance), displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    2, 1)
            );
            // Offset -2: x = 520.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceCircleMiniDL),
                    1920 / 2 - widgetWidth / 2 + -2 * (widgetWidth + horizontalDistance), displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    2, 1)
            );
            // Offset +3: x = 1420.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceCircleMiniUL),
                    1920 / 2 - widgetWidth / 2 + 3 * (widgetWidth + horizontalDistance), displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    2, 1)
            );
            // Offset -3: x = 340.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceCircleMiniDR),
                    1920 / 2 - widgetWidth / 2 + -3 * (widgetWidth + horizontalDistance), displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    2, 1)
            );
            // Offset +4: x = 1600.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceCircleMiniD),
                    1920 / 2 - widgetWidth / 2 + 4 * (widgetWidth + horizontalDistance), displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    2, 1)
            );
            // Uses the same offset +4 as the entry above, so both containers get the identical
            // rectangle at x = 1600, y = 780.
            GuidanceFormButtons.Add(
                new ImageViewContainer(
                    FindViewById<ImageView>(Resource.Id.imageViewGuidanceCircleMiniGearDrive),
                    1920 / 2 - widgetWidth / 2 + 4 * (widgetWidth + horizontalDistance), displayY + 3 * (widgetHeight + centerVerticalDistance),
                    widgetWidth, widgetHeight,
                    2, 1)
            );

            // 以下、個別座標定義
            NaviFormControls = FindViewById<ViewGroup>(Resource.Id.NaviFormControls);

            // ガイダンス表示
            GuidanceFormInfoTrayView = FindViewById<InfoTrayView>(Resource.Id.GuidanceFormInfoTrayRight);
            // Typeface is the activity's own property, so it must already hold its value when this
            // method runs.
            GuidanceFormInfoTrayView.Typeface = Typeface;
            GuidanceFormInfoTrayView.ShowCurrentValue = true;
            // Starts with IsValid false and is made visible right away, while ShowCurrentValue is
            // turned on.
            GuidanceFormInfoTrayView.IsValid = false;
            GuidanceFormInfoTrayView.Visibility = ViewStates.Visible;
            // The activity implements InfoTrayView.IClickListener, so clicks on the tray are
            // delivered to this activity.
            GuidanceFormInfoTrayView.ClickListener = this;

            // The second argument is InfoTrayViewUpdatingInterval, in the position where the
            // button entries take an x coordinate. The rest follow the button order: 240, then 320
            // by 520, then 0, 1.
            GuidanceFormInfoTrayViewContainer = new ImageViewContainer
                (
                    GuidanceFormInfoTrayView, InfoTrayViewUpdatingInterval,
                    240,
                    320, 520,
                    0, 1
                );

            // Wraps the tray's parent ViewGroup, which is looked up by a separate id from the tray
            // view itself.
            InfoTrayLayoutHandler = new InfoTrayLayoutHandler(FindViewById<ViewGroup>(Resource.Id.GuidanceFormInfoTrayLayout));

            GuidanceFormSectionGuidanceView = FindViewById<SectionGuidanceView>(Resource.Id.GuidanceSectionView);
            GuidanceFormSectionGuidanceViewContainer = new ImageViewContainer
                (
                    GuidanceFormSectionGuidanceView, InfoTrayViewUpdatingInterval,
                    96 * 10,
                    1320, 160,
                    2, 1
                );
            // Forces software rendering for this view only. Passing null as the Paint keeps its
            // default layer drawing.
            GuidanceFormSectionGuidanceView.SetLayerType(LayerType.Software, null);

            // 下中央メッセージ関係のビュー・コントロール
            BottomCenterPanels = FindViewById<ViewGroup>(Resource.Id.BottomCenterPanels);
            // All four coach-mode buttons start as Gone, so they take no layout space until their
            // Visibility is changed.
            CoachModeStartButton = FindViewById<Button>(Resource.Id.CoachModeStartButton);
            CoachModeStartButton.Visibility = ViewStates.Gone;
            // CoachModeView is read when the click fires, not here, so it only needs to exist once
            // the button can be pressed.
            CoachModeStartButton.Click += delegate { CoachModeView.Next(); };    // スタートボタン押下

            CoachModeCompleteButton = FindViewById<Button>(Resource.Id.CoachModeCompleteButton);
            CoachModeCompleteButton.Visibility = ViewStates.Gone;
            // Complete and Finish have the same handler; both return to the home activity.
            CoachModeCompleteButton.Click += delegate  { this.GoBackToHomeActivity(); };     // コンプリートボタン押下

            CoachModeFinishButton = FindViewById<Button>(Resource.Id.CoachModeFinishButton);
            CoachModeFinishButton.Visibility = ViewStates.Gone;
            CoachModeFinishButton.Click += delegate { this.GoBackToHomeActivity(); };       // フィニッシュボタン押下

            CoachModeNextButton = FindViewById<Button>(Resource.Id.CoachModeNextButton);
            CoachModeNextButton.Visibility = ViewStates.Gone;
            // Next shares Start's handler and advances CoachModeView by one step.
            CoachModeNextButton.Click += delegate { CoachModeView.Next(); };    // ネクストボタン押下

            // ボタンのアイコンと対応動作を設定
            this.SetButtonIconAndClicks();

            // ツールバーの設定(このアクティビティはこれ)
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // Called only after both container lists and the coach buttons are assigned, so
            // anything the call at the previous step reads from those fields is already set. The
            // toolbar is then made this activity's action bar.
            this.SetSupportActionBar(toolbar);
            // The null-conditional guards against SupportActionBar being null. When present,
            // enabling home-as-up shows the up (back) affordance on the toolbar.
            SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
        }
    #endregion
    }
}
