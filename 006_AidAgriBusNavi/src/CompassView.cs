/*
 * Compass dial view: a source bitmap and/or vector drawable is pre-rendered into an off-screen
 * ARGB bitmap, stretched to the view's size. Each Draw paints that bitmap rotated by Heading
 * around its centre. The off-screen bitmap is rebuilt whenever a source is assigned or the view is
 * resized, so a source set before layout appears only once OnSizeChanged supplies a nonzero size.
 * When both sources are set, the vector is drawn over the bitmap.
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


namespace Aid.AgriBusNavi
{
	public class CompassView : ExtendedView
	{
		private float _Heading;

		private Bitmap _SourceBitmap;

		public Bitmap SourceBitmap
		{
			get => _SourceBitmap;
			set
			{
				_SourceBitmap = value;
				UpdateRenderingBitmap();
			}
		}

		private VectorDrawable _SourceVector;

		public VectorDrawable SourceVector
		{
			get => _SourceVector;
			set
			{
				_SourceVector = value;
				UpdateRenderingBitmap();
			}
		}

		public Bitmap RenderingBitmap
		{
			get;
			private set;
		}

		public float Heading
		{
			get { return _Heading; }
			set {
				// Keeps the heading in [0, 360): 725 becomes 5, while -30 stays -30 after % and
				// then becomes 330.
				_Heading = value % 360;
				_Heading = (_Heading < 0) ? (_Heading + 360) : _Heading;
			}
		}
		
		/// <summary>
		/// Reused by every Draw so that no matrix is allocated per frame.
		/// </summary>
		private Matrix _Matrix = new Matrix();
		
		public CompassView(Context context) : base(context)
		{
			this.Initialize();
		}
		
		public CompassView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			this.Initialize();
		}

		public CompassView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			this.Initialize();
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
			this.UpdateRenderingBitmap();
		}
		
		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);

			if (this.RenderingBitmap == null)
			{
				return;
			}

			_Matrix.Reset();
			// Positive angles rotate clockwise on screen; the pivot uses integer halves of the
			// bitmap size.
			_Matrix.PostRotate(this.Heading, this.RenderingBitmap.Width / 2, this.RenderingBitmap.Height / 2);
			
			canvas.DrawBitmap(this.RenderingBitmap, _Matrix, null);
		}

		private void Initialize()
		{
			this.Focusable = true;
		}
		
		private void UpdateRenderingBitmap()
		{
			// Before layout there is no size to render at, and any previous bitmap is kept.
			if (this.Width <= 0 || this.Height <= 0)
			{
				return;
			}
			
			if (this.RenderingBitmap != null)
			{
				this.RenderingBitmap.Dispose();
				this.RenderingBitmap = null;
			}
			
			this.RenderingBitmap = Bitmap.CreateBitmap(this.Width, this.Height, Bitmap.Config.Argb8888);

			// SourceBitmap は画像のレンダリング
			if (this.SourceBitmap != null && 0 < this.SourceBitmap.Width && 0 < this.SourceBitmap.Height)
			{
				using (Canvas canvas = new Canvas(this.RenderingBitmap))
				using (Paint paint = new Paint(PaintFlags.AntiAlias))
				{
					Matrix matrix = new Matrix();
					matrix.Reset();
					// Each axis is scaled on its own, so the aspect ratio is not kept: a 100×50
					// source in a 200×200 view scales by 2 and 4.
					matrix.SetScale((float)this.Width / (float)this.SourceBitmap.Width, (float)this.Height / (float)this.SourceBitmap.Height);
					canvas.DrawBitmap(this.SourceBitmap, matrix, null);
				}
			}
			
			// SourceVector は画像のレンダリング
			if (this.SourceVector != null && 0 < this.SourceVector.IntrinsicWidth && 0 < this.SourceVector.IntrinsicHeight)
			{
				using (Canvas canvas = new Canvas(this.RenderingBitmap))
				using (Paint paint = new Paint(PaintFlags.AntiAlias))
				{
					// The vector is stretched to the full view bounds in the same way.
					this.SourceVector.SetBounds(0, 0, this.Width, this.Height);
					this.SourceVector.Draw(canvas);
				}
			}
		}
	}
}
