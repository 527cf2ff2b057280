/*
 * An Android image view that draws one VT object from a pool inside a square area centred in the
 * view. Every size change recreates two view-sized ARGB bitmaps and sets the scale and centring
 * translation from the shorter side. Each draw clears to black. When a pool, an object and the
 * pool's working set object are all present, it fills the first bitmap with the working set
 * background colour, has the renderer draw the object at BaseZoom, and copies that bitmap through
 * the centring matrix.
 */
using System;

using Aid.IsoNetwork.VT.Objects;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Aid.IsoNetwork.VT.View
{
	public class VTObjectView : ImageView
	{
		/// <summary>
		/// Smallest square side; a 150-pixel-wide view still gets a 200-pixel square, which spills
		/// past its edges.
		/// </summary>
		public const int MinSize = 200;
		/// <summary>
		/// Square side at which BaseZoom is 1.
		/// </summary>
		public const int RefSize = 240;

		public Bitmap[] RenderingBitmap { get; private set; }
		public int BaseSize { get; private set; }
		public float BaseZoom { get; private set; }

		private float _Zoom = 1.0f;
		public float Zoom
		{
			get => _Zoom;
			set
			{
				if (value <= 0) { throw new ArgumentOutOfRangeException(); }
				_Zoom = value;
			}
		}

		private Matrix RenderingMatrix { get; set; }
		private PointF _Origin = new(0, 0);


		/// <summary>
		/// The renderer owns the pool; the VTObjectPool property only forwards to it.
		/// </summary>
		private VTObjectViewRenderer vtObjectPoolRenderer = new VTObjectViewRenderer();
		public VTObjectPool VTObjectPool
		{
			get => vtObjectPoolRenderer.VTObjectPool;
			set => vtObjectPoolRenderer.VTObjectPool = value;
		}

		private VTObject vtObject;
		public VTObject VTObject
		{
			get => vtObject;
			set => vtObject = value;
		}

		public VTObjectView(Context context) : base(context) { Initialize(); }
		public VTObjectView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
		public VTObjectView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

		private void Initialize()
		{
			// Used until the first size change replaces it.
			BaseZoom = 2.0f;
			RenderingMatrix = new Matrix();
			RenderingBitmap = new Bitmap[2];
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
			UpdateRenderingBitmap();
		}

		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);
			canvas.DrawARGB(255, 0, 0, 0);
			if (VTObjectPool is null) { return; }
			if (VTObject is null) { return; }
			if (VTObjectPool.WorkingSetObject is not null)
			{
				// The bitmap is reused every frame, so the background fill also erases the
				// previous frame.
				using (var destCanvas = new Canvas(RenderingBitmap[0]))
				{
					Color color = VTObjectViewRenderer.GetColorFrom(VTObjectPool.WorkingSetObject.BackgroundColour);
					destCanvas.DrawARGB(color.A, color.R, color.G, color.B);
					vtObjectPoolRenderer.RenderObject(VTObject, Point.Zero, BaseZoom, destCanvas);
				}
				using (var destPaint = new Paint(PaintFlags.AntiAlias))
				{
					canvas.DrawBitmap(RenderingBitmap[0], RenderingMatrix, null);
				}
			}
		}


		void UpdateRenderingBitmap()
		{
			int minSize = Math.Min(Width, Height);
			BaseSize = Math.Max(minSize, MinSize);
			// For a 300x500 view: side 300, zoom 1.25, translation (0, 100).
			BaseZoom = BaseSize / (float)RefSize;
			RenderingMatrix.Reset();
			RenderingMatrix.SetTranslate((Width - BaseSize) / 2, (Height - BaseSize) / 2);
			for (int i = 0; i < 2; i++)
			{
				if (RenderingBitmap[i] is not null)
				{
					// Disposing first frees the old bitmap's pixel memory before the new one is
					// allocated.
					RenderingBitmap[i].Dispose();
					RenderingBitmap[i] = null;
				}
				RenderingBitmap[i] = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
			}
		}
	}
}
