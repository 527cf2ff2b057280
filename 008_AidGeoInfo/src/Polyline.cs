/*
 * Measures a polyline shape and tests it against polygons: its length, whether it crosses or lies
 * inside a polygon, and the point on the line nearest to a given UTM point. Each operation first
 * builds a VectorizedPolyline relative to RefPoint's UTM position and a transforming matrix. A
 * polygon is vectorized against the same reference point and matrix, so both shapes share one
 * frame. The parameterless overloads pass Matrix3.Identity, and the XY variants pass
 * Matrix3.ProjectionXY. IsIncludedIn is built from Intersects and IsContainedIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Aid.Geometry;

namespace Aid.GeoInfo
{
    // シェープファイルにおける折れ線（測定）
    [DataContractAttribute]
    public class Polyline : Points
    {
        //=======================================================================
        // プロパティ
        //=======================================================================
        // このシェイプの長さ（二次元投影図上）プロパティ
        public double LengthXY => GetLengthXY();

        //=======================================================================
        // コンストラクター
        //=======================================================================
        // 折れ線クラス規定のコンストラクター
        public Polyline()
            :this(null)
        { }

        // 折れ線クラス基底コンストラクター
        public Polyline(Dictionary<string, NumericAttributeInfo> numericAttributeInfo)
            :base(numericAttributeInfo)
        { }

        //=======================================================================
        // メソッド
        //=======================================================================
        // 二次元投影図上での長さ
        public double GetLengthXY()
            => GetLength(Matrix3.ProjectionXY);

        // 長さ
        public double GetLength()
            => GetLength(Matrix3.Identity);

        // 変換後の長さ
        public virtual double GetLength(Matrix3 transformingMatrix)
        {
            // An empty polyline reports length 0 without building a vectorized form that has no
            // points to index.
            if (Count == 0)
                return 0;

            var polyline = new VectorizedPolyline(this, RefPoint.UtmPoint, transformingMatrix);

            // The length is read as the DistanceFromStartPoint of the final vectorized point;
            // since Count is at least 1 here, index Count - 1 is valid.
            return polyline.PointInfo[polyline.Count - 1].DistanceFromStartPoint;
        }

        // 交差
        public bool Intersects(Polygon polygon)
            => Intersects(polygon, Matrix3.Identity);

        // 変換後の交差
        public virtual bool Intersects(Polygon polygon, Matrix3 transformingMatrix)
        {
            // A null polygon raises an exception, while an empty polygon or an empty polyline
            // simply yields false below.
            if (polygon == null)
                throw new ArgumentNullException();

            if (polygon.Count == 0 || Count == 0)
                return false;

            VectorizedPolyline polyline = new VectorizedPolyline(this, RefPoint.UtmPoint, transformingMatrix);
            // Both shapes use this polyline's RefPoint and the same matrix, so their coordinates
            // can be compared directly.
            VectorizedPolygon vpolygon = new VectorizedPolygon(polygon, RefPoint.UtmPoint, transformingMatrix);

            return polyline.Intersects(vpolygon);
        }

        // 点集合に最も近い地物上の点
        public UtmPoint? GetNearestPointOnShape(UtmPoint utmPoint, out double pointIndex, ref Vector3 directionVector, out Vector3 offsetVector)
            => GetNearestPointOnShape(utmPoint, Matrix3.Identity, out pointIndex, ref directionVector, out offsetVector);

        // 変換後,点集合に最も近い地物上の点
        public UtmPoint? GetNearestPointOnShape(UtmPoint utmPoint, Matrix3 transformingMatrix, out double pointIndex, ref Vector3 directionVector, out Vector3 offsetVector)
        {
            var nearestUtmPoint = default(UtmPoint);
            pointIndex = 0.0;
            offsetVector = Vector3.Zero;

            if (Count == 0)
                return null;

            // The search starts with the first vertex as the best candidate, so with a single
            // point that vertex is returned unchanged.
            var nearestSegIdx = 0;

            nearestUtmPoint = this[nearestSegIdx].UtmPoint;

            var baseUtmPoint = RefPoint.UtmPoint;
            var baseUtmZone = baseUtmPoint.Zone;
            // The query point is shifted by the same base point and transformed by the same matrix
            // as the vertices, so all distances are measured in one frame.
            var modUtmPoint = transformingMatrix * (utmPoint - baseUtmPoint);
            var vpolyline = new VectorizedPolyline(this, baseUtmPoint, transformingMatrix, true);
            // distance holds the best distance found so far; the strict comparisons below keep the
            // earlier candidate on ties.
            var distance = (vpolyline[nearestSegIdx] - modUtmPoint).L;
            var nearestRatio = 0.0;

            for (var segIdx = 0; segIdx < Count - 1; ++segIdx)
            {
                var segNetxIdx = segIdx + 1;
                var p = vpolyline[segIdx];
                var q = vpolyline[segNetxIdx];
                var pq = q - p;
                var pxOri = modUtmPoint - p;
                var pxDst = modUtmPoint - q;
                // Both products project onto pq: pqip is negative when x lies before p, and qpip
                // is positive when x lies beyond q.
                var pqip = Vector3.InnerProduct(pxOri, pq);
                var qpip = Vector3.InnerProduct(pxDst, pq);
                double ratio = 0.0;
                double dist = 0.0;
                Vector3 dirVector = Vector3.Zero;

                if (pqip * qpip <= 0) // Same as... if the projected point is in the segment.
                {
                    // Worked example: p (0,0), q (4,0) and x (1,3) give pq (4,0), pqip 4, qpip
                    // -12, ratio 4/16 = 0.25, dirVector (0,3) and dist 3.
                    ratio = pqip / (pq.L * pq.L);
                    dirVector = pxOri - ratio * pq;
                    dist = dirVector.L;
                    if (dist < distance)
                    {
                        distance = dist;
                        nearestSegIdx = segIdx;
                        nearestRatio = ratio;
                    }
                }
                else if (pqip < 0) // If the originl point is closest segment point
                {
                    ratio = 0.0;
                    dirVector = pxOri;
                    dist = dirVector.L;
                    if (dist < distance)
                    {
                        distance = dist;
                        nearestSegIdx = segIdx;
                        nearestRatio = ratio;
                    }
                }
                else // If the destination point is closest segment point
                {
                    ratio = 1.0;
                    dirVector = pxDst;
                    dist = dirVector.L;
                    if (dist < distance)
                    {
                        distance = dist;
                        // When the end point is nearest, the index moves to that point, and the
                        // ratio is 0 from there.
                        nearestSegIdx = segNetxIdx;
                        nearestRatio = 0.0;
                    }
                }
            }

            // The outputs are built once, from the nearest segment and its own ratio.
            if (Count > 1)
            {
                // The nearest position is rebuilt in UTM coordinates of the base zone, not the
                // transformed frame: the vertex plus ratio times the segment vector.
                pointIndex = nearestRatio;
                // When the nearest index is the last vertex, the modulo wraps the next index to 0;
                // the ratio is 0 in that case, so directionVector becomes a zero vector and the
                // wrap does not move the result.
                var offsetIdx = Math.Min((nearestSegIdx + 1) % Count, Count); // if (nearestSegIdx + 1 > Count - 1) then 0 else nearestSegIdx + 1;
                var nearestUtmPoint1 = this[nearestSegIdx].UtmPoint.ChangeZone(baseUtmZone);
                var nearestUtmPoint2 = this[offsetIdx].UtmPoint.ChangeZone(baseUtmZone);
                directionVector = (nearestUtmPoint2 - nearestUtmPoint1) * pointIndex;
                nearestUtmPoint = nearestUtmPoint1 + directionVector;
                // pointIndex becomes a fractional vertex index; for example, segment 2 with ratio
                // 0.25 gives 2.25.
                pointIndex += nearestSegIdx;
                // offsetVector points from the query point to the nearest point; directionVector
                // is only written when there are at least two points.
                offsetVector = nearestUtmPoint - utmPoint;
            }

            return nearestUtmPoint;
        }

        //　多角形との包含関係
        // 重なるか
        public override bool IsIncludedIn(Polygon polygon, Matrix3 transformingMatrix)
        {
            // Overlap means either crossing the polygon boundary or lying wholly inside it.
            if (Intersects(polygon, transformingMatrix)||IsContainedIn(polygon, transformingMatrix))
                return true;

            return false;
        }

        // 含まれるか
        public override bool IsContainedIn(Polygon polygon, Matrix3 transformingMatrix)
        {
            if (polygon == null)
                throw new ArgumentNullException();

            if (polygon.Count == 0 || Count == 0)
                return false;

            var vpolyline = new VectorizedPolyline(this, RefPoint.UtmPoint, transformingMatrix);
            var vpolygon = new VectorizedPolygon(polygon, RefPoint.UtmPoint, transformingMatrix);

            // Bounding-box rejection: diffMin.X > 0 means the polyline's minimum X exceeds the
            // polygon's maximum X, so they cannot overlap; the other three tests cover the
            // remaining sides the same way.
            var diffMin = vpolyline.Min - vpolygon.Max;
            var diffMax = vpolyline.Max - vpolygon.Min;
            if (diffMin.X > 0 || diffMax.X<0||diffMin.Y>0||diffMax.Y<0)
                return false;

            // With the first vertex inside and no segment crossing the boundary, no later vertex
            // can reach the outside, so this one vertex decides containment.
            if (!vpolygon.Contains(vpolyline[0]))
                return false;

            if (Intersects(polygon, transformingMatrix))
                return false;

            return true;
        }

        // 関連情報出力
        protected override void AppendAddtionalInfo(string header, StringBuilder strb)
        {
            strb.Append(header + "\tAdditionalInfo\r\n");
            strb.Append(header + "\t\tLength" + "\t" + "Area" + "\r\n");
            // The Area column holds the placeholder "---", and the length written is the
            // XY-projected one.
            strb.Append(header + "\t\t" + GetLengthXY().ToString() + "\t" + "---" + "\r\n");
        }
    }
}
