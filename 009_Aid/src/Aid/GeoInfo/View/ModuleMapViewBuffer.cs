/*
 * Owns an off-screen ARGB_8888 Bitmap, a Canvas drawing into it and a ViewParameter whose screen
 * size and center follow the bitmap. Bitmap and Canvas stay null until ResetBitmapSize is called.
 */
using System;
using System.Drawing;

namespace Aid.GeoInfo.View {
	public class ModuleMapViewBuffer : IDisposable {
		public ViewParameter ViewParameter { get; private set; }
		public Android.Graphics.Bitmap Bitmap { get; private set; }
		public Android.Graphics.Canvas Canvas { get; private set; }

		public ModuleMapViewBuffer() {
			this.ViewParameter = new ViewParameter();
		}

		/// <summary>
		/// V送道ビロ痕斤議喘跳送√URvack
		/// Bufferビロ痕斤送√紗王V送道ビロ痕斤送√臥
		/// V送道ビロ痕斤送√ぷ隠窟Buffer送√
		/// </summary>
		public void ResetBitmapSize(Size size) {
			ResetBitmapSize(size.Width, size.Height);
		}

		public void ResetBitmapSize(int width, int height) {
			// The old bitmap and canvas are disposed before being replaced, and the new Canvas is
			// bound to the new bitmap.
			if (this.Bitmap != null) this.Bitmap.Dispose();
			this.Bitmap = Android.Graphics.Bitmap.CreateBitmap(width, height, Android.Graphics.Bitmap.Config.Argb8888);
			if (this.Canvas != null) this.Canvas.Dispose();
			this.Canvas = new Android.Graphics.Canvas(this.Bitmap);
			this.ViewParameter.ScreenSize = new System.Drawing.Size(width, height);
			// The reference screen point is the bitmap center; for example, 800 × 600 gives (400,
			// 300).
			this.ViewParameter.RefScreenPoint = new System.Drawing.PointF(width / 2f, height / 2f);
		}

		/// <summary>
		/// 会貧議巡務倖葎喘跳送√
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				if (this.Bitmap != null) {
					Bitmap.Recycle();
					Bitmap.Dispose();
					// Setting the fields to null makes a second Dispose do nothing.
					Bitmap = null;
				}
				if (this.Canvas != null) {
					Canvas.Dispose();
					Canvas = null;
				}
			}
		}
	}
}
