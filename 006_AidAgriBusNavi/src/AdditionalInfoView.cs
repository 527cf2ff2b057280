/*
 * Android view that keeps a display scale (starting at 1.0) and a typeface, and holds a private
 * helper that paints a translucent black panel with rounded top corners sized from the view's
 * height. Its Draw and OnSizeChanged overrides only pass through to the base view.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Util;
using Java.IO;

namespace Aid.AgriBusNavi
{
	public class AdditionalInfoView : Android.Views.View
	{
		public const int RefWidth = 960;
		public const int RefHeight = 200;
		
		public float Scale { get; set; } // 表示倍率

		public Typeface Typeface { get; set; }
		
		public AdditionalInfoView(Context context) : base(context)
		{
			this.Initialize();
		}
		
		public AdditionalInfoView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			this.Initialize();
		}

		public AdditionalInfoView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			this.Initialize();
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);	
		}
		
		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);
		}
		
		/// <summary>
		/// Builds the panel from four fills that share one reused rect: a body below the corner
		/// radius ry, a top strip between the corners, and two quarter-circle wedges. With Height
		/// 200, ry is 20, so the body spans y 20 to 200, the strip spans x 20 to Width-20, and each
		/// wedge is a quarter of a 40-pixel square, 180 to 270 degrees on the left and 270 to 360
		/// on the right.
		/// </summary>
		private void DrawBase(Canvas canvas, Paint paint, RectF rect)
		{
			// Alpha 160 of 255 leaves the panel partly see-through.
			paint.SetARGB(160, 0, 0, 0);
			paint.SetStyle(Paint.Style.Fill);

			int ry = this.Height / 10;
			
			rect.Left = 0;
			rect.Top = ry;
			rect.Right = this.Width;
			rect.Bottom = this.Height;
			canvas.DrawRect(rect, paint);
			
			rect.Left = ry;
			rect.Top = 0;
			rect.Right = this.Width - ry;
			rect.Bottom = ry;
			canvas.DrawRect(rect, paint);
			
			rect.Left = 0;
			rect.Top = 0;
			rect.Right = ry * 2;
			rect.Bottom = ry * 2;
			canvas.DrawArc(rect, 180.0f, 90.0f, true, paint);
			
			rect.Left = this.Width - ry * 2;
			rect.Top = 0;
			rect.Right = this.Width;
			rect.Bottom = ry * 2;
			canvas.DrawArc(rect, 270.0f, 90.0f, true, paint);
		}
		
		private void Initialize()
		{
			this.Scale = 1.0f;
			this.Focusable = true;
		}
	}
}
