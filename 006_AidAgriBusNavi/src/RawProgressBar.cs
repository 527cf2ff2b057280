/*
 * Paints a thin progress strip along the bottom of an ImageView. It is drawn either as a filled
 * bar proportional to ProgressPercentage or, in marquee mode, as a short block sweeping left to
 * right. A System.Timers.Timer started by Show advances the marquee position and requests a
 * redraw; Hide stops the timer and resets progress. Draw reads the current properties each time
 * and paints only plain rectangles.
 */
namespace Aid.AgriBusNavi
{
    using Android.Graphics;
    using Android.Widget;
    using Android.Util;
    using Android.Content;


    using Math = System.Math;
    using Color = Android.Graphics.Color;
    using Timers = System.Timers;


    public class RawProgressBar : ImageView
    {


        #region Public constants


        /// <summary>
        /// Height of the strip as a percent of the view height: a 400-pixel-high view gets a
        /// 6-pixel strip.
        /// </summary>
        public const float DefaultHeightPercentage = 1.5f;

        /// <summary>
        /// Added to ProgressPercentage before drawing, so a page at 0 percent still shows a 5
        /// percent bar.
        /// </summary>
        public const float DefaultProgressPercentageBias = 5f;

        /// <summary>
        /// Timer period in milliseconds, as System.Timers.Timer takes it.
        /// </summary>
        public const double MarqueeTImerInterval = 50;


        #endregion


        #region Public fields


        public static readonly Color DefaultBackColor = Color.Rgb(32, 96, 32);

        public static readonly Color DefaultBarColor = Color.Rgb(192, 64, 64);

        public static readonly Color DefaultMarqueeColor = Color.Rgb(64, 192, 64);


        #endregion


        #region Public properties

        public Color BackColor { get; set; } = DefaultBackColor;

        public Color BarColor { get; set; } = DefaultBarColor;

        public Color MarqueeColor { get; set; } = DefaultMarqueeColor;

        public float HeightPercentage { get; set; } = DefaultHeightPercentage;

        public float ProgressPercentageBias { get; set; } = DefaultProgressPercentageBias;

        public float ProgressPercentage
        {
            get;
            set;
        }

        public bool IsMarqueeMode
        {
            get;
            set;
        }

        private int MarqueePositionPercentage
        {
            get;
            set;
        }

        private Timers.Timer UpdatingTimer { get; } = new Timers.Timer(MarqueeTImerInterval);


        #endregion


        #region Constructor

        public RawProgressBar(Context context) : base(context)
        {
            this.Init();
        }

        public RawProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Init();
        }

        public RawProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Init();
        }

        private void Init()
        {
            // Elapsed runs on a thread-pool thread, hence PostInvalidate rather than Invalidate.
            // At two percent per 50 ms tick, the position runs from 0 to 98 and back to 0 every 50
            // ticks, about 2.5 seconds.
            this.UpdatingTimer.Elapsed += (sender, e) =>
            {
                this.MarqueePositionPercentage = (this.MarqueePositionPercentage + 2) % 100;
                this.PostInvalidate();
            };
        }


        #endregion


        #region Public methods


        public void Show()
        {
            this.Visibility = Android.Views.ViewStates.Visible;
            this.MarqueePositionPercentage = 0;
            this.UpdatingTimer.Start();
        }

        public void Hide()
        {
            this.ProgressPercentage = 0f;
            this.Visibility = Android.Views.ViewStates.Invisible;
            this.UpdatingTimer.Stop();
        }

        public override void Draw(Android.Graphics.Canvas canvas)
        {
            using (Paint paint = new Paint())
            {

                float barHeight = this.Height * (this.HeightPercentage / 100f);

                paint.Color = this.BackColor;
                canvas.DrawRect(0f, this.Height - barHeight, this.Width, this.Height, paint);

                if (this.IsMarqueeMode)
                {
                    paint.Color = this.MarqueeColor;
                    // Maps positions 0 to 98 to a left edge from -10 to 97.8 percent, with a fixed
                    // 10 percent width, so the block slides in from beyond the left edge. At
                    // position 50 it spans 45 to 55 percent.
                    float marqueeLeftPercentage = this.MarqueePositionPercentage / 100f * 110f - 10f;
                    canvas.DrawRect(
                        this.Width * marqueeLeftPercentage / 100,
                        this.Height - barHeight,
                        this.Width * (marqueeLeftPercentage + 10f) / 100f,
                        this.Height,
                        paint
                    );
                }
                else
                {
                    paint.Color = this.BarColor;
                    // The sum is clamped to 0 through 100: progress 50 draws 55 percent of the
                    // width, and progress 97 stops at 100.
                    float percentage = Math.Min(ProgressPercentageBias + ProgressPercentage, 100f);
                    percentage = Math.Max(percentage, 0f);
                    canvas.DrawRect(0f, this.Height - barHeight, this.Width * percentage / 100, this.Height, paint);
                }
            }
        }


        #endregion


    }
}
