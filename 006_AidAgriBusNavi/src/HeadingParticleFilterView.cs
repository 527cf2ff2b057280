/*
 * Draws a heading dial for a particle filter. Each particle is a red radial line at its heading,
 * and its length grows with its weight. Over these go the filter's result in blue, the gyro
 * integral in yellow and, when it is set, the GPS heading in purple. Nothing beyond the base image
 * is drawn until Filter is assigned.
 */
using System;  
using Android.Content; 
using Android.Graphics;  
using Android.Runtime;
using Android.Util; 
using Android.Widget; 
using Aid.Geometry; 
using Aid.Utility;

namespace Aid.AgriBusNavi 
{
	/// <summary>
	/// ジャイロ補正値の推定状態を表すビュー
	/// </summary>
	public class HeadingParticleFilterView: ImageView
	{
		public HeadingParticleFilter Filter { get; set; }

		public float? GpsHeading { get; set; } = null;
		public float GyroIntegral { get; set; } = 0;

		Paint _Paint = new Paint();

		public HeadingParticleFilterView(Context context): base(context)
		{
			Initialize();
		}

		public HeadingParticleFilterView(Context context, IAttributeSet attrs): base(context, attrs)
		{
			Initialize();
		}

		public HeadingParticleFilterView(Context context, IAttributeSet attrs, int defStyle): base(context, attrs, defStyle)
		{
			Initialize();
		}

		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);

			if (null == Filter)
				return;

			for (int i = 0; i < Filter.NumOfParticles; i++)
			{
				_Paint.Color = Color.Red;
				DrawParticle(canvas, (float)Filter.Particles[i].X[0], (float)Filter.Particles[i].Weight);
			}
			_Paint.Color = Color.Blue;
			DrawParticle(canvas, (float)Filter.Result.X[0], 1);

			_Paint.Color = Color.Yellow;
			DrawParticle(canvas, GyroIntegral, 1);

			if (null != GpsHeading)
			{
				_Paint.Color = Color.Purple;
				DrawParticle(canvas, (float)GpsHeading, 1);
			}

		}

		/// <summary>
		/// Headings are in degrees: zero points straight up, and the line is rotated about the dial
		/// centre. For a 400 by 600 view, range is 100 and the centre is (200, 200), so a weight-1
		/// line runs from radius 95 to radius 200.
		/// </summary>
		private void DrawParticle(Canvas canvas, float heading, float weight)
		{
			float range = Math.Min(Width, Height) / 4;
			Vector3 org = new Vector3(0, -(range - 5), 0);
			Vector3 end = new Vector3(0, -(range + weight * range), 0);

			Matrix3 mat = Matrix3.RotateAroundAxisZ(heading * Calc.DegreeToRadian);
			org = mat * org;
			end = mat * end;

			canvas.DrawLine((float)org.X + range*2, (float)org.Y + range*2, (float)end.X + range * 2, (float)end.Y + range * 2, _Paint);
		}

		private void Initialize()
		{
			Focusable = true;
		}

	}
}
