/*
 * Draws a splash bitmap scaled to cover the whole view and centred, cropping whichever dimension
 * overflows, then paints the inherited progress strip over it.
 */
namespace Aid.AgriBusNavi
{
    using Android.Graphics;
    using Android.Widget;
    using Android.Util;
    using Android.Content;


    public class SplashImageView : RawProgressBar
    {
        #region Public properties

        public Bitmap SplashBitmap
        {
            get;
            set;
        }

        public AgriBusNaviService NaviService
        {
            get;
            set;
        }


        #endregion


        #region Constructor

        public SplashImageView(Context context) : base(context) { }

        public SplashImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public SplashImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }


        #endregion


        #region Public methods

        public override void Draw(Android.Graphics.Canvas canvas)
        {
            // With no bitmap nothing is drawn, not even the progress strip.
            if (this.SplashBitmap == null)
            {
                return;
            }

            // Taking the larger ratio makes the image cover the view. A 1000x1000 bitmap in a
            // 1080x1920 view scales by 1.92 to 1920x1920, so x is -420 and the sides are cut off.
            float scale = System.Math.Max(
                (float)this.Width / (float)this.SplashBitmap.Width,
                (float)this.Height / (float)this.SplashBitmap.Height
            );
            float width = this.SplashBitmap.Width * scale;
            float height = this.SplashBitmap.Height * scale;
            float x = (this.Width - width) / 2f;
            float y = (this.Height - height) / 2f;

            using (Android.Graphics.Paint paint = new Paint())
            {
                // FilterBitmap smooths the scaled image.
                paint.FilterBitmap = true;
                canvas.DrawBitmap(
                    this.SplashBitmap,
                    new Rect(0, 0, this.SplashBitmap.Width, this.SplashBitmap.Height),
                    new RectF(x, y, x + width, y + height),
                    paint
                );
            }

            // Draw the progress bar on top of the splash image.
            base.Draw(canvas);
        }




        #endregion
    }
}
