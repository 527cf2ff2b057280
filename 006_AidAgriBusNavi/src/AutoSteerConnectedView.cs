/*
 * Android view that paints an opaque green rectangle outline around its whole canvas on every
 * draw. The stroke width comes from a density-independent constant, and each draw also flips the
 * Blink flag.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Util;
using Android.Widget;

namespace Aid.AgriBusNavi
{
	public class AutoSteerConnectedView : Android.Views.View
	{
		public const int PaintBorderStrokeWidthDp = 16;
		private Paint PaintBorder { get; set; }
		
		private bool Blink { get; set; }

		public AutoSteerConnectedView(Context context) : base(context)
		{
			this.Initialize(context);
		}
		
		public AutoSteerConnectedView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			this.Initialize(context);
		}

		public AutoSteerConnectedView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			this.Initialize(context);
		}
		
		private void Initialize(Context context)
		{
			this.PaintBorder = new Paint();
			this.PaintBorder.SetARGB(255, 0, 255, 0);
			this.PaintBorder.SetStyle(Paint.Style.Stroke);
			// Converts 16 dp to whole pixels: density 1.5 gives 24 and density 2.0 gives 32.
			this.PaintBorder.StrokeWidth = (float)Math.Floor(AutoSteerConnectedView.PaintBorderStrokeWidthDp * this.Resources.DisplayMetrics.Density);
			this.PaintBorder.AntiAlias = false;
		}
		
		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);
			
			RectF rect = new RectF();
			
			rect.Left = 0.0f;
			rect.Top = 0.0f;
			rect.Right = canvas.Width;
			rect.Bottom = canvas.Height;
			// The stroke is centred on the rect's edges, which lie on the canvas bounds, so only
			// the inner half of the stroke width is visible.
			canvas.DrawRect(rect, this.PaintBorder);
			
			this.Blink = !this.Blink;
		}
	}
}
