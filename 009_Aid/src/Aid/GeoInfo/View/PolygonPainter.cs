/*
 * Paints closed shapes on an Android Canvas. Shapes are projected to screen PointF values by the
 * inherited RenderPointsToPointF, and the pen width in meters is multiplied by PixelPerMeter. The
 * points are then stroked or filled as one path built by CreateLinePath with its last argument
 * true, and a single point becomes a circle whose diameter is the pen width. The attribute-colored
 * DrawShape and FillShape overloads draw nothing. Each DrawShape overload returns a
 * LastShapePainterState holding the point count.
 */
using System;
using System.Linq;
using Android.Graphics;
using System.Drawing;
using Aid.Geometry;
using Aid.GeoInfo;
using Color = System.Drawing.Color;
using PointF = System.Drawing.PointF;

namespace Aid.GeoInfo.View {
    /// <summary>
    /// Android¦¾¦¿¦½¦Ã¦¯
    /// </summary>
    public class PolygonPainter : ShapePainter {
        /// <summary>
        /// Android¦·¦§¦¤¦×¦¿¦¿¦»¦Â¦Ã¦°
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="canvas"></param>
        /// <param name="viewParameter"></param>
        /// <param name="color"></param>
        /// <param name="penWidth"></param>
        public override ILastShapePainterState DrawShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, Color color, double penWidth, float alphaRatio, Vector3 offsetV) {
            if (shape == null) throw new ArgumentNullException();
            if (canvas == null) throw new ArgumentNullException();
            if (viewParameter == null) throw new ArgumentNullException();
            // An empty shape is not rendered, and the returned state records zero points.
            if (shape.Count == 0) return new LastShapePainterState(shape.Count);
            PointF[] points;
            int numOfPoints = RenderPointsToPointF(shape, viewParameter, out points, offsetV);
            // The pen width converts from meters to pixels; for example, 0.5 m at 20 pixels per
            // meter gives a 10-pixel stroke.
            float pwidth = (float)(penWidth * viewParameter.PixelPerMeter);
            // Only alpha is scaled, so alpha 200 with alphaRatio 0.5 gives 100 while red, green
            // and blue are kept.
            DrawShapeRaw(canvas, Color.FromArgb((byte)(color.A * alphaRatio), color), points, numOfPoints, pwidth);
            return new LastShapePainterState(shape.Count);
        }

        public override ILastShapePainterState DrawShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator, float alphaRatio, Vector3 offsetV) {
            if (shape == null) throw new ArgumentNullException();
            // Only the null check and the point count in the returned state happen here.
            return new LastShapePainterState(shape.Count);
        }

        public override ILastShapePainterState DrawUpdatedShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, ILastShapePainterState state, Color color, double penWidth, Vector3 offsetV) {
            // The previous state is not read, and the call goes to the base class's DrawShape
            // overload that takes no alpha ratio.
            return base.DrawShape(shape, canvas, viewParameter, color, penWidth, offsetV);
        }

        public override ILastShapePainterState DrawUpdatedShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, ILastShapePainterState state, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator, Vector3 offsetV) {
            // The state is not read here either, and the call goes to a DrawShape overload without
            // an alpha ratio.
            return DrawShape(shape, canvas, viewParameter, attrInfo, attrColorInfo, interpolator, offsetV);
        }

        /// <summary>
        /// Android¦²¦¥¦·¦§¦¤¦×¦¿¦¿¦»¦Â¦Ã¦°
        /// </summary>
        /// <param name="vShape"></param>
        /// <param name="canvas"></param>
        /// <param name="viewParameter"></param>
        /// <param name="color"></param>
        /// <param name="penWidth"></param>
        public ILastShapePainterState DrawShape(VectorizedShape vShape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, Color color, double penWidth, float alphaRatio) {
            if (vShape == null) throw new ArgumentNullException();
            int count = vShape.Count;
            // The same alpha scaling as the Shape overload is applied, and the state records the
            // vectorized shape's point count.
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
            using (Paint pen = new Paint()) {
                pen.Color = ConvertColorFrom(color);
                pen.SetStyle(Paint.Style.Stroke);
                pen.StrokeWidth = pwidth;
                // An OverflowException raised while drawing is swallowed, so this shape is skipped
                // and the caller continues.
                try {
                    if (points.Length == 1) {
                        canvas.DrawCircle(points[0].X, points[0].Y, pwidth / 2, pen);
                    } else {
                        // The path is disposed once drawn; the last CreateLinePath argument is
                        // true here and false in PolylinePainter.
                        using (var path = CreateLinePath(points, numOfPoints, true)) canvas.DrawPath(path, pen);
                    }
                } catch (System.OverflowException) { }
            }
        }

        /// <summary>
        /// Android¦¿¦¿¦¦¦°¦ä¦»¦¾¦¿¦½¦ß¦½¦¬
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="viewParameter"></param>
        /// <param name="color"></param>
        public override void FillShape(Shape shape, Polygon boundary, Android.Graphics.Canvas canvas, ViewParameter viewParameter, Color color, double penWidth) {
            if (shape == null) throw new ArgumentNullException();
            if (canvas == null) throw new ArgumentNullException();
            if (viewParameter == null) throw new ArgumentNullException();
            if (shape.Count == 0) return;
            PointF[] points;
            int numOfPoints = RenderPointsToPointF(shape, viewParameter, out points);
            // In a fill, the pen width only sets the radius of the single-point circle.
            double pwidth = penWidth * viewParameter.PixelPerMeter;

            using (Paint brush = new Paint()) {
                brush.Color = ConvertColorFrom(color);
                brush.SetStyle(Paint.Style.Fill);
                try {
                    if (points.Length == 1) {
                        canvas.DrawCircle(points[0].X, points[0].Y, (float)pwidth / 2, brush);
                    } else {
                        using (var path = CreateLinePath(points, numOfPoints, true)) canvas.DrawPath(path, brush);
                    }
                } catch (System.OverflowException) { }
            }
        }

        public override void FillShape(Shape shape, Polygon boundary, Android.Graphics.Canvas canvas, ViewParameter viewParameter, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator) {
        }
    }
}
