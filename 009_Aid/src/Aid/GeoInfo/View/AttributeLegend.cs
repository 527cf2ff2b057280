/*
 * Draws a vertical color-scale legend onto an Android Canvas. The bar is painted one pixel row at
 * a time with colors from a NumericAttributeColorInfo, and evenly spaced tick marks carry values
 * formatted by a NumericAttributeInfo. When CurrentValue is set, a red pointer marks that value on
 * the bar. Scale multiplies the margin, font size, bar width, barCapHeight and Left, while Top,
 * Width and Height are used unscaled. The only object Draw reuses between calls is the Path for
 * the pointer.
 */
using Android.Graphics;
using System;
using Aid.GeoInfo;
namespace Aid.GeoInfo.View {
	[Serializable()]
	public class AttributeLegend {
		public bool IsVisible { get; set; }
		public float Left { get; set; }
		public float Top { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
		public float BoundaryMargin { get; set; }
		public float BarWidth { get; set; }
		public float PenSize { get; set; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public ItemAlign Align { get; set; }

		private const int DefaultHeight = 520;
		private const int DefaultWidth = 320;
		private const int DefaultBarWidth = 60;
		private const int DefaultPenSize = 4;

		private Typeface _Typeface;
		public Typeface Typeface {
			get {
				return _Typeface;
			}
			set {
				_Typeface = value;
                // BoldTypeface is only refreshed here, so it stays null until Typeface is
                // assigned, and Draw sets it on the Paint used for every label.
                BoldTypeface = Typeface.Create(_Typeface, TypefaceStyle.Bold);
            }
		}
        public Typeface BoldTypeface {
            get;
            private set;
        }
        public float FontSize { get; set; }
        public float Scale { get; set; }
        public float BarScale { get; set; } = 1.0f;
        public float BarOffset { get; set; }
		public int BarAlpha { get; set; }

		public float? CurrentValue { get; set; }
		private Path ValuePointerPath {
			get;
			set;
		}

		public AttributeLegend() {
			this.Width = DefaultWidth;
			this.Height = DefaultHeight;
			this.BarWidth = DefaultBarWidth;
			this.PenSize = DefaultPenSize;
			// With the defaults this is min(320, 520) / 20 = 16, and it is not recomputed if Width
			// or Height change later.
			this.BoundaryMargin = Math.Min(this.Width, this.Height) / 20;
			this.BackColor = Color.Argb(128, 128, 128, 128);
			this.ForeColor = Color.Argb(255, 52, 52, 52);
			this.Align = ItemAlign.TopLeft;
			this.FontSize = 40;
			this.Scale = 1.0f;
			this.BarAlpha = 255;
			this.ValuePointerPath = new Path();
			this.IsVisible = true;
		}

		public void Draw(Canvas canvas, NumericAttributeInfo attrInfo, NumericAttributeColorInfo colorInfo) {
			if (canvas == null) throw new ArgumentNullException("canvas");
			if (attrInfo == null) throw new ArgumentNullException("attrInfo");
			if (colorInfo == null) throw new ArgumentNullException("colorInfo");
			if (!IsVisible) return;
			using (var g = new Paint(PaintFlags.AntiAlias)) {
                g.SetTypeface(BoldTypeface);
                using (RectF rect = new RectF()) {
					float boundaryMargin = this.BoundaryMargin * this.Scale;

					g.SetStyle(Paint.Style.Fill);
					float fontSize = this.FontSize * this.Scale;
					float textWidth = 0;
					float fhScWr = 15 * Scale;
					g.TextSize = fontSize;
					Paint.FontMetrics metrics = g.GetFontMetrics();
                    float fontHeight = metrics.Leading - metrics.Ascent;
					float barCapHeight = 20;
					float barLeft = Left * Scale;
					float barTop = Top;
					float barRight = Width;
					float barBottom = Height;
					float barWidth = BarWidth * this.Scale;
					float yCorrectSize = barCapHeight * this.Scale;

					// With default sizes, Scale 1 and Left 0, the bar runs from x = 0 + 16 + 20 =
					// 36 to 36 + 60 = 96.
					float barStartX = barLeft + boundaryMargin + yCorrectSize;
					float barStartY = barTop + (fontHeight / 2);
					float barEndX = barStartX + barWidth;
					// The top is inset half a text height so the top label fits. The bottom is
					// inset half a text height, 22.5 × Scale and the margin, all measured inside
					// Height from Top.
					float barEndY = barTop + barBottom - (fontHeight / 2) - (fhScWr * 1.5f) - boundaryMargin;
					float barHeight = barEndY - barStartY;

					#region
					g.SetARGB(BackColor.A, BackColor.R, BackColor.G, BackColor.B);
					g.StrokeWidth = PenSize;
                    g.SetARGB(ForeColor.A, ForeColor.R, ForeColor.G, ForeColor.B);
					for (int y = (int)barStartY; y < (int)barEndY; y++) {
						// The ratio is 1 at the top row and falls toward 0 at the bottom row, and
						// each row looks up its own color.
						double ratio = 1.0 - (double)(y - barStartY) / barHeight;
						//*** Color
						AhsbColor ahsbColor = AhsbColor.Zero;
						double amari = 0;
						colorInfo.GetBrushParamFromRatio(ratio, ref ahsbColor, ref amari);
						System.Drawing.Color color = ahsbColor.ToColor();
						g.SetARGB(this.BarAlpha, color.R, color.G, color.B);
						canvas.DrawLine(barStartX, y, barStartX + barWidth, y, g);
					}
					#endregion

					#region
					int step;
					// A GradationStep of 0 or less gives 5 ticks; otherwise there is one tick more
					// than the step count. Because step is never 1, step - 1 is never zero below.
					if (colorInfo.GradationStep <= 0) {
						step = 5;
					} else {
						step = colorInfo.GradationStep + 1;
					}
					g.SetARGB(this.ForeColor.A, this.ForeColor.R, this.ForeColor.G, this.ForeColor.B);
					for (int i = 0; i < step; i++) {
						// The figure spreads evenly over 0..1; for example, 5 ticks give 0, 0.25,
						// 0.5, 0.75 and 1. End ticks are half the bar width long and inner ticks a
						// quarter.
						double figure = (double)i / ((double)step - 1.0);
						double value = colorInfo.GetValueFromRatio(attrInfo.StatInfo, figure);
						float correctSize = 0;
						if (i == 0 || i == step - 1) correctSize = barWidth / 2; else correctSize = barWidth / 4;
						// Figure 0 lands at barEndY + 1 and figure 1 at barStartY - 1, one pixel
						// outside each end of the gradient.
						int y = (int)(barEndY + 1 - (barHeight + 2) * figure);
						canvas.DrawLine(barEndX, y, barEndX + correctSize, y, g);
						{
							fontSize = this.FontSize * this.Scale;
							g.TextSize = fontSize;
                            metrics = g.GetFontMetrics();
                            fontHeight = metrics.Leading - metrics.Ascent;
                            string str = value.ToString(attrInfo.Format);
							textWidth = g.MeasureText(str);
							g.TextAlign = Paint.Align.Right;
							// Labels are right-aligned at Left × Scale + Width - margin and
							// shifted down half a text height to sit on their tick.
							canvas.DrawText(str, barLeft + barRight - boundaryMargin, y + fontHeight / 2, g);
						}
					}
					#endregion
					#region  
					{
						fontSize = this.FontSize * this.Scale;
						g.TextSize = fontSize;
                        metrics = g.GetFontMetrics();
                        fontHeight = metrics.Leading - metrics.Ascent;
                        string str = attrInfo.Unit;
						textWidth = g.MeasureText(str);
						g.TextAlign = Paint.Align.Right;
					}
					#endregion
					#region  
					//*# Value Pointer
					if (this.CurrentValue != null) {
						double ratio = colorInfo.GetRatio(attrInfo.StatInfo, (double)CurrentValue);
						int y = (int)(barEndY + 1 - (barHeight + 2) * ratio);
						g.StrokeWidth = PenSize;
						g.SetARGB(255, 255, 0, 0);
						canvas.DrawLine(barStartX, y, barEndX, y, g);
						this.ValuePointerPath.Reset();
						// The triangle's tip is on the bar's left edge at y, and its base is one
						// margin tall, one margin further left. Reset clears the previous call's
						// path first.
						this.ValuePointerPath.MoveTo(barStartX, y);
						this.ValuePointerPath.RLineTo(-boundaryMargin, -(boundaryMargin / 2));
						this.ValuePointerPath.RLineTo(0, boundaryMargin);
						this.ValuePointerPath.Close();
						canvas.DrawPath(this.ValuePointerPath, g);
					}
					#endregion
				}
			}
		}

		public enum ItemAlign {
			TopLeft = 0,
			TopRight = 1,
			BottomLeft = 2,
			BottomRight = 3,
		}
	}
}
