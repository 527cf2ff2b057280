/*
 * Draws the points of a Shape as filled circles on an Android Canvas, either in one colour and
 * width or with colour and width derived per point from a numeric attribute through
 * NumericAttributeColorInfo. Each public draw method locks the shape's GeoPointRemovingSyncRoot
 * around its loop and records drawn points in a LastShapePainterState; the DrawUpdatedShape
 * overloads resume from its NumOfPoints, so only appended points are painted. The attribute
 * FillShape overload paints square screen tiles inside a boundary polygon from interpolated
 * values.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using System.Linq;
using Aid.Geometry;
using Android.Graphics;

namespace Aid.GeoInfo.View
{
	public class PointsPainter : ShapePainter
	{
		#region 形状の描画

		public override ILastShapePainterState DrawShape(Shape shape, Canvas canvas, ViewParameter viewParameter, System.Drawing.Color color, double penWidth, float alphaRatio, Vector3 offsetV)
		{
			if (shape == null)
				throw new ArgumentNullException();

			LastShapePainterState state = new LastShapePainterState();

			// The lock spans the whole loop so the index range taken from shape.Count stays valid
			// against code that removes points under the same lock.
			lock (shape.GeoPointRemovingSyncRoot)
			{
				DrawShape(state, shape, canvas, viewParameter, color, penWidth, 0, shape.Count - 1);
			}

			return state;
		}

		public override ILastShapePainterState DrawShape(
			Shape shape, Canvas canvas, 
			ViewParameter viewParameter,
			NumericAttributeInfo attrInfo,
			NumericAttributeColorInfo attrColorInfo,
			IInterpolator interpolator,
			float alphaRatio,
			Vector3 offsetV)
		{
			if (shape == null)
				throw new ArgumentNullException();

			LastShapePainterState state = new LastShapePainterState();

			lock (shape.GeoPointRemovingSyncRoot)
			{
				DrawShape(state,
					shape, canvas, viewParameter, attrInfo, attrColorInfo, interpolator,
					0, shape.Count - 1);
			}

			return state;

		}

		public override ILastShapePainterState DrawUpdatedShape(Shape shape, Canvas canvas, ViewParameter viewParameter, ILastShapePainterState state, System.Drawing.Color color, double penWidth, Vector3 offsetV)
		{
			if (shape == null)
				throw new ArgumentNullException();
			if (state == null)
				throw new ArgumentNullException();

			lock (shape.GeoPointRemovingSyncRoot)
			{
				int end = shape.Count;
				// State must be the LastShapePainterState from an earlier draw of this shape; its
				// count marks the first undrawn point, e.g. 12 drawn of 15 now paints indexes 12
				// to 14.
				int start = ((LastShapePainterState)state).NumOfPoints;

				DrawShape((LastShapePainterState)state, shape, canvas, viewParameter, color, penWidth, start, end - 1);

			}

			return state;
		}

		public override ILastShapePainterState DrawUpdatedShape(Shape shape, Canvas canvas, ViewParameter viewParameter, ILastShapePainterState state, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator, Vector3 offsetV)
		{
			if (shape == null)
				throw new ArgumentNullException();
			if (state == null)
				throw new ArgumentNullException();

			lock (shape.GeoPointRemovingSyncRoot)
			{
				int end = shape.Count;
				int start = ((LastShapePainterState)state).NumOfPoints;

				DrawShape((LastShapePainterState)state,
					shape, canvas, viewParameter, attrInfo, attrColorInfo, interpolator,
					start, end - 1);
			}

			return state;
		}


		private void DrawShape(LastShapePainterState state, Shape shape, Canvas canvas, ViewParameter viewParameter, System.Drawing.Color color, double penWidth, int startIndex, int endIndex)
		{
			// Pen width is in metres and converted to pixels: 0.5 m at 20 px/m gives 10 px, drawn
			// as circles of radius 5.
			float pwidth = (float)(penWidth * viewParameter.PixelPerMeter);

			using (Paint paint = new Paint())
			{
				paint.Color = ConvertColorFrom(color);
				paint.StrokeWidth = pwidth;
				paint.SetStyle(Paint.Style.FillAndStroke);

				for (int i = startIndex; i <= endIndex; i++)
				{
					DrawPoint(state,
						shape, shape[i], canvas, paint,
						viewParameter, pwidth);
				}
			}

		}

		private void DrawShape(
			LastShapePainterState state, 
			Shape shape, Canvas canvas,
			ViewParameter viewParameter, 
			NumericAttributeInfo attrInfo,
			NumericAttributeColorInfo attrColorInfo,
			IInterpolator interpolator,
			int startIndex, 
			int endIndex)
		{
			using (Paint paint = new Paint())
			{

				// The shape's own attribute entry is found by name; if the shape lacks it, nothing
				// is drawn and the state is left unchanged.
				NumericAttributeInfo numAttrInfo = shape.GetNumericAttributeInfo(attrInfo.Name);
				if (numAttrInfo == null)
				{
					return;
				}

				for (int i = startIndex; i <= endIndex; i++)
				{
					var geoPoint = shape[i];

					double penSize = 0;
					AhsbColor penColor = AhsbColor.Zero;
					// The colour ratio uses bounds resolved from attrInfo.StatInfo, the
					// caller-supplied statistics.
					attrColorInfo.GetPenParam(attrInfo.StatInfo, shape.GetNumericAttributeValue(geoPoint, numAttrInfo), ref penColor, ref penSize);

					float pwidth = (float)(penSize * viewParameter.PixelPerMeter);

					paint.Color = ConvertColorFrom(penColor.ToColor());
					paint.StrokeWidth = pwidth;
					DrawPoint(state, 
						shape, geoPoint, canvas, paint,
						viewParameter, pwidth);
				}
			}

		}

		private static void DrawPoint(LastShapePainterState state, Shape shape, GeoPoint geoPoint, Canvas canvas, Paint paint, ViewParameter viewParameter, float pwidth)
		{
			var p = viewParameter.ToScreenPoint(geoPoint.UtmPoint);
			try
			{
				// Style is set to Fill for each point, replacing any style the caller set on the
				// paint.
				paint.SetStyle(Paint.Style.Fill);
				canvas.DrawCircle(p.X, p.Y, (float)pwidth / 2.0f, paint);
				// The box and count are updated only after the circle is drawn; a point whose
				// drawing throws OverflowException is skipped.
				state.AppendPointInfo(p.X, p.Y, pwidth);
				state.NumOfPoints++;
			}
			catch (OverflowException)
			{
			}
		}

		#endregion

		#region 面の塗りつぶし

		public override void FillShape(Shape shape, Polygon boundary, Canvas canvas, ViewParameter viewParameter, System.Drawing.Color color, double penWidth)
		{
		}

		public override void FillShape(Shape shape, Polygon boundary, Canvas canvas, ViewParameter viewParameter, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator)
		{
			if (shape == null)
				throw new ArgumentNullException();
			if (boundary == null)
				throw new ArgumentNullException();
			if (canvas == null)
				throw new ArgumentNullException();
			if (viewParameter == null)
				throw new ArgumentNullException();
			if (attrInfo == null)
				throw new ArgumentNullException();
			if (attrColorInfo == null)
				throw new ArgumentNullException();

			float startX, endX, startY, endY;
			// Tiles are sampled at their centres: with PaintTileSize 8 the offset is 4.5, so a
			// sample at x covers x - 4.5 to x + 3.5.
			float centerOffset = (viewParameter.PaintTileSize + 1) / 2.0f;

			// One GeoPoint from the shape is reused for every sample position.
			var geoPoint = shape.CreateNewPoint();

			startX = endX = startY = endY = 0;

			// The first boundary point seeds the screen box; an empty boundary leaves it at zero,
			// and with a positive tile size the loops then paint nothing.
			bool first = true;

			lock (boundary.GeoPointRemovingSyncRoot)
			{
				for (int i = 0; i < boundary.Count; i++)
				{
					var p = boundary[i];
					var scrP = viewParameter.ToScreenPoint(p.UtmPoint);
					if (first)
					{
						startX = endX = scrP.X;
						startY = endY = scrP.Y;
						first = false;
						continue;
					}

					startX = System.Math.Min(startX, scrP.X);
					endX = System.Math.Max(endX, scrP.X);

					startY = System.Math.Min(startY, scrP.Y);
					endY = System.Math.Max(endY, scrP.Y);

				}
			}
			var numAttrInfo = shape.GetNumericAttributeInfo(attrInfo.Name);
			if (numAttrInfo == null)
			{
				return;
			}
			using (Paint paint = new Paint())
			{
				paint.SetStyle(Paint.Style.Fill);
				for (float x = startX + centerOffset; x <= endX; x += viewParameter.PaintTileSize)
				{
					for (float y = startY + centerOffset; y <= endY; y += viewParameter.PaintTileSize)
					{
						geoPoint.UtmPoint = viewParameter.ToUtmPoint(new System.Drawing.PointF(x, y));
						// Only tiles whose centre, converted back to UTM, is accepted by
						// boundary.Contains are painted, so edge tiles may spill past or fall
						// short of the polygon.
						if (boundary.Contains(geoPoint.UtmPoint))
						{
							double brushSize = 0;
							AhsbColor brushColor = AhsbColor.Zero;
							double val = interpolator.Interpolate(shape, geoPoint.UtmPoint, numAttrInfo);
							// The value is mapped with the brush colour pair and the shape's own
							// attribute statistics.
							attrColorInfo.GetBrushParam(numAttrInfo.StatInfo, val, ref brushColor, ref brushSize);
							paint.Color = ConvertColorFrom(brushColor.ToColor());

							try
							{
								canvas.DrawRect(
									x - centerOffset,
									y - centerOffset,
									x - centerOffset + viewParameter.PaintTileSize,
									y - centerOffset + viewParameter.PaintTileSize,
									paint);
							}
							catch (OverflowException)
							{
							}
						}
					}
				}
			}
		}

		#endregion

	}
}
