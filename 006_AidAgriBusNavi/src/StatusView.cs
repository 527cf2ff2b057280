/*
 * A status bar view that draws GNSS information, currently the satellite count and a DOP or
 * accuracy value on one line, over a dark background. Callers set the GNSS status, satellite
 * count, accuracy type and value, then the view redraws. Draw first runs DrawBase, which sets the
 * light bar borders and optionally draws a guide triangle, then DrawStatus formats and draws the
 * text. A single Paint and RectF are reused for every drawing step, so each step sets all the
 * paint properties it needs.
 */
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Locations;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Aid.AgriBusNavi
{
	public class StatusView : View
	{
		/// <summary>
		/// Light colors used by status: off, reference-line detection low and high, high and low
		/// precision, no position, and no connection.
		/// </summary>
		public static readonly Color DefaultLightColorOff = Color.Argb(64, 255, 255, 255);
		public static readonly Color DefaultLightColorRefLineDetectingLow = Color.Argb(192, 255, 0, 0);
		public static readonly Color DefaultLightColorRefLineDetectingHigh = Color.Argb(192, 255, 255, 0);
		public static readonly Color DefaultLightColorHigh = Color.Argb(192, 0, 255, 0);
		public static readonly Color DefaultLightColorLow = Color.Argb(192, 0, 196, 255);
		public static readonly Color DefaultLightColorNoPos = Color.Argb(192, 255, 255, 0);
		public static readonly Color DefaultLightColorNoConn = Color.Argb(192, 255, 0, 0);
		private Typeface _Typeface;

		private Typeface _BoldTypeface;

		private Color _Color;

		public bool ShowGuideTriangle { get; set; }

		public Aid.AgriBusCore.GnssMblStatusEnum GPlusHeadingStatus { get; set; }

		public Aid.Navigation.GnssProperties.GnssStatusEnum GnssStatus { get; set; }

		public int GnssNumOfSats { get; set; }

		public AccuracyTypeEnum GnssAccuracyType { get; set; }

		public float GnssAccuracy { get; set; }

		public float Speed { get; set; }

		public float WorkedArea { get; set; }

		public float Distance { get; set; }

		public enum AccuracyTypeEnum
		{
			Dop,
			Accuracy
		}

		public AgriBusNaviFirestoreSettings Settings { get; set; }
		public string InfomationText { get; set; }

		/// <summary>
		/// Setting the typeface also derives its bold variant, which BoldTypeface returns;
		/// Initialize sets the monospace font.
		/// </summary>
		public Typeface Typeface
		{
			get
			{
				return _Typeface;
			}
			set
			{
				_Typeface = value;
				_BoldTypeface = Typeface.Create(_Typeface, TypefaceStyle.Bold);
			}
		}

		public Typeface BoldTypeface
		{
			get
			{
				return _BoldTypeface;
			}
		}

		private int LightBarLeftBorder { get; set; }
		private int LightBarRightBorder { get; set; }
		public int LightBarUnderBorder { get; set; }

		private Paint _Paint = new Paint(PaintFlags.AntiAlias);
		private RectF _Rect = new RectF();

		public StatusView(Context context) : base(context)
		{
			Initialize();
		}

		public StatusView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public StatusView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		private void Initialize()
		{
			this.Typeface = Typeface.Monospace;
		}

		public override void Draw(Canvas canvas)
		{
			DrawBase(canvas);

			float textSize;
			Paint.FontMetrics fontMetrics;
			float bottomLineOffset;
			float textTop;

			this.DrawStatus(canvas, out textSize, out fontMetrics, out bottomLineOffset, out textTop);

		}

		private void DrawBase(Canvas canvas)
		{
			_Paint.SetARGB(192, 0, 0, 0);
			_Paint.SetStyle(Paint.Style.Fill);
			_Rect.Left = 0;
			_Rect.Top = Height / 2;
			_Rect.Right = Width;
			_Rect.Bottom = Height;

			_Rect.Left = 0;
			_Rect.Top = Height;
			_Rect.Right = Width;
			_Rect.Bottom = Height;

			_Rect.Left = 0;
			_Rect.Top = 0;
			_Rect.Right = Width;
			_Rect.Bottom = Height;

			{
				// The light bar spans from x = Height to the full width, and its lower edge is
				// half the height.
				LightBarLeftBorder = Height;
				LightBarRightBorder = Width;

				LightBarUnderBorder = Height / 2;
			}

			// The guide triangle points down at the horizontal center. It is 32 pixels wide, from
			// Height/2 + 16 at its base to Height/2 + 48 at its tip.
			if (ShowGuideTriangle)
			{
				float triangleSize = 32;
				Paint paintHilight = new Paint();
				paintHilight.Color = DefaultLightColorRefLineDetectingLow;
				paintHilight.SetStyle(Paint.Style.Fill);

				Android.Graphics.Path path = new Android.Graphics.Path();
				path.MoveTo(Width / 2 - triangleSize / 2f, Height / 2 + (triangleSize / 2f));
				path.LineTo(Width / 2 + triangleSize / 2f, Height / 2 + (triangleSize / 2f));
				path.LineTo(Width / 2, (Height / 2 + (int)(triangleSize * 1.5)));
				path.Close();

				canvas.DrawPath(path, paintHilight);
			}
		}
		private void DrawStatus(Canvas canvas, out float textSize, out Paint.FontMetrics fontMetrics, out float bottomLineOffset, out float textTop)
		{
			// Fixed and differential solutions (Dgps, Ppp, RtkFix) share the high color. RtkFloat,
			// Edr, Manual and Sim share the low color.
			switch (GnssStatus)
			{
				case Aid.Navigation.GnssProperties.GnssStatusEnum.NoConnection:
					_Paint.Color = DefaultLightColorNoConn;
					break;

				case Aid.Navigation.GnssProperties.GnssStatusEnum.Invalid:
					_Paint.Color = DefaultLightColorNoPos;
					break;

				case Aid.Navigation.GnssProperties.GnssStatusEnum.Single:
					_Paint.Color = DefaultLightColorLow;
					break;

				case Aid.Navigation.GnssProperties.GnssStatusEnum.Dgps:
					_Paint.Color = DefaultLightColorHigh;
					break;

				case Aid.Navigation.GnssProperties.GnssStatusEnum.Ppp:
					_Paint.Color = DefaultLightColorHigh;
					break;

				case Aid.Navigation.GnssProperties.GnssStatusEnum.RtkFix:
					_Paint.Color = DefaultLightColorHigh;
					break;

				case Aid.Navigation.GnssProperties.GnssStatusEnum.RtkFloat:
					_Paint.Color = DefaultLightColorLow;
					break;

				case Aid.Navigation.GnssProperties.GnssStatusEnum.Edr:
					_Paint.Color = DefaultLightColorLow;
					break;

				case Aid.Navigation.GnssProperties.GnssStatusEnum.Manual:
					_Paint.Color = DefaultLightColorLow;
					break;

				case Aid.Navigation.GnssProperties.GnssStatusEnum.Sim:
					_Paint.Color = DefaultLightColorLow;
					break;
			}

			float x1 = 0;
			float y1 = 4;
			float x2 = Width;
			float y2 = Height / 2;

			_Rect.Left = x1;
			_Rect.Top = y1;
			_Rect.Right = x2;
			_Rect.Bottom = y2;

			// テキスト描画用のペイントを初期化します。
			textSize = (float)(36);
			_Paint.TextSize = textSize;
			_Paint.SetTypeface(this.Typeface);
			_Paint.TextAlign = Paint.Align.Center;
			_Color.R = 0;
			_Color.G = 0;
			_Color.B = 0;
			_Color.A = 192;

			_Paint.Color = _Color;


			// ペイントを使用して、フォント送りなどの情報を取得します。
			fontMetrics = _Paint.GetFontMetrics();
			bottomLineOffset = -(3);

			// ペイントを使用して、垂直方向中央に配置される文字の、枠内上端を算出します。

			// フォントのasentとdescentは、表示領域外になる部分も含めているため、
			// 表示されるフォント全体の高さではありませんので注意が必要です。
			// なので、FontMetrics.Leadingを使用して調整する必要があります。
			float uh = fontMetrics.Leading - fontMetrics.Ascent;
			// The first layout centers text vertically in the band from y = 4 to half the height.
			// The band height minus the visible glyph height (leading − ascent), divided by 2, is
			// subtracted from the band's bottom edge.
			float gh = y2 - y1;
			textTop = y2 - ((gh - uh) / 2) + bottomLineOffset;

			// ペイントを使用して、水平方向中央に配置される文字の左端を算出します。
			float totalCenter = (x1 + x2) / 2;

			string satsCountText;
			string accuracyTypeText;
			string dopText;

			// A negative satellite count or no connection shows "--" instead of a number.
			if ((GnssNumOfSats < 0) || (GnssStatus == Aid.Navigation.GnssProperties.GnssStatusEnum.NoConnection))
			{
				satsCountText = "--";
			}
			else
			{
				satsCountText = string.Format("{0:0}", GnssNumOfSats);
			}

			accuracyTypeText = string.Empty;
			dopText = string.Empty;

			// Accuracy is shown with one decimal below 10, as an integer below 999, and capped at
			// 999 above that. For example, 2.34 → "2.3", 45.6 → "46" and 1500 → "999"; ACC adds "
			// cm". A negative value or no connection shows "--".
			switch (GnssAccuracyType)
			{
				case AccuracyTypeEnum.Dop:
					accuracyTypeText = "DOP";
					if ((GnssAccuracy < 0) || (GnssStatus == Aid.Navigation.GnssProperties.GnssStatusEnum.NoConnection))
					{
						dopText = "--";
					}
					else if (GnssAccuracy < 10)
					{
						dopText = string.Format("{0:0.0}", GnssAccuracy);
					}
					else if (GnssAccuracy < 999)
					{
						dopText = string.Format("{0:0}", GnssAccuracy);
					}
					else
					{
						dopText = string.Format("{0:0}", 999);
					}
					break;
				case AccuracyTypeEnum.Accuracy:
					accuracyTypeText = "ACC";
					if ((GnssAccuracy < 0) || (GnssStatus == Aid.Navigation.GnssProperties.GnssStatusEnum.NoConnection))
					{
						dopText = "--";
					}
					else if (GnssAccuracy < 10)
					{
						dopText = string.Format("{0:0.0} cm", GnssAccuracy);
					}
					else if (GnssAccuracy < 999)
					{
						dopText = string.Format("{0:0} cm", GnssAccuracy);
					}
					else
					{
						dopText = string.Format("{0:0} cm", 999);
					}
					break;
			}

			// dopText is already a string, so the 0.0 specifier leaves it as formatted above. A
			// typical result is "Sats: 12  DOP: 1.4".
			string text = string.Format("Sats: {0}  {1}: {2:0.0}"
				, satsCountText, accuracyTypeText, dopText);

			// テキスト描画用のペイントを初期化します。
			textSize = (float)(26);
			_Paint.TextSize = textSize;
			_Paint.SetTypeface(this.BoldTypeface);
			_Paint.TextAlign = Paint.Align.Left;
			_Color.R = 255;
			_Color.G = 255;
			_Color.B = 255;
			_Color.A = 192;

			_Paint.Color = _Color;

			// ペイントを使用して、フォント送りなどの情報を取得します。
			fontMetrics = _Paint.GetFontMetrics();
			bottomLineOffset = -(6);

			// ペイントを使用して、垂直方向中央に配置される文字の、枠内上端を算出します。

			// フォントのasentとdescentは、表示領域外になる部分も含めているため、
			// 表示されるフォント全体の高さではありませんので注意が必要です。
			// なので、FontMetrics.Leadingを使用して調整する必要があります。
			uh = fontMetrics.Leading - fontMetrics.Ascent;
			// The baseline is centered in the quarter below the middle, then shifted down by 6
			// pixels. With Height 100 and a glyph height of 30: 50 + (25 − 30) / 2 + 15 + 6 =
			// 68.5. Height/2 and Height/4 use integer division.
			textTop = (Height / 2) + (Height / 4 - uh) / 2 + uh / 2 - bottomLineOffset;

			// ペイントを使用して、水平方向中央に配置される文字の左端を算出します。
			totalCenter = (x1 + x2) / 2;

			// メッセージテキストを描画します。
			canvas.DrawText(text, x1 + 8, textTop, _Paint);
		}

		/// <summary>
		/// For example, "RTK" becomes "H / RTK" when the heading status is Fixed.
		/// </summary>
		private string GetGnssStatusText(string gnssStatusText)
		{
			string format;

			// Only Fixed adds an "H / " prefix; every other heading status leaves the
			// text unchanged.
			switch (GPlusHeadingStatus)
			{
				case Aid.AgriBusCore.GnssMblStatusEnum.None:
					format = "{0}";
					break;

				case Aid.AgriBusCore.GnssMblStatusEnum.Diff:
					format = "{0}";
					break;

				case Aid.AgriBusCore.GnssMblStatusEnum.Float:
					format = "{0}";
					break;

				case Aid.AgriBusCore.GnssMblStatusEnum.Fixed:
					format = "H / {0}";
					break;
				default:
					format = "{0}";
					break;
			}

			gnssStatusText = string.Format(format, gnssStatusText);
			return gnssStatusText;
		}
	}
}
