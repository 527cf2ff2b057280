namespace Aid.AgriBusNavi
{
    using System;
    using Android.Content;
    using Android.Graphics;
    using Android.Util;
    using Android.Views;

    /// <summary>
    /// フィールド名正式登録モード ビュークラス.
    /// </summary>
    public class FieldRegistrationModeView : View
    {
        /// <summary>
        /// 赤枠の線の太さ (dp).
        /// </summary>
        public const int PaintBorderStrokeWidthDp = 16;

        /// <summary>
        /// 赤枠矩形用 Paint.
        /// </summary>
        private Paint PaintBorder { get; set; }

        /// <summary>
        /// 点滅フラグ.
        /// </summary>
        private bool Blink { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context.</param>
        public FieldRegistrationModeView(Context context) : base(context)
        {
            Initialize(context);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">属性.</param>
        public FieldRegistrationModeView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">属性.</param>
        /// <param name="defStyle">defStyle.</param>
        public FieldRegistrationModeView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        /// <summary>
        /// 初期化処理.
        /// </summary>
        /// <param name="context">context.</param>
        private void Initialize(Context context)
        {
            // Paint 初期化.
            this.PaintBorder = new Paint();
            this.PaintBorder.SetARGB(255, 255, 0, 0);
            this.PaintBorder.SetStyle(Paint.Style.Stroke);
            // Converts dp to whole pixels. For example, at a density of 2.75 the stroke is 16*2.75
            // = 44 px; at 1.5 it is 24 px.
            this.PaintBorder.StrokeWidth = (float)Math.Floor((double)(PaintBorderStrokeWidthDp * Resources.DisplayMetrics.Density));
            // Anti-aliasing is turned off so the stroke edges stay hard.
            this.PaintBorder.AntiAlias = false;
        }

        /// <summary>
        /// ビュー全体を囲む赤枠を描画します.
        /// </summary>
        /// <param name="canvas">Canvas.</param>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // 赤枠を描画.
            RectF rect = new RectF();

            // A stroke is centred on the rectangle edge, so half of the stroke width falls outside
            // the canvas and is clipped; the visible red border is half as thick as the stroke.
            rect.Left = 0;
            rect.Top = 0;
            rect.Right = canvas.Width;
            rect.Bottom = canvas.Height;

            // 矩形を描画.
            canvas.DrawRect(rect, this.PaintBorder);
            // Blink is toggled on every draw but never read, so the red frame does not blink.
            this.Blink = !this.Blink;
        }
    }
}
