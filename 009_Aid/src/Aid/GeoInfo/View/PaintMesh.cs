/*
 * Draws a translucent stripe grid, and optionally field images, onto a map canvas before modules
 * are painted over it. Draw aligns the grid to even multiples of the mesh size around the view's
 * rendering area. It fills every other row band in XAxisColor and every other column band in
 * YAxisColor. It then places each of the handler's field images at its offset from the reference
 * UTM point. One Paint object is reused for the bands and the images.
 */
using System;


using Aid.Geometry;
using Android.Graphics;

using SysPointF = System.Drawing.PointF;
using AidGeoInfoView.FieldImage;

namespace Aid.GeoInfo.View
{
	/// <summary>
	/// 描画マップデータ取得ロボットの描画位置を基準とした
	/// メッシュ描画機能を提供するクラスです。
	/// </summary>
	public class PaintMesh
	{

		#region Members

		/// <summary>
		/// Mesh cell size in metres per axis; only X and Y are used by Draw.
		/// </summary>
		private Vector3 _Size = new Vector3(10, 10, 10);

		/// <summary>
		/// Both band colours are translucent, so where a row band and a column band cross, the
		/// overlap comes out darker.
		/// </summary>
		private Color _XAxisColor = Color.Argb(0x10, 0x00, 0x00, 0x00);
		private Color _YAxisColor = Color.Argb(0x18, 0x00, 0x00, 0x00);
		private Color BaseColor { get; } = Color.Argb(0x80, 0x00, 0x00, 0x00);
		private Color BaseColor128 { get; } = Color.Argb(0x80, 0x00, 0x00, 0x00);
		private Color BaseColor255 { get; } = Color.Argb(0xff, 0x00, 0x00, 0x00);

		/// <summary>
		/// Reused by every Draw call; its colour and filtering are changed during drawing and not
		/// restored.
		/// </summary>
		private Paint _Paint = new Paint();


		#endregion


		#region Constructors

		/// <summary>
		/// 描画マップデータ取得ロボットの描画位置を基準とした
		/// メッシュ描画機能を提供するオブジェクトを初期化します。
		/// </summary>
		public PaintMesh()
		{
			this._Size = new Vector3(10, 10, 10);
		}

		/// <summary>
		/// 描画マップデータ取得ロボットの描画位置を基準とした
		/// メッシュ描画機能を提供するオブジェクトを初期化します。
		/// </summary>
		/// <param name="size">メッシュのサイズ</param>
		public PaintMesh(Vector3 size)
		{
			this._Size = size;
		}

		/// <summary>
		/// 描画マップデータ取得ロボットの描画位置を基準とした
		/// メッシュ描画機能を提供するオブジェクトを初期化します。
		/// </summary>
		/// <param name="x">メッシュのX方向のサイズ</param>
		/// <param name="y">メッシュのY方向のサイズ</param>
		/// <param name="z">メッシュのZ方向のサイズ。</param>
		public PaintMesh(double x, double y, double z)
		{
			this._Size = new Vector3(x, y, z);
		}

		#endregion


		#region Public Properties

		/// <summary>
		/// メッシュのサイズを取得または設定します。
		/// </summary>
		public Vector3 Size
		{
			get { return this._Size; }
			set { this._Size = value; }
		}

		/// <summary>
		/// X軸描画時の色を取得または設定します。
		/// </summary>
		public Color XAxisColor
		{
			get { return this._XAxisColor; }
			set { this._XAxisColor = value; }
		}

		/// <summary>
		/// Y軸描画時の色を取得または設定します。
		/// </summary>
		public Color YAxisColor
		{
			get { return this._YAxisColor; }
			set { this._YAxisColor = value; }
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// メッシュを描画します。
		/// </summary>
		/// <param name="canvas">描画先クラス</param>
		/// <param name="param">描画変換パラメータ</param>
		public void Draw(Canvas canvas, ViewParameter param, IFieldImageHandler fieldImageHandler, GeoInfoModule mod)
		{
			if (canvas == null)
				throw new ArgumentNullException(nameof(canvas));
			if (param == null)
				throw new ArgumentNullException(nameof(param));

			// When the reference point is unset, meaning it equals UtmPoint.Zero or has zero X and
			// Y with no zone, the handler's FirstLocation is used to place field images; if that
			// is null, the original value is kept. The grid itself does not use this value.
			var refUtmPoint = param.RefUtmPoint;
			if (param.RefUtmPoint == UtmPoint.Zero)
			{
				refUtmPoint = fieldImageHandler?.FirstLocation ?? refUtmPoint;
			}
			else if (param.RefUtmPoint.X == 0 &&
				param.RefUtmPoint.Y == 0 &&
				string.IsNullOrEmpty(param.RefUtmPoint.Zone.ZoneString))
			{
				refUtmPoint = fieldImageHandler?.FirstLocation ?? refUtmPoint;
			}
			// Corner 3 of the rendering area is taken as the lower left, and corner 1 as the upper
			// right.
			UtmPoint leftDown = param.RenderingArea[3].UtmPoint;
			// Grid positions are in cells, rounded down to an even cell so the bands line up
			// across redraws. Example with Size.X 10 and a left edge at 35 m: 35 / 20 = 1.75,
			// floor 1, times 2 gives cell 2, which starts at 20 m.
			double leftDownXOnMesh = Math.Floor(leftDown.X / (this.Size.X * 2)) * 2;
			double leftDownYOnMesh = Math.Floor(leftDown.Y / (this.Size.Y * 2)) * 2;
			long startX = (int)leftDownXOnMesh;
			long startY = (int)leftDownYOnMesh;

			UtmPoint rightUp = param.RenderingArea[1].UtmPoint;
			// The far edge rounds up to an even cell: 95 m gives ceiling(4.75) = 5, times 2 = cell
			// 10, ending at 100 m, so the width is 10 - 2 = 8 cells.
			double rightUpXOnMesh = Math.Ceiling(rightUp.X / (this.Size.X * 2)) * 2;
			double rightUpYOnMesh = Math.Ceiling(rightUp.Y / (this.Size.Y * 2)) * 2;
			long endX = (int)rightUpXOnMesh;
			long endY = (int)rightUpYOnMesh;


			UtmPoint startUtmPoint = new UtmPoint(
				leftDownXOnMesh * this.Size.X,
				leftDownYOnMesh * this.Size.Y,
				0, leftDown.Zone);
			var screenStartPoint = param.ToScreenPoint(startUtmPoint);

			float meshSizeXOnPixel = (float)(param.PixelPerMeter * this.Size.X);
			float meshSizeYOnPixel = (float)(param.PixelPerMeter * this.Size.Y);

			// If the projected start point is NaN or infinite, no band or image is drawn.
			if(!float.IsFinite(screenStartPoint.X) || !float.IsFinite(screenStartPoint.Y)) return;


			Paint graphics = this._Paint;
			graphics.SetStyle(Paint.Style.Fill);

			long height = (endY - startY);
			long width = (endX - startX);

			graphics.Color = this.XAxisColor;
			// Every second row from the start is filled one cell tall across the full width. UTM y
			// grows upward but screen y grows downward, so offsets are subtracted, and the smaller
			// screen y, named bottom here, is passed as the rectangle's top.
			for (long y = 0; y <= height; y = y + 2)
			{
				float left = screenStartPoint.X;
				float top = screenStartPoint.Y - (meshSizeYOnPixel * y);
				float right = screenStartPoint.X + (width * meshSizeXOnPixel);
				float bottom = screenStartPoint.Y - (meshSizeYOnPixel * (y + 1));
				canvas.DrawRect(left, bottom, right, top, graphics);
			}

			graphics.Color = this.YAxisColor;
			// Column bands use the same even steps: with width 8, the loop draws columns at cells
			// 0, 2, 4, 6 and 8, the last one starting at the far edge.
			for (long x = 0; x <= width; x = x + 2)
			{
				float left = screenStartPoint.X + (meshSizeXOnPixel * x);
				float top = screenStartPoint.Y;
				float right = screenStartPoint.X + (meshSizeXOnPixel * (x + 1));
				float bottom = screenStartPoint.Y - (height * meshSizeYOnPixel);
				canvas.DrawRect(left, bottom, right, top, graphics);
			}

			// 描画するフィールド画像がある場合は描画する
			if (fieldImageHandler != null)
			{
				// Alpha 0 skips all field images; otherwise the paint's alpha sets their opacity,
				// and AntiAilias turns bitmap filtering on or off.
				if (fieldImageHandler.Alpha > 0)
				{
					graphics.Color = Color.Argb(fieldImageHandler.Alpha, 0x00, 0x00, 0x00);
					graphics.FilterBitmap = fieldImageHandler.AntiAilias;

					Rect viewingRect = new Rect(0, 0, canvas.Width, canvas.Height);
					Paint rectBorderPaint = new Paint();
					rectBorderPaint.Color = Color.Argb(0xff, 0x60, 0x90, 0x60);
					foreach (UtmPoint utmPoint in fieldImageHandler.AllPoints)
					{
						// diff is the reference point minus the image point in metres, scaled to
						// whole screen pixels.
						Vector3 diff = refUtmPoint - utmPoint;
						Point diffPx = new Point((int)(diff.X * param.PixelPerMeter), (int)(diff.Y * param.PixelPerMeter));
						FieldImage fi = fieldImageHandler.FieldImageAt(utmPoint);
						Bitmap bmp = fi.Bitmap;

						// Image scale is metres per bitmap pixel times screen pixels per metre.
						// Example: a 50-pixel-wide bitmap covering 100 m is 2 m per pixel; at 3
						// pixels per metre each bitmap pixel spans 6 screen pixels, so the image
						// is 300 pixels wide.
						double meterPerPixelX = fi.Size.Width / bmp.Width;
						double meterPerPixelY = fi.Size.Height / bmp.Height;
						double screenPixelPerImagePixelX = param.PixelPerMeter * meterPerPixelX;
						double screenPixelPerImagePixelY = param.PixelPerMeter * meterPerPixelY;

						// The rectangle is first centred on the canvas, which places the image as
						// if it lay at the reference point.
						Rect r = new Rect(
							(int)(canvas.Width / 2 - bmp.Width * screenPixelPerImagePixelX / 2),
							(int)(canvas.Height / 2 - bmp.Height * screenPixelPerImagePixelY / 2),
							(int)(canvas.Width / 2 + bmp.Width * screenPixelPerImagePixelX / 2),
							(int)(canvas.Height / 2 + bmp.Height * screenPixelPerImagePixelY / 2));
						// The rectangle is then shifted by the pixel offset: x is negated because
						// diff is reference minus point, and y is not because screen y runs
						// opposite to UTM y.
						r.Offset(-diffPx.X, diffPx.Y);

						// Images entirely outside the canvas are skipped; for visible ones a
						// filled rectangle in the border colour is drawn first, under the bitmap.
						if (Rect.Intersects(viewingRect, r))
						{
							canvas.DrawRect(r, rectBorderPaint);
							canvas.DrawBitmap(bmp,
								new Rect(0, 0, bmp.Width, bmp.Height),
								r, graphics);
						}
					}
				}
			}
		}

		#endregion

	}
}
