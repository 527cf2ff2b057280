/*
 * Tests for drawing and colour lookup in the GeoInfo view: PointsPainter's screen bounds and
 * incremental redraw, the colour band that NumericAttributeColorInfo picks for a value, and which
 * UTM points a FieldImage's square holds.
 */
using Aid.GeoInfo;
using Aid.GeoInfo.View;
using Aid.Geometry;
using AidGeoInfoView.FieldImage;
using Android.Graphics;
using Xunit;
using Points = Aid.GeoInfo.Points;

namespace AgriBusNavi.Tests
{
    // Painters, legend colours and field images of part 009.
    public class GeoInfoViewTests
    {
        static readonly UtmZone Zone54 = new UtmZone("54S");
        /// <summary>
        /// Offsets in metres from a fixed UTM base point in zone 54S.
        /// </summary>
        static UtmPoint At(double e, double n) => new UtmPoint(388000 + e, 3949000 + n, 0, Zone54);

        [Fact]
        public void PointsPainterBoundsTheDrawnPointsAndDrawsOnlyNewOnesOnUpdate()
        {
            var points = new Points();
            points.AddNew(At(0, 0));
            points.AddNew(At(5, 3));
            // At(0,0) draws at screen (100,100) at 10 px/m, with screen Y running down. At(5,3)
            // therefore draws at (150,70), and the bounds below reach 5 px beyond both points:
            // (95,65)–(155,105).
            var view = new ViewParameter { RefUtmPoint = At(0, 0), RefScreenPoint = new System.Drawing.PointF(100, 100), PixelPerMeter = 10 };
            var painter = new PointsPainter();
            var canvas = new Canvas(Bitmap.CreateBitmap(400, 400, Bitmap.Config.Argb8888));

            var state = (LastShapePainterState)painter.DrawShape(points, canvas, view, System.Drawing.Color.Red, 1.0, 1f, new Vector3());
            Assert.Equal(2, state.NumOfPoints);
            Assert.Equal(95f, state.MinPoint.X, 3);
            Assert.Equal(65f, state.MinPoint.Y, 3);
            Assert.Equal(155f, state.MaxPoint.X, 3);
            Assert.Equal(105f, state.MaxPoint.Y, 3);

            // At(-2,-1) draws at (80,110), which moves the minimum X to 75 and the maximum Y to
            // 115.
            points.AddNew(At(-2, -1));
            // The state returned by the first draw is passed back in, so only the added point is
            // drawn, and the state is updated in place.
            painter.DrawUpdatedShape(points, canvas, view, state, System.Drawing.Color.Red, 1.0, new Vector3());
            Assert.Equal(3, state.NumOfPoints);
            Assert.Equal(75f, state.MinPoint.X, 3);
            Assert.Equal(115f, state.MaxPoint.Y, 3);
        }

        [Fact]
        public void LegendColoursFallIntoTheirGradationBandsWithinTheLimits()
        {
            // Fixed limits of 10 and 30 split into 5 bands of 4. For 22.4, (22.4−10)/4 = 3.1 falls
            // in band 3, which gives hue 180, so each band is 60° of hue. Values above 30 take the
            // top hue of 240, and values below 10 take hue 0.
            var colours = new NumericAttributeColorInfo(new DisplayingMinMaxValue(DisplayingMinMaxValueType.Fixed, 10), new DisplayingMinMaxValue(DisplayingMinMaxValueType.Fixed, 30), 5);
            var colour = AhsbColor.Zero;
            double size = 0;

            colours.GetPenParam(new NumericAttributeStatInfo(), 22.4, ref colour, ref size);
            Assert.Equal(180, colour.Hue, 6);
            colours.GetPenParam(new NumericAttributeStatInfo(), 35, ref colour, ref size);
            Assert.Equal(240, colour.Hue, 6);
            colours.GetPenParam(new NumericAttributeStatInfo(), -5, ref colour, ref size);
            Assert.Equal(0, colour.Hue, 6);
        }

        [Fact]
        public void FieldImageHoldsThePointsWithinItsSquare()
        {
            // The test expects a 400 m square around (1000, 2000) that includes its lower edges
            // and excludes its upper ones: x from 800 up to but not including 1200, and y from
            // 1800 up to but not including 2200.
            var image = new FieldImage(new UtmPoint(1000, 2000, 0, Zone54), Bitmap.CreateBitmap(8, 8, Bitmap.Config.Argb8888), 400, 400);
            Assert.True(image.PtInField(new UtmPoint(800, 1800, 0, Zone54)));
            Assert.True(image.PtInField(new UtmPoint(1199, 2199, 0, Zone54)));
            Assert.False(image.PtInField(new UtmPoint(1200, 2000, 0, Zone54)));
            Assert.False(image.PtInField(new UtmPoint(1000, 1799, 0, Zone54)));
        }
    }
}
