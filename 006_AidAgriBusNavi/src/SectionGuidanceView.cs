/*
 * A rounded overlay that draws the implement's working state, collision ranges and each section's
 * on/off state as horizontal bars. On construction it takes the guidance controller from the
 * application's navigation service, and it draws nothing while IsValid is false or no controller
 * was found. Each Draw pass reads the section guidance manager's current control data and the
 * implement settings. The section widths in meters are scaled so that all sections together fill
 * the space between the rounded ends. Update switches between full visibility and a transparent,
 * disabled state.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Aid.AgriBusNavi.Guidance;
using static Aid.AgriBusNavi.Guidance.SectionGuidanceManager;
using Aid.Utility;

namespace Aid.AgriBusNavi
{
	public class SectionGuidanceView : ExtendedView
	{
        /// <summary>
        /// Reference dimensions and content count, declared for use elsewhere.
        /// </summary>
        public const int RefWidth = 320;
        public const int RefHeight = 520;
        public const float RefMargin = 20.0f;
        public const int NumOfViewContents = 3;

		private GuidanceController GuidanceController { get; set; }

		private AgriBusNaviApplication AgriBusNaviApplication { get; set; }

		private AgriBusNaviService NaviService { get; set; }

		public bool IsValid { get; set; }

		public Color ImplementOnColor { get; set; } = Color.Red;
		public Color ImplementOffColor { get; set; } = Color.Blue;
		public Color SectionOnColor { get; set; } = Color.Yellow;
		public Color SectionOffColor { get; set; } = Color.DarkCyan;
		public Color CollisionColor { get; set; } = Color.Green;

		/// <summary>
		/// Reused Paint and RectF objects avoid allocations on every draw.
		/// </summary>
		private Color _Color { get; set; }

		private Paint _Paint { get; set; } = new Paint(PaintFlags.AntiAlias);
		private RectF _Rect { get; set; } = new RectF();

		public SectionGuidanceView(Context context) : base(context)
		{
			Initialize(context);
		}

		public SectionGuidanceView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(context);
		}

		public SectionGuidanceView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize(context);
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
		}

		/// <summary>
		/// Lays the content out between two x positions inset by half the height, so the bars stay
		/// clear of the rounded ends. For example, a 500×100 view spans x 50 to 450, a 400-pixel
		/// work width.
		/// </summary>
		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);

			if (!IsValid || GuidanceController == null)
				return;

			// 表示枠を描画する。
			DrawBase(canvas, _Paint, _Rect);

			float density = base.Context.Resources.DisplayMetrics.Density;
			float lineMargin = 6f * density;

			_Paint.StrokeWidth = lineMargin;
			_Paint.StrokeCap = Paint.Cap.Square;

			int leftMergedToSectionX = base.Height / 2;
			int rightMergedToSectionX = base.Width - leftMergedToSectionX;
			int workViewWidth = rightMergedToSectionX - leftMergedToSectionX;

			int top = base.Height / 2;

			// The implement line sits above the vertical center, the section bars sit below it,
			// and collision ranges are drawn on the center line.
			float implementY = top - lineMargin - 4 * density;
			float sectionY = top + lineMargin + 4 * density;

			if (GuidanceController.ImplementModule.IsWorking)
			{
				_Paint.Color = ImplementOnColor;
			}
			else
			{
				_Paint.Color = ImplementOffColor;
			}

			// 装置位置を表す水平線を描画する。
			canvas.DrawLine(leftMergedToSectionX, implementY, rightMergedToSectionX, implementY, _Paint);

			SectionGuidanceManager sectionGuidanceManager = GuidanceController.SectionGuidanceManager;

			_Paint.Color = CollisionColor;
			// Each range's Low and High are multiplied by the work width, so 0 to 1 covers the
			// whole span. A density pixel is trimmed from each end, and null entries are skipped.
			for (int i = 0; i < sectionGuidanceManager.CurrentSectionControlData.CollisionStatus.RangeList.Count; ++i)
			{
				Aid.Utility.Range range = sectionGuidanceManager.CurrentSectionControlData.CollisionStatus.RangeList[i];
				if (range != null)
				{
					canvas.DrawLine(leftMergedToSectionX + (float)(workViewWidth * range.Low) + density, top, leftMergedToSectionX + (float)(workViewWidth * range.High) - density, top, _Paint);
				}
			}

			// 作業装置の全体の概略の長さを計算する。
			// 実際の作業装置の長さではないので注意の事。
			float len = 0.75f + 0.5f * (64 - sectionGuidanceManager.CurrentSectionControlData.NumOfSections) / 64;
			float sectionMarkerWidth = base.Height / 10f * len;

			// The scale covers the work width plus half a marker gap on each side. With 8 sections
			// of 0.5 m, 411.875 / 4 gives about 103 pixels per meter, and each bar is about 51.5 −
			// 11.875 ≈ 39.6 pixels long.
			float totalWidthLength = sectionMarkerWidth * 0.5f + workViewWidth + sectionMarkerWidth * 0.5f;
			// セクションの、メートル法での幅を合計する。
			float totalSectionWidth = 0;
			for (int i = 0; i < sectionGuidanceManager.ImplementSettings.NumOfSections; ++i)
				totalSectionWidth += (float)sectionGuidanceManager.ImplementSettings.SectionWidthList[i];
			// 1メートルを、画面上何ピクセルで表示するかを求める。
			float pixPerSectionMeter = totalWidthLength / totalSectionWidth;

			float sectionMarginX = (float)leftMergedToSectionX;
			// Bar widths are indexed by the control data's section count, while the total was
			// summed over the implement settings' count. The widths list must hold entries for
			// both counts.
			for (int i = 0; i < sectionGuidanceManager.CurrentSectionControlData.NumOfSections; ++i)
			{
				float sectionWidth = pixPerSectionMeter * (float)((double)sectionGuidanceManager.ImplementSettings.SectionWidthList[i]) - sectionMarkerWidth;

				SectionStatusEnum sectionStatus = sectionGuidanceManager.CurrentSectionControlData.SectionStatus[i];
				if (GuidanceController.ImplementModule.IsWorking)
				{
					// Only Off and On set a color; any other status leaves the paint color as it
					// was. While the implement is not working, every section is drawn in the off
					// color.
					switch (sectionStatus)
					{
						case SectionStatusEnum.Off:
							{
								_Paint.Color = SectionOffColor;
								break;
							}
						case SectionStatusEnum.On:
							{
								_Paint.Color = SectionOnColor;
								break;
							}
					}
				}
				else
				{
					_Paint.Color = SectionOffColor;
				}

				// 作業装置の対象範囲を表す水平スケールバーになる線を描画する。
				canvas.DrawLine(sectionMarginX + density, sectionY, sectionMarginX + sectionWidth - density, sectionY, _Paint);

				// 次の座標の開始位置設定
				sectionMarginX += (sectionWidth + sectionMarkerWidth);
			}
		}

		/// <summary>
		/// Fills the whole view with half-transparent black, with corner radius equal to half the
		/// height. The integer half-height gives the ends a pill shape.
		/// </summary>
		private void DrawBase(Canvas canvas, Paint paint, RectF rect)
		{
			paint.SetARGB(128, 0, 0, 0);
			paint.SetStyle(Paint.Style.Fill);
			rect.Left = 0;
			rect.Top = 0;
			rect.Right = base.Width;
			rect.Bottom = base.Height;
			canvas.DrawRoundRect(rect, (float)(base.Height / 2), (float)(base.Height / 2), paint);
		}


		/// <summary>
		/// Without an AgriBusNaviApplication as the application context, the service and controller
		/// stay null and Draw returns early.
		/// </summary>
		private void Initialize(Context context)
		{
			if ((context == null) || (context.ApplicationContext == null))
				return;

			if (context.ApplicationContext is AgriBusNaviApplication)
			{
				AgriBusNaviApplication = (AgriBusNaviApplication)context.ApplicationContext;
				NaviService = AgriBusNaviApplication.NaviService;
				this.GuidanceController = NaviService?.GuidanceController;
			}

			// Focusable属性がfalseだと、onClickイベントが発生しない。
			this.Focusable = true;
		}

		/// <summary>
		/// The invalid state uses alpha 0, so the view stays in the layout but is invisible and
		/// disabled.
		/// </summary>
		public void Update()
		{
			if (IsValid)
			{
				this.Enabled = true;
				this.Alpha = 1.0f;
			}
			else
			{
				this.Enabled = false;
				this.Alpha = 0.0f;
			}
		}
	}
}
