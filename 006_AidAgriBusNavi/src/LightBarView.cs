/*
 * Draws a horizontal light bar that shows how far the vehicle sits to one side of a reference
 * line. Draw paints a black backing, the numeric side error, a centre reference stroke, and a row
 * of narrow lamps on each side of a central gap; which lamps light, and in what colour, depends on
 * SideError, the thresholds and the bar style read from NaviSettings. Callers set the public
 * properties and call SetNaviSettings before the view is drawn. DrawBase and DrawStatus draw a
 * translucent overlay with a GNSS badge, satellite and accuracy line, distance, area, info text
 * and speed, and DrawBase must run first. One Paint and one RectF are shared by every drawing
 * step, so each step sets the colour, style and text settings it needs.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using Timer = System.Timers.Timer;
using Aid.Navigation;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using System.Net.Sockets;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// LightBarView
    /// </summary>
    public class LightBarView : View
    {
        public const int RefWidth = 1920;
        public const int RefHeight = 200;

        /// <summary>
        /// Translucent white for unlit lamps in normal mode, and for lamps past the detection
        /// progress when no reference line exists.
        /// </summary>
        public static readonly Android.Graphics.Color DefaultLightColorOff = Android.Graphics.Color.Argb(64, 255, 255, 255);
        /// <summary>
        /// Red and yellow lamp colours for the no-reference-line progress display: red while
        /// RefLineDetectingPercentage is under 80, yellow from 80 up.
        /// </summary>
        public static readonly Android.Graphics.Color DefaultLightColorRefLineDetectingLow = Android.Graphics.Color.Argb(255, 255, 82, 82);
        public static readonly Android.Graphics.Color DefaultLightColorRefLineDetectingHigh = Android.Graphics.Color.Argb(255, 255, 255, 000);
        /// <summary>
        /// These colours tint the GNSS status badge in DrawStatus, and Initialize also uses three
        /// of them as the default good, error and NG lamp colours.
        /// </summary>
        public static readonly Android.Graphics.Color DefaultLightColorHigh = Android.Graphics.Color.Argb(255, 178, 255, 89);
        public static readonly Android.Graphics.Color DefaultLightColorLow = Android.Graphics.Color.Argb(192, 0, 196, 255);
        public static readonly Android.Graphics.Color DefaultLightColorNoPos = Android.Graphics.Color.Argb(255, 255, 255, 0);
        public static readonly Android.Graphics.Color DefaultLightColorNoConn = Android.Graphics.Color.Argb(255, 255, 82, 82);

        /// <summary>
        /// Chooses how DrawStatus labels GnssAccuracy: "DOP" with no unit, or "ACC" with a " cm"
        /// suffix.
        /// </summary>
        public enum AccuracyTypeEnum
        {
            /// <summary>
            /// DOP
            /// </summary>
            Dop = 0,
            /// <summary>
            /// 精度
            /// </summary>
            Accuracy
        }

        /// <summary>
        /// When false, Draw forces SideError to 0, shows "---", turns every lamp off and
        /// GetLightColor returns LightColorNG.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Only the Fixed value changes output: GetGnssStatusText then prefixes the status label
        /// with "H / ".
        /// </summary>
        public AgriBusCore.GnssMblStatusEnum GPlusHeadingStatus { get; set; }
        /// <summary>
        /// Picks the badge text and colour in DrawStatus; any value ordered at or below Invalid
        /// makes GetLightColor return LightColorNG.
        /// </summary>
        public GnssProperties.GnssStatusEnum GnssStatus { get; set; }
        /// <summary>
        /// A negative count, or a NoConnection status, is shown as "--".
        /// </summary>
        public int GnssNumOfSats { get; set; }
        public AccuracyTypeEnum GnssAccuracyType { get; set; }
        /// <summary>
        /// Formatted with one decimal under 10, as a whole number under 999, and shown as 999 at or
        /// above that; negative shows "--".
        /// </summary>
        public float GnssAccuracy { get; set; }

        public float Speed { get; set; }
        public float WorkedArea { get; set; }
        public float Distance { get; set; }

        /// <summary>
        /// When false, the lamps show detection progress from RefLineDetectingPercentage instead of
        /// side error, and the text reads "***".
        /// </summary>
        public bool RefLineExists { get; set; }
        public int RefLineDetectingPercentage { get; set; }
        /// <summary>
        /// GetLightColor treats |SideError| up to SideErrorThresholdGood + SideErrorStep as good
        /// and up to SideErrorThresholdError as error; anything larger is NG.
        /// </summary>
        public int SideErrorThresholdGood { get; set; }
        public int SideErrorThresholdError { get; set; }
        public int SideErrorStep { get; set; }

        public Android.Graphics.Color LightColorGood { get; set; }
        public Android.Graphics.Color LightColorError { get; set; }
        public Android.Graphics.Color LightColorNG { get; set; }

        /// <summary>
        /// Multiplied by ScaleWidth and subtracted from the horizontal centre, so a positive offset
        /// moves the lamps and text left; the reference stroke stays at the true centre.
        /// </summary>
        public float CenterOffset { get; set; }

        public float ScaleWidth { get; set; }
        public float ScaleHeight { get; set; }

        /// <summary>
        /// A null value is drawn as an empty string.
        /// </summary>
        public string InfomationText { get; set; }

        /// <summary>
        /// Set by DrawBase from the overlay layout and read by DrawStatus to place the info text.
        /// </summary>
        private int LightBarLeftBorder { get; set; }
        private int LightBarRightBorder { get; set; }
        public int LightBarUnderBorder { get; set; }

        /// <summary>
        /// Blue and Black are swapped for lighter shades when the reference stroke is drawn,
        /// because the stroke sits on the black backing.
        /// </summary>
        public Android.Graphics.Color TargetRefLineColor { get; set; }

        /// <summary>
        /// Shared by all drawing steps; the lamp loops depend on _Rect still holding the previous
        /// lamp's bounds when they draw an arrowhead.
        /// </summary>
        private Paint _Paint = new Paint(PaintFlags.AntiAlias);
        private RectF _Rect = new RectF();

        private Android.Graphics.Typeface _Typeface;
        private Android.Graphics.Typeface _BoldTypeface;
        /// <summary>
        /// A struct whose channels DrawStatus overwrites one by one before each text colour is
        /// assigned to the paint.
        /// </summary>
        private Android.Graphics.Color _Color;

        private AgriBusNaviFirestoreSettings NaviSettings;

        /// <summary>
        /// Setting the typeface also builds the bold variant, so BoldTypeface always follows the
        /// last typeface set.
        /// </summary>
        public Android.Graphics.Typeface Typeface 
        { 
            get
            {
                return _Typeface;
            }
            set
            {
                _Typeface = value;
                _BoldTypeface = Android.Graphics.Typeface.Create(_Typeface, TypefaceStyle.Bold);
            }
        }
        public Android.Graphics.Typeface BoldTypeface
        {
            get
            {
                return _BoldTypeface;
            }
        }

        private int _SideError;
        /// <summary>
        /// Clamps to the range [-MaxSideError, MaxSideError] using MaxSideError as it is at the
        /// moment of setting; e.g. with 1000, setting 1500 stores 1000 and -1500 stores -1000.
        /// </summary>
        public int SideError
        {
            get
            {
                return _SideError;
            }
            set
            {
                if (value < (-1) * MaxSideError)
                {
                    _SideError = (-1) * MaxSideError;
                }
                else if (MaxSideError < value)
                {
                    _SideError = MaxSideError;
                }
                else
                {
                    _SideError = value;
                }
            }
        }

        /// <summary>
        /// Changing this later does not re-clamp a SideError already stored.
        /// </summary>
        public int MaxSideError { get; set; }

        /// <summary>
        /// Defaults applied by Initialize; with these, |SideError| up to 10 is good, up to 50 is
        /// error, and above 50 is NG.
        /// </summary>
        public const int DefaultMaxSideError = 1000;
        public const int DefaultSideErrorStep = 5;
        public const int DefaultSideErrorThresholdGood = 5;
        public const int DefaultSideErrorThresholdError = 50;
        /// <summary>
        /// Detection percentage at which the progress lamps switch from red to yellow.
        /// </summary>
        public const int DefaultRefLineDetectingPercentageThreshold = 80;
        public const float DefaultCenterOffset = 0.0f;

        public AgriBusNaviFirestoreSettings.GuidanceModeEnum GuidanceMode { get; set; }
        public GnssSourceEnum GnssSource { get; set; }

        /// <summary>
        /// Each constructor runs Initialize, so every instance starts invalid, in Monospace, with
        /// the default thresholds and colours.
        /// </summary>
        public LightBarView(Context context) : base(context)
        {
            Initialize();
        }

        public LightBarView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public LightBarView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        /// <summary>
        /// Draws the whole bar each frame from the current properties; it reads
        /// NaviSettings.BasicSettings, so SetNaviSettings must have been called before the first
        /// draw.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            // This overwrites the stored value, so the last valid side error is lost once the view
            // is drawn while invalid.
            if (!IsValid)
            {
                SideError = 0;
            }

            // A LightBarSetting of 0 selects the arrow-style bar, which halves the central gap and
            // lights lamps on the opposite side from normal mode.
            bool IsMaxGuidance = (NaviSettings.BasicSettings.LightBarSetting == 0);
            float scale = 1f;

            int height = this.Height;
            this.Bottom = this.Top + this.Height;
            int centerfactor = 24;
            // Width of the central gap between the two lamp rows: 320 px, or 160 px in the arrow
            // style.
            float lampwidth = 320 * scale;
            if (IsMaxGuidance)
            {
                lampwidth *= 0.5f;
            }

            // Lamp spacing and widths are in density-independent units: on a density of 2, lamps
            // are 10 px wide on a 14 px pitch, with 8 px between the gap and the first lamp.
            float displayScale = this.Context.Resources.DisplayMetrics.Density;
            float lampmargin = 7 * displayScale;
            float margin = 5 * displayScale;
            float repeatmargin = 4 * displayScale;
            float windowheight = ((int)(height / 1f));
            // Lamps take 40% of the height, and prismheight (30%) is the top offset that centres
            // them vertically.
            float lampheight = windowheight * 0.4f;
            float prismheight = (windowheight - lampheight) / 2;
            float lampboderoffset = ((base.Width - lampwidth) / 2);
            // Lamps per side is what fits beside the gap, capped at 20: width 600 with a 320 gap
            // and density 2 gives (140 - 8) / 14 = 9; width 1080 gives 26, capped to 20. A value
            // of 0 or less skips both lamp loops.
            centerfactor = System.Math.Min(20, (int)((lampboderoffset - (repeatmargin)) / lampmargin));

            // 背景の描画
            float roundRadius = 16 * displayScale;

            // 四角い（角の丸くない）バックパネル
            float leftOffset = lampboderoffset - (centerfactor * lampmargin) - roundRadius - displayScale;
            _Paint.Color = Android.Graphics.Color.Black;
            _Paint.SetStyle(Paint.Style.Fill);

            // In landscape the panel spans only the lamps plus a margin, with its top pushed up by
            // the corner radius so that only the bottom corners show rounded; in portrait the
            // whole view is filled.
            if (Context.Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape) {
                //横向き
                canvas.DrawRoundRect(new RectF(leftOffset, -roundRadius, base.Width - leftOffset, base.Height), roundRadius, roundRadius, _Paint);
            }
            else
            {
                //縦向き
                canvas.DrawRect(new RectF(0, 0, base.Width, base.Height), _Paint);
            }

            // センターとサイドエラーの画面表示
            var centerX = base.Width / 2 - (CenterOffset * ScaleWidth);
            var sideErrorCanvasVisible = false;
            string sideErrorText;
            // The text is "***" with no reference line, "---" when invalid or when SideError has
            // been clamped up to MaxSideError, and otherwise the absolute error; only the last
            // case shows the error text, the placeholder and the reference stroke.
            if (!RefLineExists)
            {
                //
                // ライン図指示なし
                //
                sideErrorText = "***";
            }
            else if (!IsValid || SideError >= System.Math.Abs(MaxSideError))
            {
                //
                // サイドエラー不正
                //
                sideErrorText = "---";
            }
            else
            {
                //
                // サイドエラー画面表示
                //
                sideErrorText = string.Format("{0}", System.Math.Abs(SideError));
                sideErrorCanvasVisible = true;
            }
            // Orange side-error text, in the chosen typeface or Monospace if none is set.
            _Paint.Color = Android.Graphics.Color.Orange;

            _Paint.SetStyle(Paint.Style.FillAndStroke);
            if (Typeface == null)
            {
                _Paint.SetTypeface(Android.Graphics.Typeface.Monospace);
            }
            else
            {
                _Paint.SetTypeface(Typeface);
            }
            var textSize = 64f * scale;
            _Paint.TextSize = textSize;

            // The layout is exactly as wide as the measured text, so shiftWidth alone decides
            // where it lands horizontally.
            var text_paint = new TextPaint(_Paint);
            var textWidth = text_paint.MeasureText(sideErrorText);
            var layout = StaticLayout.Builder.Obtain(sideErrorText, 0, sideErrorText.Length, text_paint, (int)textWidth).SetAlignment(Android.Text.Layout.Alignment.AlignCenter).Build();

            var shiftWidth = centerX - textWidth / 2;

            // In normal mode the number moves a quarter of the gap toward the error side: with a
            // 320 gap its centre sits 80 px left of centre for a negative error and 80 px right
            // for a positive one.
            if (sideErrorCanvasVisible && !IsMaxGuidance)
            {
                shiftWidth = (SideError < 0) ? (centerX - ((lampwidth / 2) + textWidth) / 2) : (centerX + ((lampwidth / 2) - textWidth) / 2);
            }
            canvas.Save();
            // Centred vertically inside the canvas; Save/Restore keeps the translation from
            // affecting the lamps drawn later.
            canvas.Translate(shiftWidth, (canvas.Height - layout.Height) / 2);
            layout.Draw(canvas);
            canvas.Restore();

            if (sideErrorCanvasVisible && !IsMaxGuidance)
            {
                // A grey "--" fills the opposite quarter of the gap, mirroring the placement of
                // the number.
                var sideErrorBlankText = "--";

                text_paint.Color = Android.Graphics.Color.Gray;

                textWidth = text_paint.MeasureText(sideErrorBlankText);
                layout = StaticLayout.Builder.Obtain(sideErrorBlankText, 0, sideErrorBlankText.Length, text_paint, (int)textWidth).SetAlignment(Android.Text.Layout.Alignment.AlignCenter).Build();

                shiftWidth = (SideError < 0) ? (centerX + ((lampwidth / 2) - textWidth) / 2) : (centerX - ((lampwidth / 2) + textWidth) / 2);
                canvas.Save();
                canvas.Translate(shiftWidth, (canvas.Height - layout.Height) / 2);
                layout.Draw(canvas);
                canvas.Restore();
            }

            // プリズムの描画
            if (sideErrorCanvasVisible && !IsMaxGuidance)
            {
                // Disposed at the end of the block; this separate paint keeps the stroke settings
                // off the shared _Paint.
                using (Android.Graphics.Paint paint = new Android.Graphics.Paint())
                {
                    float refLineHeight = (canvas.Height) * 0.60F;

                    paint.Color = TargetRefLineColor;
                    paint.SetStyle(Paint.Style.Stroke);
                    paint.StrokeCap = Paint.Cap.Round;
                    paint.Color = TargetRefLineColor;
                    if (TargetRefLineColor == Android.Graphics.Color.Blue)
                    {
                        paint.Color = Android.Graphics.Color.Argb(255, 41, 182, 246);
                    }
                    else if (TargetRefLineColor == Android.Graphics.Color.Black)
                    {
                        paint.Color = Android.Graphics.Color.Argb(255, 158, 158, 158);
                    }
                    paint.StrokeWidth = 4f * displayScale;

                    // A round-capped vertical stroke 60% of the canvas height, drawn at the view's
                    // true centre and not shifted by CenterOffset.
                    canvas.DrawLine((base.Width / 2), ((canvas.Height - refLineHeight) / 2), (base.Width / 2), ((canvas.Height + refLineHeight) / 2), paint);
                }
            }

            // LightBar の描画
            int lampStep = 5;
            // Carries across iterations: true after a lit lamp, so that the first unlit lamp
            // beyond it draws the arrowhead.
            bool beforElementsActive = false;
            bool isRendered = false;
            // Arrowhead geometry in density units: it extends 6 above and below the lamp and
            // points 16 outward.
            float fixingColorValue = 6f;
            float pathWidthValue = 16f;

            // レールの外側から内側へのランプ
            for (int i = 0; i < centerfactor; i++)
            {
                isRendered = false;
                // Lamp i = 0 sits just left of the gap, and each later i is one pitch farther
                // left; each lamp spans margin to the left of ox1.
                float ox1 = centerX - lampwidth / 2 - repeatmargin - ((float)i * lampmargin);

                // ライン図指示なし
                if (!RefLineExists)
                {
                    // Integer share of lamps beyond this one: with 20 lamps i = 0 gives 95 and i =
                    // 19 gives 0. At 50% lamps 10 to 19 light, so the lit span grows inward from
                    // the outer end, and at 100% all of them light.
                    var lineRefCountRate = (((centerfactor - (i + 1)) * 100) / centerfactor);

                    if (lineRefCountRate < RefLineDetectingPercentage)
                    {
                        if (RefLineDetectingPercentage < DefaultRefLineDetectingPercentageThreshold)
                        {
                            // ライン図の指示微弱→赤色ランプ
                            _Paint.Color = DefaultLightColorRefLineDetectingLow;
                        }
                        else
                        {
                            // ライン図の指示微弱→黄色ランプ
                            _Paint.Color = DefaultLightColorRefLineDetectingHigh;
                        }
                    }
                    else
                    {
                        _Paint.Color = DefaultLightColorOff;
                    }
                }

                // サイドエラー不正
                else if (!IsValid)
                {
                    // An invalid fix turns off every lamp on this side.
                    _Paint.Color = DefaultLightColorOff;
                }

                // サイドエラー
                else if (IsMaxGuidance)
                {
                    // Arrow style lights the left row for a positive error: SideError 23 gives 23
                    // / 5 = 4, so lamps 0 to 4 light. The cap at centerfactor - 2 always leaves at
                    // least one lamp beyond for the arrowhead.
                    if (i <= System.Math.Min((centerfactor - 2), (System.Math.Abs(SideError) / lampStep)) && (SideError > 0))
                    {
                        _Paint.Color = GetLightColor();
                        beforElementsActive = true;
                        isRendered = true;
                    }
                    else
                    {
                        // _Rect still holds the last lit lamp, so the arrowhead is drawn on its
                        // outer (left) edge, and that lamp is repainted over the path's inner
                        // edge.
                        if (beforElementsActive)
                        {
                            beforElementsActive = false;
                            _Paint.SetStyle(Paint.Style.FillAndStroke);
                            _Paint.Color = GetLightColor();
                            var path = new Path();
                            path.MoveTo(_Rect.Left, _Rect.Top - (fixingColorValue * displayScale));
                            path.LineTo(_Rect.Left - (pathWidthValue * displayScale), _Rect.Top + _Rect.Height() / 2);
                            path.LineTo(_Rect.Left, _Rect.Bottom + (fixingColorValue * displayScale));
                            path.Close();
                            canvas.DrawPath(path, _Paint);
                            _Paint.SetStyle(Paint.Style.Fill);
                            canvas.DrawRect(_Rect, _Paint);
                        }
                        // In arrow style unlit lamps are fully transparent rather than the off
                        // colour; assigning a colour later restores the alpha.
                        _Paint.Alpha = 0;
                    }
                }
                else if ((SideError < 0) && i <= System.Math.Min((centerfactor - 1), (System.Math.Abs(SideError) / lampStep)))
                {
                    // Normal mode lights the left row for a negative error, one lamp per 5 units
                    // capped at the last lamp: SideError -12 lights lamps 0, 1 and 2.
                    _Paint.Color = GetLightColor();
                    isRendered = true;
                }
                else
                {
                    _Paint.Color = DefaultLightColorOff;
                }

                // _Rect is assigned after the colour decision, which is why the arrowhead branch
                // above sees the previous lamp's bounds.
                _Rect.Left = ox1 - margin;
                _Rect.Top = prismheight;
                _Rect.Right = ox1;
                _Rect.Bottom = prismheight + lampheight;
                // The innermost lamp is drawn rounded, then its outer half is overdrawn square, so
                // only the corners facing the gap stay rounded.
                if (i == 0 && RefLineExists && IsValid && (IsMaxGuidance || isRendered))
                {
                    canvas.DrawRoundRect(_Rect, 8f, 8f, _Paint);
                    RectF rectClip = new RectF(_Rect);
                    rectClip.Right -= rectClip.Width() / 2;
                    canvas.DrawRect(rectClip, _Paint);
                }
                else
                {
                    canvas.DrawRect(_Rect, _Paint);
                }
            }

            // レールの内側から外側へのランプ
            for (int i = 0; i < centerfactor; i++)
            {
                isRendered = false;
                // Mirror of the left loop: lamp i spans margin to the right of ox2, starting just
                // right of the gap and moving outward.
                float ox2 = centerX + lampwidth / 2 + repeatmargin + ((float)i * lampmargin);

                // ライン図指示なし
                if (!RefLineExists)
                {
                    // Same detection-progress rule as the left row, so both rows fill
                    // symmetrically.
                    var lineRefCountRate = (((centerfactor - (i + 1)) * 100) / centerfactor);

                    if (lineRefCountRate < RefLineDetectingPercentage)
                    {
                        if (RefLineDetectingPercentage < DefaultRefLineDetectingPercentageThreshold)
                        {
                            // ライン図の指示微弱→赤色ランプ
                            _Paint.Color = DefaultLightColorRefLineDetectingLow;
                        }
                        else
                        {
                            // ライン図の指示微弱→黄色ランプ
                            _Paint.Color = DefaultLightColorRefLineDetectingHigh;
                        }
                    }
                    else
                    {
                        _Paint.Color = DefaultLightColorOff;
                    }
                }

                // サイドエラー不正
                else if (!IsValid)
                {
                    _Paint.Color = DefaultLightColorOff;
                }

                // サイドエラー
                else if (IsMaxGuidance)
                {
                    // Arrow style lights the right row for a negative error, with the same 5-unit
                    // step and centerfactor - 2 cap as the left row.
                    if (i <= System.Math.Min((centerfactor - 2), (System.Math.Abs(SideError) / lampStep)) && (SideError < 0))
                    {
                        _Paint.Color = GetLightColor();
                        beforElementsActive = true;
                        isRendered = true;
                    }
                    else
                    {
                        if (beforElementsActive)
                        {
                            beforElementsActive = false;
                            _Paint.SetStyle(Paint.Style.FillAndStroke);
                            _Paint.Color = GetLightColor();
                            var path = new Path();
                            // The arrowhead points right from the outer (right) edge of the last
                            // lit lamp.
                            path.MoveTo(_Rect.Right, _Rect.Top - (fixingColorValue * displayScale));
                            path.LineTo(_Rect.Right + (pathWidthValue * displayScale), _Rect.Top + _Rect.Height() / 2);
                            path.LineTo(_Rect.Right, _Rect.Bottom + (fixingColorValue * displayScale));
                            path.Close();
                            canvas.DrawPath(path, _Paint);
                            _Paint.SetStyle(Paint.Style.Fill);
                            canvas.DrawRect(_Rect, _Paint);
                        }
                        _Paint.Alpha = 0;
                    }
                }
                else if ((SideError > 0) && i <= System.Math.Min((centerfactor - 1), (System.Math.Abs(SideError) / lampStep)))
                {
                    // Normal mode lights the right row for a positive error.
                    _Paint.Color = GetLightColor();
                    isRendered = true;
                }
                else
                {
                    _Paint.Color = DefaultLightColorOff;
                }

                _Rect.Left = ox2;
                _Rect.Top = prismheight;
                _Rect.Right = ox2 + margin;
                _Rect.Bottom = prismheight + lampheight;
                // The inner half keeps its rounding here by squaring only the right half.
                if (i == 0 && RefLineExists && IsValid && (IsMaxGuidance || isRendered))
                {
                    canvas.DrawRoundRect(_Rect, 8f, 8f, _Paint);
                    RectF rectClip = new RectF(_Rect);
                    rectClip.Left += rectClip.Width() / 2;
                    canvas.DrawRect(rectClip, _Paint);
                }
                else
                {
                    canvas.DrawRect(_Rect, _Paint);
                }
            }
        }

        //
        // GNSS アイコンと GNSS ステータスの表示
        //

        private void DrawStatus(
            Canvas canvas, float scale, int height,
            int rightButtonMargin, int rightButtonAreaWidth,
            out float textSize, out Paint.FontMetrics fontMetrics, out float bottomLineOffset, out float textTop)
        {
            // Draws the overlay's text on the regions laid out by DrawBase, using the margin and
            // area width it returns and the borders it sets. Each out parameter leaves with the
            // values of the last item drawn, which is the speed label.
            string gnssStatusText = "***";

            // Each status sets both the label and the badge fill colour; a status not listed keeps
            // "***" and whatever colour _Paint already held.
            switch (GnssStatus)
            {
                case GnssProperties.GnssStatusEnum.NoConnection:      // GNSS通信断
                    gnssStatusText = "NO GNSS";
                    _Paint.Color = DefaultLightColorNoConn;
                    break;
                case GnssProperties.GnssStatusEnum.Invalid:                   // 測位不可
                    gnssStatusText = "NO POS";
                    _Paint.Color = DefaultLightColorNoPos;
                    break;
                case GnssProperties.GnssStatusEnum.Single:                       // 単独測位
                    gnssStatusText = GetGnssStatusText("SINGLE");
                    _Paint.Color = DefaultLightColorLow;
                    break;
                case GnssProperties.GnssStatusEnum.Dgps:                           // RTK-Float
                    gnssStatusText = GetGnssStatusText("D-GNSS");
                    _Paint.Color = DefaultLightColorHigh;
                    break;
                case GnssProperties.GnssStatusEnum.Ppp:                // Precise Position Point(Pseudo RTK-FIX)
                    gnssStatusText = GetGnssStatusText("PPP");
                    _Paint.Color = DefaultLightColorHigh;
                    break;
                case GnssProperties.GnssStatusEnum.RtkFix:                             // FIX（RTK-Fixを含む）
                    gnssStatusText = GetGnssStatusText("FIX");
                    _Paint.Color = DefaultLightColorHigh;
                    break;
                case GnssProperties.GnssStatusEnum.RtkFloat:                           // FLOAT（Pseudo RTK-Floatを含む）
                    gnssStatusText = GetGnssStatusText("FLOAT");
                    _Paint.Color = DefaultLightColorLow;
                    break;
                case GnssProperties.GnssStatusEnum.Edr:                       // 自車位置補正測位
                    gnssStatusText = GetGnssStatusText("EDR");
                    _Paint.Color = DefaultLightColorLow;
                    break;
                case GnssProperties.GnssStatusEnum.Manual:                       // 手動誤差調整
                    gnssStatusText = GetGnssStatusText("MANUAL");
                    _Paint.Color = DefaultLightColorLow;
                    break;
                case GnssProperties.GnssStatusEnum.Sim:                     // シミュレーター接続時
                    gnssStatusText = GetGnssStatusText("SIM");
                    _Paint.Color = DefaultLightColorLow;
                    break;

                default:
                    break;
            }

            // Badge spans the right button area inset by the margin, from the view's top to just
            // above mid-height.
            var statusGnssStatusLeft = base.Width - (rightButtonAreaWidth - rightButtonMargin);
            var statusGnssStatusTop = base.Top + rightButtonMargin;
            var statusGnssStatusRight = base.Width - rightButtonMargin;
            var statusGnssStatusBottom = (height / 2) - rightButtonMargin;
            var statusGnssStatusHeight = (statusGnssStatusBottom - rightButtonMargin);

            _Rect.Left = statusGnssStatusLeft;
            _Rect.Top = statusGnssStatusTop;
            _Rect.Right = statusGnssStatusRight;
            _Rect.Bottom = statusGnssStatusBottom;
            // Corner radius is 10% of the badge's measured height.
            canvas.DrawRoundRect(_Rect, statusGnssStatusHeight * 0.1f, statusGnssStatusHeight * 0.1f, _Paint);

            // The label is drawn in 75%-opaque black on the coloured badge.
            textSize = 36f * scale;
            _Paint.TextSize = textSize;
            _Paint.SetTypeface(Typeface);
            _Paint.TextAlign = Paint.Align.Center;
            _Color.R = 0x00;
            _Color.G = 0x00;
            _Color.B = 0x00;
            _Color.A = 192;
            _Paint.Color = _Color;

            fontMetrics = _Paint.GetFontMetrics();
            bottomLineOffset = (-3) * scale;
            var textAscentPx = fontMetrics.Leading - fontMetrics.Ascent;

            var statusRectHeight = (statusGnssStatusBottom - statusGnssStatusTop);
            // Places the baseline so the ascent-plus-leading box is centred in the badge, then
            // nudges it up by 3 * scale.
            textTop = (statusGnssStatusBottom - ((statusRectHeight - textAscentPx) / 2)) + bottomLineOffset;

            var statusGnssStatusCenterX = ((float)statusGnssStatusLeft + (float)statusGnssStatusRight) / 2.0f;
            canvas.DrawText(gnssStatusText, statusGnssStatusCenterX, textTop, _Paint);

            //
            // GNSS詳細情報（Sats・測位誤差）
            //
            string gnssNumOfSatsText;

            // The satellite count and accuracy both show "--" when there is no GNSS connection,
            // whatever their stored values.
            if (GnssNumOfSats < 0 || GnssStatus == GnssProperties.GnssStatusEnum.NoConnection)
            {
                gnssNumOfSatsText = "--";
            }
            else
            {
                gnssNumOfSatsText = string.Format("{0:0}", GnssNumOfSats);
            }

            string gnssAccTypeText = string.Empty;
            string gnssAccuracyText = string.Empty;
            // Example: DOP 1.23 gives "1.2", 45.6 gives "46", 1500 gives "999"; with ACC the same
            // values get " cm" appended.
            switch (GnssAccuracyType)
            {
                case AccuracyTypeEnum.Dop:
                    gnssAccTypeText = "DOP";
                    if (GnssAccuracy < 0.00 || GnssStatus == GnssProperties.GnssStatusEnum.NoConnection)
                    {
                        gnssAccuracyText = "--";
                    }
                    else if (GnssAccuracy < 10.0)
                    {
                        gnssAccuracyText = string.Format("{0:0.0}", GnssAccuracy);
                    }
                    else if (GnssAccuracy < 999)
                    {
                        gnssAccuracyText = string.Format("{0:0}", GnssAccuracy);
                    }
                    else
                    {
                        gnssAccuracyText = string.Format("{0:0}", 999);
                    }
                    break;

                case AccuracyTypeEnum.Accuracy:
                    gnssAccTypeText = "ACC";
                    if (GnssAccuracy < 0.00 || GnssStatus == GnssProperties.GnssStatusEnum.NoConnection)
                    {
                        gnssAccuracyText = "--";
                    }
                    else if (GnssAccuracy < 10.0)
                    {
                        gnssAccuracyText = string.Format("{0:0.0} cm", GnssAccuracy);
                    }
                    else if (GnssAccuracy < 999)
                    {
                        gnssAccuracyText = string.Format("{0:0} cm", GnssAccuracy);
                    }
                    else
                    {
                        gnssAccuracyText = string.Format("{0:0} cm", 999);
                    }
                    break;

                default:
                    break;
            }

            // The resulting line looks like "Sats: 12  DOP: 1.2".
            var statusInfoText = string.Format("Sats: {0}  {1}: {2:0.0}", gnssNumOfSatsText, gnssAccTypeText, gnssAccuracyText);

            textSize = 26f * scale;
            _Paint.TextSize = textSize;
            _Paint.SetTypeface(BoldTypeface);
            _Paint.TextAlign = Paint.Align.Center;
            _Color.R = 0xFF;
            _Color.G = 0xFF;
            _Color.B = 0xFF;
            _Color.A = 192;
            _Paint.Color = _Color;

            fontMetrics = _Paint.GetFontMetrics();
            bottomLineOffset = (-6) * scale;
            textAscentPx = fontMetrics.Leading - fontMetrics.Ascent;
            // Centres this line in the third quarter of the view height, just under the badge.
            textTop = (height / 2) + (((height / 4) - textAscentPx) / 2) + (textAscentPx / 2) - bottomLineOffset;

            statusGnssStatusCenterX = (float)(statusGnssStatusLeft + statusGnssStatusRight) / 2;
            canvas.DrawText(statusInfoText, statusGnssStatusCenterX, textTop, _Paint);


            //
            // 作業距離表示
            //
            _Color.R = 0xfc;
            _Color.G = 0xfc;
            _Color.B = 0xf7;
            _Color.A = 192;
            _Paint.Color = _Color;
            textSize = 44f * scale;
            bottomLineOffset = (-3) * scale;
            _Paint.TextSize = textSize;
            _Paint.SetTypeface(Typeface);
            _Paint.TextAlign = Paint.Align.Right;
            fontMetrics = _Paint.GetFontMetrics();
            textAscentPx = fontMetrics.Leading - fontMetrics.Ascent;
            // Text formatting, and any unit choice, is left to NaviSettings.
            var distanceText = NaviSettings.GetDistanceTextFrom(Distance);
            // Distance sits on the bottom line, right-aligned against the left edge of the button
            // area.
            textTop = base.Height - fontMetrics.Descent;
            canvas.DrawText(distanceText, base.Width - (rightButtonAreaWidth + rightButtonMargin), textTop, _Paint);

            //
            // 作業面積表示
            //
            textSize = 44f * scale;
            _Paint.TextSize = textSize;
            _Paint.SetTypeface(Typeface);
            _Paint.TextAlign = Paint.Align.Right;
            fontMetrics = _Paint.GetFontMetrics();
            textAscentPx = fontMetrics.Leading - fontMetrics.Ascent;
            var areaText = NaviSettings.GetAreaTextFrom(WorkedArea);
            // Area is stacked one text height above distance, raised by a further 3 * scale.
            textTop = textTop - textAscentPx + bottomLineOffset;
            canvas.DrawText(areaText, base.Width - (rightButtonAreaWidth + rightButtonMargin), textTop, _Paint);

            //
            // 情報表示
            //
            textSize = 42f * scale;
            _Paint.TextSize = textSize;
            _Paint.SetTypeface(Typeface);
            _Paint.TextAlign = Paint.Align.Left;
            // Info text starts 16 px right of the GNSS icon and one text height below mid-height,
            // using the metrics of the 44-size area font measured above.
            var infoText = InfomationText ?? string.Empty;
            var leftinfomargin = LightBarLeftBorder + 16;
            var textBottom = LightBarUnderBorder + textAscentPx + 8;
            canvas.DrawText(infoText, leftinfomargin, textBottom, _Paint);

            //
            // 速度ラベルの表示
            //
            var speedText = (int)GnssStatus != -1 ? NaviSettings.GetSpeedTextFrom(Speed) : NaviSettings.GetSpeedTextFrom(null);
            // The speed text above passes null instead of Speed when GnssStatus has the numeric
            // value -1.
            textSize = 44f * scale;
            _Paint.TextSize = textSize;
            _Paint.TextAlign = Paint.Align.Center;
            _Color.R = 0xFF;
            _Color.G = 0xFF;
            _Color.B = 0xFF;
            _Color.A = 192;
            _Paint.Color = _Color;
            fontMetrics = _Paint.GetFontMetrics();
            textAscentPx = fontMetrics.Descent;
            statusGnssStatusCenterX = (float)(statusGnssStatusLeft + statusGnssStatusRight) / 2;
            // The speed label is centred under the badge, 6 * scale above the bottom descent line.
            textTop = height - textAscentPx + (bottomLineOffset * 2);
            canvas.DrawText(speedText, statusGnssStatusCenterX, textTop, _Paint);
        }

        /// <summary>
        /// Must be called before the view is first drawn, because Draw and DrawStatus dereference
        /// NaviSettings.
        /// </summary>
        public void SetNaviSettings(AgriBusNaviFirestoreSettings naviSettings)
        {
            NaviSettings = naviSettings;
            return;
        }

        /// <summary>
        /// Every heading status returns the label unchanged except Fixed, which yields e.g. "H /
        /// FIX".
        /// </summary>
        private string GetGnssStatusText(string gnssStatusText)
        {
            string format;

            switch (GPlusHeadingStatus)
            {
                case AgriBusCore.GnssMblStatusEnum.None:
                    format = string.Format("{0}", "{0}");
                    break;
                case AgriBusCore.GnssMblStatusEnum.Diff:
                    format = string.Format("{0}", "{0}");
                    break;
                case AgriBusCore.GnssMblStatusEnum.Float:
                    format = string.Format("{0}", "{0}");
                    break;
                case AgriBusCore.GnssMblStatusEnum.Fixed:
                    format = string.Format("{0}", "H / {0}");
                    break;
                default:
                    format = string.Format("{0}", "{0}");
                    break;
            }

            return string.Format(format, gnssStatusText);
        }

        /// <summary>
        /// Draws the translucent backing shapes and returns the margin and button-area width that
        /// DrawStatus uses, so it must run before DrawStatus. It also records the borders that
        /// place the info text.
        /// </summary>
        private void DrawBase(Canvas canvas, float scale, int height, out int rightButtonMargin, out int rightButtonAreaWidth)
        {
            //
            // オーバーレイ表示エリア
            //
            _Paint.SetARGB(192, 0, 0, 0);
            // Every shape below uses this 75%-opaque black fill.
            _Paint.SetStyle(Paint.Style.Fill);
            _Rect.Left = 0;
            _Rect.Top = 0;
            _Rect.Right = base.Width;
            _Rect.Bottom = height / 2;

            //
            // GNSS アイコンエリア
            //
            _Rect.Left = 0;
            _Rect.Top = 0;
            _Rect.Right = height;
            _Rect.Bottom = height;
            // A full circle with the view height as its diameter, at the top-left, behind the GNSS
            // icon.
            canvas.DrawArc(_Rect, 0, 360, true, _Paint);

            //
            // GNSS ステータス・作業距離表示エリア
            //
            var width = (int)(260 * scale);             // 表示エリア幅
            // The button area is 260 * scale wide plus a 20 * scale margin.
            rightButtonMargin = (int)(20 * scale);          // ボタン間余白
            var bottomSpace = (int)(20 * scale);
            rightButtonAreaWidth = width + rightButtonMargin;

            // These three shapes form the lower-right panel with a rounded bottom-left corner: a
            // rectangle ending bottomSpace above the bottom, a strip across the bottom inset by
            // bottomSpace, and a quarter pie filling the corner.
            _Rect.Left = base.Width - rightButtonAreaWidth;
            _Rect.Top = base.Height / 2;
            _Rect.Right = base.Width;
            _Rect.Bottom = base.Height - bottomSpace;
            canvas.DrawRect(_Rect, _Paint);

            _Rect.Left = base.Width - (rightButtonAreaWidth - bottomSpace);
            _Rect.Top = base.Height - bottomSpace;
            _Rect.Right = base.Width;
            _Rect.Bottom = base.Height;
            canvas.DrawRect(_Rect, _Paint);

            _Rect.Left = base.Width - rightButtonAreaWidth;
            _Rect.Top = base.Height - (bottomSpace * 2);
            _Rect.Right = base.Width - rightButtonAreaWidth + (bottomSpace * 2);
            _Rect.Bottom = base.Height;
            // Sweeps from the bottom (90 degrees) to the left (180 degrees), rounding the corner
            // with radius bottomSpace.
            canvas.DrawArc(_Rect, 90, 90, true, _Paint);

            // The light bar region lies between the icon circle and the button area, above the
            // lower half.
            LightBarLeftBorder = height;
            LightBarRightBorder = base.Width - rightButtonAreaWidth;
            LightBarUnderBorder = base.Height / 2;
        }

        /// <summary>
        /// Chooses the colour of a lit lamp from |SideError|: with the defaults, SideError -8 gives
        /// LightColorGood, -30 gives LightColorError and 60 gives LightColorNG.
        /// </summary>
        private Android.Graphics.Color GetLightColor()
        {
            var SideErrorAbs = System.Math.Abs(SideError);

            // An invalid fix or a status ordered at or below Invalid always gives the NG colour,
            // whatever the error.
            if ((IsValid == false) ||
                (GnssStatus <= GnssProperties.GnssStatusEnum.Invalid))
            {
                return LightColorNG;
            }
            // SideErrorStep widens the good band, so the defaults accept up to 10 as good.
            if (SideErrorAbs <= SideErrorThresholdGood + SideErrorStep)
            {
                return LightColorGood;
            }
            else if (SideErrorAbs <= SideErrorThresholdError)
            {
                return LightColorError;
            }
            return LightColorNG;
        }

        /// <summary>
        /// Sets the state the constructors rely on; setting Typeface here also creates BoldTypeface
        /// before any text is drawn.
        /// </summary>
        private void Initialize()
        {
            Focusable = true;

            IsValid = false;
            Typeface = Android.Graphics.Typeface.Monospace;
            MaxSideError = DefaultMaxSideError;
            SideErrorThresholdGood = DefaultSideErrorThresholdGood;  // an initial value.
            SideErrorThresholdError = DefaultSideErrorThresholdError;
            SideErrorStep = DefaultSideErrorStep;
            CenterOffset = DefaultCenterOffset;     // an initial value.
            // Default lamp colours are light green for good, yellow for error and red for NG.
            LightColorGood = DefaultLightColorHigh;
            LightColorError = DefaultLightColorNoPos;
            LightColorNG = DefaultLightColorNoConn;
            ScaleWidth = 1.0f;
            ScaleHeight = 1.0f;
        }
    }
}
