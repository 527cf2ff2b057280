/*
 * Runs a step-by-step guided tour as a transparent overlay on the guidance screen. Start binds the
 * application, switches guidance to demo replay, shows the guidance form and moves to the first
 * step. Next increments CurrentStep, so the steps run in the declaration order of
 * CoachModeStepEnum. Each OnDraw dispatches on CurrentStep to a step method. That method sets
 * which coach buttons are visible, enables only the guidance controls the step teaches, frames the
 * target on every other draw and writes the step text into the activity's title and submit views.
 * The Drive step advances itself through a one-shot timer, and Finish and OnDetachedFromWindow
 * reset the step to zero.
 */
namespace Aid.AgriBusNavi
{
    using System;
    using Android.App;
    using Android.Widget;
    using Android.Content;
    using Android.Graphics;
    using Android.Text;
    using Android.Util;
    using Android.Views;
    using Android.Views.Animations;

    public class CoachModeView : View
    {
        /// <summary>
        /// CurrentStep holds these values as ints and Next adds one, so the tour order follows this
        /// declaration order: Prologue (1), ABButton (2), SlideButtonOff (3), SlideButtonOn (4),
        /// Epilogue (5), Drive (6), GnssStatsDetailDialog (7), GuidanceRefLineSettingDialog (8). A
        /// value with no case in OnDraw, including None, falls through and draws nothing.
        /// </summary>
        public enum CoachModeStepEnum
        {
            None,
            Prologue,                     // プロローグ.
            ABButton,                     // A-B.
            SlideButtonOff,               // LOC off.
            SlideButtonOn,                // LOC on.
            Epilogue,                     // エピローグ.
            Drive,                        // ドライブ.
            GnssStatsDetailDialog,        // GNSS状態.
            GuidanceRefLineSettingDialog, // 基準線設定ダイアログ.
            GuidanceTaskRecordSettingDialog,  // 記録設定ダイアログ.
            HelpDialog,                       // ヘルプダイアログ.
        }

        private AgriBusNaviApplication NaviApplication
        {
            get;
            set;
        }

        private AgriBusNaviService NaviService
        {
            get;
            set;
        }

        /// <summary>
        /// Static, so every instance shares it. While it is true, OnDraw returns at once, so no
        /// step draws, changes buttons or writes text. OnDetachedFromWindow clears it.
        /// </summary>
        public static bool DemoMode
        {
            get;
            set;
        }

        /// <summary>
        /// Index into CoachModeStepEnum, where 0 means no step. Next increments it, the Drive timer
        /// calls Next, Start calls Next only while it is below Prologue, and Finish and
        /// OnDetachedFromWindow set it back to 0.
        /// </summary>
        public int CurrentStep
        {
            get;
            set;
        }

        /// <summary>
        /// Decides whether the Next coach button is shown on the intermediate steps. Next clears
        /// it, and it is otherwise changed only through this public setter.
        /// </summary>
        public bool Done
        {
            get;
            set;
        }

        /// <summary>各ポペアップ・ボタンを囲む"枠"の色</summary>
        private Color BackgroundColor = Color.Argb(122, 33, 33, 33);

        /// <summary>枠を囲む楕円形の円弧の強さを示すX方向の半径</summary>
        private float BorderRadiusX = 10.0f;

        /// <summary>枠を囲む楕円形の円弧の強さを示すY方向の半径</summary>
        private float BorderRadiusY = 10.0f;

        /// <summary>
        /// Each step method that frames a target flips this after its check. The frame is drawn
        /// only when the flag was true, so it shows on every other draw and blinks as the view is
        /// redrawn.
        /// </summary>
        private bool BlinkBorder
        {
            get;
            set;
        }

        private Paint PaintBorder
        {
            get;
            set;
        }

        /// <summary>文字情報のペイント情報</summary>
        private TextPaint TextPaint
        {
            get;
            set;
        }

        /// <summary>タイマー.</summary>
        private System.Timers.Timer Timer
        {
            get;
            set;
        }

        /// <summary>タイマー設定済みフラグ.</summary>
        private bool IsSetTimer
        {
            get;
            set;
        }

        /// <summary>
        /// コンストラクタです.
        /// </summary>
        /// <param name="context">コンテキスト.</param>
        public CoachModeView(Context context) : base(context)
        {
            CurrentStep = 0;
            this.Initialize();
        }

        public CoachModeView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            CurrentStep = 0;
            this.Initialize();
        }

        public CoachModeView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            CurrentStep = 0;
            this.Initialize();
        }

        /// <summary>
        /// Builds the white 10-pixel stroke used for every target frame and a white monospace text
        /// paint. Each constructor calls this after zeroing CurrentStep, so a new view starts with
        /// no step.
        /// </summary>
        private void Initialize()
        {
            this.PaintBorder = new Paint();
            this.PaintBorder.SetARGB(255, 255, 255, 255);
            this.PaintBorder.SetStyle(Paint.Style.Stroke);
            this.PaintBorder.StrokeWidth = 10;

            this.TextPaint = new TextPaint();
            this.TextPaint.SetARGB(255, 255, 255, 255);
            this.TextPaint.SetStyle(Paint.Style.FillAndStroke);
            this.TextPaint.SetTypeface(Typeface.Monospace);
            this.TextPaint.StrokeWidth = 2;
            this.TextPaint.TextSize = 40;
        }

        /// <summary>
        /// 各viewに必要な文字情報を描画します.
        /// </summary>
        /// <param name="canvas">描画対象となるキャンパス.</param>
        protected override void OnDraw(Canvas canvas)
        {
            if (DemoMode)
            {
                return;
            }

            // NaviApplication is set only by Start, so Start must run before the first draw with
            // DemoMode off. OnDraw already runs on the UI thread, so Activity.RunOnUiThread
            // executes the action immediately, while the canvas belongs to this draw. If no
            // activity is attached, nothing is drawn.
            this.NaviApplication.NaviFormActivity?.RunOnUiThread(() =>
            {
                switch (this.CurrentStep)
                {
                    case (int)CoachModeStepEnum.None:
                        break;
                    // Only Prologue and Epilogue tint the whole canvas with the translucent dark
                    // background. The other steps leave the guidance screen visible and draw just
                    // a frame around their target.
                    case (int)CoachModeStepEnum.Prologue:
                        canvas.DrawColor(BackgroundColor);
                        this.Prologue(canvas);
                        break;
                    case (int)CoachModeStepEnum.GnssStatsDetailDialog:
                        this.GnssStatsDetailDialog((int)CoachModeStepEnum.GnssStatsDetailDialog, canvas);
                        break;
                    case (int)CoachModeStepEnum.SlideButtonOff:
                        this.SlideButton((int)CoachModeStepEnum.SlideButtonOff, canvas);
                        break;
                    case (int)CoachModeStepEnum.SlideButtonOn:
                        this.SlideButton((int)CoachModeStepEnum.SlideButtonOn, canvas);
                        break;
                    case (int)CoachModeStepEnum.ABButton:
                        this.ABButton((int)CoachModeStepEnum.ABButton, canvas);
                        break;
                    case (int)CoachModeStepEnum.Drive:
                        this.Drive((int)CoachModeStepEnum.Drive, canvas);
                        break;
                    case (int)CoachModeStepEnum.GuidanceRefLineSettingDialog:
                        this.GuidanceRefLineSettingDialog((int)CoachModeStepEnum.GuidanceRefLineSettingDialog, canvas);
                        break;
                    case (int)CoachModeStepEnum.Epilogue:
                        canvas.DrawColor(BackgroundColor);
                        this.Epilogue(canvas);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// GNSS状態 詳細ダイアログに対する文字情報の描画処理を行います.
        /// </summary>
        /// <param name="canvas">描画対象のキャンパス.</param>
        private void GnssStatsDetailDialog(int step, Canvas canvas)
        {
            // Both the activity and its light bar view are needed, because the frame below is
            // sized from the light bar's scale and dimensions.
            if (null == this.NaviApplication.NaviFormActivity)
            {
                return;
            }

            if (this.NaviApplication.NaviFormActivity.LightBarView == null)
            {
                return;
            }

            // Intermediate-step button pattern: Start and Complete are hidden, Finish is shown,
            // and Next appears only once Done is set. Every control passed to EnableButtons is
            // disabled here, so this step is read-only.
            this.VisibilityButtons(ViewStates.Gone, ViewStates.Gone, ViewStates.Visible, this.Done ? ViewStates.Visible : ViewStates.Gone);
            this.EnableButtons(false, false, false, false, false, false, false, false, false, false, false, false, false, false);

            if (true == this.BlinkBorder)
            {
                // The smaller of the two scale factors sizes the frame. Worked example with scale
                // 1.0: border is 260 + 20 = 280, so on a light bar 1920 pixels wide the frame
                // spans x 1640 to 1917, from y 3 to the light bar's height.
                var scale = Math.Min(this.NaviApplication.NaviFormActivity.LightBarView.ScaleWidth, this.NaviApplication.NaviFormActivity.LightBarView.ScaleHeight);
                var lightBarViewWidthPx = (int)(260 * scale);
                var space = (int)(20 * scale);

                // GNSS状態 詳細ダイアログの位置.
                int border = lightBarViewWidthPx + space;

                RectF rect = new RectF();
                // The light bar's own Width and Height are used directly as coordinates on this
                // view's canvas, with no screen offset, unlike SlideButton and ABButton.
                rect.Left = this.NaviApplication.NaviFormActivity.LightBarView.Width - border;
                rect.Top = 3;
                rect.Right = this.NaviApplication.NaviFormActivity.LightBarView.Width - 3;
                rect.Bottom = this.NaviApplication.NaviFormActivity.LightBarView.Height;

                // 枠線.
                canvas.DrawRoundRect(rect, this.BorderRadiusX, this.BorderRadiusY, this.PaintBorder);
            }
            this.BlinkBorder = !this.BlinkBorder;

            var message = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModeGnssStatsDetailDialogMessage);
            var title = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_title);
            var submit = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_submit);
            title.Text = message;
            // The submit view holds the body text during Prologue and Epilogue. Intermediate steps
            // clear it so only the title message shows.
            submit.Text = string.Empty;
        }

        /// <summary>
        /// スライドボタン(ロックオン/ロックオフ)の解説をガイダンス画面で行います.
        /// </summary>
        /// <param name="step">スライドボタン ロックオン/ロックオフ時のステップ数.</param>
        /// <param name="canvas">描画対象のキャンパス.</param>
        private void SlideButton(int step, Canvas canvas)
        {
            // One method serves both lock steps. The step argument only chooses the message, and
            // the framed button is the same in both.
            if (null == this.NaviApplication.NaviFormActivity)
            {
                return;
            }

            this.VisibilityButtons(ViewStates.Gone, ViewStates.Gone, ViewStates.Visible, this.Done ? ViewStates.Visible : ViewStates.Gone);
            this.EnableButtons(false, false, false, false, false, false, false, false, true, false, false, false, false, false);

            if (true == this.BlinkBorder)
            {
                int[] btnLoc = new int[2];
                int[] viewLoc = new int[2];
                // GetLocationOnScreen fills each array with screen x and y, so both the button and
                // this view are measured in the same space before the offset below.
                this.NaviApplication.NaviFormActivity.LocusFillButtonHandler.ImageButton.GetLocationOnScreen(btnLoc);
                this.GetLocationOnScreen(viewLoc);

                // Worked example: a button at screen (40, 600), sized 120 by 80, with this view at
                // screen (0, 50), gives 40, 600, 160, 680, which becomes 40, 550, 160, 630 after
                // the offset.
                RectF rect = new RectF();
                rect.Left = btnLoc[0];
                rect.Top = btnLoc[1];
                rect.Right = btnLoc[0] + this.NaviApplication.NaviFormActivity.LocusFillButtonHandler.ImageButton.Width;
                rect.Bottom = btnLoc[1] + this.NaviApplication.NaviFormActivity.LocusFillButtonHandler.ImageButton.Height;

                // センサボタンの座標はスクリーン座標なので、ビューの座標に合わせる.
                rect.Offset(-viewLoc[0], -viewLoc[1]);

                // 枠線.
                canvas.DrawRoundRect(rect, this.BorderRadiusX, this.BorderRadiusY, this.PaintBorder);
            }
            this.BlinkBorder = !this.BlinkBorder;

            // Any step other than SlideButtonOff, which here means SlideButtonOn, selects the
            // lock-on message.
            string message = this.NaviApplication.NaviFormActivity.GetString(step == (int)CoachModeStepEnum.SlideButtonOff ? Resource.String.CoachModeSlideOffMessage : Resource.String.CoachModeSlideOnMessage);
            var title = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_title);
            var submit = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_submit);
            title.Text = message;
            submit.Text = string.Empty;
        }

        /// <summary>
        /// AとBボタンの操作説明をガイダンス画面で行います.
        /// </summary>
        /// <param name="step">描画対象のステップ.</param>
        /// <param name="canvas">描画対象のキャンパス.</param>
        private void ABButton(int step, Canvas canvas)
        {
            if (null == this.NaviApplication.NaviFormActivity)
            {
                return;
            }
            if (null == this.NaviApplication.NaviFormActivity.GuidanceSetPointBButtonHandler)
            {
                return;
            }

            this.VisibilityButtons(ViewStates.Gone, ViewStates.Gone, ViewStates.Visible, this.Done ? ViewStates.Visible : ViewStates.Gone);
            // The third and fifth flags enable the B-point and A-point buttons, so the user can
            // set both points while this step is shown.
            this.EnableButtons(false, false, true, false, true, false, false, false, false, false, false, false, false, false);

            if (true == this.BlinkBorder)
            {
                RectF rect = new RectF();
                int[] btnLocB = new int[2];
                int[] btnLocA = new int[2];
                int[] viewLoc = new int[2];
                // btnLocB receives the A handler's button position and btnLocA the B handler's.
                // The frame therefore runs from the B button's top-left corner to the A button's
                // bottom-right corner, enclosing both when the B button lies above and to the left
                // of the A button.
                this.NaviApplication.NaviFormActivity.GuidanceSetPointAButtonHandler.ImageButton.GetLocationOnScreen(btnLocB);
                this.NaviApplication.NaviFormActivity.GuidanceSetPointBButtonHandler.ImageButton.GetLocationOnScreen(btnLocA);
                this.GetLocationOnScreen(viewLoc);

                rect.Left = btnLocA[0];
                rect.Top = btnLocA[1];
                rect.Right = btnLocB[0] + this.NaviApplication.NaviFormActivity.GuidanceSetPointAButtonHandler.ImageButton.Width;
                rect.Bottom = btnLocB[1] + this.NaviApplication.NaviFormActivity.GuidanceSetPointAButtonHandler.ImageButton.Height;

                // センサボタンの座標はスクリーン座標なので、ビューの座標に合わせる.
                rect.Offset(-viewLoc[0], -viewLoc[1]);

                // 枠線
                canvas.DrawRoundRect(rect, this.BorderRadiusX, this.BorderRadiusY, this.PaintBorder);
            }
            this.BlinkBorder = !this.BlinkBorder;

            string message = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModeABButtonMessage);
            var title = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_title);
            var submit = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_submit);
            title.Text = message;
            submit.Text = string.Empty;
        }

        /// <summary>
        /// 走行を促すメッセージビューを表示します.
        /// </summary>
        /// <param name="step">描画対象のステップ.</param>
        /// <param name="canvas">描画対象となるキャンパス.</param>
        private void Drive(int step, Canvas canvas)
        {
            if (null == this.NaviApplication.NaviFormActivity)
            {
                return;
            }
            if (null == this.NaviApplication.NaviFormActivity.LightBarView)
            {
                return;
            }

            // Arms a one-shot 5000 ms timer whose handler calls Next, moving the tour from Drive
            // to GnssStatsDetailDialog after five seconds. IsSetTimer stops repeated draws from
            // starting more timers until Next clears it.
            SetTimer(5000);

            this.VisibilityButtons(ViewStates.Gone, ViewStates.Gone, ViewStates.Visible, this.Done ? ViewStates.Visible : ViewStates.Gone);
            // Leaves the A-point and B-point buttons enabled, the same as the ABButton step.
            this.EnableButtons(false, false, true, false, true, false, false, false, false, false, false, false, false, false);

            if (true == this.BlinkBorder)
            {

                // Worked example with scale 1.25: border is 325 + 25 = 350, Left is (int)125 * 2 =
                // 250, Bottom is 125 and Right is the light bar width minus 350. Casting before
                // doubling rounds Left down to an even number, so scale 1.255 also gives 250.
                var scale = Math.Min(this.NaviApplication.NaviFormActivity.LightBarView.ScaleWidth, this.NaviApplication.NaviFormActivity.LightBarView.ScaleHeight);
                var lightBarViewWidthPx = (int)(260 * scale);
                var space = (int)(20 * scale);

                // ライトバービューの左上.
                int border = lightBarViewWidthPx + space;

                RectF rect = new RectF();
                rect.Left = (int)(200 * scale / 2) * 2;
                rect.Top = 3;
                rect.Right = this.NaviApplication.NaviFormActivity.LightBarView.Width - border;
                rect.Bottom = (int)(200 * scale / 2);

                // 枠線.
                canvas.DrawRoundRect(rect, this.BorderRadiusX, this.BorderRadiusY, this.PaintBorder);
            }
            this.BlinkBorder = !this.BlinkBorder;

            var message1 = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModeDriveMessage);
            var message2 = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModeDriveMessage2);
            var title = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_title);
            var submit = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_submit);
            // Both drive messages are joined with a newline, so the title shows two lines.
            title.Text = message1 + "\n" + message2;
            submit.Text = string.Empty;
        }

        /// <summary>
        /// 基準線設定ダイアログに対する文字情報の描画処理を行います.
        /// </summary>
        /// <param name="canvas">描画対象のキャンパス.</param>
        private void GuidanceRefLineSettingDialog(int step, Canvas canvas)
        {
            if (null == this.NaviApplication.NaviFormActivity)
            {
                return;
            }
            if (null == this.NaviApplication.NaviFormActivity.RefLineListButtonHandler)
            {
                return;
            }

            this.VisibilityButtons(ViewStates.Gone, ViewStates.Gone, ViewStates.Visible, this.Done ? ViewStates.Visible : ViewStates.Gone);
            // Only the eighth flag, the reference-line list button, stays enabled, so that button
            // is the one control the user can press in this step.
            this.EnableButtons(false, false, false, false, false, false, false, true, false, false, false, false, false, false);

            if (true == this.BlinkBorder)
            {
                RectF rect = new RectF();
                // Left, Top, Right and Bottom are positions within the button's parent, not screen
                // coordinates, and they go onto this canvas without any offset.
                rect.Left = this.NaviApplication.NaviFormActivity.RefLineListButtonHandler.ImageButton.Left;
                rect.Top = this.NaviApplication.NaviFormActivity.RefLineListButtonHandler.ImageButton.Top;
                rect.Right = this.NaviApplication.NaviFormActivity.RefLineListButtonHandler.ImageButton.Right;
                rect.Bottom = this.NaviApplication.NaviFormActivity.RefLineListButtonHandler.ImageButton.Bottom;

                // 枠線.
                canvas.DrawRoundRect(rect, this.BorderRadiusX, this.BorderRadiusY, this.PaintBorder);
            }
            this.BlinkBorder = !this.BlinkBorder;

            var message1 = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModeGuidanceRefLineSettingDialogMessage);
            var message2 = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModeGuidanceRefLineSettingDialogMessage2);
            var title = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_title);
            var submit = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_submit);
            title.Text = message1 + "\n" + message2;
            submit.Text = string.Empty;
        }

        /// <summary>
        /// プロローグメッセージビューを表示します.
        /// </summary>
        /// <param name="canvas">描画対象となるキャンパス.</param>
        private void Prologue(Canvas canvas)
        {
            if (null == this.NaviApplication.NaviFormActivity)
            {
                return;
            }

            // Shows only the Start and Finish buttons and disables every control. The welcome text
            // goes to the title and the prologue body to the submit view, and no frame is drawn.
            this.VisibilityButtons(ViewStates.Visible, ViewStates.Gone, ViewStates.Visible, ViewStates.Gone);
            this.EnableButtons(false, false, false, false, false, false, false, false, false, false, false, false, false, false);

            string message = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModePrologueMessage);
            string welcome = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModeWelcomeMessage);
            var title = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_title);
            var submit = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_submit);
            title.Text = welcome;
            submit.Text = message;
        }

        /// <summary>
        /// エピローグメッセージビューを表示します.
        /// </summary>
        /// <param name="canvas">描画対象となるキャンパス.</param>
        private void Epilogue(Canvas canvas)
        {
            if (null == this.NaviApplication.NaviFormActivity)
            {
                return;
            }

            // Only the Complete button is visible here, so the tour can no longer be advanced with
            // Next or left through Finish. The thank-you text is the title and the epilogue body
            // the submit text.
            this.VisibilityButtons(ViewStates.Gone, ViewStates.Visible, ViewStates.Gone, ViewStates.Gone);
            this.EnableButtons(false, false, false, false, false, false, false, false, false, false, false, false, false, false);

            string message = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModeEpilogueMessage1);
            string thankYou = this.NaviApplication.NaviFormActivity.GetString(Resource.String.CoachModeThankYouMessage);
            var title = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_title);
            var submit = this.NaviApplication.NaviFormActivity.FindViewById<TextView>(Resource.Id.coach_mode_submit);
            title.Text = thankYou;
            submit.Text = message;
        }

        public void Start(AgriBusNaviApplication naviApplication)
        {
            // Every later step, VisibilityButtons, EnableButtons and Finish read NaviApplication,
            // so this assignment is what makes them usable.
            this.NaviApplication = naviApplication;
            this.NaviService = this.NaviApplication.NaviService;

            // Visibility is posted to the UI thread because Start may be called from another
            // thread. If no activity is attached, the overlay stays as it was.
            this.NaviApplication.NaviFormActivity?.RunOnUiThread(() =>
            {
                this.Visibility = ViewStates.Visible;
            });

            // Without a service the guidance mode is left alone. Otherwise the mode is forced to
            // DemoReplay, and the call is skipped when it already matches.
            if (this.NaviService != null)
            {
                if (this.NaviService.NaviSettings.CurrentGuidanceMode != AgriBusNaviFirestoreSettings.GuidanceModeEnum.DemoReplay)
                {
                    this.NaviService.NaviSettings.SetGuidanceMode(AgriBusNaviFirestoreSettings.GuidanceModeEnum.DemoReplay);
                }
            }

            // The guidance form is shown because every framed target is one of its controls.
            this.NaviApplication.NaviFormActivity.ChangeViewTo(this.NaviApplication.NaviFormActivity.GuidanceForm);

            // From step 0 this moves to Prologue. A tour already past 0 resumes at its current
            // step without advancing.
            if (this.CurrentStep < (int)CoachModeStepEnum.Prologue)
            {
                this.Next();
            }
        }

        public void Finish()
        {
            this.CurrentStep = 0;
            // Hiding goes through the static application instance, but the two calls below go
            // through the NaviApplication bound by Start, so Start must have run first.
            AgriBusNaviApplication.Instance.NaviFormActivity?.RunOnUiThread(() =>
            {
                this.Visibility = ViewStates.Gone;
            });
            this.VisibilityButtons(ViewStates.Gone, ViewStates.Gone, ViewStates.Gone, ViewStates.Gone);
            // Passing true for all fourteen flags re-enables the controls the steps disabled.
            this.EnableButtons(true, true, true, true, true, true, true, true, true, true, true, true, true, true);

            // Restores Normal guidance mode, the counterpart of the DemoReplay switch in Start,
            // and skips the call when the mode already matches.
            if (this.NaviService != null)
            {
                if (this.NaviService.NaviSettings.CurrentGuidanceMode != AgriBusNaviFirestoreSettings.GuidanceModeEnum.Normal)
                {
                    this.NaviService.NaviSettings.SetGuidanceMode(AgriBusNaviFirestoreSettings.GuidanceModeEnum.Normal);
                }
            }
        }

        public void Next()
        {
            // Also clears Done, which hides the Next button again, and IsSetTimer, which lets the
            // Drive step arm its timer. This runs both from callers and from the timer's thread.
            this.CurrentStep++;
            this.Done = false;
            this.IsSetTimer = false;
        }

        /// <summary>
        /// 各ステップに必要なボタンを表示します
        /// </summary>
        private void VisibilityButtons(ViewStates start, ViewStates complete, ViewStates finish, ViewStates next)
        {
            // Posted to the UI thread. The four arguments map in order to the Start, Complete,
            // Finish and Next coach buttons. Each button is null-checked on its own, so a missing
            // one leaves the others updated.
            this.NaviApplication.NaviFormActivity?.RunOnUiThread(() =>
            {
                if (this.NaviApplication.NaviFormActivity != null)
                {
                    if (this.NaviApplication.NaviFormActivity.CoachModeStartButton != null)
                    {
                        this.NaviApplication.NaviFormActivity.CoachModeStartButton.Visibility = start;
                    }
                }

                if (this.NaviApplication.NaviFormActivity != null)
                {
                    if (this.NaviApplication.NaviFormActivity.CoachModeCompleteButton != null)
                    {
                        this.NaviApplication.NaviFormActivity.CoachModeCompleteButton.Visibility = complete;
                    }
                }

                if (this.NaviApplication.NaviFormActivity != null)
                {
                    if (this.NaviApplication.NaviFormActivity.CoachModeFinishButton != null)
                    {
                        this.NaviApplication.NaviFormActivity.CoachModeFinishButton.Visibility = finish;
                    }
                }

                if (this.NaviApplication.NaviFormActivity != null)
                {
                    if (this.NaviApplication.NaviFormActivity.CoachModeNextButton != null)
                    {
                        this.NaviApplication.NaviFormActivity.CoachModeNextButton.Visibility = next;
                    }
                }
            });
        }

        /// <summary>
        /// ガイダンス画面のボタン設定(有効/無効)
        /// </summary>
        private void EnableButtons(bool autoSteer, bool help, bool setPointB, bool settings, bool setPointA, bool settingTask, bool setPointAB, bool settingRefLine, bool slide, bool infoTrayButton, bool infoTrayView, bool guidanceView, bool documentView, bool generalSettings)
        {
            // Returns without changing anything when no activity is attached. Otherwise each
            // assignment below sets Enabled from the flag of the same meaning, directly on the
            // calling thread.
            if (this.NaviApplication.NaviFormActivity == null)
            {
                return;
            }

            // 自動操舵ボタン.
            this.NaviApplication.NaviFormActivity.GuidanceAutoSteerButtonHandler.ImageButton.Enabled = autoSteer;

            // B点設定ボタン.
            this.NaviApplication.NaviFormActivity.GuidanceSetPointBButtonHandler.ImageButton.Enabled = setPointB;

            // A点設定ボタン.
            this.NaviApplication.NaviFormActivity.GuidanceSetPointAButtonHandler.ImageButton.Enabled = setPointA;

            // AB点設定ボタン.
            this.NaviApplication.NaviFormActivity.GuidanceSetPointABButtonHandler.ImageButton.Enabled = setPointAB;

            // ガイドライン設定ボタン.
            this.NaviApplication.NaviFormActivity.RefLineListButtonHandler.ImageButton.Enabled = settingRefLine;

            // 情報トレイ一覧ビュー.
            this.NaviApplication.NaviFormActivity.GuidanceFormInfoTrayView.Enabled = infoTrayView;

            // ガイダンス画面(ホーム画面)へ切替ボタン.
            this.NaviApplication.NaviFormActivity.ChangeToHomeButtonHandler.ImageButton.Enabled = guidanceView;

            // 情報トレイ一覧ビューへ切替ボタン.
            this.NaviApplication.NaviFormActivity.ChangeToInfoTrayButtonHandler.ImageButton.Enabled = infoTrayButton;

            // 一般設定画面へ切替ボタン.
            this.NaviApplication.NaviFormActivity.ChangeToSettingsViewButtonHandler.ImageButton.Enabled = generalSettings;
        }

        private void SetTimer(int msec)
        {
            // Guard so each visit to a timed step arms only one timer, even though OnDraw calls
            // this on every redraw.
            if (true == this.IsSetTimer)
            {
                return;
            }

            // AutoReset false makes the timer fire once. System.Timers.Timer raises Elapsed on a
            // thread-pool thread, so Next runs off the UI thread.
            this.Timer = new System.Timers.Timer(msec);
            this.Timer.Elapsed += this.OnTimedEvent;
            this.Timer.AutoReset = false;
            this.Timer.Enabled = true;
            this.IsSetTimer = true;
        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            this.Next();
        }

        protected override void OnDetachedFromWindow()
        {
            // Resets the step and the static DemoMode, so a re-attached view or any other instance
            // starts with no step and draws normally.
            this.CurrentStep = 0;
            DemoMode = false;
            base.OnDetachedFromWindow();
        }
    }
}
