/*
 * Draws a rotated rectangular grid over a map view, with two families of parallel lines spaced by
 * Size in meters. The lines pass through RefPoint and are turned by Direction relative to the
 * view's rotation. When DrawRefLine is set, thicker lines are also drawn through RefPoint itself.
 * Draw projects RefPoint with ViewParameter, folds the relative angle, converts the spacing to
 * pixels and sweeps lines across the whole canvas, skipping lines that lie fully off-screen. Every
 * Draw call reuses the one Paint field.
 */
using System;
using System.Drawing;
using Aid.Geometry;
using Android.Graphics;
using Color = Android.Graphics.Color;
using PointF = System.Drawing.PointF;

namespace Aid.GeoInfo.View {
	/// <summary>
	/// 昼ワ写上識－
	/// 
	/// 改源展弌驕禽静浬1
	/// 
	/// </summary>
	public class Mesh {
		private UtmPoint _RefPoint;
		private double _Direction;
		/// <summary>
		/// Spacing in meters; Draw reads only X and Y, and the parameterless constructor sets 5 on
		/// each axis.
		/// </summary>
		private Vector3 _Size;
		private bool _IsVisible = true;
		private bool _DrawRefLine = true;
		private Color _XAxisColor = Color.Argb(192, 110, 100, 255);
		private Color _YAxisColor = Color.Argb(128, 110, 100, 255);
		private int _PenWidth = 1;
		private int _RefLinePenWidth = 3;

		Paint _Paint = new Paint();

		public Mesh() {
			_Size = new Vector3(5, 5, 5);
		}

		/// <summary>
		/// 昼ワ直匯利送√
		/// </summary>
		/// <param name="size">昼ワ送√</param>
		public Mesh(Vector3 size) {
			_Size = size;
		}

		/// <summary>
		/// 昼ワ直匯利送√
		/// </summary>
		/// <param name="x">昼ワX送√</param>
		/// <param name="y">昼ワY送√</param>
		/// <param name="z">昼ワZ送√</param>
		public Mesh(double x, double y, double z) {
			_Size = new Vector3(x, y, z);
		}

		/// <summary>
		/// 昼ワ才可送√
		/// </summary>
		public bool IsVisible {
			get {
				return _IsVisible;
			}
			set {
				_IsVisible = value;
			}
		}

		/// <summary>
		/// 昼ワ才可送√
		/// </summary>
		public bool DrawRefLine {
			get {
				return _DrawRefLine;
			}
			set {
				_DrawRefLine = value;
			}
		}

		/// <summary>
		/// 昼ワ議崔阻泣qロ講和Akゅ
		/// </summary>
		public UtmPoint RefPoint {
			get {
				return _RefPoint;
			}
			set {
				_RefPoint = value;
			}
		}

		/// <summary>
		/// 昼ワ議崔阻泣qセ繁〆
		/// </summary>
		public double Direction {
			get {
				return _Direction;
			}
			set {
				_Direction = value;
			}
		}

		/// <summary>
		/// 昼ワ送√
		/// </summary>
		public Vector3 Size {
			get {
				return _Size;
			}
			set {
				_Size = value;
			}
		}

		/// <summary>
		/// 昼ワX井岷肝永社
		/// </summary>
		public Color XAxisColor {
			get {
				return _XAxisColor;
			}
			set {
				_XAxisColor = value;
			}
		}

		/// <summary>
		/// 昼ワY井岷肝永社
		/// </summary>
		public Color YAxisColor {
			get {
				return _YAxisColor;
			}
			set {
				_YAxisColor = value;
			}
		}

		/// <summary>
		/// 昼ワ炎宥委
		/// </summary>
		public int PenWidth {
			get {
				return _PenWidth;
			}
			set {
				_PenWidth = value;
			}
		}

		/// <summary>
		/// 場豚痕炎宥委
		/// </summary>
		public int RefLinePenWidth {
			get {
				return _RefLinePenWidth;
			}
			set {
				_RefLinePenWidth = value;
			}
		}

		/// <summary>
		/// 昼ワ議葎
		/// </summary>
		/// <param name="canvas">昼ロ講和GraphicsA震昼議永社庁佚喘跳</param>
		/// <param name="param">昼ロ講和V_俐クラスA│パエ村V_瘁</param>
		public void Draw(Canvas canvas, ViewParameter param) {
			if (canvas == null) throw new ArgumentNullException("g");
			if (param == null) throw new ArgumentNullException("param");
			if (!_IsVisible) return;
			PointF lu = param.ToScreenPoint(_RefPoint);
			double height = param.ScreenSize.Height;
			double width = param.ScreenSize.Width;

			// If the reference point projects to NaN or infinity, the canvas is left untouched.
			if (!float.IsFinite(lu.X) || !float.IsFinite(lu.Y)) return;

			// The relative angle in degrees is folded into -90..90. For example, Direction 120
			// with the view at 0 gives -120, which becomes -120 + 180 = 60.
			double principalAnglesOutputByUser = -1 * (_Direction - (param.Direction + param.RefDirection)) % 180;
			principalAnglesOutputByUser = Math.Abs(principalAnglesOutputByUser) > 90
				? principalAnglesOutputByUser - 180 * Math.Sign(principalAnglesOutputByUser)
				: principalAnglesOutputByUser;
			double principalAngles = principalAnglesOutputByUser * Aid.Utility.Calc.DegreeToRadian;
			double lengthX;
			double lengthY;
			Color colorX;
			Color colorY;
			double tan = Math.Tan(principalAngles);

			// Below 45 degrees the families keep their roles. Otherwise the angle turns 90 degrees
			// toward zero and the X and Y sizes and colors swap, so 60 becomes -30 and tan stays
			// within 1 in magnitude.
			if (Math.Abs((tan)) < 1) {
				lengthX = _Size.X;
				lengthY = _Size.Y;
				colorX = _XAxisColor;
				colorY = _YAxisColor;
			} else {
				principalAnglesOutputByUser = principalAnglesOutputByUser - 90 * Math.Sign(principalAnglesOutputByUser);
				principalAngles = principalAnglesOutputByUser * 2 * Math.PI / 360;
				lengthX = _Size.Y;
				lengthY = _Size.X;
				colorX = _YAxisColor;
				colorY = _XAxisColor;
			}
			double gX = width;
			// gY is how far a near-horizontal line drops across the full screen width. startBaseY
			// is where the line through the reference point meets x = 0.
			double gY = width * Math.Tan(principalAngles);
			double startBaseY = lu.Y - (lu.X * Math.Tan(principalAngles));
			// The sum equals lengthY / cos(angle), the vertical gap between parallel lines lengthY
			// meters apart. For example, 5 m at angle 0 and 10 pixels per meter gives 50 pixels.
			double interval = lengthY * Math.Cos(principalAngles) + lengthY * Math.Tan(principalAngles) * Math.Cos((90 - principalAnglesOutputByUser) * 2 * Math.PI / 360);
			interval *= param.PixelPerMeter;
			double startY;
			if (gY > 0) {
				// Steps back whole intervals from the reference line toward the top edge;
				// startBaseY 230, interval 50 and gY 0 give 230 - 4 × 50 = 30. A positive gY is
				// added first, so the sweep also covers lines that start above the top but slope
				// into view.
				startY = startBaseY - interval * (int)((startBaseY + gY) / interval);
			} else {
				startY = startBaseY - interval * (int)((startBaseY) / interval);
			}

			// This family mirrors the first. gXX is a near-vertical line's horizontal shift from
			// top to bottom, and startBaseX is where the line through the reference point meets y
			// = 0.
			double gXX = -1 * height * Math.Tan(principalAngles);
			double gYY = height;
			double startBaseX = lu.X + (lu.Y * Math.Tan(principalAngles));
			double intervalYY = lengthX * Math.Cos(principalAngles) + lengthX * Math.Tan(principalAngles) * Math.Cos((90 - principalAnglesOutputByUser) * 2 * Math.PI / 360);
			intervalYY *= param.PixelPerMeter;
			double startX;
			double endX;
			if (gXX > 0) {
				startX = startBaseX - intervalYY * (int)((startBaseX + gXX) / intervalYY);
				endX = width;
			} else {
				startX = startBaseX - intervalYY * (int)((startBaseX) / intervalYY);
				endX = width - gXX;
			}

			_Paint.SetStyle(Paint.Style.Stroke);
			#region
			_Paint.Color = colorX;
			// A spacing of one pixel or less skips the whole family, which also keeps the loop
			// from stepping by zero or a tiny amount.
			if (interval > 1) {
				_Paint.StrokeWidth = (float)_PenWidth;
				for (double ii = startY; ii <= height + System.Math.Abs(gY); ii += interval) {
					// A line is drawn unless both of its ends lie above the top or both lie below
					// the bottom.
					if (!(ii < 0 && ii + gY < 0) && !(param.ScreenSize.Height < ii && param.ScreenSize.Height < ii + gY))
						canvas.DrawLine(0, (float)ii, (float)width, (float)(ii + gY), _Paint);
				}
			}
			#endregion

			#region
			_Paint.Color = colorY;
			if (intervalYY > 1) {
				_Paint.StrokeWidth = (float)_PenWidth;
				for (double ii = startX; ii <= endX; ii += intervalYY) {
					if (!(ii < 0 && ii + gXX < 0) && !(param.ScreenSize.Width < ii && param.ScreenSize.Width < ii + gXX))
						canvas.DrawLine((float)ii, 0, (float)(ii + gXX), (float)height, _Paint);
				}
			}
			#endregion

			#region
			if (_DrawRefLine && double.IsFinite(startBaseY)) {
				_Paint.StrokeWidth = (float)_RefLinePenWidth;
				_Paint.Color = colorX;
				// An OverflowException skips only this reference line.
				try {
					if (!(startBaseY < 0 && startBaseY + gY < 0) && !(param.ScreenSize.Height < startBaseY && param.ScreenSize.Height < startBaseY + gY))
						canvas.DrawLine(0, (float)startBaseY, (float)width, (float)(startBaseY + gY), _Paint);
				} catch (System.OverflowException) { }
				_Paint.Color = colorY;
				try {
					if (!(startBaseX < 0 && startBaseX + gXX < 0) && !(param.ScreenSize.Width < startBaseX && param.ScreenSize.Width < startBaseX + gXX))
						canvas.DrawLine((float)startBaseX, 0, (float)(startBaseX + gXX), (float)height, _Paint);
				} catch (System.OverflowException) { }
			}
			#endregion
		}
	}
}
