/*
 * Strokes open polylines on an Android Canvas, projecting shapes with RenderPointsToPointF and
 * scaling the pen width from meters to pixels. The path is built with the last CreateLinePath
 * argument false, and the single-point case is chosen by the rendered point count. Nothing is ever
 * filled. Each draw returns a LastShapePainterState with the point count, which DrawUpdatedShape
 * reads back on the next call. The attribute-colored overloads only return that count.
 */
using System;
using System.Linq;
using Android.Graphics;
using Aid.Geometry;
using Aid.GeoInfo;
using Color = System.Drawing.Color;
using PointF = System.Drawing.PointF;

namespace Aid.GeoInfo.View {
    /// <summary>
    /// Android¦°¦¬¦·¦§¦¤¦×¦¿¦¿¦»¦Â¦Ã¦°
    /// </summary>
    public class PolylinePainter : ShapePainter {
        /// <summary>
        /// Android¦·¦§¦¤¦×¦¿¦¿¦»¦Â¦Ã¦°
        /// </summary>
        /// <param name="shape">¦·¦§¦¤¦×¦¿</param>
        /// <param name="canvas"></param>
        /// <param name="viewParameter"></param>
        /// <param name="color"></param>
        /// <param name="penWidth"></param>
        public override ILastShapePainterState DrawShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, Color color, double penWidth, float alphaRatio, Vector3 offsetV) {
            if (shape == null) throw new ArgumentNullException();
            int count = shape.Count;
            // Alpha is multiplied by alphaRatio first, so alpha 255 with 0.4 gives 102, and the
            // end index is the last point's index.
            DrawShape(shape, canvas, viewParameter, Color.FromArgb((byte)(color.A * alphaRatio), color), penWidth, 0, count - 1, offsetV);
            return new LastShapePainterState(count);
        }

        public override ILastShapePainterState DrawShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator, float alphaRatio, Vector3 offsetV) {
            if (shape == null) throw new ArgumentNullException();
            return new LastShapePainterState(shape.Count);
        }

        public override ILastShapePainterState DrawUpdatedShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, ILastShapePainterState state, Color color, double penWidth, Vector3 offsetV) {
            if (shape == null) throw new ArgumentNullException();
            // Without a previous state nothing is drawn, and the current count is returned so the
            // next update has one to read.
            if (state == null) return new LastShapePainterState(shape.Count);
            int count = shape.Count;
            // The cast requires a LastShapePainterState; any other ILastShapePainterState type
            // throws InvalidCastException.
            int lastIndex = ((LastShapePainterState)state).NumOfPoints;
            // The start index is one before the previous point count, floored at 0. For example,
            // 10 points before and 14 now give indices 9 to 13.
            int startIndex = Math.Max(lastIndex - 1, 0);
            // This overload has no alpha ratio, so the color keeps its own alpha.
            DrawShape(shape, canvas, viewParameter, color, penWidth, startIndex, count - 1, offsetV);
            return new LastShapePainterState(count);
        }

        public override ILastShapePainterState DrawUpdatedShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, ILastShapePainterState state, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator, Vector3 offsetV) {
            if (shape == null) throw new ArgumentNullException();
            // Returns the current count without drawing, which sets the baseline the next update
            // reads.
            return new LastShapePainterState(shape.Count);
        }

        private void DrawShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, Color color, double penWidth, int startIndex, int endIndex, Vector3 offsetV) {
            PointF[] points;
            int numOfPoints = RenderPointsToPointF(shape, viewParameter, out points, offsetV);
            float pwidth = (float)(penWidth * viewParameter.PixelPerMeter);
            DrawShapeRaw(canvas, color, points, numOfPoints, pwidth);
        }

        public ILastShapePainterState DrawShape(VectorizedShape vShape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, Color color, double penWidth, float alphaRatio) {
            if (vShape == null) throw new ArgumentNullException();
            int count = vShape.Count;
            DrawShape(vShape, canvas, viewParameter, Color.FromArgb((byte)(color.A * alphaRatio), color), penWidth, 0, count - 1);
            return new LastShapePainterState(count);
        }

        private void DrawShape(VectorizedShape vShape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, Color color, double penWidth, int startIndex, int endIndex) {
            PointF[] points;
            int numOfPoints = RenderPointsToPointF(vShape, viewParameter, out points);
            float pwidth = (float)(penWidth * viewParameter.PixelPerMeter);
            DrawShapeRaw(canvas, color, points, numOfPoints, pwidth);
        }

        private void DrawShapeRaw(Canvas canvas, Color color, PointF[] points, int numOfPoints, float pwidth) {
            // The outer catch also covers creating and setting up the Paint, so an
            // OverflowException anywhere here only skips this shape.
            try {
                using (Paint pen = new Paint()) {
                    pen.Color = ConvertColorFrom(color);
                    pen.SetStyle(Paint.Style.Stroke);
                    pen.StrokeWidth = pwidth;
                    try {
                        // A single rendered point is drawn as a dot whose diameter is the pen
                        // width.
                        if (numOfPoints == 1) {
                            canvas.DrawCircle(points[0].X, points[0].Y, pwidth / 2, pen);
                        } else {
                            using (var path = CreateLinePath(points, numOfPoints, false)) canvas.DrawPath(path, pen);
                        }
                    } catch (System.OverflowException) { }
                }
            } catch (System.OverflowException) { }
        }

        /// <summary>
        /// Polylines are never filled, so both FillShape overloads leave the canvas untouched.
        /// </summary>
        public override void FillShape(Shape shape, Polygon boundary, Android.Graphics.Canvas canvas, ViewParameter viewParameter, Color color, double penWidth) {
        }

        public override void FillShape(Shape shape, Polygon boundary, Android.Graphics.Canvas canvas, ViewParameter viewParameter, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator) {
        }
    }
}
