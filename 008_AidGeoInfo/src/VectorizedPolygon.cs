/*
 * Treats the inherited points as a closed ring, where index (i + 1) % Count wraps the last point
 * back to the first, and answers planar questions using X and Y only: area, whether a point is
 * inside, where to insert a new point, and where a polyline's segments cross the edges. Intersects
 * first moves the polyline into this polygon's frame using the two reference UTM points and
 * TransformingMatrix. It then records each crossing as a segment index plus a ratio along that
 * segment. VectorizedPolyline.Intersects calls it with a null list to get a yes/no answer that
 * stops at the first hit.
 */
using System;
using System.Collections.Generic;
using Aid.Geometry;

namespace Aid.GeoInfo
{
    /// <summary>
    /// ベクトル化した多角形。最後の点から最初の点への辺で閉じる。判定はXY平面で行う。
    /// </summary>
    public class VectorizedPolygon : VectorizedPolyline
    {
        /// <summary>
        /// 点のない多角形
        /// </summary>
        public VectorizedPolygon(UtmPoint refUtmPoint)
            : base(refUtmPoint)
        {
        }

        public VectorizedPolygon(Shape shape, UtmPoint refUtmPoint, Matrix3 transformingMatrix)
            : this(shape, refUtmPoint, transformingMatrix, false)
        {
        }

        public VectorizedPolygon(Shape shape, UtmPoint refUtmPoint, Matrix3 transformingMatrix, bool allowOverlappedPoints)
            : base(shape, refUtmPoint, transformingMatrix, allowOverlappedPoints)
        {
        }

        /// <summary>
        /// 面積（XY平面、向きによらず正）
        /// </summary>
        public double Area
        {
            get
            {
                double sum = 0.0;
                // Shoelace sum: each edge adds the cross product of its endpoints. For the unit
                // square (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1, 0, so the sum is 2 and the
                // area is 1. The absolute value makes clockwise rings positive too. With no points
                // the loop never runs, so the area is 0 and the modulo by zero is never reached.
                for (int i = 0; i < Count; i++)
                {
                    Vector3 p = this[i];
                    Vector3 q = this[(i + 1) % Count];
                    sum += p.X * q.Y - q.X * p.Y;
                }
                return Math.Abs(sum) / 2.0;
            }
        }

        /// <summary>
        /// 点（この多角形の座標系のベクトル）を含むか、交差数による判定
        /// </summary>
        public bool Contains(Vector3 point)
        {
            bool inside = false;
            // j starts at the last point and then trails i by one, so each (i, j) pair is an edge,
            // including the closing edge.
            for (int i = 0, j = Count - 1; i < Count; j = i++)
            {
                Vector3 a = this[i];
                Vector3 b = this[j];
                // The first test passes only when the edge straddles the horizontal line through
                // the point, which also guarantees b.Y != a.Y before the division. Each straddling
                // edge whose crossing lies to the right of the point flips the result, so an odd
                // count means inside. An empty polygon returns false.
                if ((a.Y > point.Y) != (b.Y > point.Y) &&
                    point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// 点を挿入するインデックス、最も近い辺の終点の位置
        /// </summary>
        public int GetInsertingPointIndex(Vector3 point)
        {
            int best = 0;
            double min = double.MaxValue;
            for (int i = 0; i < Count; i++)
            {
                Vector3 p = this[i];
                Vector3 pq = this[(i + 1) % Count] - p;
                double l2 = Vector3.InnerProductXY(pq, pq);
                // t is the projection of the point onto the edge, clamped to [0, 1], so the
                // distance is measured to the segment rather than the infinite line. A zero-length
                // edge from repeated points measures to its start point.
                double t = (l2 == 0.0) ? 0.0 : Math.Max(0.0, Math.Min(1.0, Vector3.InnerProductXY(point - p, pq) / l2));
                Vector3 d = point - (p + t * pq);
                double dist = Math.Sqrt(Vector3.InnerProductXY(d, d));
                // Strict less-than keeps the first of several equally near edges.
                if (dist < min)
                {
                    min = dist;
                    // i + 1 is the index of the edge's end point, so inserting there puts the new
                    // point inside that edge. For the closing edge it is Count, meaning append.
                    // With no points the result is 0.
                    best = i + 1;
                }
            }
            return best;
        }

        /// <summary>
        /// 折れ線の線分と多角形の辺の交点を求める
        /// </summary>
        /// <param name="polyline">折れ線</param>
        /// <param name="list">交点情報を加えるリスト、nullなら最初の交点で戻る</param>
        /// <returns>交点があるか</returns>
        public bool Intersects(VectorizedPolyline polyline, List<VectorizedPolyshapeIntersectInfo> list)
        {
            bool found = false;
            // 折れ線の点を多角形の座標系へ移す
            Vector3 dtRef = TransformingMatrix * (polyline.RefUtmPoint - RefUtmPoint);
            for (int k = 0; k < polyline.Count - 1; k++)
            {
                Vector3 p = polyline[k] + dtRef;
                Vector3 r = polyline[k + 1] - polyline[k];
                for (int i = 0; i < Count; i++)
                {
                    Vector3 q = this[i];
                    Vector3 s = this[(i + 1) % Count] - q;
                    // denom is the cross product of the two direction vectors. Zero means the
                    // segments are parallel or one has zero length, and such pairs are skipped, so
                    // collinear overlaps are never reported.
                    double denom = r.X * s.Y - r.Y * s.X;
                    if (denom == 0.0)
                    {
                        continue;
                    }
                    Vector3 qp = q - p;
                    // t is the position along the polyline segment and u the position along the
                    // polygon edge. Both bounds are inclusive, so touching endpoints count. A
                    // polyline passing exactly through a polygon vertex is therefore found on both
                    // edges that meet there.
                    double t = (qp.X * s.Y - qp.Y * s.X) / denom;
                    double u = (qp.X * r.Y - qp.Y * r.X) / denom;
                    if (0.0 <= t && t <= 1.0 && 0.0 <= u && u <= 1.0)
                    {
                        found = true;
                        // With no list, the first crossing ends the search.
                        if (list == null)
                        {
                            return true;
                        }
                        list.Add(new VectorizedPolyshapeIntersectInfo(k, t));
                    }
                }
            }
            return found;
        }
    }

    /// <summary>
    /// 多角形の辺と折れ線（パラメータ側）の線分の交点情報
    /// </summary>
    public class VectorizedPolyshapeIntersectInfo
    {
        public VectorizedPolyshapeIntersectInfo(int paramIndex, double paramVectorRatio)
        {
            ParamIndex = paramIndex;
            ParamVectorRatio = paramVectorRatio;
        }

        /// <summary>
        /// 折れ線の線分の始点のインデックス
        /// </summary>
        public int ParamIndex { get; private set; }

        /// <summary>
        /// 折れ線の線分上の交点の位置（始点0、終点1）
        /// </summary>
        public double ParamVectorRatio { get; private set; }
    }
}
