// Stand-in for Android.Graphics and Android.Graphics.Drawables: colours, geometry and paint keep their
// values; a bitmap knows its size and pixels; a canvas draws nothing.
using System;
using System.IO;
using Android.Content;

namespace Android.Graphics
{
	public enum Format { Unknown = 0, Rgba8888 = 1, Rgbx8888 = 2, Rgb888 = 3, Rgb565 = 4 }

	public struct Color : IEquatable<Color>
	{
		private uint _Argb;
		public Color(int argb) { _Argb = unchecked((uint)argb); }
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { _Argb = (uint)(((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF)); }
		public Color(byte r, byte g, byte b, byte a) : this((int)r, g, b, a) { }

		public byte A { get => (byte)(_Argb >> 24); set => _Argb = (_Argb & 0x00FFFFFF) | ((uint)value << 24); }
		public byte R { get => (byte)(_Argb >> 16); set => _Argb = (_Argb & 0xFF00FFFF) | ((uint)value << 16); }
		public byte G { get => (byte)(_Argb >> 8); set => _Argb = (_Argb & 0xFFFF00FF) | ((uint)value << 8); }
		public byte B { get => (byte)_Argb; set => _Argb = (_Argb & 0xFFFFFF00) | value; }
		public int ToArgb() => unchecked((int)_Argb);

		public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);
		public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);
		public static int GetAlphaComponent(int color) => (color >> 24) & 0xFF;
		public static int GetRedComponent(int color) => (color >> 16) & 0xFF;
		public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;
		public static int GetBlueComponent(int color) => color & 0xFF;

		/// <summary>Reads #RGB, #ARGB, #RRGGBB or #AARRGGBB.</summary>
		public static Color ParseColor(string colorString)
		{
			// The '#' is optional here, and #RGB and #ARGB are accepted, but colour names are not;
			// Android needs the '#', reads only 6 or 8 hex digits, and also knows names such as
			// "red". Bad hex digits throw a FormatException from uint.Parse, not an
			// ArgumentException.
			string hex = colorString?.Trim().TrimStart('#') ?? throw new ArgumentException("Unknown color");
			if (hex.Length == 3 || hex.Length == 4)
			{
				hex = string.Concat(System.Linq.Enumerable.Select(hex, c => new string(c, 2)));
			}
			uint value = uint.Parse(hex, System.Globalization.NumberStyles.HexNumber);
			if (hex.Length == 6) value |= 0xFF000000;
			else if (hex.Length != 8) throw new ArgumentException("Unknown color");
			return new Color(unchecked((int)value));
		}

		public static implicit operator int(Color color) => color.ToArgb();
		public bool Equals(Color other) => _Argb == other._Argb;
		public override bool Equals(object obj) => obj is Color other && Equals(other);
		public override int GetHashCode() => (int)_Argb;
		public static bool operator ==(Color a, Color b) => a._Argb == b._Argb;
		public static bool operator !=(Color a, Color b) => a._Argb != b._Argb;
		public override string ToString() => "#" + _Argb.ToString("X8");

		public static Color Transparent => new Color(0);
		public static Color Black => new Color(unchecked((int)0xFF000000));
		public static Color White => new Color(unchecked((int)0xFFFFFFFF));
		public static Color Red => new Color(unchecked((int)0xFFFF0000));
		public static Color Green => new Color(unchecked((int)0xFF008000));
		public static Color Blue => new Color(unchecked((int)0xFF0000FF));
		public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
		public static Color Aqua => new Color(unchecked((int)0xFF00FFFF));
		public static Color Gray => new Color(unchecked((int)0xFF808080));
		public static Color DimGray => new Color(unchecked((int)0xFF696969));
		public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
		public static Color Orange => new Color(unchecked((int)0xFFFFA500));
		public static Color OrangeRed => new Color(unchecked((int)0xFFFF4500));
		public static Color DarkOrange => new Color(unchecked((int)0xFFFF8C00));
		public static Color MediumVioletRed => new Color(unchecked((int)0xFFC71585));
		public static Color Purple => new Color(unchecked((int)0xFF800080));
		public static Color DarkCyan => new Color(unchecked((int)0xFF008B8B));
	}

	public class PointF : Java.Lang.Object
	{
		public PointF() { }
		public PointF(float x, float y) { X = x; Y = y; }
		public float X { get; set; }
		public float Y { get; set; }
	}

	public class Point : Java.Lang.Object
	{
		public Point(int x, int y) { X = x; Y = y; }
		public int X { get; set; }
		public int Y { get; set; }
	}

	public class Rect : Java.Lang.Object
	{
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width() => Right - Left;
		public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public void Offset(int dx, int dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
		public static bool Intersects(Rect a, Rect b) => a.Left < b.Right && b.Left < a.Right && a.Top < b.Bottom && b.Top < a.Bottom;
	}

	public class RectF : Java.Lang.Object
	{
		public RectF() { }
		public RectF(float left, float top, float right, float bottom) { Set(left, top, right, bottom); }
		public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }
		public RectF(RectF r) : this(r.Left, r.Top, r.Right, r.Bottom) { }
		public void Offset(float dx, float dy) { Left += dx; Top += dy; Right += dx; Bottom += dy; }
		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
		public float Width() => Right - Left;
		public float Height() => Bottom - Top;
		public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public bool Contains(float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
		public void Inset(float dx, float dy) { Left += dx; Top += dy; Right -= dx; Bottom -= dy; }
	}

	public class Matrix : Java.Lang.Object
	{
		// a b c / d e f / 0 0 1, applied to column vectors (x, y, 1).
		private float _A = 1, _B, _C, _D, _E = 1, _F;
		public void Reset() { _A = 1; _B = 0; _C = 0; _D = 0; _E = 1; _F = 0; }
		private void Post(float a, float b, float c, float d, float e, float f)
		{
			(_A, _B, _C, _D, _E, _F) = (a * _A + b * _D, a * _B + b * _E, a * _C + b * _F + c, d * _A + e * _D, d * _B + e * _E, d * _C + e * _F + f);
		}
		public void SetScale(float sx, float sy) { Reset(); _A = sx; _E = sy; }
		public void SetTranslate(float dx, float dy) { Reset(); _C = dx; _F = dy; }
		public bool PostTranslate(float dx, float dy) { Post(1, 0, dx, 0, 1, dy); return true; }
		public bool PostScale(float sx, float sy) { Post(sx, 0, 0, 0, sy, 0); return true; }
		public bool PostRotate(float degrees) => PostRotate(degrees, 0, 0);
		public bool PostRotate(float degrees, float px, float py)
		{
			double r = degrees * Math.PI / 180;
			float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
			Post(1, 0, -px, 0, 1, -py);
			Post(cos, -sin, 0, sin, cos, 0);
			Post(1, 0, px, 0, 1, py);
			return true;
		}
	}

	public class Path : Java.Lang.Object
	{
		/// <summary>
		/// A path records nothing here, so DrawPath has no shape to draw, while Android's path
		/// keeps every segment.
		/// </summary>
		public void MoveTo(float x, float y) { }
		public void LineTo(float x, float y) { }
		public void RLineTo(float dx, float dy) { }
		public void Close() { }
		public void Reset() { }
		public void Rewind() { }
	}

	public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

	public class Typeface : Java.Lang.Object
	{
		private Typeface(string family, TypefaceStyle style) { Family = family; Style = style; }
		public string Family { get; }
		public TypefaceStyle Style { get; }
		public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
		public static Typeface SansSerif { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
		public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);
		public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family ?? "sans-serif", style);
		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);
	}

	public static class PorterDuff
	{
		public enum Mode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Multiply, Screen, Add }
	}

	public class Xfermode : Java.Lang.Object { }

	public class PorterDuffXfermode : Xfermode
	{
		public PorterDuffXfermode(PorterDuff.Mode mode) { }
	}

	public class PathEffect : Java.Lang.Object { }

	public class DashPathEffect : PathEffect
	{
		public DashPathEffect(float[] intervals, float phase) { }
	}

	/// <summary>Paint keeps its settings; text is measured as a fixed share of the text size per character.</summary>
	public class Paint : Java.Lang.Object
	{
		public enum Style { Fill, Stroke, FillAndStroke }
		public enum Align { Left, Center, Right }
		public enum Cap { Butt, Round, Square }

		public class FontMetrics : Java.Lang.Object
		{
			public float Top;
			public float Ascent;
			public float Descent;
			public float Bottom;
			public float Leading;
		}

		public Paint() { }
		public Paint(PaintFlags flags) { Flags = flags; }
		/// <summary>
		/// Typeface, StrokeCap and FilterBitmap are not copied and return to their defaults, while
		/// Android copies every setting of the source paint.
		/// </summary>
		public Paint(Paint paint) { Color = paint.Color; StrokeWidth = paint.StrokeWidth; Flags = paint.Flags; TextSize = paint.TextSize; TextAlign = paint.TextAlign; _Style = paint._Style; }

		private Style _Style = Style.Fill;
		public Color Color { get; set; } = Color.Black;
		public float StrokeWidth { get; set; }
		public PaintFlags Flags { get; set; }
		public bool AntiAlias { get => (Flags & PaintFlags.AntiAlias) != 0; set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
		public bool FilterBitmap { get; set; }
		public float TextSize { get; set; } = 12f;
		public Align TextAlign { get; set; }
		public Cap StrokeCap { get; set; }
		public int Alpha { get => Color.A; set => Color = new Color(Color.R, Color.G, Color.B, value); }
		public Typeface Typeface { get; private set; } = Typeface.Default;
		public void SetStyle(Style style) => _Style = style;
		public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);
		public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
		/// <summary>
		/// Both return their argument without storing it, so the paint's drawing never changes.
		/// </summary>
		public PathEffect SetPathEffect(PathEffect effect) => effect;
		public Xfermode SetXfermode(Xfermode xfermode) => xfermode;
		public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.6f;
		/// <summary>
		/// The metrics are fixed shares of the text size, whatever the typeface, and Leading is
		/// always 0. For example, TextSize 20 gives Ascent -18.6 and Descent 4.8.
		/// </summary>
		public FontMetrics GetFontMetrics() => new FontMetrics { Top = -TextSize * 1.06f, Ascent = -TextSize * 0.93f, Descent = TextSize * 0.24f, Bottom = TextSize * 0.27f };
	}

	public sealed class Bitmap : Java.Lang.Object, Android.OS.IParcelable
	{
		public enum Config { Alpha8, Rgb565, Argb4444, Argb8888 }

		private readonly int[] _Pixels;

		private Bitmap(int width, int height, Config config)
		{
			if (width <= 0 || height <= 0) throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
			Width = width;
			Height = height;
			BitmapConfig = config;
			_Pixels = new int[width * height];
		}

		public int Width { get; }
		public int Height { get; }
		public Config BitmapConfig { get; }
		public bool IsRecycled { get; private set; }
		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);
		/// <summary>
		/// This gives a blank bitmap of the new size and does not scale the source pixels.
		/// </summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight, src.BitmapConfig);
		/// <summary>
		/// There is no bounds check: an x past the width writes into the next row, or throws
		/// IndexOutOfRangeException past the end, while Android throws IllegalArgumentException.
		/// </summary>
		public void SetPixel(int x, int y, int color) => _Pixels[y * Width + x] = color;
		public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			for (int row = 0; row < height; row++) Array.Copy(_Pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
		}
		public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			for (int row = 0; row < height; row++) Array.Copy(pixels, offset + row * stride, _Pixels, (y + row) * Width + x, width);
		}
		/// <summary>Every bitmap here is mutable; a copy takes the pixels.</summary>
		public bool IsMutable => true;
		public Config GetConfig() => BitmapConfig;
		public Bitmap Copy(Config config, bool isMutable)
		{
			var copy = new Bitmap(Width, Height, config);
			Array.Copy(_Pixels, copy._Pixels, _Pixels.Length);
			return copy;
		}
		public void EraseColor(int color) => Array.Fill(_Pixels, color);
		/// <summary>
		/// Recycle only sets the flag, and the pixels stay readable, while Android throws when a
		/// recycled bitmap is read.
		/// </summary>
		public void Recycle() => IsRecycled = true;
	}

	/// <summary>Decodes the size of the app's art (a PNG's header; other art is a blank 1x1 placeholder).</summary>
	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
		}

		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => DecodeResource(res, id, null);
		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
		{
			Stream stream;
			try { stream = res.OpenFile(id); }
			catch (Android.Content.Res.Resources.NotFoundException) { return Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888); }
			using (stream) return DecodeStream(stream);
		}

		public static Bitmap DecodeStream(Stream stream)
		{
			var header = new byte[24];
			int read = stream.Read(header, 0, header.Length);
			if (read == 24 && header[1] == 'P' && header[2] == 'N' && header[3] == 'G')
			{
				int width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
				int height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
				if (width > 0 && height > 0) return Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			}
			// Any stream that is not a PNG gives a blank 1x1 bitmap, while Android returns null
			// for data it cannot decode.
			return Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
		}
	}

	/// <summary>A canvas over a bitmap (or of a given size); it draws nothing.</summary>
	public class Canvas : Java.Lang.Object
	{
		private int _Saves;
		public Canvas(Bitmap bitmap) { Width = bitmap.Width; Height = bitmap.Height; }
		public int Width { get; }
		public int Height { get; }
		public int Save() => ++_Saves;
		public void Restore() { if (_Saves > 0) _Saves--; }
		public void Translate(float dx, float dy) { }
		public void DrawColor(Color color) { }
		public void DrawARGB(int a, int r, int g, int b) { }
		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
		public void DrawRect(RectF rect, Paint paint) { }
		public void DrawRect(Rect rect, Paint paint) { }
		public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
		public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
		public void DrawOval(RectF oval, Paint paint) { }
		public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) { }
		public void DrawPath(Path path, Paint paint) { }
		public void DrawText(string text, float x, float y, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) { }
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		public Rect Bounds { get; } = new Rect();
		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;
		public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);
		public virtual void Draw(Canvas canvas) { }
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth => Bitmap.Width;
		public override int IntrinsicHeight => Bitmap.Height;
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; set; }
	}

	public class VectorDrawable : Drawable
	{
		/// <summary>
		/// Every vector drawable reports 24x24 here, while Android takes the size from the
		/// drawable's XML.
		/// </summary>
		public override int IntrinsicWidth => 24;
		public override int IntrinsicHeight => 24;
	}
}

namespace Android.Graphics
{
	public class ColorFilter : Java.Lang.Object { }

	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; }
		public int Color { get; }
	}
}
