// Stand-in for OpenTK on Android (GL ES 1.1 and the game view): a renderer is not rebuilt here. GL calls
// draw nothing (textures get ids, so the code that asks for them runs); the game view runs its load,
// frame and unload callbacks on a timer of the rate it is given; the matrices compute.
using System;
using System.Threading;
using Android.Content;
using Android.Util;

namespace OpenTK
{
	public class GraphicsException : Exception
	{
		public GraphicsException() { }
	}

	public struct Vector3
	{
		public float X, Y, Z;
		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		/// <summary>
		/// A zero-length vector comes back unchanged here, where OpenTK divides by the zero length
		/// and gives NaN components, so LookAt with eye equal to target or up parallel to the view
		/// direction yields zeros rather than NaN.
		/// </summary>
		public Vector3 Normalized() { float l = MathF.Sqrt(Dot(this, this)); return l == 0 ? this : new Vector3(X / l, Y / l, Z / l); }
	}

	public struct Vector2
	{
		public float X, Y;
		public Vector2(float x, float y) { X = x; Y = y; }
	}

	public struct Vector4
	{
		public float X, Y, Z, W;
		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
	}

	/// <summary>A row-major 4x4 matrix as OpenTK has it (vectors are rows: v * M).</summary>
	public struct Matrix4
	{
		public Vector4 Row0, Row1, Row2, Row3;
		public Matrix4(Vector4 row0, Vector4 row1, Vector4 row2, Vector4 row3) { Row0 = row0; Row1 = row1; Row2 = row2; Row3 = row3; }

		public static Matrix4 CreatePerspectiveFieldOfView(float fovy, float aspect, float zNear, float zFar)
		{
			// Every bad argument is reported under the parameter name fovy, where OpenTK names the
			// parameter that is out of range.
			if (fovy <= 0 || fovy > Math.PI || aspect <= 0 || zNear <= 0 || zFar <= 0 || zNear >= zFar) throw new ArgumentOutOfRangeException(nameof(fovy));
			float yMax = zNear * MathF.Tan(0.5f * fovy);
			float xMax = yMax * aspect;
			float x = 2 * zNear / (2 * xMax), y = 2 * zNear / (2 * yMax);
			float c = -(zFar + zNear) / (zFar - zNear), d = -(2 * zFar * zNear) / (zFar - zNear);
			return new Matrix4(new Vector4(x, 0, 0, 0), new Vector4(0, y, 0, 0), new Vector4(0, 0, c, -1), new Vector4(0, 0, d, 0));
		}

		public static Matrix4 LookAt(Vector3 eye, Vector3 target, Vector3 up)
		{
			Vector3 z = (eye - target).Normalized();
			Vector3 x = Vector3.Cross(up, z).Normalized();
			Vector3 y = Vector3.Cross(z, x).Normalized();
			return new Matrix4(
				new Vector4(x.X, y.X, z.X, 0),
				new Vector4(x.Y, y.Y, z.Y, 0),
				new Vector4(x.Z, y.Z, z.Z, 0),
				new Vector4(-Vector3.Dot(x, eye), -Vector3.Dot(y, eye), -Vector3.Dot(z, eye), 1));
		}
	}

	public class FrameEventArgs : EventArgs
	{
		public FrameEventArgs(double elapsed) { Time = elapsed; }
		public double Time { get; }
	}
}

namespace OpenTK.Graphics
{
	public enum GLVersion { ES1 = 1, ES2 = 2, ES3 = 3 }

	public class GraphicsMode
	{
	}
}

namespace OpenTK.Graphics.ES11
{
	public enum All
	{
		UnsignedByte = 0x1401, Float = 0x1406, Triangles = 0x0004, TriangleFan = 0x0006, Texture2D = 0x0DE1,
		VertexArray = 0x8074, NormalArray = 0x8075, ColorArray = 0x8076, TextureCoordArray = 0x8078,
		Modelview = 0x1700, Projection = 0x1701, Rgba = 0x1908, Linear = 0x2601, ClampToEdge = 0x812F,
		TextureMagFilter = 0x2800, TextureMinFilter = 0x2801, TextureWrapS = 0x2802, TextureWrapT = 0x2803,
		UnpackAlignment = 0x0CF5, PerspectiveCorrectionHint = 0x0C50, Nicest = 0x1102,
	}

	public enum EnableCap { CullFace = 0x0B44, DepthTest = 0x0B71, Blend = 0x0BE2, Texture2D = 0x0DE1 }

	public enum BlendingFactorSrc { SrcAlpha = 0x0302 }

	public enum BlendingFactorDest { OneMinusSrcAlpha = 0x0303 }

	[Flags]
	public enum ClearBufferMask { DepthBufferBit = 0x0100, ColorBufferBit = 0x4000 }

	public enum CullFaceMode { Front = 0x0404, Back = 0x0405 }

	public enum DepthFunction { Less = 0x0201, Lequal = 0x0203 }

	public enum ShadingModel { Flat = 0x1D00, Smooth = 0x1D01 }

	/// <summary>GL ES 1.1 calls: nothing is drawn; generated texture names are unique.</summary>
	public static class GL
	{
		private static int _NextTexture;
		/// <summary>
		/// Names come from a process-wide counter starting at 1 and are never handed out again,
		/// even after DeleteTextures, which frees nothing here; GL ES gives back any unused name
		/// and may reuse a deleted one.
		/// </summary>
		public static void GenTextures(int n, int[] textures) { for (int i = 0; i < n; i++) textures[i] = Interlocked.Increment(ref _NextTexture); }
		public static void DeleteTextures(int n, int[] textures) { }
		public static void BindTexture(All target, int texture) { }
		public static void PixelStore(All pname, int param) { }
		public static void TexParameterx(All target, All pname, int param) { }
		public static void TexImage2D<T>(All target, int level, int internalformat, int width, int height, int border, All format, All type, T[] pixels) where T : struct { }
		public static void TexSubImage2D<T>(All target, int level, int xoffset, int yoffset, int width, int height, All format, All type, T[] pixels) where T : struct { }
		public static void EnableClientState(All array) { }
		public static void DisableClientState(All array) { }
		public static void VertexPointer<T>(int size, All type, int stride, T[] pointer) where T : struct { }
		public static void NormalPointer<T>(All type, int stride, T[] pointer) where T : struct { }
		public static void ColorPointer<T>(int size, All type, int stride, T[] pointer) where T : struct { }
		public static void TexCoordPointer<T>(int size, All type, int stride, T[] pointer) where T : struct { }
		public static void DrawArrays(All mode, int first, int count) { }
		public static void Enable(EnableCap cap) { }
		public static void BlendFunc(BlendingFactorSrc sfactor, BlendingFactorDest dfactor) { }
		public static void Clear(ClearBufferMask mask) { }
		public static void ClearColor(float red, float green, float blue, float alpha) { }
		public static void ClearDepth(float depth) { }
		public static void CullFace(CullFaceMode mode) { }
		public static void DepthFunc(DepthFunction func) { }
		public static void ShadeModel(ShadingModel mode) { }
		public static void Hint(All target, All mode) { }
		public static void Finish() { }
		public static void Viewport(int x, int y, int width, int height) { }
		public static void MatrixMode(All mode) { }
		public static void LoadIdentity() { }
		public static void LoadMatrix(float[] m) { }
		/// <summary>
		/// The matrix stack keeps nothing, so unbalanced PushMatrix and PopMatrix calls never raise
		/// GL's stack overflow or underflow errors.
		/// </summary>
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void Rotate(float angle, float x, float y, float z) { }
		public static void Scale(float x, float y, float z) { }
		public static void Translate(float x, float y, float z) { }
	}
}

namespace OpenTK.Platform.Android
{
	public class AndroidGraphicsMode : OpenTK.Graphics.GraphicsMode
	{
		public AndroidGraphicsMode(int color, int depth, int stencil, int samples, int buffers, bool stereo) { }
	}

	/// <summary>
	/// A GL view whose frames run on a timer at the rate Run is given, while it is not paused; once its
	/// activity is destroyed, its surface is gone with the window, and the view stops as Stop stops it.
	/// </summary>
	public class AndroidGameView : global::Android.Views.View
	{
		private Timer _Timer;
		private bool _Loaded;
		private bool _Paused;
		private int _Rendering;
		private DateTime _Last;

		public AndroidGameView(Context context) : base(context) { }
		public AndroidGameView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AndroidGameView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public OpenTK.Graphics.GLVersion ContextRenderingApi { get; set; }
		public global::Android.Graphics.Format SurfaceFormat { get; set; }

		/// <summary>Raised when the view's size changes.</summary>
		public event EventHandler Resize;

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
			Resize?.Invoke(this, EventArgs.Empty);
		}
		public OpenTK.Graphics.GraphicsMode GraphicsMode { get; set; }

		protected virtual void CreateFrameBuffer() { }
		protected virtual void OnLoad(EventArgs e) { }
		protected virtual void OnRenderFrame(OpenTK.FrameEventArgs e) { }
		protected virtual void OnUnload(EventArgs e) { }
		protected virtual void OnClosed(EventArgs e) { }
		public void MakeCurrent() { }
		public void SwapBuffers() { }

		public void Run(double updatesPerSecond)
		{
			if (!_Loaded)
			{
				_Loaded = true;
				CreateFrameBuffer();
				OnLoad(EventArgs.Empty);
			}
			_Paused = false;
			_Last = DateTime.UtcNow;
			int period = Math.Max(1, (int)(1000 / Math.Max(1, updatesPerSecond)));
			_Timer?.Dispose();
			_Timer = new Timer(_ => Frame(), null, period, period);
		}

		public void Pause() => _Paused = true;
		public void Resume() => _Paused = false;

		public void Stop()
		{
			_Timer?.Dispose();
			_Timer = null;
			if (!_Loaded) return;
			_Loaded = false;
			OnUnload(EventArgs.Empty);
			OnClosed(EventArgs.Empty);
		}

		/// <summary>
		/// Frames run on thread-pool timer callbacks, not on a render thread of the view's own as
		/// in OpenTK; a tick that arrives while the previous frame still runs, or while paused, is
		/// dropped rather than queued.
		/// </summary>
		private void Frame()
		{
			if (_Paused || Interlocked.Exchange(ref _Rendering, 1) == 1) return;
			try
			{
				if (Context is global::Android.App.Activity { IsDestroyed: true })
				{
					Stop();
					return;
				}
				var now = DateTime.UtcNow;
				OnRenderFrame(new OpenTK.FrameEventArgs((now - _Last).TotalSeconds));
				_Last = now;
			}
			catch (Exception e)
			{
				Log.Error("AndroidGameView", e.ToString());
			}
			finally
			{
				_Rendering = 0;
			}
		}
	}
}
