/*
 * Builds two shapes from a field polygon. Both methods convert every corner into the UTM zone of
 * the first corner and write their result back in that zone. CreateReducedField shifts each edge
 * inward by Margin and joins neighbouring shifted edges where they meet, then rejects a result
 * whose signed area flips sign or fails to shrink. CreatePathForPowerHallow measures the corners
 * along and across the field's RefDirection, cuts the field with tracks one WorkWidth apart, and
 * links the tracks with half circles into one Robot reference line. Neither method changes the
 * input field or any state of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aid.AgriBusNavi;
using Aid.GeoInfo;

namespace Aid.DPath.Model
{
    /// <summary>
    /// 圃場から自動運転の経路を作る.
    /// The field is first drawn in by the margin; the path then runs to and fro over it on tracks one
    /// work width apart, parallel to the field's reference direction, each track joined to the next by a
    /// half circle.
    /// </summary>
    public class PathCreatorConcrete
    {
        /// <summary>
        /// 半円の分割数.
        /// </summary>
        private const int TurnSegments = 8;

        public float MinWorkWidth { get; set; }
        public float MaxWorkWidth { get; set; }
        public double WorkWidth { get; set; }
        public double Margin { get; set; }
        public double FrontOverhang { get; set; }
        public double RearOverhang { get; set; }
        public double RearImplementLength { get; set; }
        public double RearTireSize { get; set; }
        public double WheelBase { get; set; }
        public double MinTurningRadius { get; set; }

        /// <summary>
        /// 外周を Margin だけ内側へ寄せた圃場. 多角形でない、または潰れる圃場は null.
        /// </summary>
        public FieldItem CreateReducedField(FieldItem field)
        {
            // A shape that is not a Polygon has no inside to shrink, and fewer than three corners
            // enclose no area, so both cases return null.
            if (field?.Module?.Shape is not Polygon polygon || polygon.Count < 3)
            {
                return null;
            }
            var zone = polygon[0].UtmPoint.Zone;
            // Converting every corner to one zone puts all the coordinates on a single plane
            // before any geometry is done.
            var corners = Enumerable.Range(0, polygon.Count).Select(i => polygon[i].UtmPoint.ChangeZone(zone)).Select(p => (p.X, p.Y)).ToList();
            double area = SignedArea(corners);
            // 反時計回りなら各辺の左が内側
            double inward = Math.Sign(area);
            int n = corners.Count;
            var reduced = new List<(double X, double Y)>();
            for (int i = 0; i < n; i++)
            {
                // Each new corner is the point where the shifted edge arriving at corner i meets
                // the shifted edge leaving it. For example, the square
                // (0,0),(100,0),(100,100),(0,100) with Margin 5 moves corner (100,0) to (95,5),
                // which gives a 90 by 90 square.
                var before = OffsetEdge(corners[(i + n - 1) % n], corners[i], inward * Margin);
                var after = OffsetEdge(corners[i], corners[(i + 1) % n], inward * Margin);
                // If the two edges are parallel (three corners in a line), Intersect returns null.
                // The shifted start of the leaving edge is used instead, which is corner i moved
                // inward by Margin.
                reduced.Add(Intersect(before, after) ?? after.From);
            }
            double reducedArea = SignedArea(reduced);
            // A margin too large for the field can turn the offset polygon inside out and flip the
            // sign of its area. A zero margin or a zero-area field leaves the area unchanged,
            // which also fails this test.
            if (Math.Sign(reducedArea) != Math.Sign(area) || Math.Abs(reducedArea) >= Math.Abs(area))
            {
                return null;
            }

            var shape = new Polygon();
            reduced.ForEach(p => shape.AddNew(new UtmPoint(p.X, p.Y, 0, zone)));
            shape.RefDirection = polygon.RefDirection;
            var module = new GeoInfoModule(shape) { Name = field.Module.Name };
            return new FieldItem(module, field.ConnectUsername, field.SessionId);
        }

        /// <summary>
        /// 圃場を往復して覆う経路. 圃場が無い、または作業幅が無ければ null.
        /// </summary>
        public RefLineItem CreatePathForPowerHallow(FieldItem field)
        {
            // A WorkWidth of zero or less would stop the offset loop below from ever advancing, so
            // it is rejected along with the other bad inputs.
            if (field?.Module?.Shape is not Polygon polygon || polygon.Count < 3 || WorkWidth <= 0)
            {
                return null;
            }
            var zone = polygon[0].UtmPoint.Zone;
            var corners = Enumerable.Range(0, polygon.Count).Select(i => polygon[i].UtmPoint.ChangeZone(zone)).Select(p => (p.X, p.Y)).ToList();
            // 基準方向（北から反時計回り）に沿う向き along と、それに直交する across
            double direction = polygon.RefDirection * Math.PI / 180.0;
            // At RefDirection 0, along is (0, 1) and across is (1, 0). At 90, along is (-1, 0) and
            // across is (0, 1). The two are perpendicular unit vectors, so a point can be rebuilt
            // as across times its across projection plus along times its along projection.
            var along = (X: -Math.Sin(direction), Y: Math.Cos(direction));
            var across = (X: Math.Cos(direction), Y: Math.Sin(direction));
            double acrossMin = corners.Min(p => Dot(p, across));
            double acrossMax = corners.Max(p => Dot(p, across));

            var path = new List<(double X, double Y)>();
            bool forward = true;
            // The first track sits half a width inside acrossMin, and each later track is one
            // WorkWidth further. Tracks continue while their far edge stays within acrossMax, with
            // 1e-9 absorbing rounding. For example, a band 10 wide with WorkWidth 3 gives tracks
            // at 1.5, 4.5 and 7.5. The `path.Count == 0` test forces a first track even when the
            // field is narrower than one width.
            for (double offset = acrossMin + WorkWidth / 2; offset <= acrossMax - WorkWidth / 2 + 1e-9 || path.Count == 0; offset += WorkWidth)
            {
                // 行の両端: 外周と行の交点のうち一番手前と一番奥
                var crossings = new List<double>();
                for (int i = 0; i < corners.Count; i++)
                {
                    var a = corners[i];
                    var b = corners[(i + 1) % corners.Count];
                    double da = Dot(a, across) - offset, db = Dot(b, across) - offset;
                    // In each crossing, one of da and db is positive and the other is not. So da -
                    // db is never zero, and t stays between 0 and 1.
                    if ((da <= 0 && db > 0) || (da > 0 && db <= 0))
                    {
                        double t = da / (da - db);
                        crossings.Add(Dot((a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t), along));
                    }
                }
                // A track line that misses the field has no crossings and ends the sweep. On the
                // forced first track, this leaves the path empty.
                if (crossings.Count < 2)
                {
                    break;
                }
                // Only the smallest and largest crossings are used, so each track spans the whole
                // extent of the field at that offset. Flipping forward after every track makes the
                // path run back and forth.
                double start = forward ? crossings.Min() : crossings.Max();
                double end = forward ? crossings.Max() : crossings.Min();
                var trackStart = (X: across.X * offset + along.X * start, Y: across.Y * offset + along.Y * start);
                if (path.Count > 0)
                {
                    // 前の行の終わりから半円で回る
                    var last = path[path.Count - 1];
                    // The segment from the previous track's end to this track's start is the
                    // diameter of the half circle. For example, with tracks 3 apart the radius is
                    // 1.5.
                    var center = ((last.X + trackStart.X) / 2, (last.Y + trackStart.Y) / 2);
                    double radius = Math.Sqrt(Math.Pow(trackStart.X - last.X, 2) + Math.Pow(trackStart.Y - last.Y, 2)) / 2;
                    // After a forward track, which ended at the largest along value, forward is
                    // now false. Outward is then +1, so the arc bulges past the end just reached.
                    double outward = forward ? -1 : 1;
                    // Only k = 1 to 7 are added. The arc's ends are last, which is already in the
                    // path, and trackStart, which is added next.
                    for (int k = 1; k < TurnSegments; k++)
                    {
                        double angle = Math.PI * k / TurnSegments;
                        double towards = -Math.Cos(angle) * radius;
                        double ahead = Math.Sin(angle) * radius * outward;
                        path.Add((center.Item1 + across.X * towards + along.X * ahead, center.Item2 + across.Y * towards + along.Y * ahead));
                    }
                }
                path.Add(trackStart);
                path.Add((across.X * offset + along.X * end, across.Y * offset + along.Y * end));
                forward = !forward;
            }
            // Every track that is laid adds two points, so fewer than two means no track crossed
            // the field.
            if (path.Count < 2)
            {
                return null;
            }

            var line = new Polyline();
            path.ForEach(p => line.AddNew(new UtmPoint(p.X, p.Y, 0, zone)));
            line.RefDirection = polygon.RefDirection;
            var refLine = new RefLineItem(new GeoInfoModule(line) { Name = field.Module.Name }, field.ConnectUsername, field.SessionId, null, (float)WorkWidth, false);
            refLine.RefLineType = RefLineItem.RefLineTypeEnum.Robot;
            return refLine;
        }

        private static double Dot((double X, double Y) p, (double X, double Y) v) => p.X * v.X + p.Y * v.Y;

        /// <summary>
        /// Uses the shoelace formula: the result is positive for corners in counter-clockwise order
        /// and negative for clockwise. For example, (0,0),(10,0),(10,10),(0,10) gives (0 + 100 +
        /// 100 + 0) / 2 = 100.
        /// </summary>
        private static double SignedArea(List<(double X, double Y)> points)
        {
            double sum = 0;
            for (int i = 0; i < points.Count; i++)
            {
                var a = points[i];
                var b = points[(i + 1) % points.Count];
                sum += a.X * b.Y - b.X * a.Y;
            }
            return sum / 2;
        }

        /// <summary>
        /// 辺を左へ distance だけ平行移動する.
        /// </summary>
        private static ((double X, double Y) From, (double X, double Y) To) OffsetEdge((double X, double Y) from, (double X, double Y) to, double distance)
        {
            double length = Math.Sqrt(Math.Pow(to.X - from.X, 2) + Math.Pow(to.Y - from.Y, 2));
            // (-dy, dx) divided by the edge length is the unit normal on the left of from→to. A
            // positive distance therefore moves the edge left, and a negative one moves it right.
            double nx = -(to.Y - from.Y) / length * distance, ny = (to.X - from.X) / length * distance;
            return ((from.X + nx, from.Y + ny), (to.X + nx, to.Y + ny));
        }

        private static (double X, double Y)? Intersect(((double X, double Y) From, (double X, double Y) To) first, ((double X, double Y) From, (double X, double Y) To) second)
        {
            double d1x = first.To.X - first.From.X, d1y = first.To.Y - first.From.Y;
            double d2x = second.To.X - second.From.X, d2y = second.To.Y - second.From.Y;
            double denominator = d1x * d2y - d1y * d2x;
            // A near-zero cross product means the lines are parallel and have no single meeting
            // point.
            if (Math.Abs(denominator) < 1e-12)
            {
                return null;
            }
            // Solves first.From + t·d1 = second.From + s·d2 for t using cross products. The lines
            // are treated as unbounded, so the meeting point may lie outside either segment.
            double t = ((second.From.X - first.From.X) * d2y - (second.From.Y - first.From.Y) * d2x) / denominator;
            return (first.From.X + d1x * t, first.From.Y + d1y * t);
        }
    }
}
