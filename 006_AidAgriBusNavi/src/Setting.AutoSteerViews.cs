/*
 * Builds the auto-steer page of the settings screen. The properties hold every control, label
 * string and remembered spinner position for that page. InitAutoSteerView fills them from the
 * ViewFlipperAutoSteer scroll view, and EnableAutoSteerEventHandler then subscribes the change
 * handlers. InitAutoSteerView looks up each control by resource id, gives the numeric fields their
 * unit text and min/max bounds, connects the increase/decrease images and option buttons to their
 * click handlers, and reads the localized spinner labels through NaviFormActivity.GetString.
 * InitAutoSteerView must run first, because EnableAutoSteerEventHandler dereferences controls that
 * only InitAutoSteerView assigns, and NaviService, its NaviSettings and NaviFormActivity must
 * already be set. Click handlers are live once InitAutoSteerView returns, but values written to
 * spinners, fields, seekbars and switches before EnableAutoSteerEventHandler reach none of the
 * change handlers it attaches.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Newtonsoft.Json;
using System;

namespace Aid.AgriBusNavi
{
    /// <summary> このクラスは、ナビ操作設定画面の全般的な機能を実現します。 </summary>
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        #region プロパティ定義

        #region AutoSteer関連

        #region レイアウト・コントロール
        /// <summary> AutoDriveモジュールバージョンスピナーを囲むRelativeLayoutを格納します。</summary>
        private RelativeLayout AutoDriveModuleVersionLayout { get; set; }
        /// <summary> AutoDriveModuleVersionSpinnerを格納します。</summary>
        private Spinner AutoDriveModuleVersionSpinner { get; set; }
        /// <summary> AutoDriveModuleVersionSpinnerに表示する項目のうち、"20221110s"の場合における名称を格納する。 </summary>
        private string AutoDriveModuleVersionSpinnerSelectPattern20221110s { get; set; }
        /// <summary> AutoDriveModuleVersionSpinnerに表示する項目のうち、"20221111b"の場合における名称を格納する。 </summary>
        private string AutoDriveModuleVersionSpinnerSelectPattern20221111b { get; set; }
        /// <summary> AutoDriveModuleVersionSpinnerに表示する項目リスト。 </summary>
        private string[] AutoDriveModuleVersionSpinnerSelectPattern { get; set; }

        /// <summary> AutoSteerTypeSpinnerを格納します。</summary>
        private Spinner AutoSteerTypeSpinner { get; set; }
        /// <summary> AutoSteer関連のコントロールを保持するAutoSteerTypeLayoutを取得または設定します。 </summary>
        private RelativeLayout AutoSteerTypeLayout { get; set; }
        /// <summary> AutoSteerTypeSpinnerに表示する項目のうち、”設定なし”における名称を格納する。 </summary>
        private string AutoSteerTypeSpinnerSelectPatternNone { get; set; }
        /// <summary> AutoSteerTypeSpinnerに表示する項目のうち、”Hexagon”における名称を格納する。 </summary>
        private string AutoSteerTypeSpinnerSelectPatternHexagon { get; set; }
        /// <summary> AutoSteerTypeSpinnerに表示する項目のうち、”Keya Rev.A”における名称を格納する。 </summary>
        private string AutoSteerTypeSpinnerSelectPatternKeyaRevA { get; set; }
        /// <summary> AutoSteerTypeSpinnerに表示する項目のうち、”Keya Rev.B”における名称を格納する。 </summary>
        private string AutoSteerTypeSpinnerSelectPatternKeyaRevB { get; set; }
        /// <summary> AutoSteerTypeSpinnerに表示する項目のうち、”ISOダンフォス”における名称を格納する。 </summary>
        private string AutoSteerTypeSpinnerSelectPatternIsoDanfoss { get; set; }
        /// <summary> AutoSteerTypeSpinnerに表示する項目のうち、”MAM”における名称を格納する。 </summary>
        private string AutoSteerTypeSpinnerSelectPatternMam { get; set; }
        /// <summary> AutoSteerTypeSpinnerに表示する項目リスト。 </summary>
        private string[] AutoSteerTypeSpinnerSelectPattern { get; set; }

        /// <summary> AutoSteerControlTypeSpinnerを格納します。</summary>
        private Spinner AutoSteerControlTypeSpinner { get; set; }
        /// <summary> AutoSteer関連のコントロールを保持するAutoSteerControlTypeLayoutを取得または設定します。</summary>
        private RelativeLayout AutoSteerControlTypeLayout { get; set; }
        /// <summary> AutoSteerControlTypeSpinnerに表示する項目のうち、”操舵角ベース”における名称を格納する。 </summary>
        private string AutoSteerControlTypeSpinnerSelectPatternSteerAngleBase { get; set; }
        /// <summary> AutoSteerControlTypeSpinnerに表示する項目のうち、”ジャイロフィードバック”における名称を格納する。 </summary>
        private string AutoSteerControlTypeSpinnerSelectPatternGyroFeedback { get; set; }
        /// <summary> AutoSteerControlTypeSpinnerに表示する項目リスト。 </summary>
        private string[] AutoSteerControlTypeSpinnerSelectPattern { get; set; }

        /// <summary> AutoSteerRefPointTypeSpinnerを格納します。</summary>
        private Spinner AutoSteerRefPointTypeSpinner { get; set; }
        /// <summary> AutoSteerRefPointTypeSpinnerに表示する項目のうち、”トラクター”における名称を格納する。 </summary>
        private string AutoSteerRefPointTypeSpinnerSelectPatternTractor { get; set; }
        /// <summary> AutoSteerRefPointTypeSpinnerに表示する項目のうち、”機器”における名称を格納する。 </summary>
        private string AutoSteerRefPointTypeSpinnerSelectPatternImplement { get; set; }
        /// <summary> AutoSteerRefPointTypeSpinnerに表示する項目リスト。 </summary>
        private string[] AutoSteerRefPointTypeSpinnerSelectPattern { get; set; }

        /// <summary> AutoSteerWheelBaseEditTextを格納します。</summary>
        private NumericalEditText AutoSteerWheelBaseEditText { get; set; }
        /// <summary> AutoSteerSightPointOffsetEditTextを格納します。</summary>
        private NumericalEditText AutoSteerSightPointOffsetEditText { get; set; }
        /// <summary> AutoSteerMaxSteeringAngleOnWorkingEditTextを格納します。</summary>
        private NumericalEditText AutoSteerMaxSteeringAngleOnWorkingEditText { get; set; }
        /// <summary> AutoSteerParamPGainHighEditTextを格納します。</summary>
        private NumericalEditText AutoSteerParamPGainHighEditText { get; set; }
        /// <summary> AutoSteerParamPGainEditTextを格納します。</summary>
        private NumericalEditText AutoSteerParamPGainEditText { get; set; }
        /// <summary> AutoSteerParamIGainHighEditTextを格納します。</summary>
        private NumericalEditText AutoSteerParamIGainHighEditText { get; set; }
        /// <summary> AutoSteerParamIGainEditTextを格納します。</summary>
        private NumericalEditText AutoSteerParamIGainEditText { get; set; }
        /// <summary> AutoSteerParamDGainEditTextを格納します。</summary>
        private NumericalEditText AutoSteerParamDGainEditText { get; set; }

        /// <summary> AutoSteerPGainHighSeekbarを格納します。</summary>
        private SeekBar AutoSteerPGainHighSeekbar { get; set; }
        /// <summary> AutoSteerPGainSeekbarを格納します。</summary>
        private SeekBar AutoSteerPGainSeekbar { get; set; }
        /// <summary> AutoSteerIGainHighSeekbarを格納します。</summary>
        private SeekBar AutoSteerIGainHighSeekbar { get; set; }
        /// <summary> AutoSteerIGainSeekbarを格納します。</summary>
        private SeekBar AutoSteerIGainSeekbar { get; set; }
        /// <summary> AutoSteerDGainSeekbarを格納します。</summary>
        private SeekBar AutoSteerDGainSeekbar { get; set; }

        /// <summary> AutoSteerPGainHighIncreaseを格納します。</summary>
        private ImageView AutoSteerPGainHighIncrease { get; set; }
        /// <summary> AutoSteerPGainHighDecreaseを格納します。</summary>
        private ImageView AutoSteerPGainHighDecrease { get; set; }
        /// <summary> AutoSteerPGainIncreaseを格納します。</summary>
        private ImageView AutoSteerPGainIncrease { get; set; }
        /// <summary> AutoSteerPGainDecreaseを格納します。</summary>
        private ImageView AutoSteerPGainDecrease { get; set; }
        /// <summary> AutoSteerIGainHighIncreaseを格納します。</summary>
        private ImageView AutoSteerIGainHighIncrease { get; set; }
        /// <summary> AutoSteerIGainHighDecreaseを格納します。</summary>
        private ImageView AutoSteerIGainHighDecrease { get; set; }
        /// <summary> AutoSteerIGainIncreaseを格納します。</summary>
        private ImageView AutoSteerIGainIncrease { get; set; }
        /// <summary> AutoSteerIGainDecreaseを格納します。</summary>
        private ImageView AutoSteerIGainDecrease { get; set; }
        /// <summary> AutoSteerDGainIncreaseを格納します。</summary>
        private ImageView AutoSteerDGainIncrease { get; set; }
        /// <summary> AutoSteerDGainDecreaseを格納します。</summary>
        private ImageView AutoSteerDGainDecrease { get; set; }

        /// <summary> AutoSteerForecastingTimeEditTextを格納します。</summary>
        private NumericalEditText AutoSteerForecastingTimeEditText { get; set; }
        /// <summary> AutoSteerDeadZoneEditTextを格納します。</summary>
        private NumericalEditText AutoSteerDeadZoneEditText { get; set; }
        /// <summary> AutoSteerCenterOffsetEditTextを格納します。</summary>
        private ExtendedEditText AutoSteerCenterOffsetEditText { get; set; }

        /// <summary> SettingAutoSteerKeyaOverrideThresholdLayoutを格納します。</summary>
        private RelativeLayout SettingAutoSteerKeyaOverrideThresholdLayout { get; set; }
        /// <summary> AutoSteerKeyaOverrideThresholdEditTextを格納します。</summary>
        private NumericalEditText AutoSteerKeyaOverrideThresholdEditText { get; set; }
        /// <summary> AutoSteerKeyaOverrideThresholdSeekbarを格納します。</summary>
        private SeekBar AutoSteerKeyaOverrideThresholdSeekbar { get; set; }
        /// <summary> AutoSteerKeyaOverrideThresholdIncreaseを格納します。</summary>
        private ImageView AutoSteerKeyaOverrideThresholdIncrease { get; set; }
        /// <summary> AutoSteerKeyaOverrideThresholdDecreaseを格納します。</summary>
        private ImageView AutoSteerKeyaOverrideThresholdDecrease { get; set; }

        /// <summary> SettingAutoSteerHxgnOverrideThresholdLayoutを格納します。</summary>
        private RelativeLayout SettingAutoSteerHxgnOverrideThresholdLayout { get; set; }
        /// <summary> AutoSteerHxgnOverrideThresholdEditTextを格納します。</summary>
        private NumericalEditText AutoSteerHxgnOverrideThresholdEditText { get; set; }
        /// <summary> AutoSteerHxgnOverrideThresholdSeekbarを格納します。</summary>
        private SeekBar AutoSteerHxgnOverrideThresholdSeekbar { get; set; }
        /// <summary> AutoSteerHxgnOverrideThresholdIncreaseを格納します。</summary>
        private ImageView AutoSteerHxgnOverrideThresholdIncrease { get; set; }
        /// <summary> AutoSteerHxgnOverrideThresholdDecreaseを格納します。</summary>
        private ImageView AutoSteerHxgnOverrideThresholdDecrease { get; set; }

        /// <summary> AutoSteerHxgnMotorGainLayoutを格納します。</summary>
        private RelativeLayout AutoSteerHxgnMotorGainLayout { get; set; }
        /// <summary> AutoSteerHxgnMotorGainRadioGroupを格納します。</summary>
        private RadioGroup AutoSteerHxgnMotorGainRadioGroup { get; set; }
        /// <summary> AutoSteerHxgnMotorGainLowを格納します。</summary>
        private RadioButton AutoSteerHxgnMotorGainLow { get; set; }
        /// <summary> AutoSteerHxgnMotorGainNormalを格納します。</summary>
        private RadioButton AutoSteerHxgnMotorGainNormal { get; set; }
        /// <summary> AutoSteerHxgnMotorGainHighを格納します。</summary>
        private RadioButton AutoSteerHxgnMotorGainHigh { get; set; }

        /// <summary> AutoSteerVariableRateParamsSwitchを格納します。</summary>
        private SwitchCompat AutoSteerVariableRateParamsSwitch { get; set; }

        /// <summary> AutoSteerTurningRadiusTitleを格納します。</summary>
        private TextView AutoSteerTurningRadiusTitle { get; set; }
        /// <summary> AutoSteerTurningRadiusEditTextを格納します。</summary>
        private NumericalEditText AutoSteerTurningRadiusEditText { get; set; }
        /// <summary> AutoSteerTurningSkipPathTitleを格納します。</summary>
        private TextView AutoSteerTurningSkipPathTitle { get; set; }
        /// <summary> AutoSteerTurningSkipPathEditTextを格納します。</summary>
        private NumericalEditText AutoSteerTurningSkipPathEditText { get; set; }

        /// <summary> AutoSteerTurningGainLayoutを格納します。</summary>
        private RelativeLayout AutoSteerTurningGainLayout { get; set; }
        /// <summary> AutoSteerTurningGainEditTextを格納します。</summary>
        private NumericalEditText AutoSteerTurningGainEditText { get; set; }
        /// <summary> AutoSteerTurningGainSeekbarを格納します。</summary>
        private SeekBar AutoSteerTurningGainSeekbar { get; set; }
        /// <summary> AutoSteerTurningGainIncreaseを格納します。</summary>
        private ImageView AutoSteerTurningGainIncrease { get; set; }
        /// <summary> AutoSteerTurningGainDecreaseを格納します。</summary>
        private ImageView AutoSteerTurningGainDecrease { get; set; }

        #region オプション
        /// <summary> SettingAutoSteerOptionLayoutを格納します。</summary>
        private LinearLayout SettingAutoSteerOptionLayout { get; set; }
        /// <summary> AutoSteerCenterAutoSetAtStartedを格納します。</summary>
        private SwitchCompat AutoSteerCenterAutoSetAtStarted { get; set; }
        /// <summary> AutoSteerCenterAutoAdjustmentSwitchを格納します。</summary>
        private SwitchCompat AutoSteerCenterAutoAdjustmentSwitch { get; set; }
        /// <summary> AutoSteerCenterCalButtonを格納します。</summary>
        private Button AutoSteerCenterCalButton { get; set; }
        /// <summary> AutoSteerMaxSteeringAngleAutoAdjustmentを格納します。</summary>
        private SwitchCompat AutoSteerMaxSteeringAngleAutoAdjustment { get; set; }
        /// <summary> AutoSteerResetInternalParamsButtonを格納します。</summary>
        private Button AutoSteerResetInternalParamsButton { get; set; }
        /// <summary> AutoSteerSetDefaultValueButtonを格納します。</summary>
        private Button AutoSteerSetDefaultValueButton { get; set; }
        /// <summary> AutoSteerTuningTipsButtonを格納します。</summary>
        private Button AutoSteerTuningTipsButton { get; set; }
        /// <summary> AutoSteerFaqButtonを格納します。</summary>
        private Button AutoSteerFaqButton { get; set; }
        /// <summary> AutoSteerVersionHistoryImageViewを格納します。</summary>
        private ImageView AutoSteerVersionHistoryImageView { get; set; }
        #endregion

        #endregion

        /// <summary> スライダー操作時フィードバックの防止フラグを取得または設定します。</summary>
        private bool AutoSteerSeekbarPreventFeedback { get; set; }

        #region スピナー選択値記憶変数 
        /// <summary> AutoDriveModuleVersionSpinner選択肢を記憶する変数を取得または設定します。</summary>
        private int AutoDriveModuleVersionSpinnerCheckedItemId { get; set; }
        /// <summary> AutoSteerTypeSpinner選択肢を記憶する変数を取得・設定します。</summary>
        private int AutoSteerTypeSpinnerCheckedItemId { get; set; }
        /// <summary> AutoSteerControlTypeSpinner選択肢を記憶する変数を取得・設定します。</summary>
        private int AutoSteerControlTypeSpinnerCheckedItemId { get; set; }
        /// <summary> AutoSteerRefPointTypeSpinner選択肢を記憶する変数を取得・設定します。</summary>
        private int AutoSteerRefPointTypeSpinnerCheckedItemId { get; set; }
        #endregion

        #endregion

        #endregion

        #region 内部メソッド

        /// <summary>
        /// AutoSteer関連コントロールの初期化処理
        /// </summary>
        private void InitAutoSteerView()
        {
            #region レイアウト・コントロール
            // Every lookup below searches only inside this scroll view, so each id must belong to
            // a view in its hierarchy. FindViewById returns null for an id it cannot find there,
            // and the following lines that set Unit, MinValue or MaxValue, or subscribe Click on
            // that result, would then throw a NullReferenceException during initialization.
            ScrollView viewFlipper = ViewFlipperAutoSteer;

            // The surrounding layout is found by the id AutoSteerModuleVersion, which differs from
            // the property name, and is stored next to the spinner it contains.
            this.AutoDriveModuleVersionLayout = viewFlipper.FindViewById<RelativeLayout>(Resource.Id.AutoSteerModuleVersion);
            // This spinner's ItemSelected handler is not subscribed here;
            // EnableAutoSteerEventHandler adds it first among the four spinners.
            this.AutoDriveModuleVersionSpinner = viewFlipper.FindViewById<Spinner>(Resource.Id.AutoDriveModuleVersionSpinner);

            // The steering motor type row keeps both its surrounding layout and its spinner as
            // properties, like the module version row above.
            this.AutoSteerTypeLayout = viewFlipper.FindViewById<RelativeLayout>(Resource.Id.AutoSteerType);
            // The spinner's selection handler AutoSteer_TypeSpinner_ItemSelected is attached later
            // in EnableAutoSteerEventHandler, so selections made before that call run no handler
            // added in this file.
            this.AutoSteerTypeSpinner = viewFlipper.FindViewById<Spinner>(Resource.Id.AutoSteerTypeSpinner);

            // The control type row follows the same layout-plus-spinner pairing as the two rows
            // above.
            this.AutoSteerControlTypeLayout = viewFlipper.FindViewById<RelativeLayout>(Resource.Id.AutoSteerControlType);
            // Like the other spinners, this one gets only a lookup here; its item labels are read
            // further down from string resources, and its ItemSelected handler is attached later.
            this.AutoSteerControlTypeSpinner = viewFlipper.FindViewById<Spinner>(Resource.Id.AutoSteerControlTypeSpinner);
            // Unlike the three spinners above, the reference point spinner is looked up by an id
            // without a Spinner suffix, and no surrounding layout is stored for it.
            this.AutoSteerRefPointTypeSpinner = viewFlipper.FindViewById<Spinner>(Resource.Id.AutoSteerRefPointType);

            // The wheel base field and the sight point offset field below go through the same
            // three steps: unit label, lower bound, then upper bound.
            this.AutoSteerWheelBaseEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerWheelBaseEditText);
            // The unit text comes from the width-and-interval setting, so this field is labelled
            // with the same unit as the other width and interval values.
            this.AutoSteerWheelBaseEditText.Unit = this.NaviService.NaviSettings.WidthAndIntervalUnitText;
            // The lower bound passes 0.1 through GetWidthAndIntervalFrom, the same method used for
            // the upper bound, and narrows the double result to float. Both limits are therefore
            // expressed in whatever that method returns, not as raw constants.
            this.AutoSteerWheelBaseEditText.MinValue = (float)this.NaviService.NaviSettings.GetWidthAndIntervalFrom(0.1);
            // The upper bound runs the AutoSteerMaxWheelBaseValue constant through the same
            // conversion, so changing that constant moves this limit without touching the field
            // itself.
            this.AutoSteerWheelBaseEditText.MaxValue = (float)this.NaviService.NaviSettings.GetWidthAndIntervalFrom(AutoSteerMaxWheelBaseValue);
            // The sight point offset field is configured like the wheel base field, with the same
            // unit text and the same 0.1 input for its lower bound.
            this.AutoSteerSightPointOffsetEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerSightPointOffsetEditText);
            this.AutoSteerSightPointOffsetEditText.Unit = this.NaviService.NaviSettings.WidthAndIntervalUnitText;
            // The lower bound matches the wheel base lower bound exactly, because both are
            // converted from 0.1.
            this.AutoSteerSightPointOffsetEditText.MinValue = (float)this.NaviService.NaviSettings.GetWidthAndIntervalFrom(0.1);
            // Its upper bound comes from AutoSteerMaxSightPointOffsetValue rather than from the
            // wheel base constant.
            this.AutoSteerSightPointOffsetEditText.MaxValue = (float)this.NaviService.NaviSettings.GetWidthAndIntervalFrom(AutoSteerMaxSightPointOffsetValue);
            // The maximum working steering angle gets fixed numeric bounds and no unit text, so,
            // unlike the two fields above, its limits do not follow the width-and-interval unit
            // setting.
            this.AutoSteerMaxSteeringAngleOnWorkingEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerMaxSteeringAngleOnWorkingEditText);
            // The range is symmetric around zero. A typed 95 lies above MaxValue and -95 lies
            // below MinValue, while negative angles such as -30 are inside the range.
            this.AutoSteerMaxSteeringAngleOnWorkingEditText.MinValue = -90f;
            // With MinValue -90 and MaxValue 90 the range spans 180, and 0 sits in the middle.
            this.AutoSteerMaxSteeringAngleOnWorkingEditText.MaxValue = 90f;
            // The five gain fields starting here get neither unit text nor bounds in this method.
            // EnableAutoSteerEventHandler connects them to
            // AutoSteer_EditTextForSeekbar_AfterTextChanged instead of the plain numeric handler,
            // which is the same handler used for the two override threshold fields and the turning
            // gain field.
            this.AutoSteerParamPGainHighEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerParamPGainHighEditText);
            this.AutoSteerParamPGainEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerParamPGainEditText);
            this.AutoSteerParamIGainHighEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerParamIGainHighEditText);
            this.AutoSteerParamIGainEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerParamIGainEditText);
            // The D gain has only this single field, and only one seekbar and one
            // increase/decrease pair further down.
            this.AutoSteerParamDGainEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerParamDGainEditText);

            // No range is set on the seekbars here. In EnableAutoSteerEventHandler each one is
            // subscribed to StopTrackingTouch alone, so AutoSteerSeekBarStopTrackingTouch runs
            // when a drag ends, not on every progress step.
            this.AutoSteerPGainHighSeekbar = viewFlipper.FindViewById<SeekBar>(Resource.Id.AutoSteerPGainHighSeekbar);
            this.AutoSteerPGainSeekbar = viewFlipper.FindViewById<SeekBar>(Resource.Id.AutoSteerPGainSeekbar);
            this.AutoSteerIGainHighSeekbar = viewFlipper.FindViewById<SeekBar>(Resource.Id.AutoSteerIGainHighSeekbar);
            this.AutoSteerIGainSeekbar = viewFlipper.FindViewById<SeekBar>(Resource.Id.AutoSteerIGainSeekbar);
            // The D gain seekbar is the last of the five gain seekbars. The override threshold and
            // turning gain seekbars come later in their own groups but get the same
            // StopTrackingTouch handler.
            this.AutoSteerDGainSeekbar = viewFlipper.FindViewById<SeekBar>(Resource.Id.AutoSteerDGainSeekbar);
            // Every increase and decrease image below is subscribed to the one handler
            // AutoSteerInDecreaseSeekbar. Whatever differs between them, such as which value
            // changes and in which direction, therefore has to be taken from the sender argument.
            this.AutoSteerPGainHighIncrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerPGainHighIncrease);
            // These Click subscriptions are made here, not in EnableAutoSteerEventHandler, so they
            // are active as soon as initialization finishes. Because += adds a new subscription
            // each time, running InitAutoSteerView twice on the same views would run the handler
            // twice per tap.
            this.AutoSteerPGainHighIncrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerPGainHighDecrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerPGainHighDecrease);
            // The decrease image shares the handler with the increase image above, so direction
            // cannot come from the handler identity.
            this.AutoSteerPGainHighDecrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            // The normal P gain buttons are wired exactly like the High pair above.
            this.AutoSteerPGainIncrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerPGainIncrease);
            this.AutoSteerPGainIncrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerPGainDecrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerPGainDecrease);
            this.AutoSteerPGainDecrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerIGainHighIncrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerIGainHighIncrease);
            this.AutoSteerIGainHighIncrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerIGainHighDecrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerIGainHighDecrease);
            this.AutoSteerIGainHighDecrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerIGainIncrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerIGainIncrease);
            this.AutoSteerIGainIncrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerIGainDecrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerIGainDecrease);
            this.AutoSteerIGainDecrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerDGainIncrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerDGainIncrease);
            this.AutoSteerDGainIncrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerDGainDecrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerDGainDecrease);
            this.AutoSteerDGainDecrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);

            // The forecasting time field gets fixed bounds and no unit text.
            this.AutoSteerForecastingTimeEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerForecastingTimeEditText);
            // Zero is the lowest bound, so a typed -0.5 lies below the range while 0 itself is
            // allowed.
            this.AutoSteerForecastingTimeEditText.MinValue = 0.0f;
            // With 5.0 as the upper bound, a value such as 2.5 is inside the range and 6 lies
            // above it.
            this.AutoSteerForecastingTimeEditText.MaxValue = 5.0f;
            // The dead zone bounds are fixed and symmetric, with no unit text.
            this.AutoSteerDeadZoneEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerDeadZoneEditText);
            // The lower bound is -12.0 and the upper bound below is 12.0, a span of 24. For
            // example, -12.5 falls outside the range and -3 falls inside it.
            this.AutoSteerDeadZoneEditText.MinValue = -12.0f;
            this.AutoSteerDeadZoneEditText.MaxValue = 12.0f;
            // The center offset uses ExtendedEditText rather than NumericalEditText and gets no
            // bounds here. EnableAutoSteerEventHandler gives it a handler taking
            // AfterTextChangedEventArgs, unlike the numeric fields, whose handlers take
            // System.EventArgs.
            this.AutoSteerCenterOffsetEditText = viewFlipper.FindViewById<ExtendedEditText>(Resource.Id.AutoSteerCenterOffsetEditText);
            // The Keya override threshold group is a stored layout plus a field, a seekbar and an
            // increase/decrease pair, the same arrangement as the gains with the surrounding
            // layout kept as well.
            this.SettingAutoSteerKeyaOverrideThresholdLayout = viewFlipper.FindViewById<RelativeLayout>(Resource.Id.SettingAutoSteerKeyaOverrideThresholdLayout);
            // The threshold field gets no bounds here. It is later bound to the seekbar-linked
            // text handler, like the gain fields.
            this.AutoSteerKeyaOverrideThresholdEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerKeyaOverrideThresholdEditText);
            // Its seekbar later gets the shared StopTrackingTouch handler.
            this.AutoSteerKeyaOverrideThresholdSeekbar = viewFlipper.FindViewById<SeekBar>(Resource.Id.AutoSteerKeyaOverrideThresholdSeekbar);
            // The Keya threshold buttons feed the shared AutoSteerInDecreaseSeekbar handler, like
            // the gain buttons.
            this.AutoSteerKeyaOverrideThresholdIncrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerKeyaOverrideThresholdIncrease);
            this.AutoSteerKeyaOverrideThresholdIncrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerKeyaOverrideThresholdDecrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerKeyaOverrideThresholdDecrease);
            this.AutoSteerKeyaOverrideThresholdDecrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);

            // The Hxgn override threshold group is set up like the Keya group above, with its own
            // layout, field, seekbar and buttons.
            this.SettingAutoSteerHxgnOverrideThresholdLayout = viewFlipper.FindViewById<RelativeLayout>(Resource.Id.SettingAutoSteerHxgnOverrideThresholdLayout);
            // No bounds or unit are set for this field here, the same as for the Keya threshold
            // field.
            this.AutoSteerHxgnOverrideThresholdEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerHxgnOverrideThresholdEditText);
            this.AutoSteerHxgnOverrideThresholdSeekbar = viewFlipper.FindViewById<SeekBar>(Resource.Id.AutoSteerHxgnOverrideThresholdSeekbar);
            // Both Hxgn threshold buttons also go to the shared handler.
            this.AutoSteerHxgnOverrideThresholdIncrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerHxgnOverrideThresholdIncrease);
            this.AutoSteerHxgnOverrideThresholdIncrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerHxgnOverrideThresholdDecrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerHxgnOverrideThresholdDecrease);
            this.AutoSteerHxgnOverrideThresholdDecrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);

            // The motor gain choice is made through a radio group with three buttons.
            // EnableAutoSteerEventHandler subscribes to the group's CheckedChange rather than to
            // the individual buttons, so a change is reported once, through the group.
            this.AutoSteerHxgnMotorGainLayout = viewFlipper.FindViewById<RelativeLayout>(Resource.Id.AutoSteerHxgnMotorGainLayout);
            this.AutoSteerHxgnMotorGainRadioGroup = viewFlipper.FindViewById<RadioGroup>(Resource.Id.AutoSteerHxgnMotorGainRadioGroup);
            // The Low, Normal and High buttons are stored individually alongside the group; none
            // of them gets its own handler here.
            this.AutoSteerHxgnMotorGainLow = viewFlipper.FindViewById<RadioButton>(Resource.Id.AutoSteerHxgnMotorGainLow);
            this.AutoSteerHxgnMotorGainNormal = viewFlipper.FindViewById<RadioButton>(Resource.Id.AutoSteerHxgnMotorGainNormal);
            this.AutoSteerHxgnMotorGainHigh = viewFlipper.FindViewById<RadioButton>(Resource.Id.AutoSteerHxgnMotorGainHigh);

            // The variable-rate parameters switch gets only a lookup here; its CheckedChange
            // handler is attached in EnableAutoSteerEventHandler.
            this.AutoSteerVariableRateParamsSwitch = viewFlipper.FindViewById<SwitchCompat>(Resource.Id.AutoSteerVariableRateParamsSwitch);
            // The turning radius and skip path titles are kept as TextView properties next to
            // their fields.
            this.AutoSteerTurningRadiusTitle = viewFlipper.FindViewById<TextView>(Resource.Id.AutoSteerTurningRadiusTitle);
            this.AutoSteerTurningRadiusEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerTurningRadiusEditText);
            // The turning radius field takes the width-and-interval unit text but, unlike the
            // wheel base and sight point offset fields, gets no MinValue or MaxValue here.
            this.AutoSteerTurningRadiusEditText.Unit = this.NaviService.NaviSettings.WidthAndIntervalUnitText; 
            this.AutoSteerTurningSkipPathTitle = viewFlipper.FindViewById<TextView>(Resource.Id.AutoSteerTurningSkipPathTitle);
            // The skip path field gets neither unit text nor bounds. It is later attached to the
            // plain numeric text handler, not the seekbar-linked one.
            this.AutoSteerTurningSkipPathEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerTurningSkipPathEditText);

            // The turning gain group follows the layout, field, seekbar and increase/decrease
            // arrangement of the override thresholds.
            this.AutoSteerTurningGainLayout = viewFlipper.FindViewById<RelativeLayout>(Resource.Id.AutoSteerTurningGainLayout);
            // Its text changes later go to the seekbar-linked handler, and its seekbar goes to the
            // shared StopTrackingTouch handler.
            this.AutoSteerTurningGainEditText = viewFlipper.FindViewById<NumericalEditText>(Resource.Id.AutoSteerTurningGainEditText);
            this.AutoSteerTurningGainSeekbar = viewFlipper.FindViewById<SeekBar>(Resource.Id.AutoSteerTurningGainSeekbar);
            // The turning gain buttons also go to AutoSteerInDecreaseSeekbar, making eight button
            // pairs in all that share that one handler.
            this.AutoSteerTurningGainIncrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerTurningGainIncrease);
            this.AutoSteerTurningGainIncrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);
            this.AutoSteerTurningGainDecrease = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerTurningGainDecrease);
            this.AutoSteerTurningGainDecrease.Click += new EventHandler(this.AutoSteerInDecreaseSeekbar);

            #region オプション

            // The option section is a LinearLayout, unlike the RelativeLayout rows above, and
            // holds the switches and buttons that follow.
            this.SettingAutoSteerOptionLayout = viewFlipper.FindViewById<LinearLayout>(Resource.Id.SettingAutoSteerOptionLayout);
            // The two steering-center switches get their CheckedChange handlers in
            // EnableAutoSteerEventHandler, where the auto-adjustment switch is subscribed before
            // the set-at-start switch.
            this.AutoSteerCenterAutoSetAtStarted = viewFlipper.FindViewById<SwitchCompat>(Resource.Id.AutoSteerCenterAutoSetAtStarted);
            this.AutoSteerCenterAutoAdjustmentSwitch = viewFlipper.FindViewById<SwitchCompat>(Resource.Id.AutoSteerCenterAutoAdjustmentSwitch);
            // Unlike the switches, the option buttons get their Click handlers here, immediately,
            // and each goes to its own dedicated method rather than to a shared one.
            this.AutoSteerCenterCalButton = viewFlipper.FindViewById<Button>(Resource.Id.AutoSteerCenterCalButton);
            this.AutoSteerCenterCalButton.Click += new EventHandler(this.AutoSteer_CenterCalButton_Click);

            // The max steering angle auto-adjustment switch gets its CheckedChange handler later,
            // along with the other switches.
            this.AutoSteerMaxSteeringAngleAutoAdjustment = viewFlipper.FindViewById<SwitchCompat>(Resource.Id.AutoSteerMaxSteeringAngleAutoAdjustment);
            // The reset-internal-parameters button and the set-default-value button below each go
            // to a separate click method, so each press runs only its own handler.
            this.AutoSteerResetInternalParamsButton = viewFlipper.FindViewById<Button>(Resource.Id.AutoSteerResetInternalParamsButton);
            this.AutoSteerResetInternalParamsButton.Click += new EventHandler(this.AutoSteer_ResetInternalParamsButton_Click);
            this.AutoSteerSetDefaultValueButton = viewFlipper.FindViewById<Button>(Resource.Id.AutoSteerSetDefaultValueButton);
            this.AutoSteerSetDefaultValueButton.Click += new EventHandler(this.AutoSteer_SetDefaultButton_Click);

            // The tuning tips and FAQ buttons are each wired to their own click method.
            this.AutoSteerTuningTipsButton = viewFlipper.FindViewById<Button>(Resource.Id.AutoSteerTuningTipsButton);
            this.AutoSteerTuningTipsButton.Click += new EventHandler(this.AutoSteer_TuningTipsButton_Click);
            this.AutoSteerFaqButton = viewFlipper.FindViewById<Button>(Resource.Id.AutoSteerFaqButton);
            this.AutoSteerFaqButton.Click += new EventHandler(this.AutoSteer_FaqButton_Click);
            // The version history control is an ImageView, not a Button, yet it is wired through
            // Click the same way, to a method named as a button handler.
            this.AutoSteerVersionHistoryImageView = viewFlipper.FindViewById<ImageView>(Resource.Id.AutoSteerVersionHistoryImageView);
            this.AutoSteerVersionHistoryImageView.Click += new EventHandler(this.AutoSteer_VersionHistoryButton_Click);
            #endregion
            #endregion

            #region 文字列の取得
            // AutoDrive － AutoDriveモジュールバージョン > "20221110s"
            this.AutoDriveModuleVersionSpinnerSelectPattern20221110s = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerModuleVersion20221110s);
            // AutoDrive － AutoDriveモジュールバージョン > "20221111b"
            this.AutoDriveModuleVersionSpinnerSelectPattern20221111b = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerModuleVersion20221111b);
            
            // AutoDrive － 操舵モーターメーカー > "設定なし"
            this.AutoSteerTypeSpinnerSelectPatternNone = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerTypeNone);
            // AutoDrive － 操舵モーターメーカー > "Hexagon"
            this.AutoSteerTypeSpinnerSelectPatternHexagon = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerTypeHexagon);
            // AutoDrive － 操舵モーターメーカー > "Keya Rev.A"
            this.AutoSteerTypeSpinnerSelectPatternKeyaRevA = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerTypeKeyaRevA);
            // AutoDrive － 操舵モーターメーカー > "Keya Rev.B"
            this.AutoSteerTypeSpinnerSelectPatternKeyaRevB = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerTypeKeyaRevB);
            // AutoDrive － 操舵モーターメーカー > "ISOダンフォス"
            this.AutoSteerTypeSpinnerSelectPatternIsoDanfoss = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerTypeIsoDanfoss);
            // AutoDrive － 操舵モーターメーカー > "MAM"
            this.AutoSteerTypeSpinnerSelectPatternMam = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerTypeMam);

            // AutoDrive － aid_ConfigParam_AutoSteerControlTypeフラグ > "操舵角ベース"
            this.AutoSteerControlTypeSpinnerSelectPatternSteerAngleBase = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerControlTypeSteerAngleBase);
            // AutoDrive － aid_ConfigParam_AutoSteerControlTypeフラグ > "ジャイロフィードバック"
            this.AutoSteerControlTypeSpinnerSelectPatternGyroFeedback = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerControlTypeGyroFeedback);

            // AutoDrive － 制御基準ポイント > "トラクター"
            this.AutoSteerRefPointTypeSpinnerSelectPatternTractor = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerRefPointTypeTractor);
            // AutoDrive － 制御基準ポイント > "機器"
            this.AutoSteerRefPointTypeSpinnerSelectPatternImplement = this.NaviFormActivity.GetString(Resource.String.GeneralSettingAutoSteerRefPointTypeImplement);
            #endregion
        }

        /// <summary>
        /// イベントハンドラを有効にする
        /// </summary>
        private void EnableAutoSteerEventHandler()
        {
            // AutoDriveモジュール バージョン
            this.AutoDriveModuleVersionSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(this.AutoSteer_ModuleVersionSpinner_ItemSelected);
            
            // The motor type, control type and reference point spinners get their ItemSelected
            // handlers after the module version spinner. Android may raise ItemSelected for a
            // spinner's current selection after layout, even without a user tap, so these handlers
            // can run once right after they are subscribed.
            this.AutoSteerTypeSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(this.AutoSteer_TypeSpinner_ItemSelected);
            // The control type spinner gets its own handler, separate from the motor type handler,
            // so a change to one spinner does not run the other's handler.
            this.AutoSteerControlTypeSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(this.AutoSteer_ControlTypeSpinner_ItemSelected);
            // The reference point spinner is subscribed last of the four. It has no stored
            // surrounding layout, unlike the spinners above.
            this.AutoSteerRefPointTypeSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(this.AutoSteer_RefPointTypeSpinner_ItemSelected);
            // AutoSteerWheelBaseEditText
            this.AutoSteerWheelBaseEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_NumericalEditText_AfterTextChanged);
            // AutoSteerSightPointOffsetEditText
            this.AutoSteerSightPointOffsetEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_NumericalEditText_AfterTextChanged);
            // AutoSteerMaxSteeringAngleOnWorkingEditText
            this.AutoSteerMaxSteeringAngleOnWorkingEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_NumericalEditText_AfterTextChanged);
            // AutoSteerForecastingTimeEditText
            this.AutoSteerForecastingTimeEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_NumericalEditText_AfterTextChanged);
            // AutoSteerDeadZoneEditText
            this.AutoSteerDeadZoneEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_NumericalEditText_AfterTextChanged);
            // AutoSteerCenterOffsetEditText
            this.AutoSteerCenterOffsetEditText.AfterTextChanged += new EventHandler<AfterTextChangedEventArgs>(this.AutoSteer_EditText_AfterTextChanged);

            // AutoSteerParamPGainHighEditText
            this.AutoSteerParamPGainHighEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_EditTextForSeekbar_AfterTextChanged);
            // AutoSteerParamIGainHighEditText
            this.AutoSteerParamIGainHighEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_EditTextForSeekbar_AfterTextChanged);

            // AutoSteerParamPGainEditText
            this.AutoSteerParamPGainEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_EditTextForSeekbar_AfterTextChanged);
            // AutoSteerParamIGainEditText
            this.AutoSteerParamIGainEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_EditTextForSeekbar_AfterTextChanged);

            // AutoSteerParamDGainEditText
            this.AutoSteerParamDGainEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_EditTextForSeekbar_AfterTextChanged);
            // AutoSteerKeyaOverrideThresholdEditText
            this.AutoSteerKeyaOverrideThresholdEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_EditTextForSeekbar_AfterTextChanged);
            // AutoSteerHxgnOverrideThresholdEditText
            this.AutoSteerHxgnOverrideThresholdEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_EditTextForSeekbar_AfterTextChanged);
            // AutoSteerPGainHighSeekbar
            this.AutoSteerPGainHighSeekbar.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(AutoSteerSeekBarStopTrackingTouch);
            // AutoSteerPGainSeekbar
            this.AutoSteerPGainSeekbar.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(AutoSteerSeekBarStopTrackingTouch);
            // AutoSteerIGainHighSeekbar
            this.AutoSteerIGainHighSeekbar.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(AutoSteerSeekBarStopTrackingTouch);
            // AutoSteerIGainSeekbar
            this.AutoSteerIGainSeekbar.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(AutoSteerSeekBarStopTrackingTouch);
            // AutoSteerDGainSeekbar
            this.AutoSteerDGainSeekbar.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(AutoSteerSeekBarStopTrackingTouch);
            // AutoSteerKeyaOverrideThresholdSeekbar
            this.AutoSteerKeyaOverrideThresholdSeekbar.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(AutoSteerSeekBarStopTrackingTouch);
            // AutoSteerHxgnOverrideThresholdSeekbar
            this.AutoSteerHxgnOverrideThresholdSeekbar.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(AutoSteerSeekBarStopTrackingTouch);

            // AutoSteerHxgnMotorGainRadioGroup
            this.AutoSteerHxgnMotorGainRadioGroup.CheckedChange += new EventHandler<RadioGroup.CheckedChangeEventArgs>(AutoSteer_HxgnMotorGainRadioGroup_CheckedChange);
            // AutoSteerVariableRateParamsSwitch
            this.AutoSteerVariableRateParamsSwitch.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(AutoSteer_VariableRateParamSwitch_CheckedChange);

            // AutoSteerTurningRadiusEditText
            this.AutoSteerTurningRadiusEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_NumericalEditText_AfterTextChanged);
            // AutoSteerTurningSkipPathEditText
            this.AutoSteerTurningSkipPathEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_NumericalEditText_AfterTextChanged);
            // AutoSteerTurningGainEditText
            this.AutoSteerTurningGainEditText.AfterTextChanged += new EventHandler<System.EventArgs>(this.AutoSteer_EditTextForSeekbar_AfterTextChanged);
            // AutoSteerTurningGainSeekbar
            this.AutoSteerTurningGainSeekbar.StopTrackingTouch += new EventHandler<SeekBar.StopTrackingTouchEventArgs>(AutoSteerSeekBarStopTrackingTouch);

            // AutoSteerCenterAutoAdjustmentSwitch
            this.AutoSteerCenterAutoAdjustmentSwitch.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(AutoSteer_CenterAutoAdjustmentSwitch_CheckedChange);
            // AutoSteerCenterAutoSetAtStarted
            this.AutoSteerCenterAutoSetAtStarted.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(AutoSter_CenterAutoSetAtStartedSwitch_CheckedChange);
            // AutoSteerMaxSteeringAngleAutoAdjustment
            this.AutoSteerMaxSteeringAngleAutoAdjustment.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(AutoSteer_AutoSteerMaxSteeringAngleAutoAdjustmentSwitch_CheckedChange);
        }
        #endregion
    }
}
